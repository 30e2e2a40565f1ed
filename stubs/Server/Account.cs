// Stand-in for the back-end's sign-in (SMS codes printed on the console, test accounts get the
// code in the reply), accounts, identity and the account's settings.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Server
{
    public partial class BackEnd
    {
        readonly System.Collections.Generic.Dictionary<string, string> codes = new System.Collections.Generic.Dictionary<string, string>();
        readonly Random random = new Random();
        const int FactoryApp = 2;
        const int PCDevice = 2;

        public JObject Account(int id) => Table("accounts").OfType<JObject>().FirstOrDefault(a => (int)a["ID"] == id);
        JObject AccountByPhone(string phone) => Table("accounts").OfType<JObject>().FirstOrDefault(a => (string)a["PhoneNumber"] == phone);

        JToken DeviceSendVerifyCodeService(Call call)
        {
            string phone = call.Arg<string>("phone");
            if (phone == null || !Regex.IsMatch(phone, @"^1[3-9]\d{9}$"))
                return Fail("手机号码格式不对");
            string code = random.Next(100000, 1000000).ToString();
            codes[phone] = code;
            bool isTest = (bool?)AccountByPhone(phone)?["IsTest"] == true;
            Console.WriteLine("SMS to " + phone + ": " + code);
            return Ok(new { IsFake = isTest, VerificationCode = isTest ? code : null });
        }

        JToken MultiDeviceAutoLoginService(Call call)
        {
            string phone = call.Arg<string>("phone");
            if (phone == null || !codes.TryGetValue(phone, out var code) || code != call.Arg<string>("code"))
                return Fail("验证码错误");
            if (call.Arg<int>("appID") == FactoryApp && !((JArray)Data["config"]["InviteCodes"]).Values<string>().Contains(call.Arg<string>("inviteCode")))
                return Fail("邀请码错误");
            codes.Remove(phone);
            var account = AccountByPhone(phone);
            if (account == null)
            {
                account = JObject.FromObject(new
                {
                    ID = Table("accounts").Max(a => (int)a["ID"]) + 1,
                    GUID = Guid.NewGuid().ToString(),
                    PhoneNumber = phone,
                    Name = "",
                    IdentityType = (int?)null,
                    IsReadRegisterXiyunGiftPack = false,
                    RegisterfromSource = call.Arg<int>("appID"),
                    RangeType = 1,
                    RangeTypes = new[] { 1 },
                    LogEnabled = false,
                    Devices = new object[0],
                });
                Table("accounts").Add(account);
            }
            var devices = (JArray)account["Devices"];
            string deviceID = call.Arg<string>("deviceID");
            var device = devices.FirstOrDefault(d => (string)d["DeviceID"] == deviceID);
            if (device == null)
            {
                if (devices.Count(d => (int)d["DeviceType"] == PCDevice) >= (int)Data["config"]["BindLimits"]["PC"])
                    return Fail("电脑端绑定设备已达上限，请在已绑定的设备上解绑");
                device = JObject.FromObject(new { DeviceID = deviceID, DeviceName = call.Arg<string>("deviceName"), DeviceType = PCDevice });
                devices.Add(device);
            }
            device["LastLoginTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            var data = LoginData(account);
            account["IsReadRegisterXiyunGiftPack"] = true; // the gift is reported unread once
            return Ok(data);
        }

        /// <summary>The login data the client keeps: the account without its devices and flags.</summary>
        static JObject LoginData(JObject account)
        {
            var data = (JObject)account.DeepClone();
            data["IsYZAppMemberShipExpired"] = !(DateTime.TryParse((string)account["MemberShipExpriedOn"], out var expiredOn) && expiredOn > DateTime.Now);
            foreach (var field in new[] { "Devices", "UnbindedDevices", "Reminders", "IsTest", "LogEnabled", "Preference", "Favourites" }) data.Remove(field);
            return data;
        }

        JToken NewDeviceLogoffService(Call call)
        {
            var account = Account(call.CustomerID);
            if (account == null) return Fail("账号未登录");
            if (UnbindsLeft(account) <= 0) return Fail("本年度解绑次数已用完");
            var device = account["Devices"].FirstOrDefault(d => (string)d["DeviceID"] == call.DeviceID);
            if (device != null) Unbind(account, (JObject)device, (string)device["DeviceName"]);
            return Ok();
        }

        JToken GetIsLogEnabled(Call call)
        {
            var account = Account(call.CustomerID);
            return account == null ? Fail("账号未登录") : Ok((bool)account["LogEnabled"]);
        }

        JToken UpdateCustomerIdentity(Call call)
        {
            var account = Account(call.CustomerID);
            if (account == null) return Fail("账号未登录");
            int type = call.Arg<int>("type");
            if (!Enum.IsDefined(typeof(Identity), type)) return Fail("身份类型不存在");
            account["IdentityType"] = type;
            return Ok();
        }

        enum Identity { YeZhu = 1, Home = 2, Office = 3, Designer = 4, Factory = 10 }

        JToken ProductCategoryABCsService(Call call)
        {
            int parentID = call.Arg<int>("parentID");
            string keyword = call.Arg<string>("keyword") ?? "";
            return Ok(Table("categories").Where(c => (parentID == 0 || (int)c["ParentID"] == parentID) && ((string)c["Value"]).Contains(keyword)));
        }

        JToken GetCategoryConfigService(Call call) =>
            new JObject { ["ActionResult"] = new JObject { ["Result"] = "Success" }, ["CategoryConfig"] = Data["categoryconfig"] };

        JToken GetClientMenuService(Call call) => Ok(Data["clientmenu"]);
    }
}

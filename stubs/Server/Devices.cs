// Stand-in for the back-end's device binding: per-type limits, the yearly unbind quota (counted
// from January 1st) and the devices unbound within the last year.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Server
{
    public partial class BackEnd
    {
        JArray Unbinded(JObject account) => (JArray)(account["UnbindedDevices"] ?? (account["UnbindedDevices"] = new JArray()));

        int UnbindsLeft(JObject account) => (int)Data["config"]["UnbindingMaxNum"]
            - Unbinded(account).Count(d => DateTime.Parse((string)d["unbindedTime"]).Year == DateTime.Now.Year);

        void Unbind(JObject account, JObject device, string operateDeviceName)
        {
            device.Remove();
            var record = (JObject)device.DeepClone();
            record["unbindedTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            record["operateDeviceName"] = operateDeviceName;
            Unbinded(account).Add(record);
        }

        static object DeviceRow(JToken d) => new
        {
            DeviceID = (string)d["DeviceID"],
            DeviceType = (int)d["DeviceType"],
            DevicName = (string)d["DeviceName"],
            LastLoginTime = (string)d["LastLoginTime"],
            unbindedTime = (string)d["unbindedTime"],
            operateDeviceName = (string)d["operateDeviceName"],
        };

        JToken GetAllBindDeviceListService(Call call)
        {
            var account = Account(call.CustomerID);
            if (account == null) return Fail("账号未登录");
            var limits = Data["config"]["BindLimits"];
            var devices = (JArray)account["Devices"];
            return Ok(new
            {
                WebBindDeviceMaxNum = (int)limits["Web"],
                PCBindDeviceMaxNum = (int)limits["PC"],
                PadBindDeviceMaxNum = (int)limits["Pad"],
                PhoneBindDeviceMaxNum = (int)limits["Phone"],
                UnbindingMaxNum = (int)Data["config"]["UnbindingMaxNum"],
                UnbindingRemainderNum = Math.Max(0, UnbindsLeft(account)),
                BindingDeviceNum = devices.Count,
                BindingDeviceList = devices.Select(DeviceRow),
                OneYearUnbindedDeviceList = Unbinded(account)
                    .Where(d => DateTime.Parse((string)d["unbindedTime"]) > DateTime.Now.AddYears(-1)).Select(DeviceRow),
            });
        }

        JToken UnbindingDeviceService(Call call)
        {
            var account = Account(call.CustomerID);
            if (account == null) return Fail("账号未登录");
            var device = account["Devices"].FirstOrDefault(d => (string)d["DeviceID"] == call.Arg<string>("UnbindingDeviceID"));
            if (device == null) return Fail("设备未绑定");
            if (UnbindsLeft(account) <= 0) return Fail("本年度解绑次数已用完");
            var operatingDevice = account["Devices"].FirstOrDefault(d => (string)d["DeviceID"] == call.DeviceID);
            Unbind(account, (JObject)device, (string)operatingDevice?["DeviceName"]);
            return Ok();
        }
    }
}

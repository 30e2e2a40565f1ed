// Stand-in for the back-end's account services, uploads, prices and diagnosis: each answer is
// stored or derived from the data and the request; what cannot be served fails with a message.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Server
{
    public partial class BackEnd
    {
        JArray List(string name) => (JArray)(Data.TryGetValue(name, out var list) ? list : Data[name] = new JArray());

        JToken GetIntroducitonService(Call call) => Ok(Data["config"]["Introduction"]);

        JToken checkVersionService(Call call)
        {
            var version = Data["config"]["Version"];
            return Ok(new
            {
                Version = (string)version["Version"],
                UpdateNotes = (string)version["UpdateNotes"],
                DownloadUrl = Url + "files/" + (string)version["File"],
                IsForceUpdate = (bool)version["IsForceUpdate"],
            });
        }

        JToken GetAIRoomTypeService(Call call) => Ok(Data["config"]["AIRoomTypes"]);

        JToken ReadReminderService(Call call)
        {
            var reminder = Account(call.CustomerID)?["Reminders"]?.FirstOrDefault(r => (int)r["ID"] == call.Arg<int>("remindID"));
            if (reminder == null) return Fail("提醒不存在");
            reminder["IsRead"] = true;
            return Ok();
        }

        JToken OMCustomerEnquiryService(Call call)
        {
            if (string.IsNullOrWhiteSpace(call.Arg<string>("Name"))) return Fail("请填写姓名");
            if (!Regex.IsMatch(call.Arg<string>("phoneNumber") ?? "", @"^1[3-9]\d{9}$")) return Fail("手机号码格式不对");
            List("enquiries").Add(new JObject { ["CustomerID"] = call.CustomerID, ["PhoneNumber"] = call.Args["phoneNumber"], ["Name"] = call.Args["Name"] });
            return Ok();
        }

        JToken CategoryMetaService(Call call)
        {
            int purpose = call.Arg<int>("purpose");
            int? menuID = call.Arg<int?>("clientMenuData");
            var menu = menuID == null ? null : Data["clientmenu"].FirstOrDefault(m => (int)m["ID"] == menuID);
            if (menuID != null && menu == null) return Fail("客户端菜单不存在");
            var menuCategories = menu?["CategoryIDs"].Values<int>().ToList();
            return Ok(Table("categories").Where(c =>
                c["Purposes"].Values<int>().Contains(purpose)
                && (!call.Arg<bool>("CanUseIn3D") || (bool)c["CanUseIn3D"])
                && (menuCategories == null || menuCategories.Contains((int)c["ID"]) || menuCategories.Contains((int)c["ParentID"]))));
        }

        JToken UpdateRangeTypeSerivece(Call call)
        {
            var account = Account(call.CustomerID);
            if (account == null) return Fail("账号未登录");
            int rangeType = call.Arg<int>("rangeType");
            if (!account["RangeTypes"].Values<int>().Contains(rangeType)) return Fail("不支持的范围类型");
            account["RangeType"] = rangeType;
            return Ok();
        }

        static readonly string[] preferences = { "DisplayLogoOnBrochure", "DisplayLogoOnDesign", "DisplayLogoOnQuotation", "dontDisplayProductPrice" };

        JToken UpdateCustomerPreference(Call call)
        {
            var account = Account(call.CustomerID);
            if (account == null) return Fail("账号未登录");
            if (preferences.Any(p => call.Arg<int>(p) != 0 && call.Arg<int>(p) != 1)) return Fail("偏好设置只能为 0 或 1");
            account["Preference"] = new JObject(preferences.Select(p => new JProperty(p, call.Arg<int>(p))));
            return Ok();
        }

        JToken GetCustomerPreference(Call call)
        {
            var account = Account(call.CustomerID);
            if (account == null) return Fail("账号未登录");
            return Ok(account["Preference"] ?? new JObject(preferences.Select(p => new JProperty(p, 0))));
        }

        JToken UploadFiles(Call call)
        {
            var bytes = Convert.FromBase64String(call.Arg<string>("file") ?? "");
            if (bytes.Length == 0) return Fail("文件为空");
            string name = call.Arg<string>("name");
            return Ok(new[] { new { FileName = name, FileUrl = Upload(name, bytes) } });
        }

        /// <summary>The CAD conversion is not rebuilt: a DWG's DXF is answered beside it.</summary>
        JToken IdentifyLayoutDwgToDxf(Call call)
        {
            string url = call.Arg<string>("url") ?? "";
            if (!url.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase)) return Fail("只支持 DWG 文件");
            return Ok(url.Substring(0, url.Length - 4) + ".dxf");
        }

        JToken UpdateIndentityAddressDetail(Call call) => SetAccountText(call, "Address", call.Arg<string>("address"), "请填写地址");

        JToken UpdateIndentityName(Call call) => SetAccountText(call, "Name", call.Arg<string>("name"), "请填写名称");

        JToken SetAccountText(Call call, string field, string value, string emptyMessage)
        {
            var account = Account(call.CustomerID);
            if (account == null) return Fail("账号未登录");
            if (string.IsNullOrWhiteSpace(value)) return Fail(emptyMessage);
            account[field] = value;
            return Ok();
        }

        JToken GenerateKrPanoNavUrlService(Call call)
        {
            var images = call.Arg<string[]>("PanoramaImageGUIDs") ?? new string[0];
            if (images.Length == 0) return Fail("没有全景图");
            return Ok(Url + "files/krpano/" + call.Arg<string>("SolutionGUID") + "/tour.html?scenes=" + string.Join(",", images));
        }

        JToken GetProductSalePriceDetailsToService(Call call)
        {
            var ids = call.Arg<int[]>("ProductPriceIDs") ?? new int[0];
            if (ids.Length == 0) return Fail("没有价格");
            return Ok(Table("prices").Where(p => ids.Contains((int)p["ProductPriceID"])));
        }

        JToken uploadAppDiagnosisToService(Call call)
        {
            var diagnosis = (JObject)call.Args.DeepClone();
            List("diagnoses").Add(diagnosis);
            return Ok();
        }

        JToken SendLogToServer(Call call)
        {
            List("logs").Add(call.Args.DeepClone());
            return Ok();
        }
    }
}

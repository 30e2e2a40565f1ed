// Stand-in for the back-end's design solutions: the store, company and factory ones, each
// customer's own, those awaiting audit; details, favourites, deletion, clients, panorama links,
// and each solution's house JSON file (served under /files/solutions/).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Server
{
    public partial class BackEnd
    {
        /// <summary>House JSON files saved by the program, by solution GUID.</summary>
        public readonly Dictionary<string, string> HouseFiles = new Dictionary<string, string>();

        JObject Solution(string guid) => Table("solutions").OfType<JObject>().FirstOrDefault(s => (string)s["GUID"] == guid);

        /// <summary>A field of the solution, or the default of data/config.json's SolutionDefaults.</summary>
        JToken Field(JObject s, string name) => s[name] ?? Data["config"]["SolutionDefaults"][name];

        /// <summary>The solution's gallery; the default one gets image GUIDs made from the solution's ID.</summary>
        IEnumerable<JToken> Images(JObject s) => s["Images"] ?? Field(s, "Images").Select((image, k) =>
        {
            var copy = (JObject)image.DeepClone();
            copy["GUID"] = string.Format("{0:D8}-0000-4000-8000-{1:D12}", (int)s["ID"], k + 1);
            return (JToken)copy;
        });

        object Summary(JObject s) => new
        {
            SolutionID = (int)s["ID"],
            SolutionGUID = (string)s["GUID"],
            SolutionName = (string)s["Name"],
            FactorySolutionName = (string)s["Name"] + "(硬装)",
            SmallImageFullName = Url + (string)Field(s, "SmallImage"),
            CreatedOn = (string)s["UpdatedOn"],
            UpdatedOn = (string)s["UpdatedOn"],
            TimeRemaining = (int)s["TimeRemaining"],
            SolutionRangeType = (int)s["SolutionRangeType"],
            ProviderVersion = (int)Field(s, "ProviderVersion"),
            FurnitureAmount = (double?)s["FurnitureAmount"],
            CorssedFurnitureAmount = (double?)s["CorssedFurnitureAmount"],
        };

        JToken Page(IEnumerable<JObject> found, string keyword, int pageIndex, int pageSize)
        {
            if (pageSize <= 0 || pageIndex <= 0) return Fail("分页参数错误");
            var all = found.Where(s => string.IsNullOrEmpty(keyword) || ((string)s["Name"]).Contains(keyword))
                .OrderByDescending(s => (string)s["UpdatedOn"]).ToList();
            return Ok(new { RecordCount = all.Count, Solutions = all.Skip((pageIndex - 1) * pageSize).Take(pageSize).Select(Summary) });
        }

        /// <summary>The customer's own (IsListCustomerAllSolutions), or the published ones of the authority types asked.</summary>
        JToken GetHouseLayoutSolutionsService(Call call)
        {
            int customer = call.Arg<int>("LoginCustomerID");
            var authorities = call.Arg<int[]>("SolutionAuthorityTypes") ?? new int[0];
            var statuses = call.Arg<int[]>("Status") ?? new int[0];
            var found = Table("solutions").OfType<JObject>().Where(s => !(bool)s["AwaitingAudit"] && statuses.Contains((int)s["Status"])
                && (call.Arg<bool>("IsListCustomerAllSolutions")
                    ? (int)s["OwnerCustomerID"] == customer
                    : (int)s["OwnerCustomerID"] == 0 && authorities.Contains((int)s["AuthorityType"]) && (!call.Arg<bool>("GetDisplayToFactory") || (bool)s["DisplayToFactory"]))
                && (!call.Arg<bool>("IsOlnyCustomerFavorite") || s["FavouriteBy"].Values<int>().Contains(customer)));
            return Page(found, call.Arg<string>("SolutionName"), call.Arg<int>("PageIndex"), call.Arg<int>("PageSize"));
        }

        JToken GetHouseAuditingService(Call call) =>
            Page(Table("solutions").OfType<JObject>().Where(s => (bool)s["AwaitingAudit"]), call.Arg<string>("keyword"), call.Arg<int>("pageIndex"), call.Arg<int>("pageSize"));

        JToken GetHouseLayoutSolutionDetailsService(Call call)
        {
            var s = Solution(call.Arg<string>("solutionGUID"));
            if (s == null) return Fail("方案不存在");
            var customer = Account(call.Arg<int>("customerID"));
            return Ok(new
            {
                ID = (int)s["ID"],
                GUID = (string)s["GUID"],
                Name = (string)s["Name"],
                FactorySolutionName = (string)s["Name"] + "(硬装)",
                JsonUrl = Url + "files/solutions/" + (string)s["GUID"] + ".json",
                SolutionUserGUID = (string)customer?["GUID"],
                IsCustomerFavourite = s["FavouriteBy"].Values<int>().Contains(call.Arg<int>("customerID")),
                TimeRemaining = (int)s["TimeRemaining"],
                Authority = (int)s["OwnerCustomerID"] == 0 ? 1 : 0,
                Products = Field(s, "Products").Values<int>().Select(Product).Where(p => p != null).Select(p => new
                {
                    ProductID = (int)p["ID"],
                    Product = new
                    {
                        ID = (int)p["ID"],
                        Name = (string)p["Name"],
                        BrandName = (string)p["BrandName"],
                        CategoryID = (int)p["CategoryID"],
                        ProductCompanyID = (int)p["BrandID"],
                        SmallImageURL = Url + (string)p["MiddleImageURL"],
                        DefaultFinallyPrice = (double)p["DefaultFinallyPrice"],
                    },
                }),
                Images = Images(s).OrderByDescending(i => (bool)i["IsMainImage"]).Select(i => new
                {
                    GUID = (string)i["GUID"],
                    ImageURL = Url + (string)i["ImageURL"],
                    SmallImageURL = i["SmallImageURL"] == null ? null : Url + (string)i["SmallImageURL"],
                    Type = (int)i["Type"],
                    IsMainImage = (bool)i["IsMainImage"],
                    RenderLightPackage = (int)i["RenderLightPackage"],
                    CloudRenderID = (int?)i["CloudRenderID"] ?? 0,
                }),
                SolutionArea = Field(s, "SolutionArea"),
                SummaryItem = Field(s, "SummaryItem"),
            });
        }

        JToken DeleteHouseLayoutSolutionService(Call call)
        {
            var s = Solution(call.Arg<string>("solutionGUID"));
            if (s == null) return Fail("方案不存在");
            if ((int)s["OwnerCustomerID"] != call.CustomerID || call.CustomerID == 0) return Fail("只能删除自己的方案");
            s.Remove();
            return Ok();
        }

        JToken SetSolutionFavouriteService(Call call)
        {
            var s = Solution(call.Arg<string>("solutionGUID"));
            if (s == null) return Fail("方案不存在");
            if (Account(call.CustomerID) == null) return Fail("账号未登录");
            var favourites = (JArray)s["FavouriteBy"];
            favourites.Where(id => (int)id == call.CustomerID).ToList().ForEach(id => id.Remove());
            if (call.Arg<bool>("isFavourite")) favourites.Add(call.CustomerID);
            return Ok();
        }

        JToken GetCustomerClientsService(Call call)
        {
            int pageSize = call.Arg<int>("pageSize"), pageIndex = call.Arg<int>("pageIndex");
            if (pageSize <= 0 || pageIndex <= 0) return Fail("分页参数错误");
            string name = call.Arg<string>("clientName"), guid = call.Arg<string>("clientGUID");
            var found = Table("clients").Where(c => (int)c["CustomerID"] == call.Arg<int>("customerID")
                && (string.IsNullOrEmpty(name) || ((string)c["Name"]).Contains(name))
                && (string.IsNullOrEmpty(guid) || (string)c["GUID"] == guid)).ToList();
            return Ok(new { RecordCount = found.Count, Items = found.Skip((pageIndex - 1) * pageSize).Take(pageSize) });
        }

        /// <summary>The panorama viewer is not rebuilt: the link is derived from the image.</summary>
        JToken RenderHousePanoramaService(Call call)
        {
            if (string.IsNullOrEmpty(call.Arg<string>("ImageURL"))) return Fail("没有全景图");
            return Ok(Url + "files/pano/" + call.Arg<string>("ImageGUID") + "/index.html");
        }

        /// <summary>
        /// A solution's house JSON: the one last saved (a seed house without images gets the
        /// solution's gallery; a seed's pattern images under files/ get the server's address), or one made from the solution's record.
        /// </summary>
        byte[] HouseFile(string name)
        {
            string guid = name.Substring(0, name.Length - ".json".Length);
            var s = Solution(guid);
            if (HouseFiles.TryGetValue(guid, out var saved))
            {
                var seed = JObject.Parse(saved);
                if (seed["solutionTextures"] == null && s != null) seed["solutionTextures"] = Textures(s);
                foreach (var pattern in seed["roomProSubTexs"] ?? new JArray())
                    if (((string)pattern["GuiZaoNiTuAnImageURL"]).StartsWith("files/")) pattern["GuiZaoNiTuAnImageURL"] = Url + (string)pattern["GuiZaoNiTuAnImageURL"];
                return System.Text.Encoding.UTF8.GetBytes(seed.ToString());
            }
            if (s == null) return null;
            var house = new JObject
            {
                ["id"] = s["ID"],
                ["gUID"] = guid,
                ["name"] = s["Name"],
                ["ProviderVersion"] = Field(s, "ProviderVersion"),
                ["RoomList"] = new JArray(new JObject { ["gUID"] = guid + "-room", ["name"] = "客厅", ["DeleteStatus"] = 0 }),
                ["solutionTextures"] = Textures(s),
            };
            return System.Text.Encoding.UTF8.GetBytes(house.ToString());
        }

        /// <summary>The solution's gallery as the house JSON's images.</summary>
        JArray Textures(JObject s) => new JArray(Images(s).Select(i => new JObject
        {
            ["gUID"] = i["GUID"],
            ["isMainPhoto"] = i["IsMainImage"],
            ["Type"] = i["Type"],
            ["CloudRenderID"] = i["CloudRenderID"] ?? 0,
            ["downLoadUrl"] = Url + (string)i["ImageURL"],
            ["downLoadAllUrl"] = Url + (string)i["ImageURL"],
            ["SmallImageUrl"] = Url + (string)i["SmallImageURL"],
        }));
    
        /// <summary>
        /// Saves the customer's own solution: name, main image, the uploaded files by key (the house
        /// JSON under JsonFileKey); answers their URLs, the solution's user, whether this device is
        /// still bound, and the membership state.
        /// </summary>
        JToken SaveHouseLayoutSolutionService(Call call)
        {
            var account = Account(call.CustomerID);
            if (account == null) return Fail("账号未登录");
            var data = (JObject)call.Args["data"];
            var files = (JObject)call.Args["files"] ?? new JObject();
            var s = Solution((string)data["GUID"]);
            if (s != null && (int)s["OwnerCustomerID"] != call.CustomerID) return Fail("只能保存自己的方案");
            if (s == null)
            {
                s = new JObject
                {
                    ["ID"] = Table("solutions").Max(x => (int)x["ID"]) + 1, ["GUID"] = data["GUID"], ["OwnerCustomerID"] = call.CustomerID,
                    ["AuthorityType"] = 0, ["Status"] = 3, ["AwaitingAudit"] = false, ["DisplayToFactory"] = false,
                    ["TimeRemaining"] = 30, ["SolutionRangeType"] = data["SolutionRangeType"], ["FavouriteBy"] = new JArray(),
                };
                Table("solutions").Add(s);
            }
            s["Name"] = data["Name"];
            s["UpdatedOn"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            var uploaded = files.Properties().Select(f => new { Key = f.Name, Url = Upload(f.Name, Convert.FromBase64String((string)f.Value)) }).ToList();
            var images = Images(s).Select(i => (JObject)i.DeepClone()).ToList();
            var sent = data["Images"].Concat(data["Rooms"].SelectMany(r => r["Images"])).ToList();
            foreach (var image in images)
            {
                var saved = sent.FirstOrDefault(i => (string)i["GUID"] == (string)image["GUID"]);
                if (saved != null) image["IsMainImage"] = saved["IsMainImage"];
            }
            s["Images"] = new JArray(images);
            string jsonKey = (string)data["JsonFileKey"];
            if (!string.IsNullOrEmpty(jsonKey) && files[jsonKey] != null)
                HouseFiles[(string)s["GUID"]] = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String((string)files[jsonKey]));
            JObject solutionUser = null;
            if (data["SolutionUser"] is JObject client && client.HasValues)
            {
                client["ID"] = Table("clients").Max(c => (int)c["ID"]) + 1;
                client["CustomerID"] = call.CustomerID;
                Table("clients").Add(client);
                solutionUser = new JObject { ["GUID"] = client["GUID"], ["SolutionUserID"] = client["ID"] };
            }
            return Ok(new
            {
                IsYZAppMemberShipExpired = (bool)LoginData(account)["IsYZAppMemberShipExpired"],
                isBindCurDevice = account["Devices"].Any(d => (string)d["DeviceID"] == call.DeviceID),
                SolutionUser = solutionUser,
                UploadedFileUrls = uploaded,
            });
        }
    
        /// <summary>Shares the customer's saved solution; one not saved yet (or another's) is refused.</summary>
        JToken ShareHouseLayoutSolutionService(Call call)
        {
            var s = Solution(call.Arg<string>("solutionGUID"));
            if (s == null) return Fail("请先保存方案");
            if ((int)s["OwnerCustomerID"] != call.CustomerID) return Fail("只能分享自己的方案");
            s["Shared"] = true;
            return Ok(new { });
        }

        /// <summary>Stores the adjusted big and small JPGs as the image's new files.</summary>
        JToken UpdateImageWithFilterService(Call call)
        {
            var s = Solution(call.Arg<string>("houseGUID"));
            if (s == null) return Fail("方案不存在");
            var images = Images(s).Select(i => (JObject)i.DeepClone()).ToList();
            var image = images.FirstOrDefault(i => (string)i["GUID"] == call.Arg<string>("imageID"));
            var files = call.Arg<string[]>("files") ?? new string[0];
            if (image == null) return Fail("图片不存在");
            if (files.Length < 2) return Fail("缺少图片文件");
            string big = Upload(call.Arg<string>("bigImageName"), Convert.FromBase64String(files[0]));
            string small = Upload(call.Arg<string>("smallImageName"), Convert.FromBase64String(files[1]));
            image["ImageURL"] = big.Substring(Url.Length);
            image["SmallImageURL"] = small.Substring(Url.Length);
            s["Images"] = new JArray(images);
            return Ok(new { ImageURL = big, SmallImageURL = small });
        }

        /// <summary>The render tasks' exported (original) images.</summary>
        JToken RenderStatusService(Call call)
        {
            var ids = call.Arg<int[]>("cloudRenderIDs") ?? new int[0];
            var renders = ids.Select(id => Data["config"]["Renders"].FirstOrDefault(r => (int)r["CloudRenderID"] == id)).ToList();
            if (renders.Count == 0 || renders.Any(r => r == null)) return Fail("渲染任务不存在");
            return Ok(renders.Select(r => new
            {
                CloudRenderID = (int)r["CloudRenderID"],
                ExportImageUrl = Url + (string)r["ExportImageUrl"],
                ExportSmallImageUrl = Url + (string)r["ExportSmallImageUrl"],
            }));
        }
    }
}

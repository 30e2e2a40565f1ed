// Stand-in for the back-end's product catalogue: summaries with paging, filtering and ordering,
// details by ID with the model file and prices (for the design also its sort, size, top view and texture),
// feedback, clearing a customer's own series, buy links.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Server
{
    public partial class BackEnd
    {
        JObject Product(int id) => Table("products").OfType<JObject>().FirstOrDefault(p => (int)p["ID"] == id);

        object Summary(JToken p) => new
        {
            ID = (int)p["ID"],
            Name = (string)p["Name"],
            BrandName = (string)p["BrandName"],
            SeriesID = (int)p["SeriesID"],
            SeriesName = (string)p["SeriesName"],
            DefaultFinallyPrice = (double)p["DefaultFinallyPrice"],
            MiddleImageURL = Url + (string)p["MiddleImageURL"],
        };

        /// <summary>Hot products, or the customer's own; ordered by price (1) or date (2); one page.</summary>
        JToken GetProductSummariesService(Call call)
        {
            int pageSize = call.Arg<int>("PageSize"), pageIndex = call.Arg<int>("PageIndex");
            if (pageSize <= 0 || pageIndex <= 0) return Fail("分页参数错误");
            var found = Table("products").Where(p => call.Arg<bool>("IsHotSale") ? (bool)p["IsHotSale"] : (int)p["CustomerID"] == call.Arg<int>("CustomerID"));
            found = call.Arg<int>("OrderByType") == 1 ? found.OrderBy(p => (double)p["DefaultFinallyPrice"]) : found.OrderBy(p => (string)p["CreatedOn"]);
            if (call.Arg<bool>("IsDescending")) found = found.Reverse();
            var all = found.ToList();
            return Ok(new { RecordCount = all.Count, Products = all.Skip((pageIndex - 1) * pageSize).Take(pageSize).Select(Summary) });
        }

        JToken GetProductDetailsService(Call call)
        {
            var ids = call.Arg<string[]>("ProductIDs") ?? new string[0];
            return Ok(new
            {
                Products = ids.Select(id => int.TryParse(id, out var n) ? Product(n) : null).Where(p => p != null).Select(p => new
                {
                    ID = (int)p["ID"],
                    Name = (string)p["Name"],
                    BrandName = (string)p["BrandName"],
                    SeriesName = (string)p["SeriesName"],
                    CategoryID = (int)p["CategoryID"],
                    CompanyAccountManagePhone = (string)p["CompanyAccountManagePhone"],
                    ImageURL = Url + (string)p["ImageURL"],
                    DefaultFinallyPrice = (double)p["DefaultFinallyPrice"],
                    DefaultPriceID = (int?)p["DefaultPriceID"] ?? 0,
                    ProductCompanyID = (int)p["BrandID"],
                    Prices = Table("prices").Where(x => (int)x["ProductID"] == (int)p["ID"]).Select(Price),
                    Models = p["ModelID"] == null ? new object[] { new { ID = (string)p["ID"], U3DFileUrl = Url + (string)p["Model"], Textures = new object[0] } }
                        : Models(p).Select(m => (object)new { ID = (string)m["ModelID"], U3DFileUrl = Url + (string)m["Model"],
                            Textures = Makeups(m).Select(t => new { ID = (int)t["TextureID"], ModelID = (int)m["ModelID"] }) }).ToArray(),
                    PriceDetails = p["PriceDetails"] ?? new JArray(),
                    PriceOptions = p["PriceOptions"] ?? new JArray(),
                    PriceOptionDetails = (p["PriceOptionDetails"] ?? new JArray()).Select(OptionDetail),
                    proSort = (int?)p["proSort"] ?? 0,
                    isMiniVersion = (bool?)p["isMiniVersion"] ?? false,
                    ModelList = ModelList(p),
                }),
            });
        }

        /// <summary>A price of a product as the details give it (its ID, sale price, unit and specification).</summary>
        static JObject Price(JToken x)
        {
            var price = (JObject)x.DeepClone();
            price["ID"] = x["ProductPriceID"];
            price["FinallyPrice"] = x["SalePrice"];
            return price;
        }

        /// <summary>A price option's value as the details give it: its image with the server's address.</summary>
        JObject OptionDetail(JToken x)
        {
            var detail = (JObject)x.DeepClone();
            if (!string.IsNullOrEmpty((string)x["TitleImageURL"])) detail["TitleImageURL"] = Url + (string)x["TitleImageURL"];
            return detail;
        }

        /// <summary>For the design: the product's models (size "L_W_H" in mm, top view, model file, its makeups), if it has any.</summary>
        object[] ModelList(JToken p) => Models(p).Select(m =>
        {
            var size = ((string)m["Size"]).Split('_').Select(float.Parse).ToArray();
            return (object)new
            {
                ID = (string)m["ModelID"], Length = size[0], Weight = size[1], Height = size[2],
                PlanformUrl = Url + (string)m["TopView"], U3DFileUrl = Url + (string)m["Model"],
                PlanformSize = Bundle(m, "Texture2D").Length, U3DFileSize = Bundle(m, "GameObject").Length,
                ModelMakeUPList = Makeups(m).Select(t => new { ID = (string)t["TextureID"], ImageURL = Url + (string)t["Texture"] }),
            };
        }).ToArray();

        /// <summary>A design product's models: its own (the product's ModelID, Name, Model, Size, TopView, Parts, TextureID, Texture, Makeups),
        /// then its OtherModels, each with the same fields.</summary>
        static IEnumerable<JToken> Models(JToken p) => p["ModelID"] == null ? new JToken[0] : new[] { p }.Concat(p["OtherModels"] ?? new JArray());

        /// <summary>A model's makeups: its texture (TextureID, Texture), then its further Makeups, each with the same fields.</summary>
        static IEnumerable<JToken> Makeups(JToken m) => new[] { m }.Concat(m["Makeups"] ?? new JArray());

        /// <summary>A child product's parent (the product with its price options), or the product itself.</summary>
        JToken GetProductParentService(Call call)
        {
            var product = Product(call.Arg<int>("productID"));
            if (product == null) return Fail("产品不存在");
            return Ok(new { ParentProductID = (int?)product["ParentProductID"] ?? (int)product["ID"] });
        }

        /// <summary>Whether the customer has the product among the favourites (FavouriteBy).</summary>
        JToken GetProductFavouriteService(Call call)
        {
            var product = Product(call.Arg<int>("productID"));
            if (product == null) return Fail("产品不存在");
            return Ok(product["FavouriteBy"] is JArray by && by.Values<int>().Contains(call.CustomerID));
        }

        JToken SetProductFavouriteService(Call call)
        {
            var product = Product(call.Arg<int>("productID"));
            if (product == null) return Fail("产品不存在");
            if (!(product["FavouriteBy"] is JArray by)) product["FavouriteBy"] = by = new JArray();
            by.Where(c => (int)c == call.CustomerID).ToList().ForEach(c => c.Remove());
            if (call.Arg<bool>("isFavourite")) by.Add(call.CustomerID);
            return Ok();
        }

        JToken UploadFeedBackService(Call call)
        {
            if (string.IsNullOrWhiteSpace(call.Arg<string>("content")))
                return new JObject { ["ActionResult"] = new JObject { ["Result"] = "Fail", ["Message"] = "反馈内容为空" } };
            List("feedbacks").Add(new JObject { ["CustomerID"] = call.CustomerID, ["Content"] = call.Args["content"], ["Type"] = call.Args["type"] });
            return new JObject { ["ActionResult"] = new JObject { ["Result"] = "Success" } };
        }

        JToken GetAllCustomerProduceBySeriesIDsService(Call call)
        {
            var series = call.Arg<int[]>("seriesIDs") ?? new int[0];
            var found = Table("products").Where(p => (int)p["CustomerID"] == call.Arg<int>("customerID") && series.Contains((int)p["SeriesID"])).ToList();
            return Ok(new { RecordCount = found.Count, Products = found.Select(Summary) });
        }

        JToken DeleteCustomerSeriesAndProductService(Call call)
        {
            if (call.Arg<int>("customerID") != call.CustomerID || call.CustomerID == 0) return Fail("只能清空自己的产品");
            var series = call.Arg<int[]>("seriesIDs") ?? new int[0];
            var found = Table("products").Where(p => (int)p["CustomerID"] == call.CustomerID && series.Contains((int)p["SeriesID"])).ToList();
            if (found.Count == 0) return Fail("没有可删除的产品");
            found.ForEach(p => p.Remove());
            return Ok();
        }

        JToken GetLittleAppUrlService(Call call)
        {
            var product = Product(call.Arg<int>("productID"));
            if (product == null) return Fail("产品不存在");
            int count = call.Arg<int>("buyNum");
            if (count < 1) return Fail("购买数量至少为 1");
            return Ok(new { ProductName = (string)product["Name"], BuyNum = count, Url = Url + "files/littleapp/buy.html?productID=" + (int)product["ID"] + "&count=" + count });
        }
    }
}

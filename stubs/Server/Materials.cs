// Stand-in for the back-end's material library: materials paged by category, type (0: all) and
// search text, with the caller's favourites (favourite type 7 is a material).
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Server
{
    public partial class BackEnd
    {
        JToken GetMaterialsService(Call call)
        {
            int pageSize = call.Arg<int>("pageSize"), pageIndex = call.Arg<int>("pageIndex"), type = call.Arg<int>("type");
            if (pageSize <= 0 || pageIndex <= 0) return Fail("分页参数错误");
            string search = call.Arg<string>("searchChar");
            var found = Table("materials").Where(m => (int)m["CategoryID"] == call.Arg<int>("categoryID") && (type == 0 || (int)m["Type"] == type)
                && (string.IsNullOrEmpty(search) || ((string)m["Name"]).Contains(search))).ToList();
            return Ok(new
            {
                RecordCount = found.Count,
                Materials = found.Skip((pageIndex - 1) * pageSize).Take(pageSize).Select(m => new
                {
                    ID = (int)m["ID"], Name = (string)m["Name"], CompanyID = (int)m["CompanyID"],
                    DisplayImageUrl = Url + (string)m["DisplayImageUrl"], DisplayBigImageUrl = Url + (string)m["DisplayBigImageUrl"],
                    IsCustomerFavorite = List("favourites").Any(f => (int)f["CustomerID"] == call.CustomerID && (int)f["Type"] == 7 && (int)f["TargetID"] == (int)m["ID"]),
                }),
            });
        }

        JToken AddFavoriteService(Call call)
        {
            if (call.CustomerID == 0 || call.Arg<int>("customerID") != call.CustomerID) return Fail("请先登录");
            int type = call.Arg<int>("favoriteType"), target = call.Arg<int>("targetID");
            if (!List("favourites").Any(f => (int)f["CustomerID"] == call.CustomerID && (int)f["Type"] == type && (int)f["TargetID"] == target))
                List("favourites").Add(new JObject { ["CustomerID"] = call.CustomerID, ["Type"] = type, ["TargetID"] = target });
            return Ok();
        }
    }
}

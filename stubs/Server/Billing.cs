// Stand-in for the billing service: fee offers from the data, orders with a QR image and status
// URLs to poll. Every order stays unpaid; only an in-process call (a test's) marks one paid.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Server
{
    public partial class BackEnd
    {
        JToken GetFeeConfsService(Call call)
        {
            if (Account(call.CustomerID) == null) return Fail("账号未登录");
            return Ok(Data["config"]["FeeConfs"].Select(f => new
            {
                ID = (int)f["ID"],
                Title = (string)f["Title"],
                TitleImageUrl = Url + (string)f["TitleImage"],
                PeriodType = (int)f["PeriodType"],
                Price = (double)f["Price"],
            }));
        }

        JToken MemberShipQCUrlService(Call call)
        {
            var account = Account(call.CustomerID);
            if (account == null) return Fail("账号未登录");
            var fee = Data["config"]["FeeConfs"].FirstOrDefault(f => (int)f["PeriodType"] == call.Arg<int>("periodType"));
            if (fee == null) return Fail("没有这个会员套餐");
            string orderID = Guid.NewGuid().ToString("N");
            List("orders").Add(new JObject { ["OrderID"] = orderID, ["CustomerID"] = call.CustomerID, ["Months"] = fee["Months"], ["Paid"] = false });
            return Ok(new
            {
                QCUrl = Url + "files/billing/qrcode.png",
                ProcessQueryUrl = Url + "billing/query/" + orderID,
                ProcessManualQueryUrl = Url + "billing/manualquery/" + orderID,
            });
        }

        /// <summary>The status of an order: no result while unpaid (nobody scans the code here), 1 paid (with the new expiry date).</summary>
        JToken OrderStatus(string path)
        {
            var order = List("orders").FirstOrDefault(o => (string)o["OrderID"] == path.Substring(path.LastIndexOf('/') + 1));
            if (order == null)
                return new JObject { ["IsSuccess"] = true, ["JsonResult"] = new JObject { ["Status"] = 5, ["StatusDescription"] = "订单不存在" } };
            if (!(bool)order["Paid"]) return new JObject { ["IsSuccess"] = true };
            var expiry = new JObject { ["MemberShipExpriedOn"] = Account((int)order["CustomerID"])["MemberShipExpriedOn"] };
            return new JObject { ["IsSuccess"] = true, ["JsonResult"] = new JObject { ["Status"] = 1, ["StatusDescription"] = "支付完成", ["TransResult"] = expiry } };
        }

        /// <summary>Marks an order paid and extends its account's membership. Only an in-process caller can.</summary>
        public void MarkOrderPaid(string orderID)
        {
            lock (sync)
            {
                var order = List("orders").First(o => (string)o["OrderID"] == orderID);
                order["Paid"] = true;
                var account = Account((int)order["CustomerID"]);
                var from = DateTime.TryParse((string)account["MemberShipExpriedOn"], out var expiredOn) && expiredOn > DateTime.Now ? expiredOn : DateTime.Today;
                account["MemberShipExpriedOn"] = from.AddMonths((int)order["Months"]).ToString("yyyy-MM-dd");
            }
        }
    }
}

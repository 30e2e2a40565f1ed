/*
 * Each test signs in with account 1001's IdentityType set before boot, opens the products screen
 * from the home panel's single-item button, and checks the screen by UI path: tabs and panel
 * positions, paged hot-selling items, details and buy link, the 3D preview, the contact panel, and
 * clearing the account's series. SignedIn and Items are the only helpers. Every test owns its
 * Session and disposes it through using, so no UI or server state carries over between tests.
 * Identity 4 and the Office identity get different layouts, which several tests compare.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProductTests
{
    /// <summary>
    /// Path prefix of the hot-selling panel. Child names are appended directly, so it must keep its
    /// trailing slash.
    /// </summary>
    const string Hot = "MobileCanvas/HotSellingPanel/";

    /// <summary>
    /// The beforeBoot callback writes IdentityType into account 1001 before the client starts, so
    /// the signed-in profile already carries it. The caller owns the returned Session and must
    /// dispose it.
    /// </summary>
    static Session SignedIn(int identity)
    {
        var s = new Session(beforeBoot: b => b.Server.Account(1001)["IdentityType"] = identity);
        s.SignIn();
        return s;
    }

    /// <summary>
    /// Looks the nodes up again on every call, so calling it after a page change returns the new
    /// page's items rather than a stale array.
    /// </summary>
    static HotSellingItemNode[] Items(Session s) => s.Player.Find(Hot + "ItemTrans").GetComponentsInChildren<HotSellingItemNode>();

    [Fact]
    public void OfficeSeesBothTabsAndOnlyOneIsOn()
    {
        using (var s = SignedIn((int)CustomerIdentity.Office))
        {
            s.Run("click MobileCanvas/PersonHomePanel/singleItemBtn");
            var products = s.Find<ProductsPanel>("MobileCanvas/ProductsPanel");
            Assert.True(products.HotSellingTog.isOn);
            Assert.False(products.SingleItemTog.isOn);
            Assert.True(products.HotSellingPanel.activeSelf);
            // The half-second wait lets the panel slide finish. While the hot-selling tab is on,
            // the single-product panel rests off screen at x 2600.
            s.Run("wait 0.5");
            Assert.Equal(2600f, s.Player.Find("MobileCanvas/ShowSingleProduct").transform.localPosition.x);

            s.Run("click MobileCanvas/ProductsPanel/Tabs/SingleItemTog");
            // The second click on a tab that is already on must leave it on, so exactly one tab
            // stays selected after a repeated click.
            s.Run("click MobileCanvas/ProductsPanel/Tabs/SingleItemTog");
            s.Run("wait 0.5");
            Assert.True(products.SingleItemTog.isOn);
            Assert.False(products.HotSellingTog.isOn);
            Assert.Equal(0f, s.Player.Find("MobileCanvas/ShowSingleProduct").transform.localPosition.x);
            // After switching tabs, the hot-selling panel moves to x 2600 and also fades to alpha
            // 0.
            Assert.Equal(2600f, s.Player.Find("MobileCanvas/HotSellingPanel").transform.localPosition.x);
            Assert.Equal(0f, s.Find<CanvasGroup>("MobileCanvas/HotSellingPanel").alpha);
        }
    }

    [Fact]
    public void DesignerSeesOnlyTheirOwnProducts()
    {
        using (var s = SignedIn(4))
        {
            s.Run("click MobileCanvas/PersonHomePanel/singleItemBtn");
            var products = s.Find<ProductsPanel>("MobileCanvas/ProductsPanel");
            // Unlike the Office identity, identity 4 gets neither the tab strip nor a hot-selling
            // panel, only its own product list.
            Assert.Null(s.Player.Find("MobileCanvas/ProductsPanel/Tabs"));
            Assert.Null(s.Player.Find("MobileCanvas/HotSellingPanel"));
            var own = s.Player.Find("MobileCanvas/ShowSingleProduct/ItemTrans").GetComponentsInChildren<HotSellingItemNode>();
            Assert.Equal(new[] { "定制床头柜", "定制衣柜", "定制书柜" }, own.Select(n => n.NameText.text).ToArray());

            // A second press of the home button closes the single-product panel instead of
            // reopening it.
            s.Run("click MobileCanvas/PersonHomePanel/singleItemBtn");
            Assert.Null(s.Player.Find("MobileCanvas/ShowSingleProduct"));
        }
    }

    [Fact]
    public void HotSellingPagesShowsDetailsAndBuys()
    {
        using (var s = SignedIn((int)CustomerIdentity.Office))
        {
            s.Run("click MobileCanvas/PersonHomePanel/singleItemBtn");
            var page1 = Items(s);
            // Five products split as four on the first page and one on the second, which gives the
            // page text 1/2.
            Assert.Equal(4, page1.Length);
            Assert.Equal("实木双人床", page1[0].NameText.text);
            Assert.Equal("¥4299.50", page1[3].PriceText.text);
            // A texture width of 400 shows that the downloaded picture, not a placeholder, was
            // applied to the item.
            Assert.Equal(400, page1[1].image.texture.width);
            Assert.Equal("1/2", s.Text(Hot + "pageController/PageText"));

            s.Run("click " + Hot + "pageController/NextBtn");
            Assert.Equal(new[] { "云朵沙发" }, Items(s).Select(n => n.NameText.text).ToArray());

            // Cloned item nodes share one name, so the click targets the node's button object
            // directly instead of a path.
            s.Player.Do("click", Items(s)[0].DetailBtn.gameObject);
            Assert.Equal("云栖家居", s.Text("MobileCanvas/SingleDetailItem/BrandText"));
            Assert.Equal("¥3599.00", s.Text("MobileCanvas/SingleDetailItem/PriceText"));

            s.Player.Do("click", Items(s)[0].BuyBtn.gameObject);
            Assert.Equal("1", s.Text("MobileCanvas/ShowLittleAppPanel/BuyNumText"));
            Assert.Equal("云朵沙发", s.Text("MobileCanvas/ShowLittleAppPanel/ProductNameText"));
            // A freshly opened buy panel starts at count 1, and the link carries the same product
            // ID and count.
            Assert.EndsWith("buy.html?productID=1&count=1", s.Text("MobileCanvas/ShowLittleAppPanel/LinkText"));
        }
    }

    [Fact]
    public void PreviewFromTheDetailFetchesStoresAndDownloadsTheModel()
    {
        using (var s = SignedIn(4))
        {
            s.Run("click MobileCanvas/PersonHomePanel/singleItemBtn");
            // The path matches the first cloned item, which is the first of this account's
            // products.
            s.Run("click MobileCanvas/ShowSingleProduct/ItemTrans/ItemPrefab(Clone)/DetailBtn");
            s.Run("click MobileCanvas/SingleDetailItem/Show3DBtn");
            var preview = s.Find<ProductShow3DPanel>("MobileCanvas/ProductShow3DPanel");
            Assert.Equal("[喜云定制]定制床头柜", preview.TitleText.text);
            // Opening the preview stores the product under its ID in PCDatabase and saves the
            // model file at the path ReturnChoosePath builds from the URL and that ID.
            Assert.True(PCDatabase.allProductsDataDic.ContainsKey("9"));
            var model = ShareMethods.ReturnChoosePath(s.Server.Url + "files/models/sofa.u3d", "9");
            Assert.Equal(20000, new FileInfo(model).Length);
            s.Run("wait 0.5");
            Assert.True(preview.CameraImage.activeSelf);

            // Cancel destroys the preview panel and also switches off its camera controller and
            // loading image, which outlive the panel object.
            s.Run("click MobileCanvas/ProductShow3DPanel/CancelBtn");
            Assert.Null(s.Player.Find("MobileCanvas/ProductShow3DPanel"));
            Assert.False(preview.CamCtl.gameObject.activeSelf);
            Assert.False(preview.LoadingImage.activeSelf);
        }
    }

    [Fact]
    public void ContactShowsTheAccountManagerOrSendsFeedback()
    {
        using (var s = SignedIn(4))
        {
            // OpenPanel takes a brand, a product name and a product ID. Settle runs frames until
            // the server replies fill the phone view.
            ProductContactPanel.Instance.OpenPanel("云栖家居", "云朵沙发", 1);
            s.Settle();
            var contact = ProductContactPanel.Instance;
            Assert.Equal("云朵系列", contact.phoneViewSeriesNameText.text);
            Assert.Equal("沙发", contact.phoneViewCategoryNameText.text);
            Assert.Equal("13500000001", contact.phoneViewPhoneNameText.text);
            s.Player.Do("click", contact.CopyBtn.gameObject);
            Assert.Equal("13500000001", GUIUtility.systemCopyBuffer);
            // For this product the category text comes back empty rather than keeping the previous
            // product's value, so reopening resets every field.
            contact.OpenPanel("喜云建材", "实木餐桌", 110);
            s.Settle();
            Assert.Equal("实木餐桌", contact.phoneViewProductNameText.text);
            Assert.Equal("", contact.phoneViewCategoryNameText.text);

            // curLanguageStr is static and shared across tests, so the finally block restores the
            // Chinese setting even if an assertion fails.
            CSencesController.curLanguageStr = "en";
            try
            {
                contact.OpenPanel("云栖家居", "云朵沙发", 1);
                Assert.Equal("13800000000", contact.PhoneNumberField.text);
                s.Player.Do("type", contact.PhoneNumberField.gameObject, "123");
                // A three-digit number only raises the tip. Because Single() finds exactly one
                // feedback below, the confirm clicked with that invalid number sent nothing.
                Assert.Contains("Tip: 请输入正确的手机号", s.Output);
                s.Player.Do("click", contact.ConfirmBtn.gameObject);
                s.Player.Do("type", contact.PhoneNumberField.gameObject, "13600000006");
                s.Player.Do("click", contact.ConfirmBtn.gameObject);
                // Feedback content joins the phone, product ID, product name and brand with '#'.
                Assert.Equal("13600000006#1#云朵沙发#云栖家居", (string)s.Server.Data["feedbacks"].Single()["Content"]);
                Assert.Equal(201, (int)s.Server.Data["feedbacks"].Single()["Type"]);
                Assert.False(contact.gameObject.activeSelf);
            }
            finally { CSencesController.curLanguageStr = "zh-hans"; }
        }
    }

    [Fact]
    public void ClearingTheOwnSeriesDeletesTheirProductsAndRefreshesTheList()
    {
        using (var s = SignedIn(4))
        {
            s.Run("click MobileCanvas/PersonHomePanel/singleItemBtn");
            s.Run("click MobileCanvas/ShowSingleProduct/ClearBtn");
            var panel = s.Find<DeleteSeriesProductPanel>("MobileCanvas/DeleteSeriesProductPanel");
            Assert.Equal("喜云定制", panel.TitleText.text);
            // Maps each series row's label to the number of products in its grid, so both the
            // series names and their sizes are checked.
            var series = panel.Content.Cast<Transform>().ToDictionary(t => t.GetComponentInChildren<Text>().text, t => t.GetComponentInChildren<GridLayoutGroup>().transform.childCount);
            Assert.Equal(new Dictionary<string, int> { { "书房系列", 1 }, { "卧室系列", 2 } }, series);

            // Clear-all first asks for confirmation in the global alert. Nothing is deleted until
            // its confirm button is pressed.
            s.Run("click MobileCanvas/DeleteSeriesProductPanel/ClearAllBtn");
            Assert.Contains("该品牌下的所有系列和产品", s.Text("MobileCanvas/GlobalAlterPanel/ContentText"));
            s.Run("click MobileCanvas/GlobalAlterPanel/ConfirmBtn");
            Assert.DoesNotContain(s.Server.Table("products"), p => (int)p["CustomerID"] == 1001);
            Assert.Null(s.Player.Find("MobileCanvas/DeleteSeriesProductPanel"));
            // Confirming closes the panel and reloads the list, so the record count drops to 0 and
            // no item nodes remain.
            Assert.Equal("0", s.Text("MobileCanvas/ShowSingleProduct/RecordText"));
            Assert.Empty(s.Player.Find("MobileCanvas/ShowSingleProduct/ItemTrans").GetComponentsInChildren<HotSellingItemNode>());
        }
    }
}

/*
 * Covers the solution screens after sign-in. These are the store's pages and tabs, the user's own
 * list with search and trial labels, and the audit list. They also include the details panel's
 * product cards, gallery, favourite and delete, and the pop-up shown to non-members. SignedIn
 * returns a session already past sign-in; StoreItems and MyItems read the item nodes under a
 * list's parent; OpenMine clicks one of the user's items by name and returns the details panel.
 * Several tests edit the server's tables before opening a screen, so the screen must show the
 * edited data. The phone 13900000002 is an account without membership that has trial solutions.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SolutionTests
{
    /// <summary>
    /// Each prefix ends in a slash so child names can be appended; Find on a prefix alone checks
    /// whether that panel is present.
    /// </summary>
    const string Store = "MobileCanvas/SolutionStorePanel/";
    const string Mine = "MobileCanvas/PersonHomePanel/personSolutionGameObject/";
    const string Details = "MobileCanvas/ViewSolutionsDetailsPanel/";

    /// <summary>
    /// The caller owns the returned session and must dispose it; every test does so with a using
    /// block.
    /// </summary>
    static Session SignedIn(string phone = "13800000000")
    {
        var s = new Session();
        s.SignIn(phone);
        return s;
    }

    static SolutionStoreItemNode[] StoreItems(Session s, string panel = Store) =>
        s.Player.Find(panel + "SolutionsParent").GetComponentsInChildren<SolutionStoreItemNode>();

    static SolutionButtonNode[] MyItems(Session s) =>
        s.Player.Find(Mine + "solutionParent").GetComponentsInChildren<SolutionButtonNode>();

    static ViewSolutionsDetailsPanel OpenMine(Session s, string name)
    {
        // Single throws unless exactly one item carries the name. The click targets the item's
        // GameObject directly, not a path.
        s.Player.Do("click", MyItems(s).Single(n => n.nameText.text == name).gameObject);
        return s.Find<ViewSolutionsDetailsPanel>(Details);
    }

    [Fact]
    public void StorePagesSwitchesTabsAndOpensDetails()
    {
        using (var s = SignedIn())
        {
            s.Run("click MobileCanvas/PersonHomePanel/SolutionStoreBtn");
            // 15 items on page 1 and 2 on page 2, shown as "1/2", means 17 solutions in this tab;
            // the default account is a member, so there is no VIP button.
            Assert.Equal(15, StoreItems(s).Length);
            Assert.Equal("1/2", s.Text(Store + "pageController/PageText"));
            Assert.Null(s.Player.Find(Store + "GetVIPBtn"));
            s.Run("click " + Store + "pageController/NextBtn");
            Assert.Equal(2, StoreItems(s).Length);

            s.Run("toggle " + Store + "FacTog");
            // The FacTog tab replaces the list with three company solutions; names are sorted
            // because the display order is not asserted.
            Assert.Equal(new[] { "公司方案1", "公司方案2", "公司方案3" }, StoreItems(s).Select(n => n.name.text).OrderBy(n => n).ToArray());
            Assert.Equal("测试公司", s.Text(Store + "FacTogText"));

            var first = StoreItems(s)[0];
            // Opening the first card must show the same name in the details panel.
            s.Player.Do("click", first.clickBtn.gameObject);
            Assert.Equal(first.name.text, s.Text(Details + "NameText"));
        }
    }

    [Fact]
    public void NonMemberSeesTheVipButtonAndASlowReplyIsAlerted()
    {
        using (var s = SignedIn("13900000002"))
        {
            s.Run("click MobileCanvas/PersonHomePanel/SolutionStoreBtn");
            s.Run("click " + Store + "GetVIPBtn");
            Assert.Equal("喜云合作微信", s.Text("MobileCanvas/ShowCyleLixQRPanel/TitleText"));

            // With the server disposed, the tab switch gets no reply. The loading image shows at
            // once, and the patience tip must appear within 10.5 seconds of waiting.
            s.Server.Dispose();
            s.Run("toggle " + Store + "FacTog");
            Assert.True(s.Player.Find(Store + "tipImage").activeSelf);
            s.Run("wait 10.5");
            Assert.Contains("Tip: 资源加载中,请耐心等待...", s.Output);
        }
    }

    [Fact]
    public void MySolutionsPageSearchAndShowTrials()
    {
        using (var s = SignedIn())
        {
            // Ten items are visible on page 1 of 2 and none shows a trial countdown. The search
            // matches by substring: "我的方案1" also finds 10, 11 and 12.
            Assert.Equal(10, MyItems(s).Count(n => n.gameObject.activeSelf));
            Assert.Equal("1/2", s.Text(Mine + "pageController/PageText"));
            Assert.All(MyItems(s), n => Assert.False(n.TimeRemaingObj.activeSelf));
            s.Run("type " + Mine + "mInput 我的方案1");
            Assert.Equal(new[] { "我的方案1", "我的方案10", "我的方案11", "我的方案12" },
                MyItems(s).Where(n => n.gameObject.activeSelf).Select(n => n.nameText.text).OrderBy(n => n).ToArray());
        }
        // A second session, for the account without membership, checks the trial labels: one
        // solution with 3 days left and one expired.
        using (var s = SignedIn("13900000002"))
        {
            var trials = MyItems(s).Where(n => n.gameObject.activeSelf).ToDictionary(n => n.nameText.text, n => n.TimeRemaingText.text);
            Assert.Equal("体验余3天", trials["体验方案1"]);
            Assert.Equal("体验已过期", trials["体验方案2"]);
        }
    }

    [Fact]
    public void ANewSearchStopsTheThumbnailsOfThePreviousOne()
    {
        using (var s = SignedIn())
        {
            // This thumbnail points at missing.jpg, so that search's image load cannot complete
            // normally.
            s.Server.Table("solutions").Single(x => (string)x["Name"] == "我的方案2")["SmallImage"] = "files/images/missing.jpg";
            // A search whose list is in while its thumbnails still load (the player's commands wait for them), then another.
            var input = s.Find<InputField>(Mine + "mInput");
            // Setting the text and calling onEndEdit by hand, then one Engine.Step, starts the
            // first search without the wait a typed command adds. Its thumbnails are therefore
            // still loading when the second search is typed.
            input.text = "我的方案1";
            input.onEndEdit.Invoke(input.text);
            Engine.Step();
            s.Run("type " + Mine + "mInput 我的方案2");
            // The only visible item must still hold the panel's PicLoad sprite. A thumbnail
            // arriving for the first search must not be written into a node now used by the
            // second.
            Assert.Same(s.Find<PersonSoluionPanel>(Mine).PicLoad, MyItems(s).Single(n => n.gameObject.activeSelf).ImageShow.sprite);
        }
    }

    [Fact]
    public void AuditListFiltersAndOpensSaveAsOnly()
    {
        using (var s = SignedIn())
        {
            const string Audit = "MobileCanvas/HouseAuditPanel/";
            s.Run("click MobileCanvas/PersonHomePanel/HouseAuditBtn");
            // The audit panel uses the same item nodes as the store; four entries before the
            // search and one after searching for "方案3".
            Assert.Equal(4, StoreItems(s, Audit).Length);
            s.Run("type " + Audit + "mKeyInput 方案3");
            s.Run("click " + Audit + "searchBtn");
            var item = StoreItems(s, Audit).Single();
            Assert.Equal("待审核方案3", item.name.text);
            s.Player.Do("click", item.clickBtn.gameObject);
            var details = s.Find<ViewSolutionsDetailsPanel>(Details);
            // Opened from the audit list, the details panel offers only Save As; enter, edit,
            // delete and favourite are hidden.
            Assert.True(details.saveAsBtn.gameObject.activeSelf);
            Assert.All(new Button[] { details.enterBtn, details.EditBtn, details.DeleteBtn, details.favrioutnBtn }, b => Assert.False(b.gameObject.activeSelf));
        }
    }

    [Fact]
    public void DetailsShowProductsAndPageTheGallery()
    {
        using (var s = SignedIn())
        {
            var details = OpenMine(s, "我的方案2");
            // "我的方案2" holds 4 products. The price is rich text with the cents smaller: 899.00
            // shows as ¥899<size=14>.00</size>.
            Assert.Equal("共 4 件", details.ProductNum.text);
            var card = details.parent.GetChild(1);
            Assert.Equal("3/北欧吊灯", card.Find("TitleText").GetComponent<Text>().text);
            Assert.Equal("光年照明", card.Find("BrandText").GetComponent<Text>().text);
            Assert.Equal("¥899<size=14>.00</size>", card.Find("PriceText").GetComponent<Text>().text);

            // The gallery starts on a rendered image with a day lighting package; the enlarged
            // view must show the same 400-pixel-wide texture.
            Assert.Equal("效果图", details.typeText.text);
            Assert.Equal("日景", details.lightPackageTypeText.text);
            Assert.Equal(400, details.solutionImage.texture.width);
            s.Run("click " + Details + "BiggerBtn");
            Assert.Equal(400, s.Find<ChangePhotoBigShowPanel>("MobileCanvas/ChangePhotoBigShowPanel").BigImage.texture.width);

            // For a panorama the lighting label hides. The expected tip shows opening a browser
            // fails here, so a QR panel appears instead, titled with the solution name and holding
            // a 256-wide code.
            s.Run("click " + Details + "rightBtn");
            Assert.Equal("全景图", details.typeText.text);
            Assert.False(details.lightPackageTypeGObj.activeSelf);
            s.Run("click " + Details + "ShowPanoBtn");
            var qr = s.Find<QrCodeManger>("MobileCanvas/QrCodeManger");
            Assert.Equal("我的方案2", qr.TitleText.text);
            Assert.Equal(256, qr.QRImage.texture.width);
            Assert.Contains("Tip: 浏览器打开全景图失败，请扫描二维码查看", s.Output);

            s.Run("click " + Details + "rightBtn");
            // The third gallery item is a video; it plays in the preview panel from a URL ending
            // in files/videos/tour.mp4.
            Assert.Equal("视频", details.typeText.text);
            s.Run("click " + Details + "ShowPanoBtn");
            var video = s.Find<VideoPreviewPanel>("MobileCanvas/VideoPreviewPanel").videoPlayer;
            Assert.True(video.isPlaying);
            Assert.EndsWith("files/videos/tour.mp4", video.url);

            // Gallery images are cached under persistentDataPath/Panorama; exactly room.jpg and
            // tall.png are expected, so the video is not cached there.
            var cached = Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Panorama"), "*", SearchOption.AllDirectories);
            Assert.Equal(new[] { "room.jpg", "tall.png" }, cached.Select(Path.GetFileName).OrderBy(n => n).ToArray());
        }
    }

    [Fact]
    public void AnImageWithoutThumbnailIsLeftOutAndACardOpensOnlyItsOwnProduct()
    {
        using (var s = SignedIn())
        {
            // Copies the default images, gives each a GUID image0, image1 and so on, and strips
            // SmallImageURL from the third. A PageCount of 2 then shows the image without a
            // thumbnail is left out.
            var images = new JArray(s.Server.Data["config"]["SolutionDefaults"]["Images"].Select((image, k) => new JObject((JObject)image) { ["GUID"] = "image" + k }));
            ((JObject)images[2]).Remove("SmallImageURL");
            s.Server.Table("solutions").Single(x => (string)x["Name"] == "我的方案2")["Images"] = images;
            var details = OpenMine(s, "我的方案2");
            Assert.Equal(2, details.PageCount);
            Assert.Equal("1/云朵沙发", details.parent.GetChild(0).Find("TitleText").GetComponent<Text>().text);

            s.Run("click " + Details + "closeBtn");
            // Product 1 is deleted from the server before "我的方案3" is opened.
            s.Server.Table("products").Single(p => (int)p["ID"] == 1).Remove();
            OpenMine(s, "我的方案3");
            // details is the panel from the first opening, so the same panel object must be
            // reused. The card must still show its own lamp with no fetch-failure tip, so a card
            // loads only its own product.
            s.Player.Do("click", details.parent.GetChild(0).gameObject);
            Assert.Equal("北欧吊灯", s.Text("MobileCanvas/SingleDetailItem/NameText"));
            Assert.DoesNotContain("产品信息获取失败", s.Output);
        }
    }

    [Fact]
    public void FavouriteTogglesOnASecondOpeningAndDeleteRemovesTheSolution()
    {
        using (var s = SignedIn())
        {
            // After opening, closing and opening again, the favourite button must hold exactly one
            // Text, inactive ones included, so reopening adds no second label.
            OpenMine(s, "我的方案2");
            s.Run("click " + Details + "closeBtn");
            var details = OpenMine(s, "我的方案2");
            Assert.Single(details.favrioutnBtn.GetComponentsInChildren<Text>(true));
            var solution = s.Server.Table("solutions").Single(x => (string)x["Name"] == "我的方案2");
            // Each click flips customer 1001 in the server's FavouriteBy array and swaps the image
            // between favrioutSprite and unFavrioutSprite.
            s.Run("click " + Details + "favrioutnBtn");
            Assert.Contains(1001, solution["FavouriteBy"].Select(x => (int)x));
            Assert.Same(details.favrioutSprite, details.FavrioutImage.sprite);
            s.Run("click " + Details + "favrioutnBtn");
            Assert.Empty(solution["FavouriteBy"]);
            Assert.Same(details.unFavrioutSprite, details.FavrioutImage.sprite);

            // Delete asks for confirmation in the global alert. Once confirmed, the row is gone
            // from the server, the details panel is closed and the list no longer shows the name.
            s.Run("click " + Details + "DeleteBtn");
            s.Run("click MobileCanvas/GlobalAlterPanel/ConfirmBtn");
            Assert.DoesNotContain(s.Server.Table("solutions"), x => (string)x["Name"] == "我的方案2");
            Assert.Null(s.Player.Find(Details));
            Assert.DoesNotContain(MyItems(s), n => n.gameObject.activeSelf && n.nameText.text == "我的方案2");
        }
    }

    [Fact]
    public void NonMemberActionsOpenThePopUp()
    {
        using (var s = SignedIn("13900000002"))
        {
            var details = OpenMine(s, "体验方案2");
            Assert.Equal("体验已过期，请升级会员获取操作权限→", details.TimeRemaingText.text);
            // Instance is read once before the clicks, so one pop-up must serve all three blocked
            // actions, each showing a different content.
            var popUp = NoPermissionPanel.Instance;
            s.Run("click " + Details + "EditBtn");
            Assert.True(popUp.TimeOutContent.activeSelf);
            s.Run("click " + Details + "DeleteBtn");
            Assert.True(popUp.UnUseContent.activeSelf);
            s.Run("click " + Details + "saveAsBtn");
            Assert.True(popUp.SolutionFullContent.activeSelf);
            // Enter opens the membership QR panel instead of the design scene, so the scene stays
            // at index 0. The account still owns 2 solutions, which shows Save As created nothing.
            s.Run("click " + Details + "enterBtn");
            Assert.Equal("会员试用", s.Text("MobileCanvas/ShowCyleLixQRPanel/TitleText"));
            Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
            Assert.Equal(2, s.Server.Table("solutions").Count(x => (int)x["OwnerCustomerID"] == 1002));
        }
    }

    [Fact]
    public void MemberEntersOrSavesAsInTheDesignScene()
    {
        // Each button gets a fresh session. Enter loads scene 1 with state 0 and Save As with
        // state 1, and both pass the solution through PCController's static fields.
        foreach (var (button, state) in new[] { ("enterBtn", 0), ("saveAsBtn", 1) })
            using (var s = SignedIn())
            {
                OpenMine(s, "我的方案3");
                s.Run("click " + Details + button);
                Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
                Assert.Equal(state, PCController.openExistingStateID);
                Assert.Equal("我的方案3", PCController.openExistingSolution.Name);
            }
    }
}

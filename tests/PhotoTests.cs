/*
 * Opens the photo-adjustment panel on a signed-in Session and checks how its sliders, text fields,
 * save, reset, share, download and close act on the panel and on the fake server. OpenFromDetails
 * reaches the panel the way a user does, through the solution details of 我的方案2. It also returns
 * that solution's server record, which several tests read again after acting to see what the save
 * wrote. The last test instead feeds the panel a RoomImage directly and checks the in-memory
 * program data it updates.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PhotoTests
{
    /// <summary>
    /// Path prefix of the spawned panel clone, joined with control names to form commands.
    /// </summary>
    const string Panel = "Canvas/ChangePotoPanel(Clone)/";

    /// <summary>The photo panel opened from the details of the user's solution 我的方案2, on its first image.</summary>
    static (ChangePhotoPanel photo, JObject solution) OpenFromDetails(Session s)
    {
        // Single throws unless exactly one solution node carries this name.
        var node = s.Player.Find("MobileCanvas/PersonHomePanel/personSolutionGameObject/solutionParent")
            .GetComponentsInChildren<SolutionButtonNode>().Single(n => n.nameText.text == "我的方案2");
        s.Player.Do("click", node.gameObject);
        s.Run("click MobileCanvas/ViewSolutionsDetailsPanel/ChangePhotoBtn");
        // The record is read again after a save, so the tests rely on it showing the server's
        // later state.
        return (ChangePhotoPanel.Instance, s.Server.Table("solutions").OfType<JObject>().Single(x => (string)x["Name"] == "我的方案2"));
    }

    static Session SignedIn()
    {
        var s = new Session();
        s.SignIn();
        return s;
    }

    [Fact]
    public void PhotoIsFittedAndSlidersAndFieldsMoveTogether()
    {
        using (var s = SignedIn())
        {
            var (photo, _) = OpenFromDetails(s);
            // The fitted display size the panel gives this photo.
            Assert.Equal(new Vector2(1268, 634), photo.Photo.rectTransform.sizeDelta);
            Assert.True(photo.LightSlider.enabled);

            // Slider and field move together: light 1.5 shows 50 and typed contrast -20 sets 0.8,
            // so the text is (value - 1) times 100; gradation text is half the slider, so 0.25
            // gives 0.5 and 1.5 gives 0.75.
            s.Run("slide " + Panel + "LightSlider 1.5");
            Assert.Equal("50", photo.LightValue.text);
            // Once adjusted, the shown texture is a RenderTexture rather than the loaded image.
            Assert.IsType<RenderTexture>(photo.Photo.texture);
            s.Run("type " + Panel + "ContrastValue -20");
            Assert.Equal(0.8f, photo.ContrastSlider.value, 3);
            s.Run("type " + Panel + "GradationValue 0.25");
            Assert.Equal(0.5f, photo.GradationSlider.value, 3);
            s.Run("slide " + Panel + "GradationSlider 1.5");
            Assert.Equal("0.75", photo.GradationValue.text);
            // Non-numeric input is refused with a tip.
            s.Run("type " + Panel + "SaturabilityValue abc");
            Assert.Contains("Tip: 输入有误请重新输入", s.Output);
        }
    }

    [Fact]
    public void SaveUploadsTheAdjustedImage()
    {
        using (var s = SignedIn())
        {
            var (photo, solution) = OpenFromDetails(s);
            // Confirm before any change only shows a tip and uploads nothing.
            s.Run("click " + Panel + "ConfirmBtn");
            Assert.Contains("Tip: 请先修改图片属性", s.Output);

            s.Run("slide " + Panel + "LightSlider 1.2");
            s.Run("click " + Panel + "ConfirmBtn");
            Assert.Contains("Tip: 保存成功", s.Output);
            var image = solution["Images"][0];
            // The save replaced the first image's URL with an uploaded file.
            Assert.StartsWith("files/uploads/", (string)image["ImageURL"]);
            // LoadImage replaces the texture's 2 by 2 size with the decoded image's size and
            // returns whether decoding worked.
            var served = new Texture2D(2, 2);
            Assert.True(served.LoadImage(new System.Net.WebClient().DownloadData(s.Server.Url + (string)image["ImageURL"])));
            Assert.Equal(400, served.width);
            var small = new Texture2D(2, 2);
            small.LoadImage(new System.Net.WebClient().DownloadData(s.Server.Url + (string)image["SmallImageURL"]));
            Assert.Equal(608, small.width);
            // No local BigImage or SmallImage file remains after the upload.
            Assert.False(File.Exists(ZFTools.GetWindowsSaveFilePath() + "BigImage.jpg"));
            Assert.False(File.Exists(ZFTools.GetWindowsSaveFilePath() + "SmallImage.jpg"));
        }
    }

    [Fact]
    public void ResetShowsTheOriginalOrTellsTheFailure()
    {
        using (var s = SignedIn())
        {
            var (photo, solution) = OpenFromDetails(s);
            s.Run("slide " + Panel + "LightSlider 1.2");
            s.Run("click " + Panel + "ResetBtn");
            Assert.Contains("Tip: 已恢复至原图", s.Output);
            // Reset sets the light field back to 0 and shows a loaded Texture2D of the original,
            // 400 wide.
            Assert.Equal("0", photo.LightValue.text);
            Assert.IsType<Texture2D>(photo.Photo.texture);
            Assert.Equal(400, photo.Photo.texture.width);

            // With no render entries in the server config, reset fails with a tip and must not
            // leave the loading panel up.
            s.Server.Data["config"]["Renders"] = new JArray();
            s.Run("click " + Panel + "ResetBtn");
            Assert.Contains("Tip: 重置失败,请重试", s.Output);
            Assert.Null(s.Player.Find("MobileCanvas/LoadingPanel"));
        }
    }

    [Fact]
    public void ShareEnlargeAndDownload()
    {
        using (var s = SignedIn())
        {
            var (photo, _) = OpenFromDetails(s);
            s.Run("click " + Panel + "ShareBtn");
            var qr = s.Find<QrCodeManger>("MobileCanvas/QrCodeManger");
            Assert.Equal(256, qr.QRImage.texture.width);
            s.Run("click " + Panel + "BiggerBtn");
            // Enlarging shows the very texture object the panel displays.
            Assert.Same(photo.Photo.texture, s.Find<ChangePhotoBigShowPanel>("MobileCanvas/ChangePhotoBigShowPanel").BigImage.texture);

            s.Run("click " + Panel + "DownloadBtn");
            // On the default test platform, download is reported as unavailable.
            Assert.Contains("Tip: 该功能暂时不能使用", s.Output);
            var platform = Application.platform;
            // Forced for one click only and restored in finally, so other tests keep the real
            // platform.
            Application.platform = RuntimePlatform.WindowsPlayer;
            try { s.Run("click " + Panel + "DownloadBtn"); }
            finally { Application.platform = platform; }
            // The saved path is taken from the tip text, and the file is deleted so runs leave
            // nothing behind.
            var saved = System.Text.RegularExpressions.Regex.Match(s.Output, "Tip: 图片已保存: (.*\\.jpg)").Groups[1].Value;
            Assert.True(File.Exists(saved));
            File.Delete(saved);
        }
    }

    [Fact]
    public void CloseReopensTheSolutionsDetails()
    {
        using (var s = SignedIn())
        {
            var (photo, _) = OpenFromDetails(s);
            s.Run("click " + Panel + "CloseBtn");
            Assert.False(photo.gameObject.activeSelf);
            var details = s.Find<ViewSolutionsDetailsPanel>("MobileCanvas/ViewSolutionsDetailsPanel");
            Assert.Equal("我的方案2", details.NameText.text);
            // Closing reopens the details on the same solution, with its 3 pages and the room
            // image URL.
            Assert.Equal(3, details.PageCount);
            Assert.EndsWith("files/images/room.jpg", ClickPhotoPanel.Instance.url);
        }
    }

    [Fact]
    public void SaveFromTheDesignSceneUpdatesTheProgramData()
    {
        using (var s = SignedIn())
        {
            var solution = s.Server.Table("solutions").OfType<JObject>().Single(x => (string)x["Name"] == "我的方案2");
            // Builds the GUID the program data uses for this solution's first texture: ID 2 gives
            // 00000002-0000-4000-8000-000000000001.
            string guid = string.Format("{0:D8}-0000-4000-8000-{1:D12}", (int)solution["ID"], 1);
            // Replaces the shared program data with a single texture, so the save has exactly one
            // gUID to match.
            ShareMethods.currentProgramData = new HouseLayoutSolutionDto { solutionTextures = { new SolutionTextureDto { gUID = guid } } };
            var photo = ChangePhotoPanel.Instance;
            // Feeds the panel a design-scene image directly; Settle lets it load before the slider
            // is moved.
            photo.SetTexture(new RoomImage { imagepath = s.Server.Url + "files/images/room.jpg", imageID = guid, CloudRenderID = 9001, HouseGUID = (string)solution["GUID"] }, null);
            s.Settle();
            s.Run("slide " + Panel + "LightSlider 1.3");
            s.Run("click " + Panel + "ConfirmBtn");
            var texture = ShareMethods.currentProgramData.solutionTextures[0];
            // The save writes the uploaded URL into the matching texture and into the photo
            // viewer, and marks both the 2D and the 3D undo records.
            Assert.Equal(s.Server.Url + (string)solution["Images"][0]["ImageURL"], texture.downLoadUrl);
            Assert.Equal(texture.downLoadUrl, ClickPhotoPanel.Instance.url);
            Assert.True(CHouse2D_UndoAndRedo.isRecordHave2D && CHous3D_UndoAndRedo.isRecordHave3D);
        }
    }
}

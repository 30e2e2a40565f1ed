/*
 * Drives the design screen of the sample solution with click, type, wait and slide commands. Each
 * test then checks the fake server's solutions table and house files, plus the tips written to the
 * output. SaveAs repeats the save flow: open the edit panel, type a name, confirm. Every test
 * disposes its Session through using.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;
using Xunit;

/// <summary>Saving, saving as, auto-saving and sharing from the design; the picture library.</summary>
public class DesignSaveTests
{
    /// <summary>
    /// Top and Edit end in a slash so control names can be appended; Sample is the GUID of the
    /// opened solution's row and house file.
    /// </summary>
    const string Top = "PCCanvas/TopOpratePanel/", Edit = "PCCanvas/SaveWithEditPanel/", Sample = "00000039-1111-4000-8000-000000000039";

    /// <summary>
    /// Single throws when the GUID has no row or several, so a duplicated save would fail the test
    /// here.
    /// </summary>
    static JObject Solution(Session s, string guid) => s.Server.Table("solutions").OfType<JObject>().Single(x => (string)x["GUID"] == guid);

    static void SaveAs(Session s, string name)
    {
        s.Run("click " + Top + "SaveBtn");
        s.Run("type " + Edit + "NameField " + name);
        s.Run("click " + Edit + "SaveBtn");
    }

    [Fact]
    public void SaveUnderANewNameIsHeldAndListedAtHome()
    {
        using (var s = DesignTests.OpenSample())
        {
            s.Run("click " + Top + "SaveBtn");
            // Opening the edit panel fills NameField with the solution's current name.
            Assert.Equal("设计示例", s.Find<InputField>(Edit + "NameField").text);
            SaveAs(s, "样板间改");
            Assert.Equal("样板间改", (string)Solution(s, Sample)["Name"]);
            Assert.Equal("样板间改", (string)JObject.Parse(s.Server.HouseFiles[Sample])["name"]);
            Assert.Null(s.Player.Find(Edit));
            Assert.Contains("Tip: 保存成功", s.Output);
            // An empty name is saved under a generated name that starts with 未命名方案, which the home
            // list must then show.
            SaveAs(s, "");
            string name = (string)JObject.Parse(s.Server.HouseFiles[Sample])["name"];
            Assert.StartsWith("未命名方案", name);
            s.Run("click " + Top + "HomeBtn");
            Assert.Contains(s.Player.Find(DesignTests.Mine + "solutionParent").GetComponentsInChildren<SolutionButtonNode>(), n => n.nameText.text == name);
        }
    }

    [Fact]
    public void RefusedSaveShowsItsMessageAndEnablesSaveAgain()
    {
        using (var s = DesignTests.OpenSample())
        {
            // The owner is changed on the server row, so the next save is made for a solution the
            // signed-in account does not own.
            Solution(s, Sample)["OwnerCustomerID"] = 1002;
            SaveAs(s, "别人的");
            Assert.Contains("Tip: 只能保存自己的方案", s.Output);
            Assert.True(s.Find<Button>(Top + "SaveBtn").interactable);
            Assert.Equal("设计示例", (string)Solution(s, Sample)["Name"]);
        }
    }

    [Fact]
    public void SaveAsMakesASecondSolution()
    {
        using (var s = DesignTests.OpenSample("saveAsBtn"))
        {
            // The original house file is kept so the test can prove that save-as leaves it byte
            // for byte unchanged.
            string house = s.Server.HouseFiles[Sample];
            SaveAs(s, "示例副本");
            // Single also proves that exactly one row was created under the new name.
            var copy = s.Server.Table("solutions").OfType<JObject>().Single(x => (string)x["Name"] == "示例副本");
            Assert.NotEqual(Sample, (string)copy["GUID"]);
            Assert.Equal("示例副本", (string)JObject.Parse(s.Server.HouseFiles[(string)copy["GUID"]])["name"]);
            Assert.Equal("设计示例", (string)Solution(s, Sample)["Name"]);
            Assert.Equal(house, s.Server.HouseFiles[Sample]);
        }
    }

    [Fact]
    public void AutoSaveSavesAfterItsIntervalWithoutTheEditPanel()
    {
        using (var s = DesignTests.OpenSample())
        {
            string updated = (string)Solution(s, Sample)["UpdatedOn"];
            // Nothing is saved after 290 seconds but something is after 305, so the interval lies
            // between those two times.
            s.Run("wait 290");
            Assert.Equal(updated, (string)Solution(s, Sample)["UpdatedOn"]);
            s.Run("wait 15");
            Assert.NotEqual(updated, (string)Solution(s, Sample)["UpdatedOn"]);
            Assert.Contains("Tip: 保存成功", s.Output);
            Assert.Null(s.Player.Find(Edit));
        }
    }

    [Fact]
    public void ShareShowsSuccessAndTheServersRefusal()
    {
        using (var s = DesignTests.OpenSample())
        {
            s.Run("click " + Top + "ShareBtn");
            s.Run("click PCCanvas/ShareHousePanel/ShareBtn");
            Assert.Contains("Tip: 分享成功", s.Output);
            Assert.True((bool)Solution(s, Sample)["Shared"]);
            Assert.Null(s.Player.Find("PCCanvas/ShareHousePanel"));

            // With the owner changed, the share is refused and the share panel stays open.
            Solution(s, Sample)["OwnerCustomerID"] = 1002;
            s.Run("click " + Top + "ShareBtn");
            s.Run("click PCCanvas/ShareHousePanel/ShareBtn");
            Assert.Contains("Tip: 分享失败:只能分享自己的方案", s.Output);
            Assert.NotNull(s.Player.Find("PCCanvas/ShareHousePanel"));
        }
    }

    [Fact]
    public void PictureLibraryOpensAPhotoToAdjustSaveAndReturn()
    {
        using (var s = DesignTests.OpenSample())
        {
            // Photo ends in (Clone) because Unity names an instantiated prefab that way.
            const string Library = "PCCanvas/PictureLibraryPanel/", Photo = "PCCanvas/ChangePotoPanel(Clone)/", Image = "00000039-0000-4000-8000-000000000001";
            s.Run("click " + Top + "PictureBtn");
            // The library's children, read in transform order, must show the three type labels.
            Assert.Equal(new[] { "效果图", "全景图", "视频" }, s.Player.Find(Library + "content").transform.Cast<UnityEngine.Transform>().Select(t => s.Text(Library + "content/" + t.name + "/TypeText")).ToArray());
            s.Run("click " + Library + "content/" + Image);
            Assert.Null(s.Player.Find(Library));
            Assert.EndsWith("files/images/room.jpg", ClickPhotoPanel.Instance.url);
            Assert.Equal(400, ChangePhotoPanel.Instance.Photo.texture.width);
            // Moving the light slider to 1.3 and confirming uploads the adjusted picture; its
            // stored ImageURL, prefixed by the server's Url, becomes the texture's download URL.
            s.Run("slide " + Photo + "LightSlider 1.3");
            s.Run("click " + Photo + "ConfirmBtn");
            var image = Solution(s, Sample)["Images"].Single(i => (string)i["GUID"] == Image);
            Assert.Equal(s.Server.Url + (string)image["ImageURL"], ShareMethods.currentProgramData.solutionTextures[0].downLoadUrl);
            s.Run("click " + Photo + "CloseBtn");
            Assert.NotNull(s.Player.Find(Library));
            Assert.Equal(3, s.Player.Find(Library + "content").transform.childCount);
            // After Close the library is back with its three entries, and the photo panel's url
            // now points at the saved image.
            Assert.Equal(s.Server.Url + (string)image["ImageURL"], ClickPhotoPanel.Instance.url);

            // a video is not an image: the photo editor reports it
            s.Run("click " + Library + "content/" + Image.Replace("001", "003"));
            Assert.Contains("Tip: 图片加载失败,请重试", s.Output);
            // The failure must come out as a tip, not as an exception in the output.
            Assert.DoesNotContain("Exception", s.Output);
        }
    }

    [Fact]
    public void SaveFromAnUnboundDeviceLeavesTheDesignAfterTheAlert()
    {
        using (var s = DesignTests.OpenSample())
        {
            ((JArray)s.Server.Account(1001)["Devices"]).Where(d => (string)d["DeviceID"] == ZFTools.GetDeviceID()).ToList().ForEach(d => d.Remove());
            SaveAs(s, "样板间改");
            Assert.StartsWith("您的账户在另一个电脑登录", s.Text("MobileCanvas/GlobalAlterPanel/ContentText"));
            // The design scene, index 1, stays loaded until the alert is confirmed; after that
            // scene 0 is active.
            Assert.Equal(1, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
            s.Run("click MobileCanvas/GlobalAlterPanel/ConfirmBtn");
            Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        }
    }
}

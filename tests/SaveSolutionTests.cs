/*
 * Tests saving an edited solution from the mobile details panel. EditMine signs in, opens the
 * named solution from the home list and presses Edit. It returns the session together with the
 * server's live JSON record, so tests can both read what a save wrote and change the record to
 * make the next save fail. The tests cover rename with a new main image, a refused save, a failed
 * request and a save from a device no longer bound to the account.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class SaveSolutionTests
{
    const string Save = "MobileCanvas/SaveWithSolutionPanel/";
    const string Details = "MobileCanvas/ViewSolutionsDetailsPanel/";

    /// <summary>
    /// The returned JObject is the server's own record, not a copy. Edits to it change later server
    /// answers. The caller must dispose the session.
    /// </summary>
    static (Session s, JObject solution) EditMine(string name = "我的方案2")
    {
        var s = new Session();
        s.SignIn();
        var node = s.Player.Find("MobileCanvas/PersonHomePanel/personSolutionGameObject/solutionParent")
            .GetComponentsInChildren<SolutionButtonNode>().Single(n => n.nameText.text == name);
        s.Player.Do("click", node.gameObject);
        s.Run("click " + Details + "EditBtn");
        return (s, s.Server.Table("solutions").OfType<JObject>().Single(x => (string)x["Name"] == name));
    }

    [Fact]
    public void RenameAndNewMainImageAreSavedAndShown()
    {
        var (s, solution) = EditMine();
        using (s)
        {
            Assert.Equal("我的方案2", s.Find<UnityEngine.UI.InputField>(Save + "NameField").text);
            Assert.Equal(new[] { "效果图", "全景图", "视频" }, new[] { "0", "1", "2" }.Select(i => s.Find<UnityEngine.UI.Text>(Save + "content/" + i + "/BGMask").text).ToArray());
            // Selecting tab 1 marks it selected. After saving, the main image carries Type 3 and
            // the details panel shows that tab's label.
            s.Run("click " + Save + "content/1");
            Assert.True(s.Player.Find(Save + "content/1/select").activeSelf);
            s.Run("type " + Save + "NameField 客厅改造方案");
            s.Run("click " + Save + "SaveBtn");

            Assert.Equal("客厅改造方案", (string)solution["Name"]);
            var main = solution["Images"].Single(i => (bool)i["IsMainImage"]);
            Assert.Equal(3, (int)main["Type"]);
            // The house file stored under the solution's GUID carries the new name as well, not
            // just the solution record.
            Assert.Equal("客厅改造方案", (string)JObject.Parse(s.Server.HouseFiles[(string)solution["GUID"]])["name"]);
            Assert.Contains("Tip: 保存成功", s.Output);

            Assert.Equal("客厅改造方案", s.Text(Details + "NameText"));
            Assert.Equal("全景图", s.Text(Details + "typeText"));
            Assert.Equal(3, s.Find<ViewSolutionsDetailsPanel>(Details).PageCount);
            // The save also leaves a local copy named after the GUID at the ReturnChoosePath
            // location.
            Assert.True(File.Exists(ShareMethods.ReturnChoosePath(solution["GUID"] + ".txt")));
        }
    }

    [Fact]
    public void FailedDownloadAndRefusedSaveAreShown()
    {
        var (s, solution) = EditMine();
        using (s)
        {
            // Making another customer the owner makes the server refuse the save. The refusal
            // shows a tip, removes the loading panel and is reported as a diagnosis.
            solution["OwnerCustomerID"] = 1002;
            s.Run("click " + Save + "SaveBtn");
            Assert.Contains("Tip: 只能保存自己的方案", s.Output);
            Assert.Null(s.Player.Find("MobileCanvas/LoadingPanel"));
            Assert.Contains("只能保存自己的方案", (string)s.Server.Data["diagnoses"].Last()["Message"]);

            // With the server disposed the request fails, the failure tip appears and the save
            // panel is closed.
            s.Server.Dispose();
            s.Run("click " + Save + "SaveBtn");
            Assert.Contains("Tip: 数据获取失败,请重试", s.Output);
            Assert.Null(s.Player.Find(Save));
        }
    }

    [Fact]
    public void SaveFromAnUnboundDeviceShowsTheDialogAndLogsOff()
    {
        var (s, solution) = EditMine();
        using (s)
        {
            ((JArray)s.Server.Account(1001)["Devices"]).Where(d => (string)d["DeviceID"] == ZFTools.GetDeviceID()).ToList().ForEach(d => d.Remove());
            s.Run("click " + Save + "SaveBtn");
            Assert.StartsWith("您的账户在另一个电脑登录", s.Text("MobileCanvas/GlobalAlterPanel/ContentText"));
            // The customer ID and stored login JSON are already cleared while the dialog is still
            // open. Confirming then sets backExitDesign.
            Assert.Equal(0, ZFTools.GetCustomerID());
            Assert.Equal("", ZFTools.GetLoginD3UserDataJsonStr());
            s.Run("click MobileCanvas/GlobalAlterPanel/ConfirmBtn");
            Assert.True(PCController.backExitDesign);
        }
    }
}

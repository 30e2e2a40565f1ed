/*
 * Opens the sample design with the fake server altered by a before callback. It then checks the 2D
 * plan's top-view textures, the download count, the cache, and the LoadingBoxDto left on a product
 * whose download failed. Open waits 5 seconds so the downloads can finish. Box returns the sofa's
 * failed box, or null once none is left.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>The design's products: top views in the 2D plan, downloads and the cache, failed boxes, retry and delete.</summary>
public class DownloadTests
{
    const string Sofa = "a2000000-0000-4000-8000-000000000001", Sofa2 = "a2000000-0000-4000-8000-000000000009", Sample = "00000039-1111-4000-8000-000000000039", SofaTop = "models/design/10301_top.unity3d";

    static Session Open(System.Action<Server.BackEnd> before = null)
    {
        var s = DesignTests.OpenSample(before: before);
        s.Run("wait 5");
        return s;
    }

    /// <summary>
    /// SingleOrDefault gives null when the product has no box, and throws if it has two.
    /// </summary>
    static LoadingBoxDto Box(Session s) => s.Player.Find(DesignTests.Plan + Sofa).GetComponents<LoadingBoxDto>().SingleOrDefault();

    [Fact]
    public void OpeningShowsEachFloorProductsTopView()
    {
        using (var s = Open(server =>
        {   // a second sofa: its top view is the same file, fetched once; first, a sofa of a product with no model, which shows nothing
            var house = JObject.Parse(server.HouseFiles[Sample]);
            // DeepClone copies the sofa product, so changing the copy's GUID leaves the original
            // untouched.
            var copy = house["RoomProductDtoList"].First(p => (string)p["gUID"] == Sofa).DeepClone();
            copy["gUID"] = Sofa2;
            ((JArray)house["RoomProductDtoList"]).Add(copy);
            ((JArray)house["RoomProductDtoList"]).Insert(0, new JObject((JObject)copy) { ["gUID"] = "a2000000-0000-4000-8000-000000000010", ["productID"] = "1" });
            // The edited JSON replaces the house file before the design is opened.
            server.HouseFiles[Sample] = house.ToString();
        }))
        {
            Assert.Equal("简约布艺沙发", s.Find<UITexture>(DesignTests.Plan + Sofa2).mainTexture.name);
            var top = s.Find<UITexture>(DesignTests.Plan + Sofa);
            // Width 200 and height 90 give the sofa's plan size; depth 11 is the texture's draw
            // order.
            Assert.Equal(new[] { 200, 90, 11 }, new[] { top.width, top.height, top.depth });
            Assert.Equal("简约布艺沙发", top.mainTexture.name);
            Assert.Equal(new Vector3(2000, 2200, ShareMethods.defaultJiaJu2DZNum), top.transform.localPosition);
            Assert.Empty(s.Player.Find(DesignTests.Plan).GetComponentsInChildren<LoadingBoxDto>());
            Assert.Equal(3, DownloadManage.downloadManage.downloadCount);
        }
    }

    [Fact]
    public void ASecondOpeningReadsTheCache()
    {
        using (var s = Open())
        {
            s.Run("click PCCanvas/TopOpratePanel/HomeBtn");
            s.Run("type " + DesignTests.Mine + "mInput 设计示例");
            s.Player.Do("click", s.Player.Find(DesignTests.Mine + "solutionParent").GetComponentsInChildren<SolutionButtonNode>().Single().gameObject);
            s.Run("click MobileCanvas/ViewSolutionsDetailsPanel/enterBtn");
            s.Run("wait 1");
            Assert.NotNull(s.Find<UITexture>(DesignTests.Plan + Sofa).mainTexture);
            // The second opening reads the sofa's top view from the cache, so it downloads
            // nothing.
            Assert.Equal(0, DownloadManage.downloadManage.downloadCount);
        }
    }

    [Fact]
    public void AMissingTopViewLeavesAFailedBoxThatRetryBuilds()
    {
        byte[] file = null;
        // The top view's bytes are kept before removal, so the test can later put them back for
        // the retry.
        using (var s = Open(server => { file = server.ModelFiles[SofaTop]; server.ModelFiles.Remove(SofaTop); }))
        {
            Assert.True(Box(s).isDownloadError);
            // A failed box's fill is drawn at alpha 0.6.
            Assert.Equal(0.6f, Box(s).loadingfillGObj.GetComponent<Renderer>().material.color.a);
            // The plan's camera sees the two buttons apart on the box (x 1900..2100, y 2155..2245) and in front of it, and the box around them
            foreach (var (x, y, name) in new[] { (2050, 2200, "retryBtn"), (1950, 2200, "deleteBtn"), (1905, 2160, Sofa) })
            {
                Physics.Raycast(UICamera.mainCamera.ScreenPointToRay(new Vector3(x, y, 0)), out RaycastHit hit);
                Assert.Equal(name, hit.collider.name);
            }
            s.Server.ModelFiles[SofaTop] = file;
            CSencesController.Instance.fnGetProducts("103").ModelList[0].PlanformSize = -1; // no size to check
            s.Run("click " + DesignTests.Plan + Sofa + "/retryBtn");
            s.Run("wait 1");
            // After a successful retry the box is removed and the texture is shown.
            Assert.Null(Box(s));
            Assert.Equal("简约布艺沙发", s.Find<UITexture>(DesignTests.Plan + Sofa).mainTexture.name);
        }
    }

    [Fact]
    public void AnUnfinishedDownloadWhoseRangeTheServerIgnoresIsFetchedWhole()
    {
        using (var s = DesignTests.OpenSample(before: server =>
        {   // 100 bytes of the sofa's top view from an earlier download; the server answers the whole file (200)
            // The partial file sits under Cache/103 with a .tmp suffix, where the download resumes
            // from.
            string tmp = Path.Combine(Application.persistentDataPath, "Cache", "103", Path.GetFileName(SofaTop) + ".tmp");
            Directory.CreateDirectory(Path.GetDirectoryName(tmp));
            File.WriteAllBytes(tmp, new byte[100]);
        }))
        {
            s.Run("wait 1");
            Assert.Equal("简约布艺沙发", s.Find<UITexture>(DesignTests.Plan + Sofa).mainTexture.name);
        }
    }

    [Fact]
    public void AFileOfAnotherSizeLeavesAFailedBoxThatDeleteRemoves()
    {
        // Appending 16 zero bytes makes the served file larger than expected, so its check fails.
        using (var s = Open(server => server.ModelFiles[SofaTop] = server.ModelFiles[SofaTop].Concat(new byte[16]).ToArray()))
        {
            Assert.True(Box(s).isDownloadError);
            // Clicking the failed box makes it the chosen box before the delete.
            s.Run("click " + DesignTests.Plan + Sofa);
            Assert.Equal(Sofa, DownloadAndCreateAssect.downloadAndCreateAssect.currentChooseBox);
            s.Run("click " + DesignTests.Plan + Sofa + "/deleteBtn");
            Assert.Null(s.Player.Find(DesignTests.Plan + Sofa));
            // A deleted product stays in the data with DeleteStatus 1.
            Assert.Equal(1, ShareMethods.GetProductDataByGUID(Sofa).DeleteStatus);
        }
    }

    [Fact]
    public void DownloadsFailingAtOneMomentEachReportTheirDiagnosis()
    {
        using (var s = new Session())
        {
            // Twenty diagnoses are sent at once; after Settle, the server must hold every message,
            // compared sorted because the order of arrival is not fixed.
            var messages = Enumerable.Range(0, 20).Select(i => "failed " + i).ToArray();
            foreach (string message in messages)
                new PCExampleClass().UploadAppDiagnosisForError(message);
            s.Settle();
            Assert.Equal(messages.OrderBy(m => m), s.Server.Data["diagnoses"].Select(d => (string)d["Message"]).OrderBy(m => m));
        }
    }

    [Fact]
    public void AWrongKeyGivesAFailedBox()
    {
        using (var s = Open(server =>
        {
            string settings = Path.Combine(Application.streamingAssetsPath, "settings.json");
            // The ModelKey in settings.json is replaced before boot, so the model files cannot be
            // read with the key.
            File.WriteAllText(settings, File.ReadAllText(settings).Replace((string)server.Data["config"]["ModelKey"], "wrong-key"));
        }))
        {
            Assert.True(Box(s).isDownloadError);
        }
    }
}

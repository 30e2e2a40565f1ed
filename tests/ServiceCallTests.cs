/*
 * Calls PCController's public service methods against the session's server and checks both the
 * parsed replies and the server data they change. Reply turns each callback-based call into a
 * returned tuple by running frames until the callback fires. The tests cover stored settings,
 * derived answers, uploads, error classification and reporting, image download with sizing and
 * caching, streaming-asset paths, logging, the timed mipmap change and the updater command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>PCController's public calls, answered by the server stand-in.</summary>
public class ServiceCallTests
{
    /// <summary>
    /// Shorthand for the static controller instance all calls go through.
    /// </summary>
    static PCController PC => PCController.pcController;

    /// <summary>Makes a call, runs frames until its reply, and returns what the callback got.</summary>
    static (bool ok, T data) Reply<T>(Session s, Action<Action<bool, T>> call)
    {
        (bool, T) got = (false, default(T));
        // The flag tells a missing callback apart from one that delivered false and a default
        // value.
        bool called = false;
        call((ok, data) => { got = (ok, data); called = true; });
        // Settle runs frames until the pending reply arrives. The callback must have fired by then
        // or the assertion fails.
        s.Settle();
        Assert.True(called);
        return got;
    }

    [Fact]
    public void SavedValuesAreStoredAndReadBack()
    {
        using (var s = new Session())
        {
            s.SignIn();
            var account = s.Server.Account(1001);

            // Each controller callback is forwarded into cb so Reply captures its arguments.
            Assert.True(Reply<defaultData>(s, cb => PC.personReadReminder(1, (a, b) => cb(a, b))).data.IsOperationSuccess);
            Assert.True((bool)account["Reminders"][0]["IsRead"]);
            // An unknown reminder ID still calls back, with an error message instead of a failure
            // with no reply.
            Assert.Equal("提醒不存在", Reply<defaultData>(s, cb => PC.personReadReminder(99, (a, b) => cb(a, b))).data.ErrorMessage);

            Assert.True(Reply<defaultData>(s, cb => PC.personOMCustomerEnquiry("13600000006", "王先生", (a, b) => cb(a, b))).data.IsOperationSuccess);
            Assert.Equal("王先生", (string)s.Server.Data["enquiries"][0]["Name"]);
            Assert.False(Reply<defaultData>(s, cb => PC.personOMCustomerEnquiry("13600000006", "", (a, b) => cb(a, b))).data.IsOperationSuccess);

            Assert.True(Reply<defaultData>(s, cb => PC.personUpdateRangeType(0, (a, b) => cb(a, b))).data.IsOperationSuccess);
            Assert.Equal(0, (int)account["RangeType"]);
            // Range type 0 is stored, while 5 is rejected with an error message.
            Assert.Equal("不支持的范围类型", Reply<defaultData>(s, cb => PC.personUpdateRangeType(5, (a, b) => cb(a, b))).data.ErrorMessage);

            Assert.True(Reply<defaultData>(s, cb => PC.personUpdateCustomerPreference(1, 0, 1, 1, (a, b) => cb(a, b))).data.IsOperationSuccess);
            var preference = Reply<GetCustomerPreferenceResponseData>(s, cb => PC.personGetCustomerPreference((a, b) => cb(a, b))).data.Result;
            // The reply lists the four preference values in the same order the update call takes
            // them.
            Assert.Equal(new[] { 1, 0, 1, 1 }, new[] { preference.DisplayLogoOnBrochure, preference.DisplayLogoOnDesign, preference.DisplayLogoOnQuotation, preference.dontDisplayProductPrice });
            // A value of 2 in the first slot is refused.
            Assert.False(Reply<defaultData>(s, cb => PC.personUpdateCustomerPreference(2, 0, 0, 0, (a, b) => cb(a, b))).data.IsOperationSuccess);

            Assert.True(Reply<defaultAddData>(s, cb => PC.personIdentityAddress("上海市徐汇区", (a, b) => cb(a, b))).data.IsOperationSuccess);
            Assert.True(Reply<defaultAddData>(s, cb => PC.personIdentityName("喜云设计室", (a, b) => cb(a, b))).data.IsOperationSuccess);
            Assert.Equal("上海市徐汇区", (string)account["Address"]);
            Assert.Equal("喜云设计室", (string)account["Name"]);
            // A name of only whitespace counts as empty.
            Assert.Equal("请填写名称", Reply<defaultAddData>(s, cb => PC.personIdentityName(" ", (a, b) => cb(a, b))).data.ErrorMessage);
        }
    }

    [Fact]
    public void DerivedAnswersComeBackParsed()
    {
        using (var s = new Session())
        {
            s.SignIn();
            Assert.Equal("喜云设计", Reply<GetIntroductionReponseData>(s, cb => PC.personGetIntroduction((a, b) => cb(a, b))).data.Result.Title);
            Assert.Equal(3, Reply<AIRoomTypeReponseResultData>(s, cb => PC.personGetAIRoomTypes((a, b) => cb(a, b))).data.Result.Count);

            var meta = Reply<CategoryMetaReponseData>(s, cb => PC.personCategoryMeta(0, true, 2, (a, b) => cb(a, b))).data.Result;
            // With a third argument of 2 the metadata holds IDs 1 and 11, while 9 names no client
            // menu and comes back as an error.
            Assert.Equal(new[] { 1, 11 }, meta.Select(c => c.ID).ToArray());
            Assert.Equal("客户端菜单不存在", Reply<CategoryMetaReponseData>(s, cb => PC.personCategoryMeta(0, true, 9, (a, b) => cb(a, b))).data.ErrorMessage);

            // The converted URL keeps the path and swaps .dwg for .dxf. A .pdf input is refused.
            Assert.Equal("http://h/f/plan.dxf", Reply<IdentifyLayoutDwgToDxfReponseData>(s, cb => PC.personIdentifyLayoutDwgToDxf("http://h/f/plan.dwg", (a, b) => cb(a, b))).data.Result);
            Assert.False(Reply<IdentifyLayoutDwgToDxfReponseData>(s, cb => PC.personIdentifyLayoutDwgToDxf("http://h/f/plan.pdf", (a, b) => cb(a, b))).data.IsOperationSuccess);

            string userInfo = null;
            // The third callback argument hands back the string passed as the second call
            // argument. The URL joins the server URL, the solution GUID and the image GUIDs
            // separated by commas.
            var nav = Reply<GenerateKrPanoNavUrlResultData>(s, cb => PC.PersonGenerateKrPanoNavUrl(
                new GenerateKrPanoNavUrlRequestData { SolutionGUID = "S1", PanoramaImageGUIDs = { "P1", "P2" } }, "guid-7", (a, b, info) => { userInfo = info; cb(a, b); }));
            Assert.Equal(s.Server.Url + "files/krpano/S1/tour.html?scenes=P1,P2", nav.data.Result);
            Assert.Equal("guid-7", userInfo);

            var prices = Reply<GetProductSalePriceDetailsResponseData>(s, cb => PC.GetProductSalePriceDetails(new List<int> { 502 }, (a, b) => cb(a, b))).data.Result;
            Assert.Equal(4199.0, prices.Single().SalePrice);
            // An empty ID list is refused rather than answered with an empty result.
            Assert.False(Reply<GetProductSalePriceDetailsResponseData>(s, cb => PC.GetProductSalePriceDetails(new List<int>(), (a, b) => cb(a, b))).data.IsOperationSuccess);
        }
    }

    [Fact]
    public void UploadedBytesReachTheServer()
    {
        using (var s = new Session())
        {
            s.SignIn();
            var file = Path.Combine(Application.persistentDataPath, "quote.png");
            File.WriteAllBytes(file, new byte[] { 1, 2, 3, 4 });
            var uploaded = Reply<UploadFilesReponseData>(s, cb => PC.personUploadFiles(file, "quote.png", (a, b) => cb(a, b))).data.Result.Single();
            // Downloading the returned FileUrl must give back exactly the uploaded bytes.
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, new System.Net.WebClient().DownloadData(uploaded.FileUrl));

            var zip = Path.Combine(Application.persistentDataPath, "d.zip");
            using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(archive.CreateEntry("log.txt").Open())) writer.Write("crash at start");
            var request = new UploadAppDiagnosisRequest { CustomerID = 1001, Message = "crash" };
            Assert.True(Reply<defaultData>(s, cb => PC.uploadAppDiagnosis(request, zip, (a, b) => cb(a, b))).data.IsOperationSuccess);
            Assert.Equal("crash at start", DiagnosisText(s.Server.Data["diagnoses"].Last(), "log.txt"));
        }
    }

    /// <summary>
    /// A diagnosis stores its zip as Base64 in "file". The named entry is read from it, and a
    /// missing entry makes GetEntry return null and the read throw.
    /// </summary>
    static string DiagnosisText(JToken diagnosis, string entry)
    {
        using (var archive = new ZipArchive(new MemoryStream(Convert.FromBase64String((string)diagnosis["file"]))))
        using (var reader = new StreamReader(archive.GetEntry(entry).Open())) return reader.ReadToEnd();
    }

    [Fact]
    public void ServerErrorsAreClassifiedShownAndReported()
    {
        using (var s = new Session())
        {
            s.SignIn();
            // Each case gives the error message, the API name, the quit flag and the text expected
            // in the result. When quit is false the text must appear in the tip; when true, in the
            // returned string or the global alert.
            var cases = new[]
            {
                ("前方拥挤，请稍候重试", "Save", false, "!E01:"),
                ("事务与另一个进程被死锁在资源上", "Save", false, "!E02:"),
                ("B5003 Pb和DXF不匹配", "Save", false, "!E03:"),
                ("LocalCatchError : null", "Save", true, "A5100"),
                ("anything", "GetFilterData", true, "C5601"),
                ("响应状态代码不指示成功: 404 (Not Found)。", "Save", true, "C5603"),
                ("anything", "Save", true, "C5600"),
                ("账号已冻结", "Save", false, "账号已冻结"),
            };
            foreach (var (message, api, quit, code) in cases)
            {
                // The "diagnoses" list exists only after the first report, so the count starts at
                // 0 when it is missing.
                int reported = s.Server.Data.ContainsKey("diagnoses") ? s.Server.Data["diagnoses"].Count() : 0;
                string result = PC.toServerErrorAlert(new defaultData { ErrorMessage = message }, api, quit);
                s.Settle();
                Assert.Contains(code, quit ? result + s.Text("MobileCanvas/GlobalAlterPanel/ContentText") : s.Text("MobileCanvas/AlertGlobalTipPanel/TipText"));
                // Every classified error is reported exactly once, and the report's diagnosis.txt
                // contains the original message.
                Assert.Equal(reported + 1, s.Server.Data["diagnoses"].Count());
                Assert.Contains(message, DiagnosisText(s.Server.Data["diagnoses"].Last(), "diagnosis.txt"));
            }

            // The last quitting case left the global alert open. Confirming it clears the current
            // program data, resets saveStatus to 0, sets backExitDesign and stops the auto-save.
            ShareMethods.currentProgramData = new HouseLayoutSolutionDto();
            PCController.saveStatus = 1;
            s.Run("click MobileCanvas/GlobalAlterPanel/ConfirmBtn");
            Assert.Null(ShareMethods.currentProgramData);
            Assert.Equal(0, PCController.saveStatus);
            Assert.True(PCController.backExitDesign);
            Assert.False(AutoSave.beginAutoSaveTime);
        }
    }

    [Fact]
    public void ImagesAreShownSizedAndCached()
    {
        using (var s = new Session())
        {
            var image = new GameObject("Image").AddComponent<Image>();
            var raw = new GameObject("Raw").AddComponent<RawImage>();
            string jpg = s.Server.Url + "files/images/room.jpg";
            s.Player.Run("wait 0");
            PC.StartCoroutine(PC.downloadImageURLSetSprite(jpg, image, null, "77", true, 100, 100));
            PC.StartCoroutine(PC.downloadImageURLSetSprite(s.Server.Url + "files/images/tall.png", null, raw, "77", true, 100, 100));
            s.Settle();
            // Sizing fits the picture into a 100×100 box keeping its aspect ratio: the 400-wide
            // room image becomes 100×50 and the tall image 50×100.
            Assert.Equal(400, image.sprite.texture.width);
            Assert.Equal(new Vector2(100, 50), image.rectTransform.sizeDelta);
            Assert.Equal(new Vector2(50, 100), raw.rectTransform.sizeDelta);
            // The downloaded image is cached at the path ReturnChoosePath builds from the URL and
            // ID "77".
            var cached = ShareMethods.ReturnChoosePath(jpg, "77");
            Assert.True(File.Exists(cached));

            // With the server gone and the sprite cleared, the same call still yields a 400-wide
            // texture, so it was read from the cache.
            s.Server.Dispose();
            image.sprite = null;
            PC.StartCoroutine(PC.downloadImageURLSetSprite(jpg, image, null, "77", false, 0, 0));
            s.Settle();
            Assert.Equal(400, image.sprite.texture.width);

            // A model URL is not cached as an image.
            PC.StartCoroutine(PC.downloadImageURLSetSprite(s.Server.Url + "files/model.fbx", image, null, "77", false, 0, 0));
            s.Settle();
            Assert.False(File.Exists(ShareMethods.ReturnChoosePath("model.fbx", "77")));
        }
    }

    [Fact]
    public void PathsLogsMemoryAndUpdater()
    {
        using (var s = new Session())
        {
            string sa = Application.streamingAssetsPath;
            var expected = new Dictionary<RuntimePlatform, string>
            {
                [RuntimePlatform.OSXEditor] = "file://" + sa + "/a.json",
                [RuntimePlatform.WindowsEditor] = sa.Replace("/", "\\") + "\\a.json",
                [RuntimePlatform.WindowsPlayer] = sa + "/a.json",
                [RuntimePlatform.LinuxPlayer] = "file://x/a.jsona.json",
            };
            // Application.platform is switched per case and restored afterwards. Each platform
            // gives a different form of the streaming-assets path.
            var platform = Application.platform;
            foreach (var pair in expected)
            {
                Application.platform = pair.Key;
                Assert.Equal(pair.Value, PC.ReturnStreamingAssetsPath("x/a.json"));
            }
            Application.platform = platform;

            // The message is appended to the log kept in PCExampleClass.current.pcLogStr.
            PC.addLogMessage("opened home");
            Assert.Contains("opened home", PCExampleClass.current.pcLogStr);

            float before = Time.time;
            // After eleven seconds the global mipmap limit is raised from 0 to 2, and the wait has
            // really advanced Time.time that far.
            QualitySettings.globalTextureMipmapLimit = 0;
            s.Run("wait 11");
            Assert.Equal(2, QualitySettings.globalTextureMipmapLimit);
            Assert.True(Time.time >= before + 11);

            // runCMD throws here, but before that it prints the RawDownload.exe command with the
            // archive path and the current executable's name.
            var exe = Path.GetFileName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            Assert.ThrowsAny<Exception>(() => PC.runCMD("/tmp/HomeDesign-2.0.rar"));
            Assert.Contains("RunDownLoadExe " + Path.GetDirectoryName(Application.dataPath) + "/RawDownload.exe /tmp/HomeDesign-2.0.rar " + exe, s.Output);
        }
    }
}

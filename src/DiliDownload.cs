/*
 * Downloads resources described by a request dictionary, saves them under a local path chosen per
 * type, then turns the bytes into cached materials, models or textures and reports the outcome
 * through a callback. downloadByDownloadDic is the entry coroutine: it resolves the target path
 * with getLocalPath and runs _downloadWithTryCount, which repeats
 * _download_unityWebRequest_withPartial. It then checks the saved file's length, decrypts on a
 * worker thread through Loom and hands the bytes to LoadDecryptedAsset on the main thread.
 * Requests in flight are kept in curWebRequestDic, keyed by the caller's url, so
 * deleteLoadingBoxRemoveWebRequest can abort them. allDownloadByteLength and downloadTimerSecond
 * accumulate across calls; beginSaveTimer clears only the timing text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class DiliDownload : MonoBehaviour
{
    /// <summary>
    /// Outcome recorded by the download coroutines in DownloadResult; only Successed lets
    /// downloadByDownloadDic go on to read the file, and Error and RecourseSizeNOTMatch are also
    /// uploaded as diagnostics.
    /// </summary>
    private enum DownloadStatus
    {
        Cancelled,
        Error,
        RecourseSizeNOTMatch,
        Successed,
    }

    /// <summary>
    /// Mutable result shared between a download coroutine and its caller, since an iterator cannot
    /// return a value; the caller creates one, yields on the download and then reads Status and
    /// ErrorMessage.
    /// </summary>
    private class DownloadResult
    {
        public DiliDownload.DownloadStatus Status { get; set; }

        public string ErrorMessage { get; set; }

        public WWW WWW { get; set; }
        public UnityWebRequest unityWebRequest { get; set; }
        public DownloadHandlerTexture downloadHandlerTex { get; set; }
    }
    /// <summary>
    /// Running total of bytes received by successful requests on this component; for a resumed
    /// download only the bytes of the final request are added, not the part already in the
    /// temporary file.
    /// </summary>
    public ulong allDownloadByteLength;

    /// <summary>
    /// Timing log with one line appended per file download (size in megabytes and elapsed seconds);
    /// cleared by beginSaveTimer and read by returnDownloadTimerSecondStr.
    /// </summary>
    private string downloadTimerSecond = "";
    // 用于存储进行中的下载请求的字典，键为下载地址，值为对应的 UnityWebRequest 对象
    private Dictionary<string, UnityWebRequest> curWebRequestDic = new Dictionary<string, UnityWebRequest>();

    public void beginSaveTimer()
    {
        downloadTimerSecond = "";
    }
    public string returnDownloadTimerSecondStr()
    {
        return downloadTimerSecond;
    }
    /// <summary>
    /// Completion callback type; downloadDic is handed back unchanged so the caller can match the
    /// result to its request.
    /// </summary>
    public delegate void DownloadByDownloadDicEndCallBack(Dictionary<string, object> downloadDic, bool isSuccess);

    /// <summary>
    /// Every path ends by invoking callBack exactly once with the same downloadDic; a file missing
    /// at localURL after a successful download is reported as a failure.
    /// </summary>
    public IEnumerator downloadByDownloadDic(Dictionary<string, object> downloadDic, DownloadByDownloadDicEndCallBack callBack)
    {
        ShareMethods.shareMethods.AddLogStrMessage("downloadByURL start");
        // URLStr is the address actually fetched, while UserInfo's UrlStr is the key used in
        // loadedMaterial, loaderObjectDic and textureAssetDic, so the two may differ. A missing
        // key makes the dictionary indexer throw.
        string url = downloadDic["URLStr"] as string;
        Dictionary<string, object> userInfoDic = downloadDic["UserInfo"] as Dictionary<string, object>;
        string keyUrl = userInfoDic["UrlStr"] as string;
        string functionType = userInfoDic["FunctionType"] as string;
        bool isSuccess = false;
        ShareMethods.shareMethods.AddLogStrMessage("downloadByURL url = " + url + " functionType = " + functionType);
        // Shader assets are not downloaded: a shared material is picked by substrings of the
        // lower-cased key, and the first match wins, so a key containing both boli and lvzhi maps
        // to lvZhiMat_PC. An empty key reports failure.
        if(functionType == "downloadShaderAsset")
        {
            if (!string.IsNullOrEmpty(keyUrl))
            {
                isSuccess = true;
                // Only the first request for a key adds it, so repeated requests keep the earlier
                // material and do not throw on Add.
                if (!ShareMethods.loadedMaterial.ContainsKey(keyUrl))
                {
                    if (keyUrl.ToLower().Contains("lvzhi") || keyUrl.ToLower().Contains("toutie02") || keyUrl.ToLower().Contains("toutie"))
                    {
                        ShareMethods.loadedMaterial.Add(keyUrl, ShareMethods.shareMethods.lvZhiMat_PC);
                    }
                    else if (keyUrl.ToLower().Contains("buxiugang"))
                    {
                        ShareMethods.loadedMaterial.Add(keyUrl, ShareMethods.shareMethods.buXiuGangMat);
                    }
                    else if (keyUrl.ToLower().Contains("boli"))
                    {
                        ShareMethods.loadedMaterial.Add(keyUrl, ShareMethods.shareMethods.BoLiMat);
                    }
                    else
                    {
                        ShareMethods.loadedMaterial.Add(keyUrl, ShareMethods.shareMethods.furnitureDefMat);
                    }
                }
            }
            // Waits one frame, so the callback never runs synchronously inside the caller's
            // StartCoroutine call.
            yield return 0;
            ShareMethods.shareMethods.AddLogStrMessage("downloadByURL shader end");
            callBack(downloadDic, isSuccess);
        }
        else
        {
            if (!string.IsNullOrEmpty(url))
            {
                object resourceSizeStr=  userInfoDic["ResourceSize"];
                // ResourceSize must be present and parse as an int, otherwise this throws; zero or
                // a negative value means the expected size is unknown, and no length check is
                // made.
                int resourceSize = int.Parse(resourceSizeStr.ToString());
                DownloadResult downloadResult = new DownloadResult();
                // The default is two attempts with a size-based timeout; button images get a
                // single 10-second attempt.
                int tryCount = 2;
                int timerSecond = ShareMethods.GetTimeoutSeconds(resourceSize);
                if(functionType == "downloadButtonImageUrl")
                {
                    tryCount = 1;
                    timerSecond = 10;
                }

                DownloadManage.downloadManage.addDownloadTimerStr("begin downloadByURL url = " + url+" timer = "+ShareMethods.GetCurTime(null));

                DateTime _beginTimer = DateTime.Now;
                string localURL = getLocalPath(functionType, url, userInfoDic);

                // Negative sizes are passed as 0, which turns off the size check inside the
                // download.
                yield return _downloadWithTryCount(url, localURL, tryCount, timerSecond, resourceSize > 0 ? (ulong)resourceSize : 0, downloadResult);

                TimeSpan _timeSpan = DateTime.Now - _beginTimer;
                // Ticks are 100 ns units, so dividing by 1e7 gives seconds; for example 25 s is
                // 250,000,000 ticks and is logged as 25.
                downloadTimerSecond += " resourceSize=" + (resourceSize / (1024.00f * 1024.00f)).ToString() + "M " + (_timeSpan.Ticks / 10000000.00).ToString() + " \r\n";
                if (downloadResult.Status == DownloadStatus.Successed)
                {
                    // Button images are reported as soon as the transfer succeeds; the file is
                    // neither opened nor cached here.
                    if (functionType == "downloadButtonImageUrl")
                    {
                        isSuccess = true;
                        callBack(downloadDic, isSuccess);
                    }
                    else
                    {
                        string UrlType = userInfoDic["UrlType"] as string;
                        string originalLocalURL = null;
                        // For a panorama downloaded while a layout other than the original is
                        // chosen, originalLocalURL points at the original layout's panorama path
                        // so that a copy is kept there. For example, original layout 12 and
                        // FangAnID "15" give a path for "12"; an unparsable FangAnID counts as 0
                        // and so also differs.
                        if (functionType == "downloadPanoramaAsset" && ShareMethods.currentProgramData.originalGUID != null && ShareMethods.currentProgramData.originalGUID != "" && ShareMethods.currentProgramData.originalGUID.Length > 0)
                        {
                            int originalChooseLayoutID = CSencesController.Instance.GetHouseLayoutIDByGUID(ShareMethods.currentProgramData.originalGUID);
                            string curFAID = userInfoDic["FangAnID"] as string;
                            int curChooseLayoutID = 0;
                            int.TryParse(curFAID, out curChooseLayoutID);
                            if (originalChooseLayoutID != 0 && originalChooseLayoutID != curChooseLayoutID)
                            {//如果是非原始户型的全景图，反而要存下之前原始户型的全景图片，以备还原
                                originalLocalURL = ShareMethods.ReturnPanoramaChoosePath(url, originalChooseLayoutID.ToString());
                            }
                        }

                        ShareMethods.shareMethods.AddLogStrMessage("downloadByURL localURL = " + localURL + " originalLocalURL = " + originalLocalURL);

                        // 按编号下载的贴图在本地目标文件不存在时，从源路径copy一份到目标文件
                        if (functionType == "downloadLinMoTestureAsset" && ShareMethods.curDeviceType == MyDeviceType.Windows && !File.Exists(localURL.Replace("file://", "")))
                        {
                            string directoryPath = Path.GetDirectoryName(localURL);
                            // 判断目标目录是否存在，如果不存在，则创建目标目录
                            if (!Directory.Exists(directoryPath))
                            {
                                try
                                {
                                    Directory.CreateDirectory(directoryPath);
                                }catch(Exception ex){ }
                            }
                            // File.Copy throws if the source is missing or CreateDirectory
                            // failed; the file is then missing and failure is reported below.
                            try
                            {
                                // Local-source textures reach their target by this copy, because
                                // the download step only marks local sources as Successed without
                                // moving any bytes.
                                File.Copy(url, localURL.Replace("file://", ""));
                            }catch(Exception ex){ }
                        }

                        // The file at localURL is the only source of bytes for every type handled
                        // below; if it is absent, the caller gets a failure.
                        if (File.Exists(localURL.Replace("file://", "")))
                        {
                            // Models and bundle textures hold encrypted bytes here, but for plain
                            // images these are the raw image bytes that LoadImage uses directly.
                            byte[] encryptedData = File.ReadAllBytes(localURL.Replace("file://", ""));

                            //全景图需要另存一份到原始户型目录中
                            if (functionType == "downloadPanoramaAsset" && !string.IsNullOrEmpty(originalLocalURL))
                            {
                                FileInfo originalPicFileInfo = new FileInfo(originalLocalURL.Replace("file://", ""));
                                // An existing copy at the original-layout path is never
                                // overwritten.
                                if (!originalPicFileInfo.Exists)
                                {
                                    ShareMethods.CreateAssetsFile(originalLocalURL.Replace("file://", ""), encryptedData, encryptedData.Length);
                                }
                            }
                            // Size check: with ResourceSize 2048, a 2048-byte file continues and a
                            // 2000-byte file reports failure; a ResourceSize of 0 or less accepts
                            // any length.
                            if (resourceSize <= 0 || (resourceSize > 0 && resourceSize == encryptedData.Length))
                            {
                                // Decryption runs off the main thread; AssetBundle and Texture2D
                                // work must go back to the main thread, hence QueueOnMainThread
                                // before LoadDecryptedAsset.
                                Loom.RunAsync(() =>
                                {
                                    byte[] decryptedData = null;
                                    // Models (UrlType "1") are always decrypted; textures (UrlType
                                    // "2") are decrypted only when the url contains .unity3d;
                                    // other images leave decryptedData null and are loaded from
                                    // the raw bytes.
                                    if (UrlType == "1")
                                    {//模型文件
                                        decryptedData = AESEncryption.AESDecrypt(encryptedData, DrawRoomScript.drawRoomScript.shareMathD.key_3D);
                                    }
                                    else if (UrlType == "2")
                                    {
                                        if (url.ToLower().Contains(".unity3d"))
                                        {//贴图的AB包文件
                                            decryptedData = AESEncryption.AESDecrypt(encryptedData, DrawRoomScript.drawRoomScript.shareMathD.key_3D);
                                        }
                                    }
                                    Loom.QueueOnMainThread(() =>
                                    {
                                        // The loading coroutine runs on this component, so it
                                        // stops if the component's GameObject is destroyed or
                                        // deactivated before it finishes.
                                        StartCoroutine(LoadDecryptedAsset(UrlType, encryptedData, keyUrl, url, downloadResult, functionType, userInfoDic, callBack, downloadDic, decryptedData));
                                    });
                                });
                            }
                            else
                            {
                                callBack(downloadDic, false);
                            }
                        }
                        else
                        {
                            callBack(downloadDic, false);
                        }
                    }

                }
                else
                {
                    // Only Error and RecourseSizeNOTMatch are uploaded as diagnostics; any other
                    // non-success status goes to the caller without an upload.
                    if (downloadResult.Status == DownloadStatus.Error || downloadResult.Status == DownloadStatus.RecourseSizeNOTMatch)
                    {
                        PCExampleClass pCExampleClass = new PCExampleClass();
                        pCExampleClass.UploadAppDiagnosisForError("downloadByDownloadDic ErrorMessage: " + downloadResult.ErrorMessage);
                    }
                    callBack(downloadDic, isSuccess);
                }
                // Runs after each download on the URL path whatever the outcome, and possibly
                // before the asynchronous decode and load has finished.
                CUserInterface.fnGetMemoryToIOS();
                DownloadManage.downloadManage.addDownloadTimerStr("end downloadByURL url = " + url + " timer = " + ShareMethods.GetCurTime(null));

            }
            else
            {
                // An empty URLStr fails at once, without touching the network or the disk.
                callBack(downloadDic, isSuccess);
            }
            ShareMethods.shareMethods.AddLogStrMessage("downloadByURL file end");

        }

        ShareMethods.shareMethods.AddLogStrMessage("downloadByURL end");
    }
    /// <summary>
    /// Runs on the main thread after decryption and fills the cache keyed by keyUrl:
    /// loaderObjectDic for models, textureAssetDic for bundle and plain textures. It ends by
    /// releasing any request kept in downloadResult on Windows and WebGL and then calling callBack
    /// with isSuccess. isSuccess stays false for an unknown UrlType or for null decrypted data.
    /// </summary>
    private IEnumerator LoadDecryptedAsset(string UrlType, byte[] encryptedData, string keyUrl, string url, DownloadResult downloadResult, string functionType, Dictionary<string, object> userInfoDic, DownloadByDownloadDicEndCallBack callBack, Dictionary<string, object> downloadDic, byte[] decryptedData)
    {
        bool isSuccess = false;
        if (UrlType == "1")
        {//模型文件
            // A null decryption result leaves isSuccess false, so the caller sees a failure.
            if (decryptedData != null)
            {
                ShareMethods.shareMethods.AddLogStrMessage("downloadByURL Model u3d Begin");
                if (!ShareMethods.shareMethods.loaderObjectDic.ContainsKey(keyUrl))
                {
                    // Both this delay and the load below yield, so another download of the same
                    // key can fill the cache in the meantime; that is why ContainsKey is checked
                    // again before Add.
                    yield return new WaitForSeconds(0.1f);
                    //使用新的可接受字节数组实例化AssetBundle
                    AssetBundleCreateRequest request = AssetBundle.LoadFromMemoryAsync(decryptedData);
                    yield return request;
                    try
                    {
                        // If the bundle failed to load, assetBundle is null and the access below
                        // throws; the catch logs it and isSuccess stays false.
                        AssetBundle bundle = request.assetBundle;
                        if (!ShareMethods.shareMethods.loaderObjectDic.ContainsKey(keyUrl))
                        {
                            ShareMethods.shareMethods.loaderObjectDic.Add(keyUrl, bundle.mainAsset);
                        }
                        // Unload(false) frees the bundle itself but keeps the already loaded main
                        // asset, which the cache still references.
                        bundle.Unload(false);
                        isSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        ShareMethods.shareMethods.AddLogStrMessage("decryptedFileByData model ex =" + ex.Message);
                    }
                    request = null;
                }
                else
                {
                    // A key already cached counts as success without loading the bundle again.
                    isSuccess = true;
                }
                ShareMethods.shareMethods.AddLogStrMessage("downloadByURL Model u3d end");
            }
        }
        else if (UrlType == "2")
        {
            if (url.ToLower().Contains(".unity3d"))
            {//贴图的AB包文件
                if (decryptedData != null)
                {
                    ShareMethods.shareMethods.AddLogStrMessage("downloadByURL texture u3d Begin");
                    if (!ShareMethods.shareMethods.textureAssetDic.ContainsKey(keyUrl))
                    {
                        yield return new WaitForSeconds(0.1f);
                        //使用新的可接受字节数组实例化AssetBundle
                        AssetBundleCreateRequest request = AssetBundle.LoadFromMemoryAsync(decryptedData);
                        yield return request;
                        try
                        {
                            AssetBundle bundle = request.assetBundle;
                            // The cast throws if the bundle's main asset is not a Texture2D, and
                            // the catch then reports failure.
                            Texture2D texture = (Texture2D)bundle.mainAsset;
                            if (!ShareMethods.shareMethods.textureAssetDic.ContainsKey(keyUrl))
                            {
                                ShareMethods.shareMethods.textureAssetDic.Add(keyUrl, texture);
                            }
                            bundle.Unload(false);
                            isSuccess = true;
                        }
                        catch (Exception ex)
                        {
                            ShareMethods.shareMethods.AddLogStrMessage("decryptedFileByData texture ex =" + ex.Message);
                        }
                        request = null;
                    }
                    else
                    {
                        isSuccess = true;
                    }
                    ShareMethods.shareMethods.AddLogStrMessage("downloadByURL texture u3d end");
                }
            }
            else
            {
                try
                {
                    ShareMethods.shareMethods.AddLogStrMessage("downloadByURL texture image begin");
                    if (!ShareMethods.shareMethods.textureAssetDic.ContainsKey(keyUrl)) {
                        // The 1x1 size is only a starting point; LoadImage replaces both size and
                        // content with the decoded image.
                        Texture2D texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                        texture.LoadImage(encryptedData);
                        // DownloadGuiZaoNiSuCai images whose url lacks _wrapper are downsampled to
                        // 512x512 when the SubTex entry has isPuMan set or the url contains _ping,
                        // and the full-size original is destroyed to free its memory.
                        if (functionType == "DownloadGuiZaoNiSuCai" && !url.ToLower().Contains("_wrapper")) {
                            if (userInfoDic.ContainsKey("SubTex")) {
                                RoomProductSubTexture subTexture = userInfoDic["SubTex"] as RoomProductSubTexture;
                                if (subTexture.isPuMan || url.ToLower().Contains("_ping")) {
                                    Texture2D original = texture;
                                    texture = scaleTexture(texture, 512, 512, texture.format);
                                    Destroy(original);
                                }
                            }
                        }
                        texture.Apply();
                        ShareMethods.shareMethods.textureAssetDic.Add(keyUrl, texture);
                    }
                    // Reached both when the texture was just added and when the key was already
                    // cached.
                    isSuccess = true;
                    ShareMethods.shareMethods.AddLogStrMessage("downloadByURL texture image end");
                }
                catch (Exception ex)
                {
                    ShareMethods.shareMethods.AddLogStrMessage("downloadByURL texture image ex =" + ex.Message);
                }
            }
        }

        // Only Windows and WebGL dispose the request and texture handler kept in the result; each
        // is null unless the download step stored it.
        if (ShareMethods.curDeviceType == MyDeviceType.Windows || ShareMethods.curDeviceType == MyDeviceType.WebGL)
        {
            if (downloadResult.downloadHandlerTex != null)
            {
                downloadResult.downloadHandlerTex.Dispose();//释放空间
            }
            if (downloadResult.unityWebRequest != null)
            {
                downloadResult.unityWebRequest.Dispose();
            }
        }

        callBack(downloadDic, isSuccess);
    }

    private string getLocalPath(string functionType, string url, Dictionary<string, object> userInfoDic)
    {

        int materialID = 0;
        // materialID is read only for downloadTestureAsset2, and only when it is stored as a
        // string; any other value leaves it 0.
        if (functionType == "downloadTestureAsset2" && userInfoDic.ContainsKey("materialID"))
        {
            int.TryParse(userInfoDic["materialID"] as string, out materialID);
        }

        string localURL = null;
        Products proDto = null;
        ProductModels modelDto = null;

        switch (functionType)
        {
            case "downloadButtonImageUrl":
            case "downLoadProductDtoAsset":
            case "downloadTestureAsset2":
                // Without a product, a positive materialID selects the material library folder:
                // materialID "37" with url ".../wood.png" gives materialsPath("37", "wood.png");
                // otherwise the product-less choose path is used.
                proDto = userInfoDic["ProDto"] as Products;
                if (proDto == null)
                {
                    if (materialID > 0)
                    {//材料库的贴图
                        string fileName = Path.GetFileName(url);
                        localURL = ShareMethods.materialsPath(materialID.ToString(), fileName);
                    }
                    else
                    {
                        localURL = ShareMethods.ReturnChoosePath(url, "");
                    }
                }
                else
                {
                    localURL = ShareMethods.ReturnChoosePath(url, proDto.ID);
                }
                break;
            case "DownloadGuiZaoNiSuCai":
                proDto = userInfoDic["ProDto"] as Products;
                // This type supplies its own target path in localURLStr instead of deriving one
                // from the url.
                localURL = userInfoDic["localURLStr"] as string;
                break;
            case "downloadLinMoTestureAsset":
                localURL = ShareMethods.ReturnChoosePath(url, "");
                // LinMo textures and custom images reuse the product-less path, with its
                // /Furnitures/ segment swapped for their own folder.
                localURL = localURL.Replace("/Furnitures/", "/LinMo/");
                break;
            case "downloadModelAssetCallBackTo":
                modelDto = userInfoDic["ProDto"] as ProductModels;
                // ProDto must be a ProductModels here; a failed cast leaves modelDto null, and
                // reading ID then throws.
                localURL = ShareMethods.ReturnChoosePath(url, modelDto.ID);
                break;
            case "downloadPanoramaAsset":
                string FangAnID = userInfoDic["FangAnID"] as string;
                localURL = ShareMethods.ReturnPanoramaChoosePath(url, FangAnID);
                break;
            case "downloadCustomTestureAsset2":
                localURL = ShareMethods.ReturnChoosePath(url, "");
                localURL = localURL.Replace("/Furnitures/", "/CustomerImages/");
                break;
            default:
                localURL = "";
                break;
        }

        return localURL;
    }

    // 判断 URL 是否为在线链接
    private bool IsHttpUrl(string url)
    {
        return url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
               url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
    }

    // 统一处理下载路径
    private string GetDownloadUrl(string url)
    {
        if (IsHttpUrl(url))
        {
            return url;
        }

        if (ShareMethods.curDeviceType == MyDeviceType.Windows || ShareMethods.curDeviceType == MyDeviceType.WebGL)
        {
            return "file://" + url.Replace("\\", "/");
        }
        else if (ShareMethods.curDeviceType == MyDeviceType.Android)
        {
            return url.Contains("file://") ? url : "file://" + url;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return url.Contains("file://") ? url : "file://" + url;
        }
        else
        {
            return url;
        }
    }

    // 支持多次重试的封装
    private IEnumerator _downloadWithTryCount(string url, string localURL, int tryCount, int timeoutSeconds, ulong resourceSize, DownloadResult downloadResult)
    {
        // Runs attempts one after another on the same downloadResult and stops at the first
        // Successed. After a failed attempt it waits 2 seconds, the last attempt included, so a
        // failed two-attempt run includes 4 seconds of waiting.
        for (int attempt = 0; attempt < tryCount; attempt++)
        {
            yield return _download_unityWebRequest_withPartial(url, localURL, timeoutSeconds, resourceSize, downloadResult);

            if (downloadResult.Status == DownloadStatus.Successed)
            {
                yield break;
            }

            // The request of the final attempt is not disposed here.
            if (attempt < tryCount - 1 && downloadResult.unityWebRequest != null)
                downloadResult.unityWebRequest.Dispose();

            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// Single-request variant without resume: image extensions get a texture handler, and on
    /// success the request and handler are stored in downloadResult for later disposal. Local paths
    /// skip the connection and protocol error checks, and on Windows a missing local file is an
    /// error.
    /// </summary>
    private IEnumerator _download_unityWebRequest(string url, int timeoutSeconds, ulong resourceSize, DownloadResult downloadResult)
    {
        string downloadUrl = "";
        bool isLocalURL = false;

        if (url.ToLower().StartsWith("http://") || url.ToLower().StartsWith("https://"))
        {
            downloadUrl = url;
        }
        else
        {
            isLocalURL = true;
            if (ShareMethods.curDeviceType == MyDeviceType.Windows || ShareMethods.curDeviceType == MyDeviceType.WebGL)
            {
                downloadUrl = "file://" + url;
                downloadUrl = downloadUrl.Replace("\\", "/");
            }
            else if (ShareMethods.curDeviceType == MyDeviceType.Android)
            {
                if (!url.Contains("file://"))
                {
                    downloadUrl = "file://" + url;
                }
                else
                {
                    downloadUrl = url;
                }
            }
            else
            {
                downloadUrl = url;
            }
        }

        UnityWebRequest www = UnityWebRequest.Get(downloadUrl);
        if (!curWebRequestDic.ContainsKey(url))
        {
            curWebRequestDic.Add(url, www);// 将下载任务添加到字典中
        }
        DownloadHandlerTexture texDl = null;
        if (url.ToLower().EndsWith(".jpg") || url.ToLower().EndsWith(".jpeg") ||
            url.ToLower().EndsWith(".png") || url.ToLower().EndsWith(".bmp") ||
            url.ToLower().EndsWith(".tif") || url.ToLower().EndsWith(".tga") ||
            url.ToLower().EndsWith(".psd"))
        {
            texDl = new DownloadHandlerTexture(true);
            www.downloadHandler = texDl;
        }
        www.timeout = timeoutSeconds;
        yield return www.SendWebRequest();

        bool isRequestError = !isLocalURL &&
            (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError);
        if (isRequestError)
        {
            downloadResult.Status = DownloadStatus.Error;
            if (www.result == UnityWebRequest.Result.ConnectionError)
            {
                downloadResult.ErrorMessage = "Access URL error1.ConnectionError downloadUrl=" + downloadUrl + ",Error:" + www.error + ",code:" + www.responseCode + " isLocalURL = " + isLocalURL;
            }
            else if (www.result == UnityWebRequest.Result.ProtocolError)
            {
                downloadResult.ErrorMessage = "Access URL error2.ProtocolError downloadUrl=" + downloadUrl + ",Error:" + www.error + ",code:" + www.responseCode + " isLocalURL = " + isLocalURL;
            }
        }
        else if (isLocalURL && ShareMethods.curDeviceType == MyDeviceType.Windows && !File.Exists(url))
        {
            downloadResult.Status = DownloadStatus.Error;
            downloadResult.ErrorMessage = "Access URL error5.downloadUrl=" + downloadUrl + ",Error : !File.Exists,code:" + www.responseCode + ",isLocalURL = " + isLocalURL;
        }
        else if (www.isDone)
        {
            // The size check is skipped when resourceSize is 0; with 5000 bytes expected and 4800
            // received, the status is RecourseSizeNOTMatch.
            if (www.downloadedBytes != resourceSize && resourceSize != 0)
            {
                downloadResult.Status = DownloadStatus.RecourseSizeNOTMatch;
                downloadResult.ErrorMessage = "Access URL error3.resourceSizeError downloadUrl=" + downloadUrl + " resourceSize error,code:" + www.responseCode + " isLocalURL = " + isLocalURL;
            }
            else
            {
                downloadResult.Status = DownloadStatus.Successed;
                downloadResult.unityWebRequest = www;
                downloadResult.downloadHandlerTex = texDl;

                allDownloadByteLength += www.downloadedBytes;
            }
        }
        else
        {
            downloadResult.Status = DownloadStatus.Error;
            downloadResult.ErrorMessage = "Access URL error4.downloadUrl=" + downloadUrl + ",Error:" + www.error + " responseCode = " + www.responseCode + " isLocalURL = " + isLocalURL;
        }

        // The entry is removed on every outcome, so a later request for the same url can register
        // again.
        if (curWebRequestDic.ContainsKey(url))
        {
            curWebRequestDic.Remove(url);
        }
    }

    // 取消当前下载的内容
    public void deleteLoadingBoxRemoveWebRequest(string url)
    {
        // Cancels by the caller's original url, the same key the download coroutines register
        // under; an unknown url does nothing.
        if (curWebRequestDic.ContainsKey(url))
        {
            UnityWebRequest www = curWebRequestDic[url];
            if (www != null)
            {
                try
                {
                    // Close failures are swallowed, so the request is still disposed and removed
                    // from the dictionary.
                    if (www.downloadHandler is PartialDownloadHandler handler)
                    {
                        handler.CloseFile();
                    }
                }
                catch (Exception ex)
                {
                    // 忽略关闭时异常
                }
                www.Dispose(); // 销毁 UnityWebRequest
            }

            curWebRequestDic.Remove(url); // 从字典中移除下载任务
        }
    }


    /// <summary>
    /// Hands localURL and a resume offset to PartialDownloadHandler; the offset is the size of
    /// localURL + ".tmp" when that file exists. Local sources are not transferred: they are marked
    /// Successed after a 0.1 s wait. Online requests are registered in curWebRequestDic under the
    /// original url for cancelling and removed when they end.
    /// </summary>
    private IEnumerator _download_unityWebRequest_withPartial(string url, string localURL, int timeoutSeconds, ulong resourceSize, DownloadResult downloadResult)
    {
        string downloadUrl = GetDownloadUrl(url);
        bool isLocalURL = !IsHttpUrl(url);

        ulong downloadedBytes = 0;
        string tempPath = localURL + ".tmp";

        if (File.Exists(tempPath))
        {
            downloadedBytes = (ulong)new FileInfo(tempPath).Length;
        }

        if (!isLocalURL)
        {
            using (var www = new UnityWebRequest(downloadUrl, "GET"))
            {
                if (!curWebRequestDic.ContainsKey(url))
                {
                    curWebRequestDic.Add(url, www);// 将下载任务添加到字典中
                }


                www.timeout = timeoutSeconds;
                var partialHandler = new PartialDownloadHandler(localURL, downloadedBytes);
                www.downloadHandler = partialHandler;
                www.useHttpContinue = false;

                if (downloadedBytes > 0)
                {
                    // An open-ended range: with 300,000 bytes already in the temporary file the
                    // header is "bytes=300000-", asking for the rest.
                    www.SetRequestHeader("Range", $"bytes={downloadedBytes}-");
                }

                yield return www.SendWebRequest();

                // 如果返回 200（非 206），可能服务器不支持 Range，删除临时文件重下
                if (www != null &&  (www.responseCode == 200 || www.responseCode == 416))
                {
                    // Only a resumed attempt restarts: 200 means the full body came instead of the
                    // range, and 416 means the offset lies beyond the file. The temporary file is
                    // deleted, and the recursive call starts again from offset 0.
                    if(downloadedBytes > 0)
                    {
                        partialHandler.CloseFile();
                        File.Delete(tempPath);
                        // The restart is awaited, so the retry loop sees its status; the new
                        // request takes this url's place for cancelling.
                        curWebRequestDic.Remove(url);
                        yield return _download_unityWebRequest_withPartial(url, localURL, timeoutSeconds, resourceSize, downloadResult);
                        yield break;
                    }
                }

                if ( www != null && www.result != UnityWebRequest.Result.Success)
                {
                    downloadResult.Status = DownloadStatus.Error;
                    downloadResult.ErrorMessage = $"Download failed: {www.error}, code: {www.responseCode}";
                }
                else
                {
                    // Success is judged on the combined size: 300,000 resumed bytes plus 700,000
                    // received give 1,000,000, which matches a resourceSize of 1,000,000.
                    ulong totalBytes = downloadedBytes + www.downloadedBytes;

                    if (resourceSize > 0 && totalBytes != resourceSize)
                    {
                        // 文件不完整
                        downloadResult.Status = DownloadStatus.RecourseSizeNOTMatch;
                        downloadResult.ErrorMessage = $"File size mismatch. Got {totalBytes}, expected {resourceSize}";
                    }
                    else
                    {
                        // 下载成功
                        downloadResult.Status = DownloadStatus.Successed;
                        // Only the bytes of this request are counted, not those resumed from the
                        // temporary file.
                        allDownloadByteLength += www.downloadedBytes;
                    }
                }
                // The handler is closed on every outcome that reaches this point, before the using
                // block disposes the request.
                partialHandler.CloseFile();
                if (curWebRequestDic.ContainsKey(url))
                {
                    curWebRequestDic.Remove(url);
                }
            }
        }
        else
        {
            // Local sources need no transfer; downloadByDownloadDic then reads or copies the file
            // itself.
            downloadResult.Status = DownloadStatus.Successed;
            downloadResult.ErrorMessage = "Local file, skip download.";
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Writes a finished request's bytes to the product's choose path when no file exists there,
    /// then disposes the request; the path comes from UserInfo's UrlStr and ProDto.ID.
    /// </summary>
    private void downLoadThreeDListImageEndSaveFile(UnityWebRequest _www, Dictionary<string, object> userInfoDic, Dictionary<string, object> downloadDic)
    {
        ShareMethods.shareMethods.AddLogStrMessage("downLoadThreeDListImageEndSaveFile");
        string url = userInfoDic["UrlStr"] as string;
        Products proDto = userInfoDic["ProDto"] as Products;

        string localURL = ShareMethods.ReturnChoosePath(url, proDto.ID);
        if (!new FileInfo(localURL.Replace("file://", "")).Exists)
        {
            ShareMethods.CreateAssetsFile(localURL.Replace("file://", ""), _www.downloadHandler.data, (int)_www.downloadedBytes);
        }
        _www.Dispose(); // 释放资源，关闭数据流
        ShareMethods.shareMethods.AddLogStrMessage("downLoadThreeDListImageEndSaveFile end");
    }

    /// <summary>
    /// Resamples source into a new width x height texture with bilinear filtering, mapping each
    /// destination pixel index to normalized coordinates.
    /// </summary>
    Texture2D scaleTexture(Texture2D source, int width, int height, TextureFormat format)
    {
        Texture2D tex = new Texture2D(width, height, format, false);
        // GetPixels only supplies an array of the right length; every entry is overwritten below.
        Color[] texColors = tex.GetPixels(0);

        // This reduces to 1/width (and 1/height below). For width 512 and i = 1030 the sample is u
        // = (1030 % 512)/512 = 6/512 and v = floor(1030/512)/512 = 2/512, since i / width is
        // integer division.
        float xScale = 1.0f / source.width * ((float)source.width / width);
        float yScale = 1.0f / source.height * ((float)source.height / height);
        for (int i = 0; i < texColors.Length; i++)
            texColors[i] = source.GetPixelBilinear(xScale * ((float)i % width), yScale * Mathf.Floor(i / width));
        tex.SetPixels(texColors, 0); tex.Apply();
        return tex;
    }
}

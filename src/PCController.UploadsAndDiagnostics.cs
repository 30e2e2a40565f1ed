/*
 * Mostly relays requests from the UI to the shared UnityToService object. Each public request
 * method stores the caller's delegate in a field and passes a private success/fail handler pair,
 * which parse the JSON reply with Json.NET and hand it back with a true or false flag. The same
 * partial class also holds process-wide static flags and the file-path rules for each platform. It
 * also launches the external download tool, lowers texture mip levels when memory runs short, and
 * turns server errors into alerts and diagnostic uploads. It loads images through a local file
 * cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public partial class PCController : MonoBehaviour
{
    [HideInInspector]
    public static string curHouseLayoutJson = null;

    [HideInInspector]
    public static bool ActivityState = false;

    [HideInInspector]
    public static int CurrentRangeType = -1;

    [HideInInspector]
    public static bool DisplayLogoOnBrochure = false;

    [HideInInspector]
    public static bool DisplayLogoOnDesign = false;

    [HideInInspector]
    public static bool DisplayLogoOnQuotation = false;

    [HideInInspector]
    public static bool dontDisplayProductPrice = false;

    //产品库选择范围类型
    public static int[] CurrentRangeTypes = new int[] { };

    /// <summary>
    /// alertMessageCallback resets this to 0 when the user confirms leaving the design.
    /// </summary>
    [HideInInspector]
    public static int saveStatus = 0;

    [HideInInspector]
    public static bool IsMember = true;

    [HideInInspector]
    public static bool isDesignBtnClick = false;

    [HideInInspector]
    public static bool isNewBuildBtnClick = false;

    [HideInInspector]
    public static bool IsSwitchCode = false;

    /// <summary>
    /// Set to true by alertMessageCallback just before the current program data is cleared.
    /// </summary>
    [HideInInspector]
    public static bool backExitDesign = false;

    [HideInInspector]
    public static bool showUnBindCurDeviceAlert = false;

    [HideInInspector]
    public static Color textGreenColor = new Color(0x5c / 255f, 0xa3 / 255f, 0x4e / 255f);

    public static string clientMenuPath = string.Empty;

    /// <summary>
    /// Used by GetMemoryStatus as a floor for the texture mipmap limit; at -1 the fixed floors of 0
    /// and 2 apply unchanged.
    /// </summary>
    public static int GraphyMemorize = -1;

    public static string effectName = string.Empty;

    public static bool isOpenSingleItem = true;

    private void PersonalScanHouseLayoutDiagramSuccessCallback(string str, string userInfoStr = "")
    {
        // The reply is parsed only when a listener is registered; with no delegate stored, the
        // reply string is ignored.
        if (myPersonScanHouseLayoutDiagramCallBack != null)
        {
            var result = JsonConvert.DeserializeObject<ScanCoreHouseLayoutDiagramReponseData>(str);

            myPersonScanHouseLayoutDiagramCallBack(true, result);
        }
    }

    private void PersonalScanHouseLayoutDiagramFailCallback(string str, string userInfoStr = "")
    {
        if (myPersonScanHouseLayoutDiagramCallBack != null)
        {
            // The failure reply is parsed as the same response type, so the service is expected to
            // send JSON of that shape on failure too; text that is not valid JSON makes
            // JsonConvert throw here.
            var result = JsonConvert.DeserializeObject<ScanCoreHouseLayoutDiagramReponseData>(str);

            myPersonScanHouseLayoutDiagramCallBack(false, result);
        }
    }

    public void personUploadFiles(string url, string name, PersonUploadFilesCallBack callBack)
    {
        // One field holds the delegate, so a second call before the first reply arrives replaces
        // it, and both replies then reach the newer caller.
        myPersonUploadFilesCallBack = callBack;
        UnityToService.unityToService.UploadFiles(url, name, PersonalUploadFilesSuccessCallback, PersonalUploadFilesFailCallback);
    }

    //personUploadFilesCallback, 传递Ftp图片Url绝对路径给外部调用者
    private void PersonalUploadFilesSuccessCallback(string str, string userInfoStr = "")
    {
        if (myPersonUploadFilesCallBack != null)
        {
            // The reply reaches the caller as an UploadFilesReponseData object; the handler keeps
            // no copy of it.
            var result = JsonConvert.DeserializeObject<UploadFilesReponseData>(str);
            myPersonUploadFilesCallBack(true, result);
        }
    }

    private void PersonalUploadFilesFailCallback(string str, string userInfoStr = "")
    {
        if (myPersonUploadFilesCallBack != null)
        {
            var result = JsonConvert.DeserializeObject<UploadFilesReponseData>(str);
            myPersonUploadFilesCallBack(false, result);
        }
    }

    public void personIdentifyLayoutDwgToDxf(string url, IdentifyLayoutDwgToDxfCallBack callBack)
    {
        myIdentifyLayoutDwgToDxfCallBack = callBack;
        // Same pattern as the upload: the stored delegate is read only when the service calls one
        // of the two handlers.
        UnityToService.unityToService.IdentifyLayoutDwgToDxf(url, PersonIdentifyLayoutDwgToDxfSuccessCallback,
            PersonIdentifyLayoutDwgToDxfFailCallback);
    }

    //personIdentifyLayoutDwgToDxfCallback, 传递PB绝对路径给外部调用者
    private void PersonIdentifyLayoutDwgToDxfSuccessCallback(string str, string userInfoStr = "")
    {
        if (myIdentifyLayoutDwgToDxfCallBack != null)
        {
            var result = JsonConvert.DeserializeObject<IdentifyLayoutDwgToDxfReponseData>(str);
            myIdentifyLayoutDwgToDxfCallBack(true, result);
        }
    }

    private void PersonIdentifyLayoutDwgToDxfFailCallback(string str, string userInfoStr = "")
    {
        if (myIdentifyLayoutDwgToDxfCallBack != null)
        {
            var result = JsonConvert.DeserializeObject<IdentifyLayoutDwgToDxfReponseData>(str);
            myIdentifyLayoutDwgToDxfCallBack(false, result);
        }
    }

    public void personIdentityType(int type, PersonIdentityType callBack)
    {
        myPersonIdentityType = callBack;
        // The numeric identity type is passed through unchanged; this method does no range check
        // on it.
        UnityToService.unityToService.UpdateCustomerIdentity(type, PersonalIdentityTypeSuccessCallback, PersonalIdentityTypeFailCallback);
    }

    private void PersonalIdentityTypeSuccessCallback(string str, string userInfoStr = "")
    {
        if (myPersonIdentityType != null)
        {
            // The identity type, address and name updates all parse their replies as
            // defaultAddData, so their callers get the same result shape.
            var result = JsonConvert.DeserializeObject<defaultAddData>(str);
            myPersonIdentityType(true, result);
        }
    }

    private void PersonalIdentityTypeFailCallback(string str, string userInfoStr = "")
    {
        if (myPersonIdentityType != null)
        {
            var result = JsonConvert.DeserializeObject<defaultAddData>(str);
            myPersonIdentityType(false, result);
        }
    }

    public void personIdentityAddress(string address, PersonIdentityTypeAddress callBack)
    {
        myPersonIdentityTypeAddress = callBack;
        // The address string is forwarded as given; an empty or null address is left for the
        // service to handle.
        UnityToService.unityToService.UpdateIndentityAddressDetail(address, PersonalIdentityAddressSuccessCallback, PersonalIdentityAddressFailCallback);
    }

    private void PersonalIdentityAddressSuccessCallback(string str, string userInfoStr = "")
    {
        if (myPersonIdentityTypeAddress != null)
        {
            var result = JsonConvert.DeserializeObject<defaultAddData>(str);
            myPersonIdentityTypeAddress(true, result);
        }
    }

    private void PersonalIdentityAddressFailCallback(string str, string userInfoStr = "")
    {
        if (myPersonIdentityTypeAddress != null)
        {
            var result = JsonConvert.DeserializeObject<defaultAddData>(str);
            myPersonIdentityTypeAddress(false, result);
        }
    }

    public void personIdentityName(string name, PersonIdentityTypeName callBack)
    {
        myPersonIdentityTypeName = callBack;
        // Has its own delegate field, so a pending address or type update is not overwritten by a
        // name update.
        UnityToService.unityToService.UpdateIndentityName(name, PersonalIdentityNameSuccessCallback, PersonalIdentityNameFailCallback);
    }

    private void PersonalIdentityNameSuccessCallback(string str, string userInfoStr = "")
    {
        if (myPersonIdentityTypeName != null)
        {
            var result = JsonConvert.DeserializeObject<defaultAddData>(str);
            myPersonIdentityTypeName(true, result);
        }
    }

    private void PersonalIdentityNameFailCallback(string str, string userInfoStr = "")
    {
        if (myPersonIdentityTypeName != null)
        {
            var result = JsonConvert.DeserializeObject<defaultAddData>(str);
            myPersonIdentityTypeName(false, result);
        }
    }

    public void personRenderHousePanorama(RenderHousePanoramaRequestData data, PersonRenderHousePanoramaCallBack callBack)
    {
        myPersonRenderHousePanoramaCallBack = callBack;
        // The request data object is passed through unchanged to RenderHousePanoramaService.
        UnityToService.unityToService.RenderHousePanoramaService(data, PersonalRenderHousePanoramaSuccessCallback, PersonalRenderHousePanoramaFailCallback);
    }

    private void PersonalRenderHousePanoramaSuccessCallback(string str, string userInfoStr = "")
    {
        if (myPersonRenderHousePanoramaCallBack != null)
        {
            var result = JsonConvert.DeserializeObject<RenderHousePanoramaReponseData>(str);
            myPersonRenderHousePanoramaCallBack(true, result);
        }
    }

    private void PersonalRenderHousePanoramaFailCallback(string str, string userInfoStr = "")
    {
        if (myPersonRenderHousePanoramaCallBack != null)
        {
            var result = JsonConvert.DeserializeObject<RenderHousePanoramaReponseData>(str);
            myPersonRenderHousePanoramaCallBack(false, result);
        }
    }

    public void PersonGenerateKrPanoNavUrl(GenerateKrPanoNavUrlRequestData data, string guid, PersonGenerateKrPanoNavUrlCallback callBack)
    {
        myPersonGenerateKrPanoNavUrlCallback = callBack;
        // The guid goes to the service together with the request data; the reply comes back
        // through the two handlers below.
        UnityToService.unityToService.GenerateKrPanoNavUrlService(data, guid, PersonGenerateKrPanoNavUrlSuccessCallback, PersonGenerateKrPanoNavUrlFailCallback);
    }

    private void PersonGenerateKrPanoNavUrlSuccessCallback(string str, string userInfoStr = "")
    {
        if (myPersonGenerateKrPanoNavUrlCallback != null)
        {
            var result = JsonConvert.DeserializeObject<GenerateKrPanoNavUrlResultData>(str);
            // Of all the handler pairs in this file, only this one forwards userInfoStr to the
            // caller's delegate; the other pairs drop it.
            myPersonGenerateKrPanoNavUrlCallback(true, result, userInfoStr);
        }
    }

    private void PersonGenerateKrPanoNavUrlFailCallback(string str, string userInfoStr = "")
    {
        if (myPersonGenerateKrPanoNavUrlCallback != null)
        {
            var result = JsonConvert.DeserializeObject<GenerateKrPanoNavUrlResultData>(str);
            myPersonGenerateKrPanoNavUrlCallback(false, result, userInfoStr);
        }
    }

    #region ReturnStreamingAssetsPath--mac和window平台返回不同资源路径

    public string ReturnStreamingAssetsPath(string path)
    {
        string fileName = Path.GetFileName(path);
        if (Application.platform == RuntimePlatform.OSXEditor)
        {
            path = Application.streamingAssetsPath + "/";
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            path = Application.streamingAssetsPath + "\\";
            // In the Windows editor, every forward slash is turned into a backslash, so the
            // returned path uses a single kind of separator.
            path = path.Replace("/", "\\");
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            path = Application.streamingAssetsPath + "/";
        }

        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            path += fileName;
        }
        else
        {
            path = "file://" + path + fileName;
        }

        return path;
    }

    #endregion ReturnStreamingAssetsPath--mac和window平台返回不同资源路径

    #region runCMD--使用外部运行程序(下载解压-模拟点击方式)

    /// <summary>
    /// Builds the tool path from the folder above Application.dataPath. For example,
    /// "C:/App/Game_Data" is cut after its last slash to "C:/App/", which gives
    /// "C:/App/RawDownload.exe".
    /// </summary>
    public void runCMD(string localURL)
    {
        string path = Application.dataPath;
        int pathLastIndex = path.LastIndexOf("/");
        path = path.Remove(pathLastIndex + 1);

        path = path + "RawDownload.exe";

        string extension = Path.GetExtension(localURL);

        string appPath = null;

        // If the current executable's path cannot be read, a localized alert is shown and the
        // method returns before anything is launched or killed.
        try
        {
            appPath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
        }
        catch (Exception)
        {
            ZFTools.AlertTips(MultilingualController.GetLocalizationStringByKey("获取新版本出错,请前往官网下载"), 1);
            return;
        }

        // For archives whose extension contains "rar", the current executable's file name is
        // appended after a space as a second argument to the tool. Path.GetExtension returns an
        // empty string when there is no extension, so such paths skip this.
        if (extension.Contains("rar"))
        {
            localURL = localURL + " " + Path.GetFileName(appPath);
        }

        // The tool is started first, and then this process is killed at once. Nothing after the
        // Kill call runs, and Unity's normal quit handling is bypassed.
        Shell32Data.RunDownLoadExe(path, localURL);
        //结束旧进程,替换新的程序
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }

    #endregion runCMD--使用外部运行程序(下载解压-模拟点击方式)

    /// <summary>
    /// Reads physical memory and sets QualitySettings.globalTextureMipmapLimit, which is how many
    /// top mip levels Unity skips for textures. A limit of 2 loads textures at a quarter of their
    /// width and height.
    /// </summary>
    private void GetMemoryStatus()
    {
        MEMORY_INFO mi = new MEMORY_INFO();

        GlobalMemoryStatus(ref mi);

        try
        {
            // Converts bytes to megabytes. For example, 3221225472 available bytes / 1024 / 1024 =
            // 3072 MB, which falls in the above-2000 branch.
            avaliableMb = mi.dwAvailPhys / 1024 / 1024;
            // The order of these checks matters. A card with 512 MB of graphics memory or less
            // always gets limit 2, whatever RAM is free and whatever GraphyMemorize holds. Between
            // 800 and 2000 MB free, the current limit is left as it is.
            if (SystemInfo.graphicsMemorySize <= 512)
            {
                QualitySettings.globalTextureMipmapLimit = 2;
            }
            else if (avaliableMb > 2000)
            {
                // Plenty of RAM: uses 0 (full resolution) unless GraphyMemorize is positive. For
                // example, GraphyMemorize 1 gives limit 1.
                QualitySettings.globalTextureMipmapLimit = GraphyMemorize <= 0 ? 0 : GraphyMemorize;
            }
            else if (avaliableMb < 800)
            {
                // Low RAM: at least 2, or GraphyMemorize if it is higher. For example,
                // GraphyMemorize -1 gives 2 and GraphyMemorize 3 gives 3.
                QualitySettings.globalTextureMipmapLimit = GraphyMemorize <= 2 ? 2 : GraphyMemorize;
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so _elpise counts simulated
    /// seconds. Memory is polled about once every 10 of them, and never when isSlowComputer is
    /// true.
    /// </summary>
    private void FixedUpdate()
    {
        if (!isSlowComputer)
        {
            _elpise += Time.deltaTime;
            // Uses a strict greater-than, so the poll runs on the first step past 10 seconds, and
            // then the counter starts again from 0.
            if (_elpise > 10)
            {
                _elpise = 0;
                GetMemoryStatus();
            }
        }
    }

    //callAPIGetIsLogEnabled
    public void callAPIGetIsLogEnabled(callAPIGetIsLogEnabledCallback callBack)
    {
        // A loading panel opens here, and both handlers close it, so the panel does not stay open
        // after a failed request.
        LoadingPanel.loadingPanel.openLoading(MultilingualController.GetLocalizationStringByKey("获取账号配置,请稍候"));
        mycallAPIGetIsLogEnabledCallback = callBack;
        UnityToService.unityToService.GetIsLogEnabled(callAPIGetIsLogEnabledSuccessCallback, callAPIGetIsLogEnabledFailCallback);
    }

    private void callAPIGetIsLogEnabledSuccessCallback(string callBackStr, string userInfoStr = "")
    {
        if (!string.IsNullOrEmpty(callBackStr))
        {
            // The global log flag changes only when the reply is non-empty and IsOperationSuccess
            // is true; otherwise UnityToService.callAPISendLog keeps its previous value.
            IsLogEnabledResultData data = JsonConvert.DeserializeObject<IsLogEnabledResultData>(callBackStr);
            if (data.IsOperationSuccess == true)
            {
                UnityToService.callAPISendLog = data.Result;
            }
        }
        LoadingPanel.loadingPanel.closeLoading();

        if (mycallAPIGetIsLogEnabledCallback != null)
        {
            // The caller's parameterless callback runs after success and after failure alike, so
            // the caller moves on either way and cannot tell which one happened.
            mycallAPIGetIsLogEnabledCallback();
        }
    }

    private void callAPIGetIsLogEnabledFailCallback(string callBackStr, string userInfoStr = "")
    {
        LoadingPanel.loadingPanel.closeLoading();

        if (mycallAPIGetIsLogEnabledCallback != null)
        {
            mycallAPIGetIsLogEnabledCallback();
        }
    }

    public void GetProductSalePriceDetails(List<int> proIDs, getProductSalePriceDetailsCallback callBack)
    {
        // Wraps the caller's list of product price IDs in a request object; the list is passed by
        // reference, not copied.
        GetProductSalePriceDetailsRequestData data = new GetProductSalePriceDetailsRequestData();
        data.ProductPriceIDs = proIDs;

        mygetProductSalePriceDetailsCallback = callBack;
        UnityToService.unityToService.GetProductSalePriceDetailsToService(data, GetProductSalePriceDetailsSuccessCallback,
            GetProductSalePriceDetailsFailCallback);
    }

    private void GetProductSalePriceDetailsSuccessCallback(string callBackStr, string userInfoStr = "")
    {
        if (mygetProductSalePriceDetailsCallback != null)
        {
            GetProductSalePriceDetailsResponseData data = JsonConvert.DeserializeObject<GetProductSalePriceDetailsResponseData>(callBackStr);
            mygetProductSalePriceDetailsCallback(true, data);
        }
    }

    private void GetProductSalePriceDetailsFailCallback(string callBackStr, string userInfoStr = "")
    {
        if (mygetProductSalePriceDetailsCallback != null)
        {
            GetProductSalePriceDetailsResponseData data = JsonConvert.DeserializeObject<GetProductSalePriceDetailsResponseData>(callBackStr);
            mygetProductSalePriceDetailsCallback(false, data);
        }
    }

    //上传报错信息
    public void uploadAppDiagnosis(UploadAppDiagnosisRequest data, string zipFilePath, uploadAppDiagnosisCallback callBack)
    {
        // The zip path and request data go straight to the service, and the result comes back as
        // defaultData.
        myUploadAppDiagnosisCallback = callBack;
        UnityToService.unityToService.uploadAppDiagnosisToService(data, zipFilePath, uploadAppDiagnosisSuccessCallback, uploadAppDiagnosisFailCallback);
    }

    private void uploadAppDiagnosisSuccessCallback(string callBackStr, string userInfoStr = "")
    {
        if (myUploadAppDiagnosisCallback != null)
        {
            defaultData result = JsonConvert.DeserializeObject<defaultData>(callBackStr);
            myUploadAppDiagnosisCallback(true, result);
        }
    }

    private void uploadAppDiagnosisFailCallback(string callBackStr, string userInfoStr = "")
    {
        if (myUploadAppDiagnosisCallback != null)
        {
            defaultData result = JsonConvert.DeserializeObject<defaultData>(callBackStr);
            myUploadAppDiagnosisCallback(false, result);
        }
    }

    //ToServerErrorAlert
    public string toServerErrorAlert(defaultData data, string apiName, bool showQuitApp = false)
    {
        // errorStr keeps the raw server message for the diagnostic upload. errorCode becomes the
        // value returned to the caller, either the raw message or a short code chosen below.
        string errorCode = "";
        string errorStr = "";
        try
        {
            // If data is null, this line throws. The catch below then sets errorCode to "ex = "
            // followed by the exception text, and errorStr stays empty.
            errorStr = data.ErrorMessage;
            //A3005	前方拥挤，请稍候重试
            if (!string.IsNullOrEmpty(data.ErrorMessage) && data.ErrorMessage.Contains("前方拥挤"))
            {
                errorCode = data.ErrorMessage;//长连接tips提示
                showAlertMessage(MultilingualController.GetLocalizationStringByKey("保存失败") + "!E01:" + data.ErrorMessage, 3);
            }
            else if (!string.IsNullOrEmpty(data.ErrorMessage) &&
                     (data.ErrorMessage.Contains("与另一个进程被死锁在") || data.ErrorMessage.Contains("已经被其他用户更改了")))
            {
                errorCode = data.ErrorMessage;
                showAlertMessage(MultilingualController.GetLocalizationStringByKey("保存失败") + "!E02:" + data.ErrorMessage, 3);
            }
            //B5002 切割旧CAD文件出错
            //B5003 Pb和DXF不匹配
            else if (!string.IsNullOrEmpty(data.ErrorMessage) &&
                     (data.ErrorMessage.Contains("B5002") || data.ErrorMessage.Contains("B5003")))
            {
                errorCode = data.ErrorMessage;
                showAlertMessage(MultilingualController.GetLocalizationStringByKey("保存失败") + "!E03:" + data.ErrorMessage, 3);
            }
            else if (showQuitApp == true)//实际程序逻辑出错，弹出退出应用提示
            {
                // Errors caught locally in the client are marked with "LocalCatchError : ". They
                // return "A5100" and open the two-button dialog whose confirm action is
                // alertMessageCallback.
                if (!string.IsNullOrEmpty(data.ErrorMessage) && data.ErrorMessage.Contains("LocalCatchError : "))
                {
                    errorCode = "A5100";
                    GlobalAlterPanel.Instance.Open(MultilingualController.GetLocalizationStringByKey("A5001ErrorTip"),
                           MultilingualController.GetLocalizationStringByKey("取消"), MultilingualController.GetLocalizationStringByKey("退出方案"), null, alertMessageCallback, false);
                }
                else
                {
                    //C5600	无法加载产品库数据
                    //C5601	无法加载产品库数据
                    //C5603	无法连接服务器
                    if (apiName == "GetFilterData")
                    {
                        errorCode = "C5601";
                    }
                    else if (!string.IsNullOrEmpty(data.ErrorMessage) && data.ErrorMessage.Contains("响应状态代码不指示成功: 404 (Not Found)。"))
                    {
                        errorCode = "C5603";
                    }
                    else
                    {
                        errorCode = "C5600";
                    }

                    //C5603弹出两个按钮
                    if (errorCode == "C5603")
                    {
                        GlobalAlterPanel.Instance.Open(MultilingualController.GetLocalizationStringByKey("C560xErrorTip1") + "[" + (errorCode) + "]\r\n" +
                                                        MultilingualController.GetLocalizationStringByKey("C560xErrorTip2"),
                            MultilingualController.GetLocalizationStringByKey("取消"), MultilingualController.GetLocalizationStringByKey("退出方案"), null, alertMessageCallback, false);
                    }
                    else
                    {
                        GlobalAlterPanel.Instance.Open(MultilingualController.GetLocalizationStringByKey("C560xErrorTip1") + "[" + (errorCode) + "]\r\n" +
                                                        MultilingualController.GetLocalizationStringByKey("C560xErrorTip3"),
                            MultilingualController.GetLocalizationStringByKey("取消"), MultilingualController.GetLocalizationStringByKey("退出方案"), null, alertMessageCallback, false);
                    }
                }
            }
            else
            {
                // Any other error with showQuitApp false: the raw message is shown for 3 seconds
                // and also returned as the error code.
                errorCode = data.ErrorMessage;
                showAlertMessage(data.ErrorMessage, 3);
            }
        }
        catch (Exception ex)
        {
            errorCode = "ex = " + ex;
        }

        // The diagnostic upload happens after every path, including the exception path. The text
        // sent is the error code, then a fixed label, then the raw message.
        string uploadMess = errorCode;

        //上传牛角尖问题app端的报错
        PCExampleClass uploadClass = new PCExampleClass();
        uploadMess = uploadMess + "牛角尖类问题 errorStr: " + errorStr;
        uploadClass.UploadAppDiagnosisForError(uploadMess);

        return errorCode;
    }

    /// <summary>
    /// Receives the dialog result from the GlobalAlterPanel dialogs above; a cancel (false) does
    /// nothing.
    /// </summary>
    private void alertMessageCallback(bool isConfirm)
    {
        //退出程序
        if (isConfirm == true)
        {
            //强制关闭自动保存，准备退回登录界面
            PCController.saveStatus = 0;
            // The save state, the auto-save flag and the exit flag are all set before
            // fnClearCurrentProgramData runs, so they are already in place while the clear runs.
            AutoSave.beginAutoSaveTime = false;
            PCController.backExitDesign = true;
            CUserInterface.userInterface.fnClearCurrentProgramData("QuitUnity");
        }
    }

    public void addLogMessage(string logStr)
    {
        // Where a log line goes depends on the current scene. In the design scene it goes to
        // ShareMethods, and in the house-type scene it is appended to pcLogStr with a CRLF. In any
        // other scene, or for an empty string, the line is dropped.
        if (!string.IsNullOrEmpty(logStr) && ShareMethods.shareMethods != null && ZFTools.IsCurrentScene(MainScenceType.Design))
        {
            ShareMethods.shareMethods.AddLogStrMessage(logStr);
        }
        else if (!string.IsNullOrEmpty(logStr) && PCExampleClass.current != null && ZFTools.IsCurrentScene(MainScenceType.HouseType))
        {
            //登录界面日志信息
            PCExampleClass.current.pcLogStr = PCExampleClass.current.pcLogStr + " \r\n" + logStr;
        }
    }
    /// <summary>
    /// Keyed by string, so several pending callbacks of one kind can be held at the same time,
    /// unlike the single-field callbacks above.
    /// </summary>
    private Dictionary<string, personGetCustomerClientsBack> myPersonGetCustomerClientbacks = new Dictionary<string, personGetCustomerClientsBack>();

    private Dictionary<string, personGetHouseLayoutSolutionsCallback> myPersonGetHouseLayoutSolutionsCallbacks =
        new Dictionary<string, personGetHouseLayoutSolutionsCallback>();

    private Dictionary<string, personGetCoinHistoryCallback> mypersonGetCoinHistoryCallbacks = new Dictionary<string, personGetCoinHistoryCallback>();

    private Dictionary<string, PersonGetProdcutSummaCallBack> myPersonGetProdcutSummaCallBacks = new Dictionary<string, PersonGetProdcutSummaCallBack>();


    [HideInInspector]
    public Dictionary<string, string> tempSaveHouseJsonDic = new Dictionary<string, string>(); 
    //修改云端方案图片（上传到指定Ftp服务器）需要用到的图片。 
    public Dictionary<string, Texture2D> tempUploadImageDic = new Dictionary<string, Texture2D>();
    //修改云端方案图片（上传到指定Ftp服务器）需要用到的图片（客户端截图裁剪图片）。 
    public Dictionary<string, Texture2D> pcPictureLibaryCutImageDic = new Dictionary<string, Texture2D>();
    //云端升级（上传到指定Ftp服务器）需要用到的DWG文件。
    public Dictionary<string, byte[]> tempDWGFileDic = new Dictionary<string, byte[]>();

    #region 下载网络图片

    /// <summary>
    /// 根据WWW下载的网址的图片URL赋值到Unity的UI下的GameObject 的Image 格式主要为jpg
    /// 流程 只能下载本地的图片 没有的话下载 并且保存到本地
    /// </summary>
    /// <param name="url"></param>
    /// <param name="image"></param>
    /// <returns></returns>
    public IEnumerator downloadImageURLSetSprite(string url, Image image, RawImage rawImage, string proID, bool changeSizeDelta, float sizeDeltaWidth, float sizeDeltaHeight, bool isProImage = true, bool checkLocal = true)
    {
        // The extension test is case-insensitive. URLs that are not images skip everything and end
        // after one yield, without touching the targets.
        if (url.ToLower().EndsWith(".jpg") || url.ToLower().EndsWith(".jpeg") || url.ToLower().EndsWith(".png") || url.ToLower().EndsWith(".bmp") || url.ToLower().EndsWith(".tif") ||
           url.ToLower().EndsWith(".tga") || url.ToLower().EndsWith(".psd"))
        {
            //_的是独特场景下的,需要特殊处理
            //单品大图
            string filePath = ShareMethods.ReturnChoosePath(url, proID);
            // Shared images get their cache path from ReturnPanoramaChoosePath, so they are cached
            // apart from the product's own images.
            if (!isProImage)//共享图片
            {
                //判断是否为共享图片 --跟产品本身分开放
                filePath = ShareMethods.ReturnPanoramaChoosePath(url, proID);
            }

            //是否应该下载网络图片
            bool isShouldDownLoad = false;
            string downLoadUrl = url;

            //如果有本地图片则读取本地图片
            if (!(new FileInfo(filePath.Replace("file://", "")).Exists && checkLocal))
            //实时检测本地是否存在，存在就替换
            {
                isShouldDownLoad = true;
            }
            else
            {
                downLoadUrl = filePath;
            }

            // The same texture request serves both the remote URL and the local cache path; the
            // using block disposes the request when the coroutine leaves it.
            using (var unityWebrequest = UnityWebRequestTexture.GetTexture(downLoadUrl))
            {
                // The timeout is in seconds. A failed or timed-out request is only logged, and the
                // image targets keep their current content.
                unityWebrequest.timeout = 600;
                yield return unityWebrequest.SendWebRequest();

                if (unityWebrequest.result != UnityWebRequest.Result.Success)
                {
                    Debug.Log("downloadImageURLSetSprite = " + unityWebrequest.error);
                }
                else
                {
                    Texture2D texture2D = DownloadHandlerTexture.GetContent(unityWebrequest);
                    // The displayed texture is the mipmapped copy with trilinear filtering. The
                    // cache file is encoded from the original downloaded texture.
                    Texture2D mipTexture = ZFTools.SetTextureUseMipMap(texture2D);
                    mipTexture.filterMode = FilterMode.Trilinear;
                    //没有就取消显示
                    if (image != null && image.gameObject != null && image.gameObject.activeInHierarchy)
                    {
                        Sprite sprite = Sprite.Create(mipTexture, new Rect(0, 0, mipTexture.width, mipTexture.height),
                            new Vector2(0.5f, 0.5f));
                        image.sprite = sprite;
                    }

                    if (rawImage != null && rawImage.gameObject != null && rawImage.gameObject.activeInHierarchy)
                    {
                        rawImage.texture = mipTexture;
                    }

                    //判断是否需要设置图片大小为指定大小
                    if (changeSizeDelta)
                    {
                        float widthDelta = sizeDeltaWidth;
                        float heightDelta = sizeDeltaHeight;

                        if (mipTexture.width > mipTexture.height)
                        {
                            widthDelta = sizeDeltaWidth;
                            heightDelta = sizeDeltaWidth / mipTexture.width * mipTexture.height;

                            if (image != null)
                            {
                                image.GetComponent<RectTransform>().sizeDelta = new Vector2(widthDelta, heightDelta);
                            }
                            else if (rawImage != null)
                            {
                                rawImage.rectTransform.sizeDelta = new Vector2(widthDelta, heightDelta);
                            }
                        }
                        else
                        {
                            widthDelta = sizeDeltaHeight / mipTexture.height * mipTexture.width;

                            heightDelta = sizeDeltaHeight;
                        }

                        // Image takes priority over rawImage when both are given; only one
                        // RectTransform is resized here.
                        if (image != null)
                        {
                            image.GetComponent<RectTransform>().sizeDelta = new Vector2(widthDelta, heightDelta);
                        }
                        else if (rawImage != null)
                        {
                            rawImage.rectTransform.sizeDelta = new Vector2(widthDelta, heightDelta);
                        }
                    }

                    //文件保存到本地
                    if (isShouldDownLoad == true)
                    {
                        byte[] imageBytes;

                        // Only .png and .tga keep their own encoding. Every other extension,
                        // including .bmp, is written as JPEG bytes at quality 100 under its
                        // original file name.
                        if (url.ToLower().EndsWith(".png"))
                        {
                            imageBytes = texture2D.EncodeToPNG();
                        }
                        else if (url.ToLower().EndsWith(".tga"))
                        {
                            imageBytes = texture2D.EncodeToTGA();
                        }
                        else
                        {
                            imageBytes = texture2D.EncodeToJPG(100);
                        }

                        // Folder creation and file write errors are swallowed, so a failed cache
                        // write does not stop the coroutine, and the image already shown stays in
                        // place.
                        try
                        {
                            //从文件路径中获取文件目录
                            string pathDirectoryName = Path.GetDirectoryName(filePath);

                            //如果不存在此文件夹，则新建一个。
                            if (!Directory.Exists(pathDirectoryName))
                            {
                                Directory.CreateDirectory(pathDirectoryName);
                            }

                            //保存图片
                            File.WriteAllBytes(filePath, imageBytes);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            yield break;
        }

        yield return 0;
    }

    #endregion

    /// <summary>
    /// Each callback gets a success flag and the parsed reply, matching the handler pairs above.
    /// </summary>
    public delegate void CreateOrEditCustomerProductCallback(bool isSuccess, defaultData resultData);

    public delegate void DeleteCustomerProductCallback(bool isSuccess, defaultData resultData);

    public delegate void GetGroupCategoriesCallBack(bool isSuccess, GetGroupCategoriesReponseResultData resultData);

    /// <summary>
    /// Used by personIdentifyLayoutDwgToDxf; its handlers call it with false and the parsed reply
    /// on failure, not with null.
    /// </summary>
    public delegate void IdentifyLayoutDwgToDxfCallBack(bool isSuccess, IdentifyLayoutDwgToDxfReponseData resultData);
}

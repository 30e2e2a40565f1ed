/*
 * The client side of the server calls for sign-in, categories, solutions, products, materials and
 * membership. Each public method passes request data to UnityToService.unityToService along with a
 * success reply and a failure reply. Each reply parses the JSON text into the expected response
 * type and calls back with true or false. Some request types keep one callback in a field, some
 * keep one per callbackKey, and the rest bind the callback directly. Static fields carry a chosen
 * solution from the home scene into the design scene.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using UnityEngine;

public partial class PCController : MonoBehaviour
{
    public static PCController pcController;

    /// <summary>
    /// Each delegate gives the caller two things: whether the request came back on the success
    /// path, and the parsed response. A false flag can still carry a parsed body from the failure
    /// reply.
    /// </summary>
    public delegate void personGetIntroductionCallback(bool isSuccess, GetIntroductionReponseData resultData);
    public delegate void personReadReminderCallback(bool isSuccess, defaultData resultData);
    public delegate void checkVersionCallback(bool isSuccess, CheckVersionReposneData resultData);
    public delegate void personOMCustomerEnquiryCallback(bool isSuccess, defaultData resultData);
    public delegate void personGetAllBindDeviceListCallback(bool isSuccess, GetAllBindDeviceListReponseData resultData);
    public delegate void personUnbindingDeviceCallback(bool isSuccess, defaultData resultData);
    public delegate void persontCategoryMetaCallback(bool isSuccess, CategoryMetaReponseData resultData);
    public delegate void personUpdateRangeTypeCallback(bool isSuccess, defaultData resultData);
    public delegate void personUpdateCustomerPreferenceCallback(bool isSuccess, defaultData resultData);
    public delegate void personGetCustomerPreferenceCallback(bool isSuccess, GetCustomerPreferenceResponseData resultData);
    public delegate void personGetAIRoomTypesCallback(bool isSuccess, AIRoomTypeReponseResultData resultData);
    public delegate void PersonScanHouseLayoutDiagramCallBack(bool isSuccess, ScanCoreHouseLayoutDiagramReponseData resultData);
    public delegate void PersonUploadFilesCallBack(bool isSuccess, UploadFilesReponseData resultData);
    public delegate void PersonIdentityType(bool isSuccess, defaultAddData resultData);
    public delegate void PersonIdentityTypeAddress(bool isSuccess, defaultAddData resultData);
    public delegate void PersonIdentityTypeName(bool isSuccess, defaultAddData resultData);
    public delegate void PersonRenderHousePanoramaCallBack(bool isSuccess, RenderHousePanoramaReponseData resultData);
    public delegate void PersonGenerateKrPanoNavUrlCallback(bool isSuccess, GenerateKrPanoNavUrlResultData resultData, string userInfoStr);
    public delegate void callAPIGetIsLogEnabledCallback();
    public delegate void getProductSalePriceDetailsCallback(bool isSuccess, GetProductSalePriceDetailsResponseData resultData);
    public delegate void uploadAppDiagnosisCallback(bool isSuccess, defaultData resultData);
    public delegate void personGetCustomerClientsBack(bool isSuccess, GetCustomerClientsData resultData);
    public delegate void personGetHouseLayoutSolutionsCallback(bool isSuccess, GetHouseLayoutSolutionResponseResultData resultData);
    public delegate void personGetCoinHistoryCallback(bool isSuccess, defaultData resultData);
    public delegate void PersonGetProdcutSummaCallBack(bool isSuccess, ProductSummariesReponseData resultData);
    public delegate void personDeviceSendVerifyCodeCallback(bool isSuccess, DeviceSendPhoneVerifyCodeReposneData resultData);
    public delegate void personMultiDeviceAutoLoginCallback(bool isSuccess, MutilDeviceLoginReponseData resultData);
    public delegate void personProductCategoryABCsCallback(bool isSuccess, ProductCategoryABCsReposneData resultData);
    public delegate void personGetCategoryCallback(bool isSuccess, CategoryConfigResponseData resultData);
    public delegate void PersonNewDeviceLogoffCallback(bool isSuccess, defaultAddData resultData);
    public delegate void personGetHouseLayoutSolutionDetailsCallback(bool isSuccess, GetHouseLayoutSolutionDetailReponseResultData resultData);
    public delegate void personDeleteHouseLayoutSolutionCallback(bool isSuccess, DeleteHouseLayoutSolutionReponseResultData resultData);
    public delegate void personSetSolutionFavouriteCallback(bool isSuccess, defaultData resultData);
    public delegate void GetProductDetailCallback(bool isSuccess, GetProductDetailsResponseData resultData);
    public delegate void personUploadFeedBackCallback(bool isSuccess, UploadFeedBackResponsetData resultData);
    public delegate void personDeleteCustomerSeriesAndProductCallback(bool isSuccess, defaultData resultData);
    public delegate void personGetLittleAppUrlCallback(bool isSuccess, LittleAppUrlReponseData resultData);
    public delegate void personGetFeeConfsCallback(bool isSuccess, GetUpgradeFeeConfsReponseResultData resultData);
    public delegate void personMemberShipQCUrlCallback(bool isSuccess, MemberShipGetQCUrlReponseResultData resultData);

    /// <summary>
    /// 打开已有方案：进入设计场景时读取
    /// </summary>
    public static GetHouseLayoutSolutionDetailReponseData openExistingSolution;
    /// <summary>
    /// Set together with openExistingSolution by OpenExistingDesign, just before the switch to
    /// scene 1.
    /// </summary>
    public static int openExistingSolutionID;
    public static int openExistingStateID;
    public static bool openExistingDisplayFactoryHard;

    /// <summary>
    /// One stored callback per request type, read by the reply lambdas when the answer arrives. If
    /// the same request is started twice before the first reply, both replies go to the later
    /// callback.
    /// </summary>
    personGetIntroductionCallback mypersonGetIntroductionCallback;
    personReadReminderCallback mypersonReadReminderCallback;
    checkVersionCallback myCheckVersionCallback;
    personOMCustomerEnquiryCallback mypersonOMCustomerEnquiryCallback;
    personGetAllBindDeviceListCallback mypersonGetAllBindDeviceListCallback;
    personUnbindingDeviceCallback mypersonUnbindingDeviceCallback;
    persontCategoryMetaCallback mypersontCategoryMetaCallback;
    personUpdateRangeTypeCallback mypersonUpdateRangeTypeCallback;
    personUpdateCustomerPreferenceCallback mypersonUpdateCustomerPreferenceCallback;
    personGetCustomerPreferenceCallback mypersonGetCustomerPreferenceCallback;
    personGetAIRoomTypesCallback mypersonGetAIRoomTypesCallback;
    PersonScanHouseLayoutDiagramCallBack myPersonScanHouseLayoutDiagramCallBack;
    PersonUploadFilesCallBack myPersonUploadFilesCallBack;
    IdentifyLayoutDwgToDxfCallBack myIdentifyLayoutDwgToDxfCallBack;
    PersonIdentityType myPersonIdentityType;
    PersonIdentityTypeAddress myPersonIdentityTypeAddress;
    PersonIdentityTypeName myPersonIdentityTypeName;
    PersonRenderHousePanoramaCallBack myPersonRenderHousePanoramaCallBack;
    PersonGenerateKrPanoNavUrlCallback myPersonGenerateKrPanoNavUrlCallback;
    callAPIGetIsLogEnabledCallback mycallAPIGetIsLogEnabledCallback;
    getProductSalePriceDetailsCallback mygetProductSalePriceDetailsCallback;
    uploadAppDiagnosisCallback myUploadAppDiagnosisCallback;
    personDeviceSendVerifyCodeCallback mypersonDeviceSendVerifyCodeCallback;
    personMultiDeviceAutoLoginCallback mypersonMultiDeviceAutoLoginCallback;
    personProductCategoryABCsCallback mypersonProductCategoryABCsCallback;
    personGetCategoryCallback mypersonGetCategoryCallback;
    PersonNewDeviceLogoffCallback myPersonNewDeviceLogoffCallback;

    /// <summary>
    /// 保存方案的接口日志
    /// </summary>
    SendLogToServerRequest saveHouseLogToServerRequest = new SendLogToServerRequest();

    /// <summary>
    /// 当前保存是否由渲染触发
    /// </summary>
    public bool IsRenderSave = false;
    public bool isSlowComputer = false;
    float _elpise = 0;
    ulong avaliableMb = 0;

    /// <summary>
    /// Sequential layout keeps the fields in declared order, matching the native structure that the
    /// call fills through ref.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct MEMORY_INFO
    {
        public uint dwLength;
        public uint dwMemoryLoad;
        public ulong dwTotalPhys;
        public ulong dwAvailPhys;
        public ulong dwTotalPageFile;
        public ulong dwAvailPageFile;
        public ulong dwTotalVirtual;
        public ulong dwAvailVirtual;
    }

    /// <summary>
    /// A Windows API call imported from kernel32; it can only be made where that library exists.
    /// </summary>
    [DllImport("kernel32")]
    static extern void GlobalMemoryStatus(ref MEMORY_INFO meminfo);

    private void Awake()
    {
        // Launcher adds this component to the persistent Managers object, so pcController stays
        // valid across scene loads.
        pcController = this;
    }

    /// <summary>
    /// 解析应答并回调：成功回调 true，失败回调 false
    /// </summary>
    private static UnityToService.ServiceCallback Reply<T>(System.Action<bool, T> callback, bool isSuccess)
    {
        // The service string is parsed as T whatever the outcome, so a failure body must also be
        // JSON of that shape. userInfoStr is ignored, and a null callback is skipped.
        return (str, userInfoStr) => callback?.Invoke(isSuccess, JsonConvert.DeserializeObject<T>(str));
    }

    /// <summary>
    /// 登录后保存产品库选择范围
    /// </summary>
    public static void SetCurrentRangeType(MutilDeviceLoginReponseResultData data)
    {
        CurrentRangeType = data.RangeType;
        // A missing RangeTypes becomes an empty array, so readers can iterate without a null
        // check.
        CurrentRangeTypes = data.RangeTypes ?? new int[] { };
    }

    /// <summary>
    /// 发送手机验证码
    /// </summary>
    public void personDeviceSendVerifyCode(string phone, SendCodeType codeType, AppIDType appID, personDeviceSendVerifyCodeCallback callback)
    {
        mypersonDeviceSendVerifyCodeCallback = callback;
        // Both replies parse DeviceSendPhoneVerifyCodeReposneData; only the flag differs.
        UnityToService.unityToService.DeviceSendVerifyCodeService(phone, codeType, appID,
            (str, userInfoStr) => mypersonDeviceSendVerifyCodeCallback?.Invoke(true, JsonConvert.DeserializeObject<DeviceSendPhoneVerifyCodeReposneData>(str)),
            (str, userInfoStr) => mypersonDeviceSendVerifyCodeCallback?.Invoke(false, JsonConvert.DeserializeObject<DeviceSendPhoneVerifyCodeReposneData>(str)));
    }

    /// <summary>
    /// 多设备自动登录（新手机号自动注册），本机作为电脑端设备绑定
    /// </summary>
    public void personMultiDeviceAutoLogin(int loginType, string phone, string code, AppIDType appID, string inviteCode, personMultiDeviceAutoLoginCallback callback)
    {
        mypersonMultiDeviceAutoLoginCallback = callback;
        // Sends this machine's device ID and name, so the login binds this device.
        UnityToService.unityToService.MultiDeviceAutoLoginService(loginType, phone, code, appID, inviteCode, ZFTools.GetDeviceID(), SystemInfo.deviceName,
            (str, userInfoStr) =>
            {
                MutilDeviceLoginReponseData data = JsonConvert.DeserializeObject<MutilDeviceLoginReponseData>(str);
                // 会员状态以服务器为准
                if (data.IsOperationSuccess)
                    ZFTools.SetYZAppMemberShipState(data.Result.MemberShipExpriedOn, data.Result.IsYZAppMemberShipExpired);
                // The membership state is written before the callback runs, and only when
                // IsOperationSuccess is true, so the caller already sees it.
                mypersonMultiDeviceAutoLoginCallback?.Invoke(true, data);
            },
            (str, userInfoStr) => mypersonMultiDeviceAutoLoginCallback?.Invoke(false, JsonConvert.DeserializeObject<MutilDeviceLoginReponseData>(str)));
    }

    /// <summary>
    /// 产品分类
    /// </summary>
    public void personProductCategoryABCs(int customerID, int parentID, string keyword, personProductCategoryABCsCallback callback)
    {
        mypersonProductCategoryABCsCallback = callback;
        // Follows the stored-field pattern: one callback per request type, with the flag set by
        // whichever reply arrives.
        UnityToService.unityToService.ProductCategoryABCsService(customerID, parentID, keyword,
            (str, userInfoStr) => mypersonProductCategoryABCsCallback?.Invoke(true, JsonConvert.DeserializeObject<ProductCategoryABCsReposneData>(str)),
            (str, userInfoStr) => mypersonProductCategoryABCsCallback?.Invoke(false, JsonConvert.DeserializeObject<ProductCategoryABCsReposneData>(str)));
    }

    /// <summary>
    /// 分类属性配置
    /// </summary>
    public void personGetCategory(personGetCategoryCallback callback)
    {
        mypersonGetCategoryCallback = callback;
        // Category configuration takes no request arguments, and the result parses as
        // CategoryConfigResponseData on both paths.
        UnityToService.unityToService.GetCategoryConfigService(
            (str, userInfoStr) => mypersonGetCategoryCallback?.Invoke(true, JsonConvert.DeserializeObject<CategoryConfigResponseData>(str)),
            (str, userInfoStr) => mypersonGetCategoryCallback?.Invoke(false, JsonConvert.DeserializeObject<CategoryConfigResponseData>(str)));
    }

    /// <summary>
    /// 客户端菜单：保存到本地文件，路径记在 clientMenuPath
    /// </summary>
    public void GetClientMenuData()
    {
        // Only the success path acts: it writes the raw reply to ClientMenu.json under
        // persistentDataPath and then fills the category lists. Failure only adds a log message.
        UnityToService.unityToService.GetClientMenuService((str, userInfoStr) =>
        {
            string path = Path.Combine(Application.persistentDataPath, "ClientMenu.json");
            File.WriteAllText(path, str);
            clientMenuPath = path;
            // 民用、办公与工厂硬装菜单下的分类
            ClientMenuReponseData menu = JsonConvert.DeserializeObject<ClientMenuReponseData>(str);
            // The file is written even when the reply reports failure. The category lists change
            // only when IsOperationSuccess is true and Result is present.
            if (menu.IsOperationSuccess && menu.Result != null)
            {
                // Each list gathers and flattens the CategoryIDs of every menu of one MenuType.
                // Example: two Home menus with [1,2] and [3] give [1,2,3].
                PCDatabase.allHomeCategoryCIDList = menu.Result.Where(m => m.MenuType == "Home").SelectMany(m => m.CategoryIDs).ToList();
                PCDatabase.allOfficeCategoryCIDList = menu.Result.Where(m => m.MenuType == "Office").SelectMany(m => m.CategoryIDs).ToList();
                PCDatabase.facHardDisplayCategoryCIDs = menu.Result.Where(m => m.MenuType == "FactoryHard").SelectMany(m => m.CategoryIDs).ToList();
            }
        }, (str, userInfoStr) => addLogMessage("GetClientMenuData fail " + str));
    }

    /// <summary>
    /// 本账号在本机下线（解除本机绑定）
    /// </summary>
    public void PersonNewDeviceLogoff(AppIDType appID, PersonNewDeviceLogoffCallback callback)
    {
        myPersonNewDeviceLogoffCallback = callback;
        // Uses the stored-field pattern, so the latest logoff callback receives the reply.
        UnityToService.unityToService.NewDeviceLogoffService(appID,
            (str, userInfoStr) => myPersonNewDeviceLogoffCallback?.Invoke(true, JsonConvert.DeserializeObject<defaultAddData>(str)),
            (str, userInfoStr) => myPersonNewDeviceLogoffCallback?.Invoke(false, JsonConvert.DeserializeObject<defaultAddData>(str)));
    }

    /// <summary>
    /// 方案列表（按调用方区分回调）
    /// </summary>
    public void personGetHouseLayoutSolutions(GetHouseLayoutSolutionsRequestData requestData, string callbackKey, personGetHouseLayoutSolutionsCallback callback)
    {
        // Callbacks are kept per callbackKey, so different callers can each have a request in
        // flight. A repeat call with the same key replaces that key's callback.
        myPersonGetHouseLayoutSolutionsCallbacks[callbackKey] = callback;
        // The lambda looks the key up when the reply arrives, so whichever callback is current for
        // the key is the one called.
        System.Action<bool, GetHouseLayoutSolutionResponseResultData> reply = (isSuccess, data) => myPersonGetHouseLayoutSolutionsCallbacks[callbackKey]?.Invoke(isSuccess, data);
        UnityToService.unityToService.GetHouseLayoutSolutionsService(requestData, Reply(reply, true), Reply(reply, false));
    }

    public void personGetHouseLayoutSolutionDetails(int customerID, string solutionGUID, personGetHouseLayoutSolutionDetailsCallback callback)
    {
        // callback.Invoke is bound as soon as this method runs, so callback must not be null; the
        // same holds for every method that passes callback.Invoke.
        UnityToService.unityToService.GetHouseLayoutSolutionDetailsService(customerID, solutionGUID,
            Reply<GetHouseLayoutSolutionDetailReponseResultData>(callback.Invoke, true),
            Reply<GetHouseLayoutSolutionDetailReponseResultData>(callback.Invoke, false));
    }

    public void personDeleteHouseLayoutSolution(int customerID, string solutionGUID, personDeleteHouseLayoutSolutionCallback callback)
    {
        UnityToService.unityToService.DeleteHouseLayoutSolutionService(customerID, solutionGUID,
            Reply<DeleteHouseLayoutSolutionReponseResultData>(callback.Invoke, true),
            Reply<DeleteHouseLayoutSolutionReponseResultData>(callback.Invoke, false));
    }

    public void personSetSolutionFavourite(string solutionGUID, bool isFavourite, personSetSolutionFavouriteCallback callback)
    {
        UnityToService.unityToService.SetSolutionFavouriteService(solutionGUID, isFavourite,
            Reply<defaultData>(callback.Invoke, true),
            Reply<defaultData>(callback.Invoke, false));
    }

    /// <summary>
    /// 客户列表（按调用方区分回调）
    /// </summary>
    public void personalGetCustomerClients(int customerID, string callbackKey, string clientName, personGetCustomerClientsBack callback, int pageSize, int pageIndex, string clientGUID)
    {
        // Uses the same keyed pattern as personGetHouseLayoutSolutions, with its own dictionary
        // for client lists.
        myPersonGetCustomerClientbacks[callbackKey] = callback;
        System.Action<bool, GetCustomerClientsData> reply = (isSuccess, data) => myPersonGetCustomerClientbacks[callbackKey]?.Invoke(isSuccess, data);
        UnityToService.unityToService.GetCustomerClientsService(customerID, clientName, pageSize, pageIndex, clientGUID, Reply(reply, true), Reply(reply, false));
    }

    /// <summary>
    /// 打开已有方案：记下方案与状态（0 进入，1 另存为），进入设计场景
    /// </summary>
    public void OpenExistingDesign(GetHouseLayoutSolutionDetailReponseData solution, int solutionID, int stateID, bool displayFactoryHard)
    {
        openExistingSolution = solution;
        openExistingSolutionID = solutionID;
        openExistingStateID = stateID;
        openExistingDisplayFactoryHard = displayFactoryHard;
        // Scene 1 is the design scene that Launcher.OnSceneLoaded assembles.
        SceneSwitchEventHandler.CallSwitchScenes(1, false);
    }

    /// <summary>
    /// 保存方案：上传本地文件（按文件键）与保存请求，应答交给 SaveSolutionCallBack；
    /// 在首页保存时再取方案详情，交给 GetCallBack 显示
    /// </summary>
    public void saveHouseLayoutSolution(HouseLayoutSolutionDto dto, ClientsResponseData clientData, List<string> localFiles)
    {
        // Each save replaces the log request with one whose Parameters name this solution's GUID.
        saveHouseLogToServerRequest = new SendLogToServerRequest { Parameters = "saveHouseLayoutSolution " + dto.gUID };
        // When no program is current yet, this dto is adopted as ShareMethods.currentProgramData;
        // an existing one is kept.
        if (ShareMethods.currentProgramData == null)
            ShareMethods.currentProgramData = dto;
        // The solution's own file list comes first and is then extended in place.
        List<string> files = uploadSolutionFilesBySolution(dto);
        // Local paths are appended after the solution's files, skipping any already listed.
        files.AddRange(localFiles.Where(path => !files.Contains(path)));
        Dictionary<string, string> filesByKey = new Dictionary<string, string>();
        foreach (string path in files)
        {
            string localPath = path.Replace("file://", "");
            if (!File.Exists(localPath))
                continue;
            // A path may match a texture's full image URL or its small image URL, and the first
            // texture matching either one is used.
            SolutionTextureDto texture = dto.solutionTextures.FirstOrDefault(item => item.downLoadUrl == path || item.SmallImageUrl == path);
            // Key rule: a downLoadUrl match uses the texture gUID, and a SmallImageUrl match uses
            // gUID + "_s". Any other file uses its name without extension, so "/data/a.jpg" gives
            // "a".
            string key = texture == null ? Path.GetFileNameWithoutExtension(localPath) : texture.downLoadUrl == path ? texture.gUID : texture.gUID + "_s";
            // When two files map to the same key, the first one is kept.
            if (!filesByKey.ContainsKey(key))
                filesByKey[key] = localPath;
        }
        // The request body is built from the dto and client data, and it goes to the service in
        // one call together with the file map.
        SaveHouseSolutionRequestData requestData = GetSaveRoomSolutionData(dto, clientData);
        // Both replies go to SaveSolutionCallBack; only a successful one can trigger the details
        // refresh.
        UnityToService.unityToService.SaveHouseLayoutSolutionService(requestData, filesByKey,
            Reply<SaveRoomSolutionResponseData>((isSuccess, data) =>
            {
                SaveSolutionCallBack(isSuccess, data);
                // The refresh requires both the transport success flag and the server's
                // IsOperationSuccess, and it uses the customer ID from ZFTools.
                if (isSuccess && data.IsOperationSuccess && ZFTools.IsCurrentScene(MainScenceType.HouseType))
                    personGetHouseLayoutSolutionDetails(ZFTools.GetCustomerID(), dto.gUID, GetCallBack);
            }, true),
            Reply<SaveRoomSolutionResponseData>((isSuccess, data) => SaveSolutionCallBack(isSuccess, data), false));
    }

    /// <summary>
    /// 会员价格配置
    /// </summary>
    public void personGetFeeConfs(int customerID, personGetFeeConfsCallback callback)
    {
        // Direct binding: the reply calls the given callback through Reply, with no stored field
        // and no key.
        UnityToService.unityToService.GetFeeConfsService(customerID,
            Reply<GetUpgradeFeeConfsReponseResultData>(callback.Invoke, true),
            Reply<GetUpgradeFeeConfsReponseResultData>(callback.Invoke, false));
    }

    /// <summary>
    /// 会员购买：下单，返回支付二维码与状态查询地址
    /// </summary>
    public void personMemberShipQCUrl(int customerID, string licenseCode, int periodType, personMemberShipQCUrlCallback callback)
    {
        UnityToService.unityToService.MemberShipQCUrlService(customerID, licenseCode, periodType,
            Reply<MemberShipGetQCUrlReponseResultData>(callback.Invoke, true),
            Reply<MemberShipGetQCUrlReponseResultData>(callback.Invoke, false));
    }

    /// <summary>
    /// 产品详情：本地已有全部产品时直接回调，否则向服务器取
    /// </summary>
    public Coroutine GetProductDetailController(List<string> productIDs, bool isProductPortal, GetProductDetailCallback callback)
    {
        // All over an empty list is true, so passing no IDs gives an immediate callback with an
        // empty product list.
        if (productIDs.All(id => PCDatabase.allProductsDataDic.ContainsKey(id)))
        {
            // The answer is built from cached product data. The callback runs synchronously,
            // before this method returns null instead of a coroutine.
            GetProductDetailsResponseData local = new GetProductDetailsResponseData { IsOperationSuccess = true, Result = new GetProductDetailsResultData() };
            // Products follow the order of the requested IDs, and duplicate IDs produce duplicate
            // entries.
            local.Result.Products.AddRange(productIDs.Select(id => PCDatabase.allProductsDataDic[id]));
            callback(true, local);
            return null;
        }
        // If any ID is missing from the cache, the whole list goes to the server, cached IDs
        // included.
        return GetProductDetailOnlineController(productIDs, isProductPortal, callback);
    }

    /// <summary>
    /// 产品详情：向服务器取
    /// </summary>
    public Coroutine GetProductDetailOnlineController(List<string> productIDs, bool isProductPortal, GetProductDetailCallback callback)
    {
        // Returns the service's coroutine, so callers can wait on it or stop it.
        return UnityToService.unityToService.GetProductDetailsService(productIDs, ZFTools.GetCustomerID(), isProductPortal,
            Reply<GetProductDetailsResponseData>(callback.Invoke, true),
            Reply<GetProductDetailsResponseData>(callback.Invoke, false));
    }

    /// <summary>
    /// 产品列表（按调用方区分回调）；开启接口日志时上传本次调用的日志
    /// </summary>
    public void personGetProductSummaries(GetProductsRequestData requestData, string callbackKey, PersonGetProdcutSummaCallBack callback, string sendLogStr)
    {
        myPersonGetProdcutSummaCallBacks[callbackKey] = callback;
        System.Action<bool, ProductSummariesReponseData> reply = (isSuccess, data) =>
        {
            // A log is sent only when API logging is on and the caller passed a log template.
            if (UnityToService.callAPISendLog && !string.IsNullOrEmpty(sendLogStr))
            {
                // The template is parsed from sendLogStr. Both end times are set to now, and
                // Parameters is replaced by the key plus the serialized request.
                SendLogToServerRequest log = JsonConvert.DeserializeObject<SendLogToServerRequest>(sendLogStr);
                log.CallerEndTime = System.DateTime.Now;
                log.EndTime = System.DateTime.Now;
                log.Parameters = callbackKey + " " + JsonConvert.SerializeObject(requestData);
                // The log is sent before the callback runs, on both success and failure.
                UnityToService.unityToService.SendLogToServer(log, SendLogToServerSuccessCallback, SendLogToServerFailCallback);
            }
            // The callback is looked up by key after logging, so the current callback for that key
            // receives the result.
            myPersonGetProdcutSummaCallBacks[callbackKey]?.Invoke(isSuccess, data);
        };
        UnityToService.unityToService.GetProductSummariesService(requestData, Reply(reply, true), Reply(reply, false));
    }

    /// <summary>
    /// 意见反馈
    /// </summary>
    public void personUploadFeedBack(string content, int type, personUploadFeedBackCallback callback)
    {
        UnityToService.unityToService.UploadFeedBackService(content, type,
            Reply<UploadFeedBackResponsetData>(callback.Invoke, true),
            Reply<UploadFeedBackResponsetData>(callback.Invoke, false));
    }

    /// <summary>
    /// 客户自己的产品中，属于这些系列的产品
    /// </summary>
    public void personGetAllCustomerProduceBySeriesIDs(int customerID, List<int> seriesIDs, PersonGetProdcutSummaCallBack callback)
    {
        UnityToService.unityToService.GetAllCustomerProduceBySeriesIDsService(customerID, seriesIDs,
            Reply<ProductSummariesReponseData>(callback.Invoke, true),
            Reply<ProductSummariesReponseData>(callback.Invoke, false));
    }

    /// <summary>
    /// 清空客户自己的系列（或整个品牌）及其产品
    /// </summary>
    public void personDeleteCustomerSeriesAndProduct(int customerID, List<int> seriesIDs, bool isDeleteBrand, personDeleteCustomerSeriesAndProductCallback callback)
    {
        // isDeleteBrand is passed to the service unchanged, together with the series IDs.
        UnityToService.unityToService.DeleteCustomerSeriesAndProductService(customerID, seriesIDs, isDeleteBrand,
            Reply<defaultData>(callback.Invoke, true),
            Reply<defaultData>(callback.Invoke, false));
    }

    /// <summary>
    /// 小程序购买链接
    /// </summary>
    public void personGetLittleAppUrl(int productID, int buyNum, personGetLittleAppUrlCallback callback)
    {
        UnityToService.unityToService.GetLittleAppUrlService(productID, buyNum,
            Reply<LittleAppUrlReponseData>(callback.Invoke, true),
            Reply<LittleAppUrlReponseData>(callback.Invoke, false));
    }

    /// <summary>
    /// 待审核的方案
    /// </summary>
    public void personGetHouseAuditing(string keyword, int pageIndex, int pageSize, personGetHouseLayoutSolutionsCallback callback)
    {
        // Reuses the solution list's response type and callback delegate.
        UnityToService.unityToService.GetHouseAuditingService(keyword, pageIndex, pageSize,
            Reply<GetHouseLayoutSolutionResponseResultData>(callback.Invoke, true),
            Reply<GetHouseLayoutSolutionResponseResultData>(callback.Invoke, false));
    }

    /// <summary>
    /// 上传修改后的图片（大图、小图），替换方案中的这张图片
    /// </summary>
    public void personUpdateImageWithFilter(string houseGUID, string imageID, string bigImageName, string smallImageName, List<string> localPaths,
        System.Action<bool, UpdateImageWithFilterResponseData> callback)
    {
        // Here the callback is a plain Action handed straight to Reply, so a null callback is
        // skipped rather than failing.
        UnityToService.unityToService.UpdateImageWithFilterService(houseGUID, imageID, bigImageName, smallImageName, localPaths,
            Reply(callback, true), Reply(callback, false));
    }

    /// <summary>
    /// 云渲染任务的状态与导出的原图
    /// </summary>
    public void personRenderStatus(int customerID, List<int> cloudRenderIDs, System.Action<bool, GetRenderProejctStatusReponseResultData> callback)
    {
        // The callback goes to Reply directly; a null callback is skipped.
        UnityToService.unityToService.RenderStatusService(customerID, cloudRenderIDs, Reply(callback, true), Reply(callback, false));
    }

    /// <summary>
    /// 分享方案，应答交给 shareHouseCallBack
    /// </summary>
    public void personShareHouseLayoutSolution(string solutionGUID)
    {
        // Both replies go to shareHouseCallBack, and the flag tells them apart.
        UnityToService.unityToService.ShareHouseLayoutSolutionService(solutionGUID,
            Reply<SaveRoomSolutionResponseData>(shareHouseCallBack, true), Reply<SaveRoomSolutionResponseData>(shareHouseCallBack, false));
    }

    /// <summary>
    /// 收藏组合的详情（服务器）
    /// </summary>
    public void personGroupsDetailOnline(string groupGUID, System.Action<bool, FavrioutGroupsDetailReponseData> callback)
    {
        // Group details come from the server on every call; nothing is cached in this method.
        UnityToService.unityToService.GetFavrioutGroupsDetailService(groupGUID, Reply(callback, true), Reply(callback, false));
    }

    /// <summary>
    /// 产品的父产品
    /// </summary>
    public Coroutine GetProductParentController(long productID, System.Action<bool, GetProductParentResponseData> callback)
    {
        // Returns the service's coroutine, so the caller can wait for the parent data.
        return UnityToService.unityToService.GetProductParentService(productID, Reply(callback, true), Reply(callback, false));
    }

    /// <summary>
    /// 产品是否已收藏；收藏或取消收藏产品
    /// </summary>
    public Coroutine personGetProductFavourite(string productID, System.Action<bool, GetProductFavouriteResponseData> callback)
    {
        // Returns the service's coroutine; setting a favourite below uses the same Reply wrapping.
        return UnityToService.unityToService.GetProductFavouriteService(productID, Reply(callback, true), Reply(callback, false));
    }

    public void personSetProductFavourite(int productID, bool isFavourite, System.Action<bool, defaultData> callback)
    {
        UnityToService.unityToService.SetProductFavouriteService(productID, isFavourite, Reply(callback, true), Reply(callback, false));
    }


    /// <summary>
    /// 材质库分页（按分类、类型与搜索字）
    /// </summary>
    public void personGetMaterials(int categoryID, int pageIndex, int pageSize, int type, string searchChar, System.Action<bool, MaterialsReponseResultData> callback)
    {
        // MobileController forwards to this method unchanged.
        UnityToService.unityToService.GetMaterialsService(categoryID, pageIndex, pageSize, type, searchChar, Reply(callback, true), Reply(callback, false));
    }

    /// <summary>
    /// 添加收藏（类型 7 为材质）
    /// </summary>
    public void personAddFavorite(int customerID, int favoriteType, int targetID, System.Action<bool, defaultData> callback)
    {
        // favoriteType selects what kind of item targetID refers to.
        UnityToService.unityToService.AddFavoriteService(customerID, favoriteType, targetID, Reply(callback, true), Reply(callback, false));
    }
}

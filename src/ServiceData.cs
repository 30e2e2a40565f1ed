/*
 * JSON data shapes for server requests and replies. Most reply types inherit IsOperationSuccess
 * and ErrorMessage from defaultData and carry their payload in a Result field. Field names serve
 * as the JSON keys, so renaming a field changes what is read or sent. Enum members have explicit
 * numbers that travel as plain integers.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 服务器应答的公共部分
/// </summary>
public class defaultData
{
    public bool IsOperationSuccess;
    public string ErrorMessage;
}

/// <summary>
/// Adds nothing to defaultData and carries only the shared success flag and message.
/// </summary>
public class defaultAddData : defaultData
{
}

public enum AppIDType
{
    YZAapp = 1,
    ZXB = 2,
}

public enum SendCodeType
{
    YZAPP_DesignerLogin = 1,
    ZXB_SendPhoneCode = 2,
}

/// <summary>
/// 主场景：0 首页（户型），1 设计
/// </summary>
public enum MainScenceType
{
    /// <summary>
    /// Values match the scene indices passed to SceneSwitchEventHandler.CallSwitchScenes: 0 is home
    /// and 1 is design.
    /// </summary>
    HouseType = 0,
    Design = 1,
}

/// <summary>
/// 客户身份
/// </summary>
public enum CustomerIdentity
{
    /// <summary>
    /// The numbers are explicit, so adding or reordering members does not shift them.
    /// </summary>
    YeZhu = 1,
    Home = 2,
    Office = 3,
}

public class DeviceSendPhoneVerifyCodeResultData
{
    public bool IsFake;
    public string VerificationCode;
}

public class DeviceSendPhoneVerifyCodeReposneData : defaultData
{
    public DeviceSendPhoneVerifyCodeResultData Result;
}

public class MutilDeviceLoginReponseResultData
{
    public int ID;
    public string GUID;
    public string PhoneNumber;
    public string Name;
    /// <summary>
    /// Nullable, so a JSON null or a missing key leaves this null instead of 0.
    /// </summary>
    public int? IdentityType;
    public string Address;
    public bool IsReadRegisterXiyunGiftPack;
    public int RegisterfromSource;
    public int RangeType;
    public int[] RangeTypes;
    public int CompanyID;
    public string CompanyName;
    public string LicenseCode;
    /// <summary>
    /// Kept as the raw string from the server and not parsed here.
    /// </summary>
    public string MemberShipExpriedOn;
    public bool IsYZAppMemberShipExpired;
}

public class MutilDeviceLoginReponseData : defaultData
{
    public MutilDeviceLoginReponseResultData Result;
}

/// <summary>
/// 产品分类：Value 为名称，LanguageValue 为当前语言的名称（可为空）
/// </summary>
public class ProductCategoryABCData
{
    public int ID;
    public int ParentID;
    public string Value;
    public string LanguageValue;
    public string Code;
}

public class ProductCategoryABCsReposneData : defaultData
{
    public List<ProductCategoryABCData> Result;
}

public class ActionResultData
{
    public string Result;
    public string Message;
}

public class CategoryPropertyData
{
    public int CategoryID;
    public string PropertyName;
    public string PropertyValue;
}

/// <summary>
/// Unlike most replies, this one does not derive from defaultData. Its status arrives in
/// ActionResult.Result and ActionResult.Message.
/// </summary>
public class CategoryConfigResponseData
{
    public ActionResultData ActionResult;
    public List<CategoryPropertyData> CategoryConfig;
}

/// <summary>
/// 客户端菜单：MenuType 为 Home（民用）、Office（办公）或 FactoryHard（工厂硬装）
/// </summary>
public class ClientMenuData
{
    public int ID;
    public string Name;
    public string MenuType;
    /// <summary>
    /// Initialized, so a reply without a CategoryIDs key still gives an empty list.
    /// </summary>
    public List<int> CategoryIDs = new List<int>();
}

public class ClientMenuReponseData : defaultData
{
    public List<ClientMenuData> Result;
}

/// <summary>
/// Declares the same status fields as defaultData itself, plus a bool Result.
/// </summary>
public class IsLogEnabledResultData
{
    public bool IsOperationSuccess;
    public string ErrorMessage;
    public bool Result;
}

public class SendLogToServerRequest
{
    public string MethodName;
    public DateTime StartTime;
    public DateTime CheckOne;
    public DateTime CheckTwo;
    public DateTime CheckThree;
    /// <summary>
    /// CallerStartTime is stamped with local time when the request object is built. The other times
    /// keep DateTime's default until they are set.
    /// </summary>
    public DateTime CallerStartTime = DateTime.Now;
    public DateTime CallerEndTime;
    public DateTime EndTime;
    public string Parameters = "";
}

public class UploadAppDiagnosisRequest
{
    public int CustomerID;
    public string DeviceID;
    public string AppVersion;
    public string Message;
}

/// <summary>
/// 应用简介
/// </summary>
public class GetIntroductionReponseData : defaultData
{
    public IntroductionData Result;
}

public class IntroductionData
{
    public string Title;
    public string Content;
}

/// <summary>
/// 服务器上的当前版本
/// </summary>
public class CheckVersionReposneData : defaultData
{
    public CheckVersionResultData Result;
}

public class CheckVersionResultData
{
    public string Version;
    public string UpdateNotes;
    public string DownloadUrl;
    public bool IsForceUpdate;
}
/// <summary>
/// 账号的绑定设备：各端可绑定数量、每年可解绑次数、在绑设备与一年内解绑的设备
/// </summary>
public class GetAllBindDeviceListReponseData : defaultData
{
    public GetAllBindDeviceListResultData Result;
}

public class GetAllBindDeviceListResultData
{
    public int WebBindDeviceMaxNum;
    public int PCBindDeviceMaxNum;
    public int PadBindDeviceMaxNum;
    public int PhoneBindDeviceMaxNum;
    public int UnbindingMaxNum;
    public int UnbindingRemainderNum;
    public int BindingDeviceNum;
    public List<GetAllBindDeviceListResultListData> BindingDeviceList;
    public List<GetAllBindDeviceListResultListData> OneYearUnbindedDeviceList;
}

/// <summary>
/// 设备：类型 0 Pad，1 手机，2 电脑，4 网页
/// </summary>
public class GetAllBindDeviceListResultListData
{
    public string DeviceID;
    public int DeviceType;
    public string DevicName;
    public string LastLoginTime;
    public string unbindedTime;
    public string operateDeviceName;
}

/// <summary>
/// 分类元数据（按用途、是否可用于3D、客户端菜单）
/// </summary>
public class CategoryMetaReponseData : defaultData
{
    public List<CategoryMetaData> Result;
}

public class CategoryMetaData
{
    public int ID;
    public int ParentID;
    public string Name;
    public bool CanUseIn3D;
}

/// <summary>
/// 设计中心偏好：1 是，0 否
/// </summary>
public class GetCustomerPreferenceResponseData : defaultData
{
    public CustomerPreferenceData Result;
}

public class CustomerPreferenceData
{
    public int DisplayLogoOnBrochure;
    public int DisplayLogoOnDesign;
    public int DisplayLogoOnQuotation;
    public int dontDisplayProductPrice;
}

public class AIRoomTypeReponseResultData : defaultData
{
    public List<AIRoomTypeData> Result;
}

public class AIRoomTypeData
{
    public int ID;
    public string Name;
}

/// <summary>
/// Empty reply type, so only the inherited status fields are read.
/// </summary>
public class ScanCoreHouseLayoutDiagramReponseData : defaultData { }

public class UploadFilesReponseData : defaultData
{
    public List<UploadFileData> Result;
}

public class UploadFileData
{
    public string FileName;
    public string FileUrl;
}

public class IdentifyLayoutDwgToDxfReponseData : defaultData
{
    public string Result;
}
public class RenderHousePanoramaRequestData
{
    public string SolutionGUID;
    public string RoomGUID;
    public string ImageGUID;
    public string ImageURL;
}
public class RenderHousePanoramaReponseData : defaultData
{
    public string Result;
}
/// <summary>
/// 全景漫游导航：方案与各全景图
/// </summary>
public class GenerateKrPanoNavUrlRequestData
{
    public string SolutionGUID;
    /// <summary>
    /// Initialized empty, so GUIDs can be added without creating the list first.
    /// </summary>
    public List<string> PanoramaImageGUIDs = new List<string>();
}

public class GenerateKrPanoNavUrlResultData : defaultData
{
    public string Result;
}

public class GetProductSalePriceDetailsRequestData
{
    /// <summary>
    /// Not initialized, so it stays null until a caller assigns a list.
    /// </summary>
    public List<int> ProductPriceIDs;
}

public class GetProductSalePriceDetailsResponseData : defaultData
{
    public List<ProductSalePriceDetailData> Result;
}

public class ProductSalePriceDetailData
{
    public int ProductPriceID;
    public int ProductID;
    public string Description;
    /// <summary>
    /// Prices are doubles exactly as received, with no rounding or currency handling here.
    /// </summary>
    public double OriginalPrice;
    public double SalePrice;
}
public class GetGroupCategoriesReponseResultData : defaultData { }


/// <summary>
/// 修改图片（调色）后上传的新图片地址
/// </summary>
public class UpdateImageWithFilterResponseData : defaultData
{
    public UpdateImageWithFilterResultData Result;
}

public class UpdateImageWithFilterResultData
{
    public string ImageURL;
    public string SmallImageURL;
}

/// <summary>
/// 云渲染任务：导出的原图
/// </summary>
public class GetRenderProejctStatusReponseResultData : defaultData
{
    public List<RenderProejctStatusData> Result;
}

public class RenderProejctStatusData
{
    public int CloudRenderID;
    public string ExportImageUrl;
    public string ExportSmallImageUrl;
}

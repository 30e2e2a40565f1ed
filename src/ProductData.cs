/*
 * Plain data types for product-library and product-detail responses, request parameters and
 * proSort codes, with no behaviour. ServiceResponseProductData extends Products with prices,
 * price-option groups and option values. A price is tied to the option values it is made of
 * through PriceDetails rows, and each option value points to its group through PriceOptionID. List
 * fields start as empty lists, so a freshly constructed object can be filled with Add without a
 * null check.
 */
using System.Collections.Generic;

/// <summary>
/// 产品库中的产品
/// </summary>
public class Products
{
    public string ID;
    public string Name;
    public string BrandName;
    public int CategoryID;
    public int ProductCompanyID;
    public string SmallImageURL;
    public double DefaultFinallyPrice;
    public int DefaultPriceID;
    public int proSort;
    public bool isMiniVersion;
    public bool CanUseIn3D;
    public float ModelLength;
    public float ModelWidth;
    public float ModelHeight;
    public List<ProductModels> ModelList = new List<ProductModels>();
}

/// <summary>
/// 产品规格（模型）：尺寸（毫米）、俯视图、模型文件与贴图
/// </summary>
public class ProductModels
{
    public string ID;
    public float Length;
    public float Weight;
    public float Height;
    public string PlanformUrl;
    public string U3DFileUrl;
    /// <summary>
    /// 顶视图与模型文件的大小（字节）
    /// </summary>
    public int PlanformSize;
    public int U3DFileSize;
    public List<ProductModelTextures> ModelMakeUPList = new List<ProductModelTextures>();
}

/// <summary>
/// 规格的贴图（材质）
/// </summary>
public class ProductModelTextures
{
    public string ID;
    /// <summary>
    /// 贴图地址
    /// </summary>
    public string ImageURL;
}

/// <summary>
/// 产品在设计中的分类（Products.proSort）
/// </summary>
public static class ProduceSortList
{
    /// <summary>
    /// These codes are compared against Products.proSort. RenderLight treats defaultDiaoDengID (26)
    /// and defaultXiDingDengID (28) as fixtures that each receive a light. The values are distinct
    /// integers from 0 to 31, so changing one changes how stored proSort values are read.
    /// </summary>
    public const int defaultCommon = 0;
    public const int defaultQiangZhiID = 1;
    public const int defaultZhengQiang = 2;
    public const int defaultQiangZhuanID = 3;
    public const int defaultTiJiaoXian = 4;
    public const int defaultDingXian = 5;
    public const int defaultDiBanID = 6;
    public const int defaultDiZhuanID = 7;
    public const int defaultDiJiaoID = 8;
    public const int defaultTianHuaBanID = 9;
    public const int defaultDingQi = 10;
    public const int defaultKouBan = 11;
    public const int defaultYaoXian = 12;
    public const int defaultGuiZaoNiChanPin = 13;
    public const int defaultGuiZaoNiSuCai = 14;
    public const int defaultMenID = 15;
    public const int defaultChuangID = 16;
    public const int defaultLuoDiChuangID = 17;
    public const int defultYangTai = 18;
    public const int defaultWallHole = 19;
    public const int defaultBedID = 20;
    public const int defaultShiPinID = 21;
    public const int defaultDiTanID = 22;
    public const int defaultPinHua = 23;
    public const int defaultHuanRaoZhuo = 24;
    public const int defaultHuanRaoYi = 25;
    public const int defaultDiaoDengID = 26;
    public const int defaultDiaoDing = 27;
    public const int defaultXiDingDengID = 28;
    public const int defaultLiang = 29;
    public const int defaultZhuZi = 30;
    public const int defaultDiTai = 31;
}

/// <summary>
/// 产品列表请求：分页、排序（OrderByType 1 价格，2 上架时间）、热卖、客户
/// </summary>
public class GetProductsRequestData
{
    public int CustomerID { get; set; }
    public bool IsProductPortal { get; set; }
    public int PurposeType { get; set; }
    public int PageIndex { get; set; }
    public int PageSize { get; set; }
    public int OrderByType { get; set; }
    public bool isShowIn3D { get; set; }
    public bool IsOnlyPendingProductModelTest { get; set; }
    public bool IsDescending { get; set; }
    public bool IsHotSale { get; set; }
}

public class ProductSummariesData
{
    /// <summary>
    /// ID here is an int while Products.ID is a string, so a summary ID must be converted before it
    /// is compared with a product-library entry.
    /// </summary>
    public int ID;
    public string Name;
    public string BrandName;
    public int SeriesID;
    public string SeriesName;
    public double DefaultFinallyPrice;
    public string MiddleImageURL;
}

public class ProductSummariesResultData
{
    /// <summary>
    /// RecordCount is reported separately from the Products list, so it need not equal
    /// Products.Count.
    /// </summary>
    public int RecordCount;
    public List<ProductSummariesData> Products = new List<ProductSummariesData>();
}

public class ProductSummariesReponseData : defaultData
{
    public ProductSummariesResultData Result;
}

public class ServiceResponseProductModelData
{
    public string ID;
    public string U3DFileUrl;
    public List<ServiceResponseProductModelTextureData> Textures = new List<ServiceResponseProductModelTextureData>();
}

/// <summary>
/// 产品型号的贴图
/// </summary>
public class ServiceResponseProductModelTextureData
{
    /// <summary>
    /// ID and ModelID are ints, whereas ServiceResponseProductModelData.ID is a string.
    /// </summary>
    public int ID;
    public int ModelID;
}

/// <summary>
/// 产品详情
/// </summary>
public class ServiceResponseProductData : Products
{
    public string SeriesName;
    public string CompanyAccountManagePhone;
    public string ImageURL;
    public List<ServiceResponseProductModelData> Models = new List<ServiceResponseProductModelData>();
    public List<ServiceResponseProductPriceData> Prices = new List<ServiceResponseProductPriceData>();
    /// <summary>
    /// To find the option values of a price, select the PriceDetails rows with that PriceID and
    /// look up each PriceOptionDetailID among PriceOptionDetails by ID. A price with no such rows
    /// has no option values.
    /// </summary>
    public List<ServiceResponseProductPriceDetailData> PriceDetails = new List<ServiceResponseProductPriceDetailData>();
    public List<ServiceResponseProductPriceOptionData> PriceOptions = new List<ServiceResponseProductPriceOptionData>();
    public List<ServiceResponseProductPriceOptionDetailData> PriceOptionDetails = new List<ServiceResponseProductPriceOptionDetailData>();
}

public class GetProductDetailsResultData
{
    public List<ServiceResponseProductData> Products = new List<ServiceResponseProductData>();
}

public class GetProductDetailsResponseData : defaultData
{
    public GetProductDetailsResultData Result;
}

public class UploadFeedBackResponsetData
{
    public ActionResultData ActionResult;
}

/// <summary>
/// 小程序购买链接
/// </summary>
public class LittleAppUrlReponseData : defaultData
{
    public LittleAppUrlData Result;
}

public class LittleAppUrlData
{
    public string ProductName;
    public int BuyNum;
    public string Url;
}

/// <summary>
/// 产品的价格（规格）：描述（“名称:值”以空格分隔）、售价、单位、材质说明、编码、体积、包装数、重量；一个定价由各选项组各选一个选项值组成（PriceDetails）
/// </summary>
public class ServiceResponseProductPriceData
{
    /// <summary>
    /// The quotation looks prices up by ID in PCDatabase.allProductPriceDic and reads FinallyPrice
    /// and Unit from them.
    /// </summary>
    public int ID;
    public int ProductID;
    public string Description;
    public double FinallyPrice;
    public string Unit;
    public string MaterialDescription;
    public string ProductCode;
    public double VolumeCubicMeter;
    public int PackageCount;
    public double WeightKG;
    public double SalePrice;
}

public class ServiceResponseProductPriceDetailData
{
    public int PriceID;
    public int PriceOptionDetailID;
}

/// <summary>
/// 定价选项组（如 规格、产品型号）
/// </summary>
public class ServiceResponseProductPriceOptionData
{
    public int ID;
    public int ProductID;
    public string Title;
}

/// <summary>
/// 选项值：子产品、规格（标题 长*宽*高）或贴图
/// </summary>
public class ServiceResponseProductPriceOptionDetailData
{
    public int ID;
    public int PriceOptionID;
    public int ProductID;
    /// <summary>
    /// A null ChildProductID or TextureID means the option value has no child product or no
    /// texture.
    /// </summary>
    public int? ChildProductID;
    public ProductPriceOptionDetailDtoBindType BindType;
    public string Title;
    public int DisplayType;
    public string TitleImageURL;
    public int? TextureID;
}

/// <summary>
/// The members take the values 0, 1 and 2 in declaration order, and a numeric value in received
/// data maps to them by that order, so the order must stay as it is.
/// </summary>
public enum ProductPriceOptionDetailDtoBindType
{
    ProductPriceOptionDetailDtoProductModel,
    ProductPriceOptionDetailDtoSpecification,
    ProductPriceOptionDetailDtoTexture,
}

/// <summary>
/// 产品的父产品（子产品属于父产品的选项）
/// </summary>
public class GetProductParentResponseData : defaultData
{
    public GetProductParentResultData Result;
}

public class GetProductParentResultData
{
    /// <summary>
    /// ParentProductID is a long, whereas product IDs elsewhere here are ints or strings.
    /// </summary>
    public long ParentProductID;
}

/// <summary>
/// 产品收藏状态
/// </summary>
public class GetProductFavouriteResponseData : defaultData
{
    public bool Result;
}

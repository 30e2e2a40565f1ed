using System.Collections.Generic;

/// <summary>
/// 产品库中的产品
/// </summary>
public class Products
{
    public int ID;
    public string Name;
    public string BrandName;
    public int CategoryID;
    public int ProductCompanyID;
    public string SmallImageURL;
    public double DefaultFinallyPrice;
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
    public int RecordCount;
    public List<ProductSummariesData> Products = new List<ProductSummariesData>();
}

public class ProductSummariesReponseData : defaultData
{
    public ProductSummariesResultData Result;
}

public class ServiceResponseProductModelData
{
    public string U3DFileUrl;
}

/// <summary>
/// 产品详情
/// </summary>
public class ServiceResponseProductData
{
    public int ID;
    public string Name;
    public string BrandName;
    public string SeriesName;
    public int CategoryID;
    public string CompanyAccountManagePhone;
    public string ImageURL;
    public double DefaultFinallyPrice;
    public List<ServiceResponseProductModelData> Models = new List<ServiceResponseProductModelData>();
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

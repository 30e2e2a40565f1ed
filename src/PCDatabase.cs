/*
 * Holds the product data loaded after login in memory for the rest of the app. Products arrive as
 * server records, and each one is split into static dictionaries keyed by ID strings: the product
 * itself, its model IDs, models, prices, price details, price options and option values.
 * Categories, category properties, solution images, locations and favourite groups are kept
 * alongside. Readers look up by ID in these dictionaries or scan the stored products. Awake sets
 * the shared instance and gives the category and product dictionaries and the category ID lists
 * fresh empty collections.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 本地数据（内存中）：登录后载入的产品分类与分类属性
/// </summary>
public class PCDatabase : MonoBehaviour
{
    public static PCDatabase pcDatabase;

    /// <summary>
    /// 工厂硬装显示的分类、办公分类、民用分类
    /// </summary>
    public static List<int> facHardDisplayCategoryCIDs = new List<int>();
    public static List<int> allOfficeCategoryCIDList = new List<int>();
    public static List<int> allHomeCategoryCIDList = new List<int>();

    /// <summary>
    /// 方案图片（按方案 GUID）与方案地址
    /// </summary>
    public Dictionary<string, List<BuildingImages>> solutionImages = new Dictionary<string, List<BuildingImages>>();
    public List<SolutionAreaData> locations = new List<SolutionAreaData>();

    /// <summary>
    /// 产品分类（按 ID）与已取得详情的产品（按 ID）
    /// </summary>
    public static Dictionary<string, ProductCategoryABCData> allD3ProductCategoryDic = new Dictionary<string, ProductCategoryABCData>();
    public static Dictionary<string, ServiceResponseProductData> allProductsDataDic = new Dictionary<string, ServiceResponseProductData>();
    public List<CategoryPropertyData> categoryProperties = new List<CategoryPropertyData>();

    private void Awake()
    {
        // Other classes reach this object through the static pcDatabase field, so it points to the
        // most recently awakened instance.
        pcDatabase = this;
        allD3ProductCategoryDic = new Dictionary<string, ProductCategoryABCData>();
        allProductsDataDic = new Dictionary<string, ServiceResponseProductData>();
        facHardDisplayCategoryCIDs = new List<int>();
        allOfficeCategoryCIDList = new List<int>();
        allHomeCategoryCIDList = new List<int>();
    }

    /// <summary>
    /// Only the product entry obeys isReplace. Model, price and option entries are overwritten on
    /// every call. The result is true for any non-empty list, even if no product entry was
    /// replaced.
    /// </summary>
    public bool insertProductByServiceResponseDatas(List<ServiceResponseProductData> products, bool isReplace = true)
    {
        foreach (ServiceResponseProductData product in products)
        {
            if (isReplace || !allProductsDataDic.ContainsKey(product.ID.ToString()))
                allProductsDataDic[product.ID.ToString()] = product;
            // Each call replaces the product's whole model ID list, so models dropped by a newer
            // response no longer map to the product.
            proAndModelRelationalDic[product.ID.ToString()] = product.Models.Select(model => model.ID).ToList();
            product.Models.ForEach(model => allProductModelsDataDic[model.ID] = model);
            product.Prices.ForEach(price => allProductPriceDic[price.ID.ToString()] = price);
            // The key joins two IDs with an underscore; price 5 with option detail 12 is stored
            // under "5_12".
            product.PriceDetails.ForEach(detail => allProductPriceDetailsDic[detail.PriceID + "_" + detail.PriceOptionDetailID] = detail);
            product.PriceOptions.ForEach(option => allProductPriceOptionsDic[option.ID.ToString()] = option);
            product.PriceOptionDetails.ForEach(detail => allProductPriceOptionsDetailDic[detail.ID.ToString()] = detail);
        }
        return products.Count > 0;
    }

    public void insertProductCategoryByResponseDatas(List<ProductCategoryABCData> categories)
    {
        foreach (ProductCategoryABCData category in categories)
        {
            // If a batch or a later call repeats a category ID, the last entry wins.
            allD3ProductCategoryDic[category.ID.ToString()] = category;
        }
    }

    public void insertD3ProductScreenshotRelationshipDto(List<BuildingImages> images, string solutionGUID)
    {
        // Replaces any image list already stored for the same solution GUID instead of merging
        // with it.
        solutionImages[solutionGUID] = images;
    }

    public void InsertLocation(SolutionAreaData area)
    {
        // Null areas are skipped, but duplicates are not checked, so adding the same area twice
        // keeps both.
        if (area != null)
            locations.Add(area);
    }

    public void insertCategoryProperties(List<CategoryPropertyData> properties)
    {
        // Clearing first makes each call replace the property set instead of adding to it.
        categoryProperties.Clear();
        categoryProperties.AddRange(properties);
    }

    /// <summary>
    /// 价格的材质说明（按价格ID，在已取得详情的产品中找）
    /// </summary>
    public string GetPriceDescription(int priceID)
    {
        // Scans every stored product's prices and returns the first price whose ID matches; the
        // dictionary order decides which one wins if IDs repeat. An empty string means the price
        // belongs to no stored product.
        foreach (ServiceResponseProductData product in allProductsDataDic.Values)
            foreach (ServiceResponseProductPriceData price in product.Prices)
                if (price.ID == priceID)
                    return price.MaterialDescription;
        return "";
    }

    /// <summary>
    /// 收藏的组合（按 GUID）
    /// </summary>
    public Dictionary<string, HouseGroupProduct> favrioutGroups = new Dictionary<string, HouseGroupProduct>();

    public void InsertFavrioutGroup(HouseGroupProduct group)
    {
        // A second group with the same GUID replaces the first.
        favrioutGroups[group.GUID] = group;
    }

    /// <summary>
    /// 产品的型号（产品 ID → 型号 ID）、型号、定价、定价明细、选项组与选项值（按 ID）
    /// </summary>
    public static Dictionary<string, List<string>> proAndModelRelationalDic = new Dictionary<string, List<string>>();
    public static Dictionary<string, ServiceResponseProductModelData> allProductModelsDataDic = new Dictionary<string, ServiceResponseProductModelData>();
    public static Dictionary<string, ServiceResponseProductPriceData> allProductPriceDic = new Dictionary<string, ServiceResponseProductPriceData>();
    public static Dictionary<string, ServiceResponseProductPriceDetailData> allProductPriceDetailsDic = new Dictionary<string, ServiceResponseProductPriceDetailData>();
    public static Dictionary<string, ServiceResponseProductPriceOptionData> allProductPriceOptionsDic = new Dictionary<string, ServiceResponseProductPriceOptionData>();
    public static Dictionary<string, ServiceResponseProductPriceOptionDetailData> allProductPriceOptionsDetailDic = new Dictionary<string, ServiceResponseProductPriceOptionDetailData>();

    /// <summary>
    /// 已取得详情的产品中的这些产品
    /// </summary>
    public List<ServiceResponseProductData> GetProduct(List<int> productIDs)
    {
        // IDs with no stored product are dropped silently. The output keeps the input order and
        // repeats duplicates, so [3, 9, 3] with only 3 stored gives that product twice.
        return productIDs.Where(id => allProductsDataDic.ContainsKey(id.ToString())).Select(id => allProductsDataDic[id.ToString()]).ToList();
    }
}

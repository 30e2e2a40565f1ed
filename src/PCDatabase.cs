using System.Collections.Generic;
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

    public Dictionary<int, ProductCategoryABCData> productCategories = new Dictionary<int, ProductCategoryABCData>();
    public List<CategoryPropertyData> categoryProperties = new List<CategoryPropertyData>();

    private void Awake()
    {
        pcDatabase = this;
    }

    public void insertProductCategoryByResponseDatas(List<ProductCategoryABCData> categories)
    {
        foreach (ProductCategoryABCData category in categories)
        {
            productCategories[category.ID] = category;
        }
    }

    public void insertD3ProductScreenshotRelationshipDto(List<BuildingImages> images, string solutionGUID)
    {
        solutionImages[solutionGUID] = images;
    }

    public void InsertLocation(SolutionAreaData area)
    {
        if (area != null)
            locations.Add(area);
    }

    public void insertCategoryProperties(List<CategoryPropertyData> properties)
    {
        categoryProperties.Clear();
        categoryProperties.AddRange(properties);
    }
}

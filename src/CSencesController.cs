/*
 * Entry points for the design scene. It starts a new design, returns product, model and texture
 * details from PCDatabase as separate JSON copies, shows localized tips, and tracks load state. It
 * also keeps a material library as a JSON file under persistentDataPath. That file is read in full
 * on every query and rewritten in full on every insert, and the insert keeps the server's page
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 场景控制
/// </summary>
public class CSencesController : MonoBehaviour
{
    public static CSencesController Instance;

    /// <summary>
    /// 当前语言
    /// </summary>
    public static string curLanguageStr = "zh-hans";

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// 新建设计：按选择的绘制方式开始一个空户型，进入设计场景
    /// </summary>
    public void uiSelectDesignHouseLayoutInfo(string designHouseInfoJson)
    {
        // Only ProvideVersion is taken from the request. The new solution gets a fresh GUID and
        // the default name before scene 1 loads.
        DesignHouseLayoutInfoData info = JsonConvert.DeserializeObject<DesignHouseLayoutInfoData>(designHouseInfoJson);
        ShareMethods.currentProgramData = new HouseLayoutSolutionDto
        {
            gUID = System.Guid.NewGuid().ToString(),
            name = ShareMethods.GetHouseLayoutSolutionDefName(),
            ProviderVersion = info.ProvideVersion,
        };
        SceneSwitchEventHandler.CallSwitchScenes(1, true);
    }

    /// <summary>
    /// 已取得详情的产品
    /// </summary>
    public Products fnGetProducts(string productID, object arg1 = null, object arg2 = null)
    {
        ServiceResponseProductData product;
        // Returns the shared database entry, not a copy, and returns null for IDs that aren't
        // loaded yet.
        return PCDatabase.allProductsDataDic.TryGetValue(productID, out product) ? product : null;
    }

    /// <summary>
    /// Missing IDs are left out; a duplicate ID overwrites the same key with another copy.
    /// </summary>
    public Dictionary<string, Products> fnGetProductsByIDs(List<string> productIDs)
    {
        Dictionary<string, Products> products = new Dictionary<string, Products>();
        foreach (string id in productIDs)
        {
            Products product = fnGetProducts(id);
            // The copy keeps edits made while reading a solution out of the database entry.
            if (product != null)
                products[id] = Copy(product);
        }
        return products;
    }

    /// <summary>
    /// 设计场景的提示
    /// </summary>
    public void fnNewAlertCommonToast3DToIOS(string message, int type = 0)
    {
        AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey(message), 2.5f);
    }

    /// <summary>
    /// 造型墙的分类 ID
    /// </summary>
    public void fnZaoXingQiangCategory(out List<string> categorys)
    {
        // Matches categories whose Value is exactly "造型墙" and returns their IDs as strings.
        categorys = PCDatabase.allD3ProductCategoryDic.Values.Where(category => category.Value == "造型墙").Select(category => category.ID.ToString()).ToList();
    }

    /// <summary>
    /// 锁定 3D 操作 / 锁定 2D 与 3D 操作
    /// </summary>
    public bool IsLock3D;
    public bool IsLock2Dand3D;

    public Dictionary<string, ProductModels> fnGetProductModelsByIDs(List<string> modelIDs)
    {
        Dictionary<string, ProductModels> models = new Dictionary<string, ProductModels>();
        // Scans every model of every product. A model ID that appears under several products keeps
        // the last copy found.
        foreach (ProductModels model in PCDatabase.allProductsDataDic.Values.SelectMany(product => product.ModelList))
            if (modelIDs.Contains(model.ID))
                models[model.ID] = Copy(model);
        return models;
    }

    /// <summary>
    /// 如从产品库新读出的一份：读方案时按所存规格、贴图改的只是这份
    /// </summary>
    private static T Copy<T>(T item)
    {
        // The round trip uses the runtime type, so fields of derived types survive; only members
        // that Newtonsoft serializes are carried over.
        return (T)JsonConvert.DeserializeObject(JsonConvert.SerializeObject(item), item.GetType());
    }

    /// <summary>
    /// 材质（ID 以逗号分隔）
    /// </summary>
    public Dictionary<string, ProductModelTextures> fnGetProductModelTexturesListProductIDs(string makeupIDs)
    {
        // IDs are split on commas without trimming, so "1, 2" yields " 2", which won't match.
        List<string> ids = makeupIDs.Split(',').ToList();
        Dictionary<string, ProductModelTextures> textures = new Dictionary<string, ProductModelTextures>();
        foreach (ProductModelTextures texture in PCDatabase.allProductsDataDic.Values.SelectMany(product => product.ModelList).SelectMany(model => model.ModelMakeUPList))
            if (ids.Contains(texture.ID))
                textures[texture.ID] = Copy(texture);
        return textures;
    }

    /// <summary>
    /// 模型加载状态（按产品 ID）
    /// </summary>
    public Dictionary<string, SourcesLoadStatus> modelLoadStatusDic = new Dictionary<string, SourcesLoadStatus>();

    public void fnSetModelLoadStatus(string productID, SourcesLoadStatus status)
    {
        modelLoadStatusDic[productID] = status;
    }

    /// <summary>
    /// 2D 已加载产品数
    /// </summary>
    public int downLoadNum2D = 0;

    public void fnSetDownLoadNum2D(int num)
    {
        downLoadNum2D = num;
    }

    /// <summary>
    /// 拖入的产品不能放下时提示
    /// </summary>
    public void fnDragProDontAdd(bool isDontAdd)
    {
        if (isDontAdd)
            fnNewAlertCommonToast3DToIOS("产品不能放在这里");
    }

    /// <summary>
    /// 产品贴图的宽高（像素）
    /// </summary>
    public void fnGetTextureWidthHeight(string productID, out double width, out double height)
    {
        Products product = fnGetProducts(productID);
        Texture2D tex = product == null || product.ModelList.Count == 0 ? null : ShareMethods.searchDownLoadTexture(product.ModelList[0].PlanformUrl);
        // Falls back to 1000 x 1000 when the product, its first model or the cached texture is
        // missing.
        width = tex == null ? 1000 : tex.width;
        height = tex == null ? 1000 : tex.height;
    }

    /// <summary>
    /// 方案（户型）GUID 的 ID，0 为没有
    /// </summary>
    public int GetHouseLayoutIDByGUID(string gUID)
    {
        // Only the current solution is known; any other GUID gives 0.
        return ShareMethods.currentProgramData != null && ShareMethods.currentProgramData.gUID == gUID ? ShareMethods.currentProgramData.id : 0;
    }

    /// <summary>
    /// 本地材质库（平板离线时使用）的文件
    /// </summary>
    static string MaterialLibraryPath => System.IO.Path.Combine(Application.persistentDataPath, "MaterialLibrary.json");

    static List<MaterialLibraryData> ReadMaterialLibrary()
    {
        // A missing file gives an empty list.
        return System.IO.File.Exists(MaterialLibraryPath)
            ? JsonConvert.DeserializeObject<List<MaterialLibraryData>>(System.IO.File.ReadAllText(MaterialLibraryPath))
            : new List<MaterialLibraryData>();
    }

    /// <summary>
    /// 本地材质库的一页：缩略图已缓存的记为已下载（DownloadStatus 1）
    /// </summary>
    public List<MaterialLibraryData> getMaterialLibraryData(int categoryID, int pageIndex, int pageNum, int type, string searchChar)
    {
        // pageIndex starts at 1, so page 2 with pageNum 20 skips 20 entries. The name search is
        // case-sensitive.
        List<MaterialLibraryData> page = ReadMaterialLibrary().Where(m => m.CategoryID == categoryID && m.Type == type
            && (string.IsNullOrEmpty(searchChar) || m.Name.Contains(searchChar))).Skip((pageIndex - 1) * pageNum).Take(pageNum).ToList();
        foreach (MaterialLibraryData m in page)
            m.DownloadStatus = System.IO.File.Exists(ShareMethods.materialsPath(m.ID.ToString(), System.IO.Path.GetFileName(m.DisplayImageUrl))) ? 1 : 0;
        return page;
    }

    /// <summary>
    /// 把服务器的材质记入本地材质库（isClear 时先清除该分类与类型）
    /// </summary>
    public void insertMaterialLibraryData(List<MaterialLibraryData> materials, int categoryID, int type, bool isClear)
    {
        List<MaterialLibraryData> library = ReadMaterialLibrary();
        // With isClear, entries of this category and type are removed before the merge, so the
        // page replaces them.
        library.RemoveAll(m => isClear && m.CategoryID == categoryID && m.Type == type);
        // 分类的顺序与服务器的页一致：已有的在原位置更新；新的放在本页其后第一个已有的之前，没有时放在本页上一项之后，都没有时放在最后
        // （搜索的页先记下时，之后的页插在它们之前）
        int at = -1;
        // Example: library [A,B,C], page [X,B,Y]. X is new and the later B is at index 1, so the
        // library becomes [A,X,B,C]. B is replaced at index 2. Y has no later match, so it goes at
        // 2+1 and gives [A,X,B,Y,C].
        for (int i = 0; i < materials.Count; i++)
        {
            MaterialLibraryData m = materials[i];
            m.CategoryID = categoryID;
            m.Type = type;
            int index = library.FindIndex(n => n.ID == m.ID);
            if (index >= 0)
                library[index] = m;
            else
            {
                // Each new entry rescans the rest of the page against the whole library.
                index = materials.Skip(i + 1).Select(later => library.FindIndex(n => n.ID == later.ID)).Where(x => x >= 0).DefaultIfEmpty(at >= 0 ? at + 1 : library.Count).First();
                library.Insert(index, m);
            }
            // at tracks the position of the previous page entry for the next new entry's fallback.
            at = index;
        }
        System.IO.File.WriteAllText(MaterialLibraryPath, JsonConvert.SerializeObject(library));
    }
}

/// <summary>
/// 户型绘制方式：1 2D
/// </summary>
public enum EDrawWay
{
    P2D = 1,
}

/// <summary>
/// 新建设计的户型信息
/// </summary>
public class DesignHouseLayoutInfoData
{
    public int ProvideVersion;
    public string ScanningJsonUrl;
    public int mobileSelectDrawType;
    public string ScanningID;
}

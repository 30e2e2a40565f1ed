/*
 * JSON shapes for a page of material library results. MaterialsReponseResultData wraps a success
 * flag, error text and a result that holds RecordCount and a list of MaterialLibraryData.
 */
using System.Collections.Generic;

/// <summary>
/// 材质库中的一个材质（服务器应答与本地材质库共用）
/// </summary>
public class MaterialLibraryData
{
    public int ID;
    public string Name;
    public int CategoryID;
    public int Type;
    public int CompanyID;
    public string DisplayImageUrl;
    public string DisplayBigImageUrl;
    public bool IsCustomerFavorite;
    /// <summary>
    /// 本地材质库：1 表示缩略图已下载
    /// </summary>
    public int DownloadStatus;
}

public class MaterialsReponseResultData
{
    public bool IsOperationSuccess;
    public string ErrorMessage;
    public MaterialsResultData Result;
}

public class MaterialsResultData
{
    public int RecordCount;
    public List<MaterialLibraryData> Materials;
}

/// <summary>
/// 3D 产品弹框发给场景的指令：methodType 为指令名（如 sure_3DProductSucai、delete_3DProduct），paramsAry 为参数
/// </summary>
public class ChangeType
{
    public string methodType;
    /// <summary>
    /// Created up front, so a command can set its parameters without building the holder first.
    /// </summary>
    public ChangeTypeParams paramsAry = new ChangeTypeParams();
}

public class ChangeTypeParams
{
    public string MirrorValue;
    public double length;
    public double width;
    public double height;
    public double margin;
    public string SelectOptionSize;
    public string SelectOptionTitle;
    public string changeType;
    public float angle;
    public int ChildProductID;
    public string roomProductGUID;
    public int PriceID;
    public int ModelID;
    public int MakeupID;
}

/// <summary>
/// 镜像状态：名称为 "a" + FlipStatus（第一位左右镜像，第二位前后镜像）
/// </summary>
public enum MirrorEnum
{
    /// <summary>
    /// Names follow the two-digit flip string: FlipStatus "10" maps to a10, which is mirrored
    /// left-right but not front-back.
    /// </summary>
    a00,
    a10,
    a11,
    a01,
}

/// <summary>
/// 点击的 3D 产品
/// </summary>
public class DoubleClickProduct
{
    public RoomProductDto RoomProduct { get; set; }
}

/// <summary>
/// 替换产品：被替换的房间产品与原产品
/// </summary>
public class OpenReplaceProductData
{
    /// <summary>
    /// Only productGUID names a placed room product. originalProductID is kept as a string, unlike
    /// the int IDs in ChangeTypeParams.
    /// </summary>
    public string productGUID;
    public string originalProductID;
    public int type;
}

using UnityEngine;

/// <summary>
/// 设备类型
/// </summary>
public enum MyDeviceType
{
    Windows,
    WebGL,
    Android,
    iPad,
    Auto,
}

/// <summary>
/// 资源加载状态
/// </summary>
public enum SourcesLoadStatus
{
    DownloadComplete,
}

/// <summary>
/// 删除状态：1 已删除
/// </summary>
public enum DeleteStatus
{
    Normal = 0,
    Delete = 1,
}

/// <summary>
/// 三维撤销与重做的操作
/// </summary>
public enum ThreeDUndoOrRedoType
{
    ChangeFurniture,
    AddGuiZaoNi,
}

/// <summary>
/// 二维撤销与重做的操作
/// </summary>
public enum UndoOrRedoType
{
    DeleteFurniture,
}

/// <summary>
/// 墙纸拖放到的位置
/// </summary>
public enum WallPaperDragEndType
{
    Wall,
}

/// <summary>
/// 重新取得模型数据时随请求带回的信息
/// </summary>
public class CallModelAPIUserInfo
{
    public string GUIDStr;
    public string proIDStr;
    public WallPaperDragEndType wallPaperDragEndType;
}

/// <summary>
/// 收藏组合的详情
/// </summary>
public class FavrioutGroupsDetailReponseData : defaultData
{
    public HouseGroupProduct Result;
}

/// <summary>
/// 产品的子贴图
/// </summary>
public class RoomProductSubTexture
{
    public bool isPuMan;
}

/*
 * Plain data for a saved plan: walls, points, placed products, openings, floor borders, wall
 * trims, custom images, textures and lights. Sizes and positions are in millimetres and are often
 * packed into underscore-separated strings. DeleteStatus 1 marks an entry as deleted while it
 * stays in its list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 墙体：起止点、两侧所属房间（A/B 面）、门窗洞、腰线
/// </summary>
public class RoomWallDto
{
    /// <summary>
    /// gUID also names the wall's scene object, which is how Go3DCreateWall recognises walls that
    /// already exist.
    /// </summary>
    public string gUID;
    public string BeginPointGUID;
    public string EndPointGUID;
    public int DeleteStatus;
    public string WallmeshARoomGuid;
    public string WallmeshBRoomGuid;
    public string WallmeshATextureID;
    /// <summary>
    /// The lists start empty rather than null, so they can be scanned without a null check.
    /// </summary>
    public List<RoomWallDoorDto> WallDoorList = new List<RoomWallDoorDto>();
    public List<RoomWallWindowDto> WallWindowList = new List<RoomWallWindowDto>();
    public List<RoomWallHoleDto> WallHoleList = new List<RoomWallHoleDto>();
    public List<YaoXianDto> YaoXianList = new List<YaoXianDto>();

    /// <summary>
    /// 墙上有未删除的门或洞时，进入 3D 需同时创建墙另一侧的房间
    /// </summary>
    public bool createRelationRoom()
    {
        // Windows do not count, and null or deleted entries are ignored. Example: a door with
        // DeleteStatus 1 plus a hole with DeleteStatus 0 gives true.
        return WallDoorList.Exists(d => d != null && d.DeleteStatus != 1) || WallHoleList.Exists(h => h != null && h.DeleteStatus != 1);
    }
}

/// <summary>
/// 墙点（平面坐标，毫米）
/// </summary>
public class RoomPointDto
{
    public string gUID;
    public double x;
    public double y;

    public Vector2 MyV2()
    {
        // The doubles are narrowed to float, so very large coordinates lose precision.
        return new Vector2((float)x, (float)y);
    }
}

/// <summary>
/// 房间中摆放的产品：坐标 "x_y"、尺寸 "长_宽_高"（毫米）
/// </summary>
public class RoomProductDto
{
    public string gUID;
    public string productID;
    public string ModelID;
    public string MakeupID;
    public string productPriceID;
    public int categoryID;
    public double price;
    public string RoomDtoGuid;
    public string wallGUID;
    public string coordinate;
    public string realSize;
    public string originalSize;
    public string lastSetSize;
    /// <summary>
    /// Stored in millimetres; Go3DSetShiPinHeight divides this value by exceptNum to get the scene
    /// height.
    /// </summary>
    public float marginFloor;
    public float angle;
    public string FlipStatus;
    public int DeleteStatus;
    public bool isMiniVersion;
    public bool isUserCreate;
    public bool ShowMatSameAs;
    public string BeddingGUID;
    public string ProductDtoTextureURL;
    public float GuiZaoNiAngel;
    public string guiZaoNiSuCaiColor;
    public List<YaoXianDto> zhuZiYaoXianList;
    public string tempRealSize;
    public string tempCoordinate;

    public void setProMarginFloor(float margin)
    {
        marginFloor = margin;
    }

    /// <summary>
    /// 渲染前记下产品当前的尺寸与坐标
    /// </summary>
    public void setTempSizeAndCoordinate()
    {
        // Only string references are copied. A later assignment to realSize or coordinate leaves
        // these saved values as they were.
        tempRealSize = realSize;
        tempCoordinate = coordinate;
    }

    /// <summary>
    /// 迷你模型各部件替换的材质：部件名 → 材质
    /// </summary>
    public Dictionary<string, MaterialLibraryData> MiniModelMaterials;
}

/// <summary>
/// Doors, windows and holes share the same fields and differ only in which RoomWallDto list holds
/// them. Only doors and holes affect createRelationRoom.
/// </summary>
public class RoomWallDoorDto
{
    public string gUID;
    public string wallGUID;
    public string doorProductID;
    public bool isGaiaDefault;
    public int DeleteStatus;
    public double distanceFromStart;
    public float marginFloor;
    public string realSize;
}

public class RoomWallWindowDto
{
    public string gUID;
    public string wallGUID;
    public string doorProductID;
    public bool isGaiaDefault;
    public int DeleteStatus;
    public double distanceFromStart;
    public float marginFloor;
    public string realSize;
}

public class RoomWallHoleDto
{
    public string gUID;
    public string wallGUID;
    public string doorProductID;
    public bool isGaiaDefault;
    public int DeleteStatus;
    public double distanceFromStart;
    public float marginFloor;
    public string realSize;
}

/// <summary>
/// 吊顶分区
/// </summary>
public class CeilingPartitionDto
{
    public string GUID;
}

/// <summary>
/// 波打线（地面分区）
/// </summary>
public class BoDaXianDto
{
    public string GUID;
    public string RoomGUID;
    public int DeleteStatus;
    public MyTextureDto FloorTex;
    /// <summary>
    /// These form the border outline; each segment names its two end points by BeginPointGUID and
    /// EndPointGUID.
    /// </summary>
    public List<BoDaXianPointDto> BoDaXianPointList = new List<BoDaXianPointDto>();
    public List<BoDaXianWallDto> BoDaXianWallList = new List<BoDaXianWallDto>();
}

/// <summary>
/// 腰线，WallMeshName 含 "a"/"b" 表示所在墙面
/// </summary>
public class YaoXianDto
{
    public string GUID;
    public int DeleteStatus;
    public string WallMeshName;
    public MyTextureDto WallTex;
}

/// <summary>
/// 方案中使用的自定义图片（贴在墙面或波打线分区上）
/// </summary>
public class HouseUsedCustomImage
{
    public string gUID;
    public int State;
    public string WallGUID;
    public string BelongCategory;
    public CustomImageType ShowType;
}

/// <summary>
/// 自定义图片的显示方式：JuZhong 居中
/// </summary>
public enum CustomImageType
{
    JuZhong
}

/// <summary>
/// 贴图：产品与铺贴尺寸 "宽_高"
/// </summary>
public class MyTextureDto
{
    public string GUID;
    public string ProductID;
    public string TexSize;
}

/// <summary>
/// 灯光
/// </summary>
public class LightDto
{
    public string productGUID;
    public string color;
    public string size;
    public string coordinate;
    public float angle;
    public float marginFloor;
    public float brightness;
    public bool isWindowsLight;
    public bool openAffectReflections;
    public bool isSun;
    public float spotAngle;

    /// <summary>
    /// 默认设置（JSON），恢复默认时用
    /// </summary>
    public string defJsonStr;

    /// <summary>
    /// 记下当前设置为默认设置
    /// </summary>
    public void saveDefJsonStr()
    {
        // Cleared first because SerializeObject reads this whole object, including defJsonStr.
        // Without this step, every save would nest the previous default inside the new one.
        defJsonStr = null;
        defJsonStr = JsonConvert.SerializeObject(this);
    }
}

/// <summary>
/// 渲染灯光包
/// </summary>
public enum RenderLightPackage
{
    Real,
    CVRenderNormalGamma22,
    CVRenderHandleGamma22,
}

/// <summary>
/// 波打线的点（平面坐标，毫米）
/// </summary>
public class BoDaXianPointDto
{
    public string GUID;
    public double X;
    public double Y;
}

/// <summary>
/// 波打线的一段
/// </summary>
public class BoDaXianWallDto
{
    public string GUID;
    public string BeginPointGUID;
    public string EndPointGUID;
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// 设计场景的共享数据与方法
/// </summary>
public class ShareMethods : MonoBehaviour
{
    public static ShareMethods shareMethods;

    /// <summary>
    /// 当前设计的方案
    /// </summary>
    public static HouseLayoutSolutionDto currentProgramData;

    /// <summary>
    /// 设计场景日志
    /// </summary>
    public string logStr = "";

    private void Awake()
    {
        shareMethods = this;
    }

    /// <summary>
    /// 当前选中的房间
    /// </summary>
    public static string currentClickRoomGUID;

    public void AddLogStrMessage(string message, bool isSendLog = true)
    {
        logStr = logStr + " \r\n" + message;
    }

    public static RoomDto GetRoomDtoDataByGUID(string guid)
    {
        return currentProgramData.RoomList.Find(room => room != null && room.gUID == guid);
    }

    public static RoomWallDto GetWallDataByGUID(string guid)
    {
        return currentProgramData.WallList.Find(wall => wall != null && wall.gUID == guid);
    }

    public static RoomProductDto GetProductDataByGUID(string guid)
    {
        return currentProgramData.RoomProductDtoList.Find(product => product != null && product.gUID == guid);
    }

    /// <summary>
    /// 默认方案名
    /// </summary>
    public static string GetHouseLayoutSolutionDefName()
    {
        return MultilingualController.GetLocalizationStringByKey("未命名方案") + DateTime.Now.ToString("yyyyMMddHHmm");
    }

    /// <summary>
    /// 产品（或方案）文件的本地缓存路径：缓存目录/ID/文件名
    /// </summary>
    public static string ReturnChoosePath(string url, string proID)
    {
        return Path.Combine(Application.persistentDataPath, "Cache", proID, Path.GetFileName(url));
    }

    /// <summary>
    /// 共享图片（全景等）的本地缓存路径
    /// </summary>
    public static string ReturnPanoramaChoosePath(string url, string proID)
    {
        return Path.Combine(Application.persistentDataPath, "Panorama", proID, Path.GetFileName(url));
    }

    public static string ReturnChoosePath(string fileName)
    {
        return Path.Combine(Application.persistentDataPath, "Cache", fileName);
    }

    public static string ReturnPanoramaChoosePath(string fileName)
    {
        return Path.Combine(Application.persistentDataPath, "Panorama", fileName);
    }

    /// <summary>
    /// 渲染灯光包名称，0 为无
    /// </summary>
    public static string returnLightPackageStringByID(int lightPackageID)
    {
        switch (lightPackageID)
        {
            case 1:
                return MultilingualController.GetLocalizationStringByKey("日景");
            case 2:
                return MultilingualController.GetLocalizationStringByKey("夜景");
            default:
                return "";
        }
    }

    public static void CreateU3dLogFile(string path, string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }
    /// <summary>
    /// 诊断日志
    /// </summary>
    public void AddDiagnosisLogStrMessage(string message, bool isSendLog = true)
    {
        AddLogStrMessage(message, isSendLog);
    }

    /// <summary>
    /// 当前是否为 3D 视图
    /// </summary>
    public static bool is3D = false;

    /// <summary>
    /// 当前设备类型
    /// </summary>
    public static MyDeviceType curDeviceType = MyDeviceType.Windows;

    /// <summary>
    /// 2D 平面图：毫米与 2D 单位之比；3D：毫米与米之比
    /// </summary>
    public static float furnitureScale = 10f;
    public static float exceptNum = 1000f;

    /// <summary>
    /// 2D 节点的 z（地毯、饰品、家具、组合）
    /// </summary>
    public static float defaultDiTan2DZNum = -1f;
    public static float defaultShiPin2DZNum = -3f;
    public static float defaultJiaJu2DZNum = -2f;
    public static float default2DZNum = -2f;

    /// <summary>
    /// 2D 已加载的产品数
    /// </summary>
    public static int my2DProductTheCurrentLoad = 0;

    /// <summary>
    /// 已加载的贴图（键为下载地址）与模型
    /// </summary>
    public Dictionary<string, Texture2D> textureAssetDic = new Dictionary<string, Texture2D>();
    public Dictionary<string, UnityEngine.Object> loaderObjectDic = new Dictionary<string, UnityEngine.Object>();
    public static Dictionary<string, Material> loadedMaterial = new Dictionary<string, Material>();

    /// <summary>
    /// 金属、不锈钢、玻璃与默认的家具材质
    /// </summary>
    public Material lvZhiMat_PC;
    public Material buXiuGangMat;
    public Material BoLiMat;
    public Material furnitureDefMat;

    /// <summary>
    /// 拼花产品
    /// </summary>
    public bool CheckRoomProductIsPinHua(RoomProductDto roomProDto)
    {
        Products product = CSencesController.Instance.fnGetProducts(roomProDto.productID);
        return product != null && product.proSort == ProduceSortList.defaultPinHua;
    }

    /// <summary>
    /// 已加载的贴图
    /// </summary>
    public static Texture2D searchDownLoadTexture(string url)
    {
        Texture2D tex;
        return url != null && shareMethods.textureAssetDic.TryGetValue(url, out tex) ? tex : null;
    }

    /// <summary>
    /// 场景中带此标签、以 GUID 命名的产品对象
    /// </summary>
    public static GameObject GetProductGObj(string guid, string tag = "Furniture")
    {
        foreach (Transform child in DrawRoomScript.drawRoomScript.houseParent.transform)
            if (child.name == guid && child.CompareTag(tag))
                return child.gameObject;
        return null;
    }

    /// <summary>
    /// 按文件大小（字节）给下载超时（秒）：至少 30 秒，每 1M 加 10 秒
    /// </summary>
    public static int GetTimeoutSeconds(int resourceSize)
    {
        return 30 + resourceSize / (1024 * 1024) * 10;
    }

    public static string GetCurTime(object arg = null)
    {
        return DateTime.Now.ToString("HH:mm:ss.fff");
    }

    /// <summary>
    /// 写缓存文件
    /// </summary>
    public static void CreateAssetsFile(string path, byte[] data, int length)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (FileStream file = File.Create(path))
            file.Write(data, 0, length);
    }

    /// <summary>
    /// 材质文件的本地缓存路径
    /// </summary>
    public static string materialsPath(string materialID, string fileName)
    {
        return Path.Combine(Application.persistentDataPath, "Materials", materialID, fileName);
    }

    /// <summary>
    /// 点是否在房间（墙围成的多边形）之外
    /// </summary>
    public static bool TriangleInPolygonOuter(List<string> wallGUIDList, Vector2 point)
    {
        bool inside = false;
        foreach (string wallGUID in wallGUIDList)
        {
            RoomWallDto wall = GetWallDataByGUID(wallGUID);
            RoomPointDto a, b;
            GetWallBeginAndEndPoint(wall, out a, out b);
            if (a != null && b != null && (a.y > point.y) != (b.y > point.y)
                && point.x < (b.x - a.x) * (point.y - a.y) / (b.y - a.y) + a.x)
                inside = !inside;
        }
        return !inside;
    }

    public static bool TriangleInPolygonOuterOther(List<string> wallGUIDList, Vector2 point)
    {
        return TriangleInPolygonOuter(wallGUIDList, point);
    }

    public static void GetWallBeginAndEndPoint(RoomWallDto wall, out RoomPointDto pointA, out RoomPointDto pointB)
    {
        pointA = wall == null ? null : currentProgramData.PointList.Find(p => p.gUID == wall.BeginPointGUID);
        pointB = wall == null ? null : currentProgramData.PointList.Find(p => p.gUID == wall.EndPointGUID);
    }
    /// <summary>
    /// 组合按钮的显示（有组合时显示）
    /// </summary>
    public static void CheckZuHeBtnShowOrHidden()
    {
    }

    /// <summary>
    /// 按贴图设置产品的亮度等级
    /// </summary>
    public static void GetLightlevelByTexture(Texture2D tex, string productID)
    {
    }

    /// <summary>
    /// 名字中含 subName 的子对象
    /// </summary>
    public static GameObject GetSubGameObjectBySubName(GameObject obj, string subName)
    {
        foreach (Transform child in obj.transform)
        {
            if (child.name.Contains(subName))
                return child.gameObject;
            GameObject found = GetSubGameObjectBySubName(child.gameObject, subName);
            if (found != null)
                return found;
        }
        return null;
    }

    /// <summary>
    /// 模型的标签
    /// </summary>
    public static void setModeTag(GameObject obj)
    {
        obj.tag = "Furniture";
    }

    /// <summary>
    /// 给模型加碰撞盒
    /// </summary>
    public static void ModificationObjCollider(GameObject obj, bool isMiniVersion)
    {
        if (obj.GetComponent<BoxCollider>() == null)
            obj.AddComponent<BoxCollider>();
    }

    /// <summary>
    /// 场景中的墙、2D 门窗对象（以 GUID 命名）
    /// </summary>
    public static GameObject GetWallGObj(RoomWallDto wall)
    {
        return wall == null ? null : GameObject.Find(wall.gUID);
    }

    public static GameObject GetWinAndDoor2DGObj(string guid, bool is3D)
    {
        return GameObject.Find(guid);
    }

    /// <summary>
    /// 方案中的门、窗、洞
    /// </summary>
    public static RoomWallDoorDto searchDoorFromData(string guid, bool includeDeleted)
    {
        return currentProgramData.WallList.SelectMany(wall => wall.WallDoorList).FirstOrDefault(door => door.gUID == guid && (includeDeleted || door.DeleteStatus != 1));
    }

    public static RoomWallWindowDto searchWindowFromData(string guid, bool includeDeleted)
    {
        return currentProgramData.WallList.SelectMany(wall => wall.WallWindowList).FirstOrDefault(win => win.gUID == guid && (includeDeleted || win.DeleteStatus != 1));
    }

    public static RoomWallHoleDto searchHoleFromData(string guid, bool includeDeleted)
    {
        return currentProgramData.WallList.SelectMany(wall => wall.WallHoleList).FirstOrDefault(hole => hole.gUID == guid && (includeDeleted || hole.DeleteStatus != 1));
    }

    /// <summary>
    /// 分区 GUID 的波打线、腰线
    /// </summary>
    public BoDaXianDto getBoDaXianDtoByFenquGUID(string guid)
    {
        return null;
    }

    public YaoXianDto getYaoXianDtoByFenquGUID(string guid)
    {
        return currentProgramData.WallList.SelectMany(wall => wall.YaoXianList).FirstOrDefault(yaoXian => yaoXian.GUID == guid);
    }

    /// <summary>
    /// 贴图像素尺寸换算为毫米（较长边为 referenceMM）
    /// </summary>
    public void getTextureWidthAndHeightToMillimeter(object arg, int width, int height, int referenceMM, out int widthMM, out int heightMM)
    {
        float scale = (float)referenceMM / System.Math.Max(1, System.Math.Max(width, height));
        widthMM = (int)(width * scale);
        heightMM = (int)(height * scale);
    }

    /// <summary>
    /// 硅藻泥产品的网格与层
    /// </summary>
    public void createGuiZaoNiShangPinMesh(RoomWallDto wall, RoomProductDto roomProDto, GameObject obj, bool arg)
    {
    }

    public void setGuiZaoNiLayerByWallGUID(string wallGUID)
    {
    }
}

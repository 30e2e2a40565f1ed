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
    /// 平面单位（毫米）与 3D 单位（米）之比
    /// </summary>
    public static float exceptNum = 1000;

    /// <summary>
    /// 产品的 3D 物体（名为 GUID_3D）
    /// </summary>
    public static GameObject GetProduct3DGObj(string guid)
    {
        return GameObject.Find(guid + "_3D");
    }

    /// <summary>
    /// 墙点 GUID 对应的平面坐标
    /// </summary>
    public static List<Vector2> ReturnRoomPointDto(List<string> pointGUIDs)
    {
        Dictionary<string, RoomPointDto> points = currentProgramData.getPointDic();
        return pointGUIDs.Where(points.ContainsKey).Select(guid => points[guid].MyV2()).ToList();
    }

    /// <summary>
    /// 房间高度（米）
    /// </summary>
    public static float returnRoomHeight(RoomDto room)
    {
        return currentProgramData.houseHeight / exceptNum;
    }

    /// <summary>
    /// 房间中存在的墙点与墙
    /// </summary>
    public void clearInRoomPointAndWall(RoomDto room, out List<string> points, out List<string> walls)
    {
        Dictionary<string, RoomPointDto> pointDic = currentProgramData.getPointDic();
        points = room.PointGUIDList.Where(pointDic.ContainsKey).Distinct().ToList();
        walls = room.WallGUIDList.Where(guid => GetWallDataByGUID(guid) != null && GetWallDataByGUID(guid).DeleteStatus != 1).Distinct().ToList();
    }

    /// <summary>
    /// 沿 +x 方向的射线穿过这些墙的次数为奇数时，点在墙围成的房间内
    /// </summary>
    public static bool GuidelinesRay_X(List<string> wallGUIDs, Vector2 point, Dictionary<string, RoomPointDto> pointDic, Dictionary<string, RoomWallDto> wallDic)
    {
        return GuidelinesRay(wallGUIDs, point, pointDic, wallDic, false);
    }

    /// <summary>
    /// 沿 +y 方向的射线穿过这些墙的次数为奇数时，点在墙围成的房间内
    /// </summary>
    public static bool GuidelinesRay_Y(List<string> wallGUIDs, Vector2 point, Dictionary<string, RoomPointDto> pointDic, Dictionary<string, RoomWallDto> wallDic)
    {
        return GuidelinesRay(wallGUIDs, point, pointDic, wallDic, true);
    }

    static bool GuidelinesRay(List<string> wallGUIDs, Vector2 point, Dictionary<string, RoomPointDto> pointDic, Dictionary<string, RoomWallDto> wallDic, bool alongY)
    {
        bool inside = false;
        foreach (string guid in wallGUIDs)
        {
            RoomWallDto wall;
            if (!wallDic.TryGetValue(guid, out wall) || wall.DeleteStatus == 1 || !pointDic.ContainsKey(wall.BeginPointGUID) || !pointDic.ContainsKey(wall.EndPointGUID))
                continue;
            Vector2 a = pointDic[wall.BeginPointGUID].MyV2(), b = pointDic[wall.EndPointGUID].MyV2();
            if (alongY)
            {
                a = new Vector2(a.y, a.x);
                b = new Vector2(b.y, b.x);
            }
            Vector2 p = alongY ? new Vector2(point.y, point.x) : point;
            if ((a.y > p.y) != (b.y > p.y) && p.x < a.x + (p.y - a.y) * (b.x - a.x) / (b.y - a.y))
                inside = !inside;
        }
        return inside;
    }

    /// <summary>
    /// 窗户灯光的默认设置
    /// </summary>
    public static LightDto createDefaultWindowLight(int spotAngle)
    {
        return new LightDto { spotAngle = spotAngle };
    }

    /// <summary>
    /// 当前账号的公司是否为 SolriTia（其报价单不放公司图标）
    /// </summary>
    public static bool curCompanyIsSolriTia_PC()
    {
        MutilDeviceLoginReponseResultData user = Newtonsoft.Json.JsonConvert.DeserializeObject<MutilDeviceLoginReponseResultData>(ZFTools.GetLoginD3UserDataJsonStr());
        return user != null && string.Equals(user.CompanyName, "SolriTia", StringComparison.OrdinalIgnoreCase);
    }
}

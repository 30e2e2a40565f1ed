using System;
using System.IO;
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
    /// 当前账号的公司是否为 SolriTia（其报价单不放公司图标）
    /// </summary>
    public static bool curCompanyIsSolriTia_PC()
    {
        MutilDeviceLoginReponseResultData user = Newtonsoft.Json.JsonConvert.DeserializeObject<MutilDeviceLoginReponseResultData>(ZFTools.GetLoginD3UserDataJsonStr());
        return user != null && string.Equals(user.CompanyName, "SolriTia", StringComparison.OrdinalIgnoreCase);
    }
}

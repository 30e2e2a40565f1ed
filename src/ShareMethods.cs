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
    /// 迷你模型换材质
    /// </summary>
    public MiniModelChangMaterial miniModelChangMaterial = new MiniModelChangMaterial();

    /// <summary>
    /// 运行设备：按平台取得
    /// </summary>
    public static MyDeviceType curDeviceType = Application.platform == RuntimePlatform.IPhonePlayer ? MyDeviceType.iPad
        : Application.platform == RuntimePlatform.Android ? MyDeviceType.Android
        : Application.platform == RuntimePlatform.WebGLPlayer ? MyDeviceType.WebGL : MyDeviceType.Windows;

    /// <summary>
    /// 材质文件的本地缓存路径
    /// </summary>
    public static string materialsPath(string materialID, string fileName)
    {
        return Path.Combine(Application.persistentDataPath, "Materials", materialID, fileName);
    }

    public static void CreateAssetsFile(string path, byte[] data, int length)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (FileStream file = File.Create(path))
            file.Write(data, 0, length);
    }

    /// <summary>
    /// 场景中带此标签、以 GUID 命名的产品对象（产品下载尚未合入本分支：没有时按迷你模型的部件创建）
    /// </summary>
    public static GameObject GetProductGObj(string guid, string tag = "Furniture")
    {
        foreach (Transform child in DrawRoomScript.drawRoomScript.houseParent.transform)
            if (child.name == guid && child.CompareTag(tag))
                return child.gameObject;
        GameObject obj = new GameObject(guid) { tag = tag };
        obj.transform.SetParent(DrawRoomScript.drawRoomScript.houseParent.transform, false);
        foreach (string part in new[] { "框架", "坐垫", "靠枕" })
        {
            GameObject partObj = new GameObject(part);
            partObj.transform.SetParent(obj.transform, false);
            partObj.AddComponent<MeshRenderer>().material.name = part;
        }
        return obj;
    }
}

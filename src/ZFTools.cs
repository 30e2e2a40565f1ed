using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 公共工具：本地保存的登录信息（PlayerPrefs）、提示、设置
/// </summary>
public static class ZFTools
{
    /// <summary>
    /// 会员是否到期（保存方案时由服务器返回）
    /// </summary>
    public static bool IsMemberShipOn = false;

    /// <summary>
    /// 程序版本（settings.json 的 Version）
    /// </summary>
    public static string Version => GetSetting("Version");

    /// <summary>
    /// StreamingAssets/settings.json 中的设置项
    /// </summary>
    public static string GetSetting(string key)
    {
        string path = Path.Combine(Application.streamingAssetsPath, "settings.json");
        JObject settings = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
        return (string)settings[key];
    }

    /// <summary>
    /// 会员：到期时间在今天之后且未标记到期
    /// </summary>
    public static bool IsVip
    {
        get
        {
            System.DateTime expiredOn;
            return PlayerPrefs.GetInt("YZAppMemberShipExpired", 1) == 0
                && System.DateTime.TryParse(PlayerPrefs.GetString("YZAppMemberShipExpiredOn", ""), out expiredOn)
                && expiredOn > System.DateTime.Now;
        }
    }

    /// <summary>
    /// 保存会员到期时间（登录或购买后由服务器返回）
    /// </summary>
    public static void SetYZAppMemberShipState(string memberShipExpiredOn, bool isExpired)
    {
        PlayerPrefs.SetString("YZAppMemberShipExpiredOn", memberShipExpiredOn ?? "");
        PlayerPrefs.SetInt("YZAppMemberShipExpired", isExpired ? 1 : 0);
    }

    /// <summary>
    /// 客户身份
    /// </summary>
    public static CustomerIdentity PersonIdentity => (CustomerIdentity)PlayerPrefs.GetInt("CustomerIdentity", 0);

    /// <summary>
    /// 我的方案数量
    /// </summary>
    public static void setSolutionNum(int count)
    {
        PlayerPrefs.SetInt("SolutionNum", count);
    }

    public static int getSolutionNum()
    {
        return PlayerPrefs.GetInt("SolutionNum", 0);
    }

    /// <summary>
    /// 方案图片类型名称
    /// </summary>
    public static string ReturnImageType(int type)
    {
        switch (type)
        {
            case 3:
                return MultilingualController.GetLocalizationStringByKey("全景图");
            case 5:
                return MultilingualController.GetLocalizationStringByKey("漫游");
            case 7:
            case 8:
            case 9:
                return MultilingualController.GetLocalizationStringByKey("视频");
            default:
                return MultilingualController.GetLocalizationStringByKey("效果图");
        }
    }

    /// <summary>
    /// 收藏或取消收藏方案
    /// </summary>
    public static void RoomSolutionState(bool isFavourite, string solutionGUID, System.Action<bool> callback)
    {
        PCController.pcController.personSetSolutionFavourite(solutionGUID, isFavourite, (isSuccess, data) =>
        {
            if (!isSuccess || !data.IsOperationSuccess)
                AlertTips(data.ErrorMessage);
            callback(isSuccess && data.IsOperationSuccess);
        });
    }

    public static int GetCustomerID()
    {
        return PlayerPrefs.GetInt("CustomerID", 0);
    }

    public static void SetCustomerID(int customerID)
    {
        PlayerPrefs.SetInt("CustomerID", customerID);
    }

    public static string GetDeviceID()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    public static string GetLoginD3UserDataJsonStr()
    {
        return PlayerPrefs.GetString("LoginD3UserData", "");
    }

    public static void SetLoginD3UserDataJsonStr(string json)
    {
        PlayerPrefs.SetString("LoginD3UserData", json);
    }

    public static void SetLoginGUID(string guid)
    {
        PlayerPrefs.SetString("LoginGUID", guid);
    }

    public static void SetCustomerIdentity(int? identity)
    {
        PlayerPrefs.SetInt("CustomerIdentity", identity ?? 0);
        // 从设计返回时首页按保存的登录数据显示身份：记入选定的身份
        UpdateLoginD3UserData(user => user.IdentityType = identity);
    }

    /// <summary>
    /// 改保存的登录数据（首页重开时按它显示）
    /// </summary>
    public static void UpdateLoginD3UserData(System.Action<MutilDeviceLoginReponseResultData> change)
    {
        MutilDeviceLoginReponseResultData user = JsonConvert.DeserializeObject<MutilDeviceLoginReponseResultData>(GetLoginD3UserDataJsonStr());
        change(user);
        SetLoginD3UserDataJsonStr(JsonConvert.SerializeObject(user));
    }

    /// <summary>
    /// 当前选择的客户
    /// </summary>
    public static ClientsResponseData GetCurSelectClientDataJsonStr()
    {
        return JsonConvert.DeserializeObject<ClientsResponseData>(PlayerPrefs.GetString("CurSelectClientData", ""));
    }

    public static void SetCurSelectClientDataJsonStr(ClientsResponseData client)
    {
        PlayerPrefs.SetString("CurSelectClientData", client == null ? "" : JsonConvert.SerializeObject(client));
    }

    public static void DeleteCurSelectClientData()
    {
        PlayerPrefs.DeleteKey("CurSelectClientData");
    }

    /// <summary>
    /// 手机号：1 开头的 11 位数字
    /// </summary>
    public static bool IsValidPhone(string phone)
    {
        return Regex.IsMatch(phone, @"^1[3-9]\d{9}$");
    }

    public static void AlertTips(string message, float showTime = 2.5f)
    {
        AlertGlobalTipPanel.Instance.ShowTipsMessgae(message, showTime);
    }

    public static void OpenLoadingPanel(string message)
    {
        LoadingPanel.loadingPanel.openLoading(message);
    }

    public static void CloseLoadingPanel()
    {
        LoadingPanel.loadingPanel.closeLoading();
    }

    public static bool IsCurrentScene(int buildIndex)
    {
        return SceneManager.GetActiveScene().buildIndex == buildIndex;
    }

    public static bool IsCurrentScene(MainScenceType scene)
    {
        return IsCurrentScene((int)scene);
    }

    /// <summary>
    /// 主题黑（选中标签的底色）
    /// </summary>
    public static Color ThemBlack = new Color(0x33 / 255f, 0x33 / 255f, 0x33 / 255f);

    /// <summary>
    /// 临时文件目录（以分隔符结尾）
    /// </summary>
    public static string GetWindowsSaveFilePath()
    {
        return Path.Combine(Application.persistentDataPath, "Temp") + Path.DirectorySeparatorChar;
    }

    public static void FileWrite(string path, byte[] bytes)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, bytes);
    }

    public static void DeleteAssetsFile(string path)
    {
        if (File.Exists(path))
            File.Delete(path);
    }

    /// <summary>
    /// 缩放贴图（取最近的像素）
    /// </summary>
    public static Texture2D ScaleTexture(Texture2D source, int width, int height, bool mipChain)
    {
        Color32[] from = source.GetPixels32();
        Color32[] to = new Color32[width * height];
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                to[y * width + x] = from[(y * source.height / height) * source.width + x * source.width / width];
            }
        }
        Texture2D scaled = new Texture2D(width, height, TextureFormat.RGBA32, mipChain);
        scaled.SetPixels32(to);
        scaled.Apply();
        return scaled;
    }

    /// <summary>
    /// 复制一张带 mipmap 的贴图
    /// </summary>
    public static Texture2D SetTextureUseMipMap(Texture2D texture)
    {
        Texture2D mipTexture = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, true);
        mipTexture.SetPixels32(texture.GetPixels32());
        mipTexture.Apply();
        return mipTexture;
    }

    /// <summary>
    /// 公司图标的本地路径（按公司ID）
    /// </summary>
    public static string GetLogoPath(string companyId)
    {
        return Path.Combine(Application.persistentDataPath, "Logo", companyId + ".png");
    }

    public static bool FileExists(string path)
    {
        return File.Exists(path);
    }

    public static Texture2D ReadTexture(string path)
    {
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(File.ReadAllBytes(path));
        return texture;
    }

    /// <summary>
    /// 输入框的数值须在 min 到 max 之间，否则提示
    /// </summary>
    public static bool JudgeInput(InputField input, float min, float max, string name)
    {
        float value;
        if (float.TryParse(input.text, out value) && value >= min && value <= max)
            return true;
        AlertTips(string.Format(MultilingualController.GetLocalizationStringByKey("{0}须在{1}到{2}之间"), name, min, max));
        return false;
    }

    /// <summary>
    /// 产品收藏状态：0 已收藏，1 未收藏，2 未取得
    /// </summary>
    public static Coroutine GetProductFavrioutState(string productID, System.Action<int> callback)
    {
        return PCController.pcController.personGetProductFavourite(productID, (isSuccess, data) =>
            callback(isSuccess && data.IsOperationSuccess ? (data.Result ? 0 : 1) : 2));
    }

    /// <summary>
    /// 收藏或取消收藏产品
    /// </summary>
    public static void SetFavrioutState(int productID, bool isFavourite, System.Action<bool> callback)
    {
        PCController.pcController.personSetProductFavourite(productID, isFavourite, (isSuccess, data) =>
        {
            if (!isSuccess || !data.IsOperationSuccess)
                AlertTips(data.ErrorMessage);
            callback(isSuccess && data.IsOperationSuccess);
        });
    }

    /// <summary>
    /// 本地图片文件转为精灵
    /// </summary>
    public static Sprite DisplaySprite(string path)
    {
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(File.ReadAllBytes(path));
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// 是否联网
    /// </summary>
    public static bool IsConnectInternet()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }
}

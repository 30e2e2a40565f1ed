/*
 * Lazily created singleton that survives scene loads. When it wakes it loads a province → city →
 * county lookup from province.json in StreamingAssets. LoadSprite is a coroutine that callers
 * start on this component to download a texture into a UI Image.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// 房间风格与类型等基础数据
/// </summary>
public class RoomStyleAndType : MonoBehaviour
{
    private static RoomStyleAndType instance;

    public static RoomStyleAndType Instance
    {
        get
        {
            // First access builds a holder object kept across scene loads. AddComponent runs Awake
            // straight away, so proviceDic is filled before the getter returns.
            if (instance == null)
            {
                GameObject holder = new GameObject("RoomStyleAndType");
                DontDestroyOnLoad(holder);
                instance = holder.AddComponent<RoomStyleAndType>();
            }
            return instance;
        }
    }

    /// <summary>
    /// 省、市、县（StreamingAssets/province.json）
    /// </summary>
    public Dictionary<string, Dictionary<string, List<string>>> proviceDic;

    private void Awake()
    {
        string path = Path.Combine(Application.streamingAssetsPath, "province.json");
        // Outer keys are provinces, inner keys are cities and the lists hold counties. A missing
        // file makes ReadAllText throw here.
        proviceDic = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, List<string>>>>(File.ReadAllText(path));
    }

    /// <summary>
    /// 下载图片显示到 Image
    /// </summary>
    public IEnumerator LoadSprite(string url, Image image)
    {
        using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(url))
        {
            yield return request.SendWebRequest();
            if (request.result == UnityWebRequest.Result.Success)
            {
                Texture2D texture = DownloadHandlerTexture.GetContent(request);
                // The sprite covers the whole texture with a centred pivot. On failure the Image
                // keeps its current sprite and only a log line is written.
                image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            else
            {
                Debug.Log("LoadSprite " + url + " : " + request.error);
            }
        }
    }
}

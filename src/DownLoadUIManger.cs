/*
 * Downloads an image into a UI Image, using the instance set in Awake. DownLoadTexture only starts
 * LoadTexture. That coroutine shows the loading object during the request and hides it whatever
 * the outcome. On success it builds a sprite, can write the raw bytes to the material cache path,
 * and can resize the image.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// 界面图片的下载
/// </summary>
public class DownLoadUIManger : MonoBehaviour
{
    public static DownLoadUIManger Instance;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// 下载图片显示到 image（isSave 时存入材质缓存），下载期间显示 loading；isSetSize 时设为 size 大小
    /// </summary>
    public void DownLoadTexture(string url, Image image, Vector2 size, string ID, bool isSave, GameObject loading, bool isSetSize)
    {
        StartCoroutine(LoadTexture(url, image, size, ID, isSave, loading, isSetSize));
    }

    IEnumerator LoadTexture(string url, Image image, Vector2 size, string ID, bool isSave, GameObject loading, bool isSetSize)
    {
        loading.SetActive(true);
        using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(url))
        {
            yield return request.SendWebRequest();
            loading.SetActive(false);
            // A failed request leaves the image unchanged, and loading is already hidden at this
            // point.
            if (request.result != UnityWebRequest.Result.Success)
                yield break;
            Texture2D texture = DownloadHandlerTexture.GetContent(request);
            if (isSave)
                ShareMethods.CreateAssetsFile(ShareMethods.materialsPath(ID, Path.GetFileName(url)), request.downloadHandler.data, request.downloadHandler.data.Length);
            image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            if (isSetSize)
                image.rectTransform.sizeDelta = size;
        }
    }
}

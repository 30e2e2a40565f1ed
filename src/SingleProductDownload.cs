/*
 * Downloads a product model file to its cached path, reuses the file when it already exists, and
 * reports the path through a callback. The request is kept in a field so Close can abort it
 * mid-download.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 单品模型文件下载：写入产品的本地缓存
/// </summary>
public class SingleProductDownload : MonoBehaviour
{
    private UnityWebRequest request;

    /// <summary>
    /// 下载模型文件，完成后回调本地路径
    /// </summary>
    public IEnumerator _download_unityWebRequest(string url, int timeout, string productID, Action<string> onDownloaded)
    {
        // The callback receives this path whether the file was cached or just downloaded; when the
        // download fails, the callback is never called.
        string path = ShareMethods.ReturnChoosePath(url, productID);
        if (!File.Exists(path))
        {
            // 先写临时文件，完整下载后再改名，中断的下载不会被当作缓存
            string tempPath = path + ".download";
            using (request = new UnityWebRequest(url, "GET"))
            {
                // UnityWebRequest.timeout is in seconds, and zero means no timeout.
                request.timeout = timeout;
                request.downloadHandler = new DownloadHandlerFile(tempPath);
                yield return request.SendWebRequest();
                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.Log("_download_unityWebRequest " + url + " : " + request.error);
                    request = null;
                    yield break;
                }
            }
            // Cleared after the using block disposes the request, so Close never aborts a disposed
            // request.
            request = null;
            File.Move(tempPath, path);
        }
        onDownloaded?.Invoke(path);
    }

    /// <summary>
    /// 停止正在进行的下载
    /// </summary>
    public void Close()
    {
        if (request != null)
        {
            request.Abort();
            request = null;
        }
    }
}

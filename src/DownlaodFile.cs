/*
 * Downloads URLs to files through one persistent component that is created on first access.
 * StartDownload refuses an empty URL or one already in progress, and returns a _DownloadHandler on
 * which the caller registers callbacks. The Download coroutine writes to a temporary file, reports
 * the total length once and the progress every frame, and on success replaces the target file and
 * reports completion. StopDownload aborts a running request by its URL. A failure only logs and
 * deletes the temporary file, so no completion callback is raised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 文件下载：把地址的内容写入本地文件，报告总长度、进度与完成
/// </summary>
public class DownlaodFile : MonoBehaviour
{
    private static DownlaodFile instance;

    public static DownlaodFile _Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject downloader = new GameObject("DownlaodFile");
                DontDestroyOnLoad(downloader);
                instance = downloader.AddComponent<DownlaodFile>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Requests in progress, keyed by URL. Duplicate starts are refused while an entry exists.
    /// </summary>
    private readonly Dictionary<string, UnityWebRequest> downloads = new Dictionary<string, UnityWebRequest>();

    /// <summary>
    /// 开始下载；同一地址正在下载时返回 null
    /// </summary>
    public _DownloadHandler StartDownload(string url, string path)
    {
        if (string.IsNullOrEmpty(url) || downloads.ContainsKey(url))
            return null;
        _DownloadHandler handler = new _DownloadHandler();
        // StartCoroutine runs Download up to its first yield, so the URL is already in downloads
        // when this returns and an immediate second call gets null.
        StartCoroutine(Download(url, path, handler));
        return handler;
    }

    public void StopDownload(string url)
    {
        UnityWebRequest request;
        // An unknown URL or a finished one does nothing.
        if (url != null && downloads.TryGetValue(url, out request))
        {
            request.Abort();
            downloads.Remove(url);
        }
    }

    private IEnumerator Download(string url, string path, _DownloadHandler handler)
    {
        // Writing to path + ".download", for example "a.zip.download", leaves any older file at
        // path untouched until the new one is complete.
        string tempPath = path + ".download";
        using (UnityWebRequest request = new UnityWebRequest(url, "GET"))
        {
            request.downloadHandler = new DownloadHandlerFile(tempPath);
            downloads[url] = request;
            UnityWebRequestAsyncOperation operation = request.SendWebRequest();
            // 等一帧，回调注册完成后再报告
            yield return null;
            bool totalReported = false;
            while (true)
            {
                // Content-Length can be absent until the headers arrive, so it is reported once,
                // the first time it appears.
                if (!totalReported && request.GetResponseHeader("Content-Length") != null)
                {
                    totalReported = true;
                    handler.ReceiveTotalLength(int.Parse(request.GetResponseHeader("Content-Length")));
                }
                handler.Progress(request.downloadProgress);
                // Progress is reported before the isDone check, so a final report is made on the
                // frame the request finishes.
                if (operation.isDone)
                    break;
                yield return null;
            }
            // The entry is removed before the result is handled, so the same URL can be started
            // again from the completion callback.
            downloads.Remove(url);
            if (request.result == UnityWebRequest.Result.Success)
            {
                // File.Move will not overwrite an existing file, so the old file is deleted first.
                if (File.Exists(path))
                    File.Delete(path);
                File.Move(tempPath, path);
                handler.Complete(url, path);
            }
            else
            {
                Debug.Log("DownlaodFile " + url + " : " + request.error);
                if (File.Exists(tempPath))
                    File.Delete(tempPath);
            }
        }
    }
}

/// <summary>
/// 一次下载的回调
/// </summary>
public class _DownloadHandler
{
    /// <summary>
    /// Each Register call replaces the earlier callback. An event with no callback registered is
    /// skipped.
    /// </summary>
    private Action<float> progressBack;
    private Action<int> totalLengthBack;
    private Action<string, string> completeBack;

    public void RegisterProgressBack(Action<float> callback)
    {
        progressBack = callback;
    }

    public void RegisterReceiveTotalLengthBack(Action<int> callback)
    {
        totalLengthBack = callback;
    }

    public void RegisterCompleteBack(Action<string, string> callback)
    {
        completeBack = callback;
    }

    public void Progress(float progress)
    {
        progressBack?.Invoke(progress);
    }

    public void ReceiveTotalLength(int length)
    {
        totalLengthBack?.Invoke(length);
    }

    public void Complete(string url, string path)
    {
        completeBack?.Invoke(url, path);
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 下载管理
/// </summary>
public class DownloadManage : MonoBehaviour
{
    public static DownloadManage downloadManage;

    /// <summary>
    /// 待下载的产品
    /// </summary>
    public List<string> TotalProduct = new List<string>();

    /// <summary>
    /// 下载计时记录
    /// </summary>
    public string downloadTimerStr = "";

    private void Awake()
    {
        downloadManage = this;
    }

    public void addDownloadTimerStr(string message)
    {
        downloadTimerStr += message + "\n";
    }
}

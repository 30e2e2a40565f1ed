/*
 * Logs the executable path and arguments, then starts that process through Process.Start without
 * waiting for it to exit.
 */
using System.Diagnostics;

/// <summary>
/// 外部程序调用
/// </summary>
public static class Shell32Data
{
    /// <summary>
    /// 运行下载更新程序
    /// </summary>
    public static void RunDownLoadExe(string exePath, string args)
    {
        UnityEngine.Debug.Log("RunDownLoadExe " + exePath + " " + args);
        Process.Start(exePath, args);
    }
}

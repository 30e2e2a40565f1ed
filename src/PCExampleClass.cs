/*
 * Packs an error message and the login screen log into a zip under the app's persistent data
 * folder, then hands the zip path to the controller's upload call. Once the callback runs, the zip
 * is deleted whether or not the upload succeeded.
 */
using System;
using System.IO;
using System.IO.Compression;
using UnityEngine;

/// <summary>
/// 诊断信息：登录场景的日志，以及出错时打包上传的诊断
/// </summary>
public class PCExampleClass
{
    public static PCExampleClass current;

    /// <summary>
    /// 登录界面日志信息
    /// </summary>
    public string pcLogStr = "";

    /// <summary>
    /// 把错误信息和日志写入 zip，上传到服务器
    /// </summary>
    public void UploadAppDiagnosisForError(string message)
    {
        Debug.Log("Diagnosis: " + message);
        string folder = Path.Combine(Application.persistentDataPath, "Diagnosis");
        Directory.CreateDirectory(folder);
        // The millisecond timestamp plus a GUID keeps file names from clashing when several errors
        // are reported at once.
        string zipPath = Path.Combine(folder, DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" + Guid.NewGuid().ToString("N") + ".zip");
        // With nested usings the writer is disposed before the archive, so the text is flushed
        // into the entry before the zip is closed.
        using (ZipArchive zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
        using (StreamWriter writer = new StreamWriter(zip.CreateEntry("diagnosis.txt").Open()))
        {
            writer.WriteLine(message);
            // If current is null, only the message is written.
            writer.Write(current != null ? current.pcLogStr : "");
        }
        UploadAppDiagnosisRequest request = new UploadAppDiagnosisRequest
        {
            CustomerID = ZFTools.GetCustomerID(),
            DeviceID = ZFTools.GetDeviceID(),
            AppVersion = ZFTools.Version,
            Message = message,
        };
        PCController.pcController.uploadAppDiagnosis(request, zipPath, (isSuccess, data) => File.Delete(zipPath));
    }
}

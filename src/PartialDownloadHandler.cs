/*
 * Streams a download into a ".tmp" file next to the target and moves it into place only when the
 * download finishes. A partial file therefore never sits at the final path.
 */
using System.IO;
using UnityEngine.Networking;

/// <summary>
/// 断点续传：写入 本地路径.tmp，完成后移到本地路径
/// </summary>
public class PartialDownloadHandler : DownloadHandlerScript
{
    string localPath;
    FileStream file;

    public PartialDownloadHandler(string localPath, ulong alreadyDownloadedBytes)
    {
        this.localPath = localPath;
        Directory.CreateDirectory(Path.GetDirectoryName(localPath));
        // A non-zero resume offset appends to the existing temp file; zero creates the file or
        // empties it.
        file = new FileStream(localPath + ".tmp", alreadyDownloadedBytes > 0 ? FileMode.Append : FileMode.Create);
    }

    protected override bool ReceiveData(byte[] data, int dataLength)
    {
        file.Write(data, 0, dataLength);
        // Returning true tells UnityWebRequest to keep delivering data.
        return true;
    }

    protected override void CompleteContent()
    {
        // The stream must be closed before the temp file can be copied and deleted.
        CloseFile();
        File.Copy(localPath + ".tmp", localPath, true);
        File.Delete(localPath + ".tmp");
    }

    public void CloseFile()
    {
        file.Dispose();
    }
}

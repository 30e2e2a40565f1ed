/*
 * Handles the update flow for a Windows desktop build. OpenCheckVersion shows a new-version
 * prompt, and the download button runs ChecKDownload, which works out a local file path and either
 * starts a download through DownlaodFile or runs a file already present there. Download callbacks
 * update the total size and progress, and FixedUpdate derives a speed once per second from the
 * change in progress. CompleteAction launches the file and ends the current process. When the
 * update is forced, cancel is hidden and closing the download re-runs the version check instead of
 * closing the panel.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

public class UpdatePanel : UIView
{
    public GameObject CheckPar;
    public Text TitleText, AlertText;
    public Button CancelBtn, HandleBtn;
    string HandleDownLoadURL = "https://www.downloads.example/download.html";
    string QiWuHandleDownLoadURL = "https://www.downloads.example/qiwu.html";


    public Button DownLoadButton;
    public GameObject DownLoadPar;
    public Slider ProcessSlider;
    public Text SpeedText, ProcessText, TotalText;
    public Button CloseBtn;
    string URL;
    /// <summary>
    /// Set by OpenCheckVersion and cleared by Close; it decides whether cancel is shown and what
    /// CloseBtn does.
    /// </summary>
    bool isForce;

    /// <summary>
    /// 文件大小（MB）
    /// </summary>
    double totalMB;

    /// <summary> 正在下載</summary>
    public bool IsLoading;

    /// fps
    private float fpsByDeltatime = 1.0f;
    /// <summary>  已經過時間  </summary>
    private float passedTime = 0;
    /// <summary> 上一次下载progress </summary>
    public float lastprogress = 0f;
    public float Curprogress = 0f;


    public override void Init()
    {
        base.Init();
        CancelBtn.onClick.AddListener(() =>
        {
            Close();
            UIManger.Instance.OpenStartPanel();
        });
        HandleBtn.onClick.AddListener(() =>
        {
            try
            {
                // Hands HandleDownLoadURL to Process.Start; any failure only shows a tip.
                System.Diagnostics.Process.Start(HandleDownLoadURL);
            }
            catch (Exception e)
            {
                ZFTools.AlertTips(MultilingualController.GetLocalizationStringByKey("浏览器打开地址出错,请稍候再试"));
            }
        });
        DownLoadButton.onClick.AddListener(() =>
        {
            ChecKDownload();
        });
        CloseBtn.onClick.AddListener(() =>
        {
            DownlaodFile._Instance.StopDownload(URL);
            if (isForce)
            {
                // A forced update cannot be dismissed, so the version check runs again through
                // UIManger's callback.
                PCController.pcController.checkVersion(UIManger.Instance.myCheckVersionCallback);
            }
            else
            {
                Close();
            }
        });
    }
    public void OpenCheckVersion(string AlertString, string downloadURL, bool isforce)
    {
        base.Open();
        DownLoadPar.SetActive(false);
        CheckPar.SetActive(true);
        AlertText.transform.parent.gameObject.SetActive(true);
        AlertText.text = AlertString;
        TitleText.text = MultilingualController.GetLocalizationStringByKey("发现新版本");
        isForce = isforce;
        // Rebuilds the alert container's layout now, so it is sized to the new text in this frame.
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(AlertText.transform.parent.GetComponent<RectTransform>());
        URL = downloadURL;
        if (isForce)
        {
            CancelBtn.gameObject.SetActive(false);
        }
        else
        {
            CancelBtn.gameObject.SetActive(true);
        }
    }


    public void ChecKDownload()
    {
        Debug.Log("ChecKDownload URL = " + URL);
        string extension = System.IO.Path.GetExtension(URL);
        string exeName = null;
        try
        {
            // 获取当前应用程序的主模块文件路径和名称  即获取主程序名称
            exeName = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
        }
        catch (Exception e)
        {
            ZFTools.AlertTips(MultilingualController.GetLocalizationStringByKey("获取新版本出错,请前往官网下载"));
            return;
        }
        Debug.Log("URLChecKDownload 222");
        // For rar packages a space and the current executable's file name are appended to URL.
        // With URL ending "pkg.rar" and executable "Game.exe", both the download URL and the local
        // file name below end in "pkg.rar Game.exe".
        if (extension.Contains("rar"))
        {
            URL = URL + " " + System.IO.Path.GetFileName(exeName);
        }
        Debug.Log("URLChecKDownload 333");
        var words = URL.Split('/');
        // Falls back to the desktop when the downloads folder is unknown or does not exist.
        string downloadFolderPath = GetDownloadsPath();
        if (string.IsNullOrEmpty(downloadFolderPath) || !System.IO.Directory.Exists(downloadFolderPath))
        {
            downloadFolderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
        }
        Debug.Log("URLChecKDownload 444 ComputerPath = " + downloadFolderPath);
        if (string.IsNullOrEmpty(downloadFolderPath))
        {
            ZFTools.AlertTips(MultilingualController.GetLocalizationStringByKey("获取本地下载路径失败,请前往官网下载"));
            return;
        }
        Debug.Log("URLChecKDownload 555");
        // The local file name is the last '/' segment of URL, joined to the folder with a Windows
        // backslash.
        string DownloadPath = downloadFolderPath + @"\" + words[words.Length - 1];
        Debug.Log("URLChecKDownload 666 DownloadPath = " + DownloadPath);


        // An existing file with that name is treated as complete and run at once, without
        // downloading.
        if (!System.IO.File.Exists(DownloadPath))
        {
            DownLoadPar.SetActive(true);
            CheckPar.SetActive(false);
            CancelBtn.gameObject.SetActive(false);
            AlertText.transform.parent.gameObject.SetActive(false);
            TitleText.text = MultilingualController.GetLocalizationStringByKey("下载更新");
            StartDownload(DownloadPath);
        }
        else
        {
            CompleteAction("", DownloadPath);
        }
    }


    /// <summary>开啟下載流程</summary>
    public void StartDownload(string path)
    {
        Debug.Log("StartDownload 11");
        IsLoading = true;
        _DownloadHandler handler = DownlaodFile._Instance.StartDownload(URL, path);
        Debug.Log("StartDownload 22");
        // With no handler no callbacks are registered, so progress, size and completion are never
        // reported.
        if (handler == null)
        {
            Debug.Log("StartDownload 33");
            return;
        }
        Debug.Log("StartDownload 44");
        handler.RegisterProgressBack(ProgressAction);
        handler.RegisterReceiveTotalLengthBack(TotalAction);
        handler.RegisterCompleteBack(CompleteAction);
    }

    void TotalAction(int length)
    {
        // Converts bytes to decimal megabytes: 52,428,800 bytes gives 52.4288, shown as
        // "Total:52.43Mb".
        totalMB = (length / 1000000.0f);
        TotalText.text = "Total:" + string.Format("{0:N2}", totalMB) + "Mb";
    }

    void ProgressAction(float progress)
    {
        // Progress is treated as a fraction and stored as a percentage, so 0.4567 becomes 45.67
        // and shows "45.67%"; the slider also receives the percentage.
        Curprogress = progress * 100;
        ProcessSlider.value = Curprogress;
        ProcessText.text = Curprogress.ToString("0.00") + "%";
    }

    void CompleteAction(string url, string path)
    {
        IsLoading = false;
        try
        {
            System.Diagnostics.Process installer = new System.Diagnostics.Process();
            installer.StartInfo.FileName = path;
            installer.Start();
            // The current process is killed right after the file is launched, so nothing after
            // this line runs on success.
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
        catch (Exception e)
        {
            string errorMsg = "自动安装更新失败";
            PCExampleClass diagnosis = new PCExampleClass();
            if (!string.IsNullOrEmpty(e.Message))
            {
                errorMsg = errorMsg + " error : " + e.Message;
            }
            // The exception message is appended to the diagnosis upload before the tip is shown.
            diagnosis.UploadAppDiagnosisForError(errorMsg);

            ZFTools.AlertTips(MultilingualController.GetLocalizationStringByKey("自动安装更新失败,请尝试手动下载更新"));
        }
    }


    public void FixedUpdate()
    {
        if (IsLoading)
        {
            passedTime += Time.deltaTime;
            if (passedTime >= fpsByDeltatime)
            {
                passedTime = 0f;
                // Speed is the change in progress over about one second multiplied by the file
                // size: going from 45 to 47 percent of a 50 MB file gives 2 × 0.01 × 50 × 1000 =
                // 1000, shown as "1000kb/s".
                double speedKB = ((Curprogress - lastprogress) * 0.01) * totalMB * 1000;
                SpeedText.text = ((int)speedKB).ToString() + "kb/s";
                lastprogress = Curprogress;
            }
        }
    }

    public override void Close()
    {
        URL = null;
        ProcessSlider.value = 0;
        SpeedText.text = "";
        TotalText.text = "";
        ProcessText.text = "";
        AlertText.text = "";
        IsLoading = false;
        isForce = false;
        // Hides the panel through UiappearAnmiEvent instead of calling base.Close.
        this.GetComponent<UiappearAnmiEvent>().CloseWithAnmi();
    }


    Guid downloadFolderGuid = new Guid("{374DE290-123F-4565-9164-39C4925E467B}");
    [DllImport("Shell32.dll")]
    static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, uint dwFlags, IntPtr hToken, out IntPtr ppszPath);//这种场景需要DllImport引入c dll
    public string GetDownloadsPath()
    {
        IntPtr pathPtr;
        // A negative result returns null; otherwise the shell-allocated string must be copied
        // before FreeCoTaskMem releases it.
        if (SHGetKnownFolderPath(downloadFolderGuid, 0x00004000, new IntPtr(0), out pathPtr) >= 0)
        {
            string path = Marshal.PtrToStringUni(pathPtr);
            Marshal.FreeCoTaskMem(pathPtr);
            return path;
        }
        else
        {
            return null;
        }
    }
}

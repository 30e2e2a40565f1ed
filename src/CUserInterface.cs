using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 设计数据的界面接口
/// </summary>
public class CUserInterface : MonoBehaviour
{
    public static CUserInterface userInterface;

    /// <summary>
    /// 当前方案是否已保存
    /// </summary>
    public bool isProgramDataSaved = false;

    private void Awake()
    {
        userInterface = this;
    }

    public void fnSaveProgramDataSuccess()
    {
        isProgramDataSaved = true;
    }

    /// <summary>
    /// 离开设计回到首页
    /// </summary>
    public void fnClickHomepageLeave3D()
    {
        fnClearCurrentProgramData("Leave3D");
    }

    /// <summary>
    /// 清除当前方案数据，在设计场景时回到首页
    /// </summary>
    public void fnClearCurrentProgramData(string reason)
    {
        PCController.pcController.addLogMessage("fnClearCurrentProgramData " + reason);
        ShareMethods.currentProgramData = null;
        isProgramDataSaved = false;
        if (!ZFTools.IsCurrentScene(0))
            SceneManager.LoadScene(0);
    }

    /// <summary>
    /// 向 iOS 报告内存（此平台无须报告）
    /// </summary>
    public static void fnGetMemoryToIOS()
    {
    }

    /// <summary>
    /// 组合下载完成
    /// </summary>
    public void GruopDownloaded(string groupGUID)
    {
        Debug.Log("GruopDownloaded " + groupGUID);
    }
}

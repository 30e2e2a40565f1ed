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
    /// 在设计场景保存当前方案（另存为打开的方案存成新方案）；自动保存时不转圈
    /// </summary>
    public void fnSaveProgramData()
    {
        HouseLayoutSolutionDto data = ShareMethods.currentProgramData;
        if (PCController.openExistingStateID == 1)
        {
            data.gUID = System.Guid.NewGuid().ToString();
            PCController.openExistingStateID = 0;
        }
        PCController.saveStatus = 1;
        UIBaseManger.GetWindow<TopOpratePanel>().setSaveBtnStatus(false);
        if (!AutoSave.autoSaving)
            LoadingPanel.loadingPanel.openLoading();
        // 已在服务器上的客户（ID 非 0）不随保存再发送
        PCController.pcController.saveHouseLayoutSolution(data, ZFTools.GetCurSelectClientDataJsonStr() ?? new ClientsResponseData { ID = 1 }, new System.Collections.Generic.List<string>());
    }

    /// <summary>
    /// 加载面板："1" 显示（cancelType 为 ShowCancle 时可取消），"0" 关闭
    /// </summary>
    public static void fnSetLoading(string state)
    {
        if (state == "1")
            UIManger.Instance.OpenPanel<LoadingPanel>();
        else
        {
            LoadingPanel.loadingPanel.cancelType = LoadingCancelType.None;
            LoadingPanel.loadingPanel.closeLoading();
        }
    }

    /// <summary>
    /// 读取可用内存（由 PCController 定时读取）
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

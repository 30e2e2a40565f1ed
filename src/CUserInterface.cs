using Newtonsoft.Json.Linq;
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
    /// 产品弹框的“编辑材质”：进入迷你模型材质编辑，打开本设备的材质面板（电脑端 ChangeMatNodePanel，平板 MiniMatNodePanel）
    /// </summary>
    public void fnEditMiniModelMaterial()
    {
        // 弹框（HouseChick3DEventPanel）打开时传入的房间产品
        JToken popup = JToken.Parse(GameObject.Find("PCCanvas").transform.Find("HouseChick3DEventPanel").GetComponent<UIBase>().JsonValue);
        GameObject productObj = ShareMethods.GetProductGObj((string)(popup["RoomProduct"] ?? popup)["gUID"]);
        EditSculptureFurredCeiling.Instance.isEditMiniModelMaterial = true;
        if (ShareMethods.curDeviceType == MyDeviceType.iPad)
            HouseUIManger.Instance.MiniMatNodePanel.Open(productObj);
        else
            UIBaseManger.GetWindow<ChangeMatNodePanel>().Open(productObj);
    }
}

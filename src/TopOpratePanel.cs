using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 设计场景：顶部操作栏
/// </summary>
public class TopOpratePanel : UIBase
{
    public Button SaveBtn;
    public GameObject facHardTip;

    /// <summary>
    /// 回到首页
    /// </summary>
    public Button HomeBtn;

    /// <summary>
    /// 进入 3D
    /// </summary>
    public Button Go3DBtn;

    private void Start()
    {
        HomeBtn.onClick.AddListener(CUserInterface.userInterface.fnClickHomepageLeave3D);
        Go3DBtn.onClick.AddListener(() => DrawRoomScript.drawRoomScript.Go3D(false));
    }

    public void setSaveBtnStatus(bool status)
    {
        SaveBtn.interactable = status;
    }

    public IEnumerator closeFacHardTip(int seconds)
    {
        yield return new WaitForSeconds(seconds);
        facHardTip.SetActive(false);
    }
}

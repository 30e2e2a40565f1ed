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
    /// 分享方案
    /// </summary>
    public Button ShareBtn;

    /// <summary>
    /// 图库
    /// </summary>
    public Button PictureBtn;

    private void Start()
    {
        HomeBtn.onClick.AddListener(CUserInterface.userInterface.fnClickHomepageLeave3D);
        SaveBtn.onClick.AddListener(() => UIBaseManger.GetWindow<SaveWithEditPanel>().Open());
        ShareBtn.onClick.AddListener(() => UIBaseManger.GetWindow<ShareHousePanel>().Open());
        PictureBtn.onClick.AddListener(() => UIBaseManger.GetWindow<PictureLibraryPanel>().Open(""));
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

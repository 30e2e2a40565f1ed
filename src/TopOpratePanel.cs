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
    /// 默认灯光与所用的灯光包
    /// </summary>
    public Button DefaultLightBtn;
    public Dropdown LightPackageDropdown;

    /// <summary>
    /// 分享方案
    /// </summary>
    public Button ShareBtn;

    /// <summary>
    /// 图库
    /// </summary>
    public Button PictureBtn;

    /// <summary>
    /// 报价单
    /// </summary>
    public Button QuotationBtn;

    /// <summary>
    /// 进入 3D
    /// </summary>
    public Button Go3DBtn;

    private void Start()
    {
        HomeBtn.onClick.AddListener(CUserInterface.userInterface.fnClickHomepageLeave3D);
        DefaultLightBtn.onClick.AddListener(SetDefaultLights);
        SaveBtn.onClick.AddListener(() => UIBaseManger.GetWindow<SaveWithEditPanel>().Open());
        ShareBtn.onClick.AddListener(() => UIBaseManger.GetWindow<ShareHousePanel>().Open());
        PictureBtn.onClick.AddListener(() => UIBaseManger.GetWindow<PictureLibraryPanel>().Open(""));
        QuotationBtn.onClick.AddListener(() => UIBaseManger.GetWindow<QuotationOrderPanel>().Open());
        Go3DBtn.onClick.AddListener(() => DrawRoomScript.drawRoomScript.Go3D(false));
    }

    /// <summary>
    /// 按所选灯光包为 3D 中的房间生成默认灯光，存入房间数据
    /// </summary>
    void SetDefaultLights()
    {
        RoomDto room = ShareMethods.GetRoomDtoDataByGUID(ShareMethods.currentClickRoomGUID);
        if (room == null)
        {
            CSencesController.Instance.fnNewAlertCommonToast3DToIOS("需选中一间房间");
            return;
        }
        RenderLight.setDefaultByCV(room, (RenderLightPackage)LightPackageDropdown.value);
        CSencesController.Instance.fnNewAlertCommonToast3DToIOS("默认灯光：" + room.addLightList.Count + " 盏");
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

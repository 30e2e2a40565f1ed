/*
 * Home panel after login. Init connects the entry buttons and toggles to the panels they open and
 * subscribes address saving to the city selector. ReceivePersonInfo then shows the account's name,
 * its civil or office home content and its saved address. It turns off saving while it sets the
 * address, so loading an account does not write it back. A successful save also updates the stored
 * login data.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 登录后的首页：显示当前登录的账号，入口按钮打开各个界面
/// </summary>
public class PersonHomePanel : UIView
{
    public Text UserText;
    public GameObject CivilContent;
    public GameObject OfficeContent;

    /// <summary>
    /// 新建设计
    /// </summary>
    public Toggle designBtn;

    /// <summary>
    /// 我的方案
    /// </summary>
    public GameObject personSolutionGameObject;

    /// <summary>
    /// 设备管理
    /// </summary>
    public Button DeviceManageBtn;

    /// <summary>
    /// 产品（单品）
    /// </summary>
    public Toggle singleItemBtn;

    /// <summary>
    /// 方案库与方案审核
    /// </summary>
    public Button SolutionStoreBtn;
    public Button HouseAuditBtn;

    /// <summary>
    /// 账号地址（省、市）：选中城市即保存
    /// </summary>
    public OptionSelector AddressSelector;

    public override void Init()
    {
        personSolutionGameObject.GetComponent<PersonSoluionPanel>();
        SolutionStoreBtn.onClick.AddListener(() => UIManger.Instance.OpenPanel<SolutionStorePanel>().Open());
        HouseAuditBtn.onClick.AddListener(() => UIManger.Instance.OpenPanel<HouseAuditPanel>().Open());
        DeviceManageBtn.onClick.AddListener(() => UIManger.Instance.OpenPanel<DeviceManagePanel>().Open());
        designBtn.onValueChanged.AddListener(isOn =>
        {
            if (isOn)
                PanelManger.CombineInfo();
        });
        // Turning the product toggle off closes the product list and both product sub-panels.
        singleItemBtn.onValueChanged.AddListener(isOn =>
        {
            if (isOn)
                UIManger.Instance.OpenPanel<ProductsPanel>().Open();
            else
            {
                UIManger.Instance.OpenPanel<ProductsPanel>().Close();
                UIManger.Instance.OpenPanel<ShowSingleProduct>().Close();
                UIManger.Instance.OpenPanel<HotSellingPanel>().Close();
            }
        });
        AddressSelector.Init();
        AddressSelector.city.CallBack += SaveAddress;
    }

    private void SaveAddress(string city)
    {
        PCController.pcController.personIdentityAddress(AddressSelector.LocalPos, (isSuccess, data) =>
        {
            // On success it shows the localized "保存成功" text; otherwise it shows the server's error
            // message.
            ZFTools.AlertTips(isSuccess && data.IsOperationSuccess ? MultilingualController.GetLocalizationStringByKey("保存成功") : data.ErrorMessage);
            if (!isSuccess || !data.IsOperationSuccess)
                return;
            // 从设计返回时首页按保存的登录数据显示地址：记入新地址
            ZFTools.UpdateLoginD3UserData(user => user.Address = AddressSelector.LocalPos);
        });
    }

    /// <summary>
    /// 显示登录账号，按身份显示民用或办公首页，地址选择显示账号保存的“省-市”（不再保存）
    /// </summary>
    public void ReceivePersonInfo(MutilDeviceLoginReponseResultData data)
    {
        // An empty name shows the phone number alone; otherwise the name and number are separated
        // by a space.
        UserText.text = string.IsNullOrEmpty(data.Name) ? data.PhoneNumber : data.Name + " " + data.PhoneNumber;
        // YeZhu and Home identities map to civil content (0) and all others to office (1). Without
        // an identity type, whatever content is showing stays.
        if (data.IdentityType.HasValue)
            SetCivleOrOffice(data.IdentityType == (int)CustomerIdentity.YeZhu || data.IdentityType == (int)CustomerIdentity.Home ? 0 : 1);
        // Removing the handler before setting the selection and adding it back afterwards stops
        // the programmatic city change from calling SaveAddress.
        AddressSelector.city.CallBack -= SaveAddress;
        // 没有保存地址的账号从第一个省市选起（不沿用上一个账号的）
        if (string.IsNullOrEmpty(data.Address))
            AddressSelector.BackPos();
        else
            AddressSelector.SetSelectPos(data.Address);
        AddressSelector.city.CallBack += SaveAddress;
    }

    /// <summary>
    /// 回到首页基本内容（我的方案）
    /// </summary>
    public void ClickBaic()
    {
        // Setting the toggle off raises its listener with false, which does nothing there.
        designBtn.isOn = false;
        personSolutionGameObject.SetActive(true);
    }

    /// <summary>
    /// 民用(0)或办公(1)首页
    /// </summary>
    public void SetCivleOrOffice(int type)
    {
        // Any value other than 0 or 1 hides both contents.
        CivilContent.SetActive(type == 0);
        OfficeContent.SetActive(type == 1);
    }
}

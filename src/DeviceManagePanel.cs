/*
 * Shows the devices bound to the account and lets the user unbind them. Open asks the server for
 * the device list. DeviceListCallback stores the per-platform and unbind limits, fills the summary
 * texts and adds one DeviceManageNode row for each bound device. Removing another device calls the
 * unbind request, and UnbindCallback then clears the UI and fetches the list again. Removing the
 * current device logs it off, and NewDeviceLogoffCallback closes this panel and the home panel and
 * opens the login panel. Close calls CleanUI so reopening does not stack old rows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 设备管理弹框视图
/// </summary>
public class DeviceManagePanel : UIView
{
    /// <summary>
    /// 关闭按钮
    /// </summary>
    public Button closeBtn;

    /// <summary>
    /// 设号可绑定个数
    /// </summary>
    public Text NumText;

    /// <summary>
    /// 已解绑 - Back Up
    /// </summary>
    public Text UsedText1;

    /// <summary>
    /// 已解绑数量
    /// </summary>
    public Text UsedText2;

    /// <summary>
    /// 每年可解绑数量
    /// </summary>
    public Text UnbindMaxText;

    /// <summary>
    /// 弹出层顶部文字
    /// </summary>
    public Text alertText;

    /// <summary>
    /// 规则按钮
    /// </summary>
    public Button ruleBtn;

    /// <summary>
    /// 列表标题文字
    /// </summary>
    public Text listTitleText;

    /// <summary>
    /// 1年内解绑设备列表按钮
    /// </summary>
    public Button unbindedListBtn;

    /// <summary>
    /// 设备列表显示父节点
    /// </summary>
    public Transform DeviceContent;

    /// <summary>
    /// 设备列表模板
    /// </summary>
    public GameObject DeviceManageNodePrefab;

    /// <summary>
    /// 已解绑设备集
    /// </summary>
    private List<GetAllBindDeviceListResultListData> unbindDeviceList;


    /// <summary>
    /// 最大web端绑定设备数
    /// </summary>
    public int WebBindDeviceMaxNum = 0;
    /// <summary>
    /// 最大PC端绑定设备数
    /// </summary>
    public int PCBindDeviceMaxNum = 0;
    /// <summary>
    /// 最大pad端最大绑定设备数
    /// </summary>
    public int PadBindDeviceMaxNum = 0;
    /// <summary>
    /// 最大手机端绑定设备数
    /// </summary>
    public int PhoneBindDeviceMaxNum = 0;
    /// <summary>
    /// 最大解绑数
    /// </summary>
    public int UnbindingMaxNum = 0;



    /// <summary>
    /// The limit fields stay 0 until the first successful DeviceListCallback, so the rule text
    /// shows zeros if opened before then.
    /// </summary>
    public override void Init()
    {
        //关闭按钮
        closeBtn.onClick.AddListener(() =>
        {
            Close();
        });

        //规则
        ruleBtn.onClick.AddListener(() =>
        {
            string alertStr = string.Format(MultilingualController.getMultilingualByKey("设备登录规则详细1")) +
            string.Format(MultilingualController.getMultilingualByKey("2.手机可绑定{0}台设备; iPad可绑定{1}台设备;电脑端可绑定{2}台设备;web端可绑定{3}台设备"), PhoneBindDeviceMaxNum, PadBindDeviceMaxNum, PCBindDeviceMaxNum, WebBindDeviceMaxNum) + "\n"
            + string.Format(MultilingualController.getMultilingualByKey("3.每年支持最多解绑{0}次，次年1月1日起重新计算"), UnbindingMaxNum) + "\n"
            + string.Format(MultilingualController.getMultilingualByKey("设备登录规则详细4"));
            GlobalAlterPanel.Instance.Open(alertStr, "", MultilingualController.getMultilingualByKey("确定"), MultilingualController.getMultilingualByKey("设备登录规则"), (bool isConfirm) =>
            {

            });
        });

        //已解绑按钮
        unbindedListBtn.onClick.AddListener(() =>
        {
            // unbindDeviceList is null until a successful list response has arrived.
            UIManger.Instance.OpenPanel<UnbindedListPanel>().Open(unbindDeviceList);            
        });


        // The title shows 0 until the server response replaces it.
        listTitleText.text = string.Format(MultilingualController.getMultilingualByKey("目前在绑设备 ({0})"), 0);
        // ToLower makes the check case-insensitive, and any language other than zh-hans gets the
        // wider 690-unit box.
        if (CSencesController.curLanguageStr.ToLower() != "zh-hans")
        {
            alertText.GetComponent<RectTransform>().sizeDelta = new Vector2(690, 52);
        }
        else
        {
            alertText.GetComponent<RectTransform>().sizeDelta = new Vector2(585, 52);
        }
    }

    public override void Open()
    {
        base.Open();
        // The response comes back asynchronously in DeviceListCallback, and rows are only appended
        // there.
        PCController.pcController.personGetAllBindDeviceList(DeviceListCallback);
    }

    /// <summary>
    /// 设备列表回调
    /// </summary>
    /// <param name="isSuccess"></param>
    /// <param name="data"></param>
    private void DeviceListCallback(bool isSuccess, GetAllBindDeviceListReponseData data)
    {
        // If the request fails, the callback does nothing, so the texts and list keep their
        // current contents.
        if (isSuccess && data.IsOperationSuccess && data.Result != null)
        {
            WebBindDeviceMaxNum = data.Result.WebBindDeviceMaxNum;
            PCBindDeviceMaxNum = data.Result.PCBindDeviceMaxNum;
            PadBindDeviceMaxNum = data.Result.PadBindDeviceMaxNum;
            PhoneBindDeviceMaxNum = data.Result.PhoneBindDeviceMaxNum;
            UnbindingMaxNum = data.Result.UnbindingMaxNum;

            NumText.text = string.Format(MultilingualController.getMultilingualByKey("为保护账号安全，网页端软件可绑定{0}台;电脑端软件可绑定{1}台; iPad端软件可绑定{2}台;手机端软件可绑定{3}台。"), WebBindDeviceMaxNum, PCBindDeviceMaxNum, PadBindDeviceMaxNum, PhoneBindDeviceMaxNum);
            UnbindMaxText.text = string.Format(MultilingualController.getMultilingualByKey("每年可解绑次"), UnbindingMaxNum);

            // The layout is rebuilt right away so the parent layout resizes to the new, possibly
            // longer text in the same frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(NumText.transform.parent.GetComponent<RectTransform>());

            UsedText1.text = "";
            // The label is followed by the remaining and maximum counts, for example 3/5.
            UsedText2.text = MultilingualController.getMultilingualByKey("剩余次数") + " " + data.Result.UnbindingRemainderNum.ToString() + "/" + UnbindingMaxNum.ToString();

            listTitleText.text = string.Format(MultilingualController.getMultilingualByKey("目前在绑设备 ({0})"), data.Result.BindingDeviceNum.ToString());
            
            LayoutRebuilder.ForceRebuildLayoutImmediate(UsedText1.transform.parent.GetComponent<RectTransform>());

                // This is stored even when it is null, and the unbind-list button later passes it
                // on as it is.
                unbindDeviceList = data.Result.OneYearUnbindedDeviceList;

                if (data.Result.BindingDeviceList != null && data.Result.BindingDeviceList.Count > 0)
                {
                    if (data.Result.BindingDeviceList != null)
                    {
                        foreach (GetAllBindDeviceListResultListData node_data in data.Result.BindingDeviceList)
                        {
                            DeviceManageNode newNode = GameObject.Instantiate(DeviceManageNodePrefab, this.DeviceContent).GetComponent<DeviceManageNode>();
                            if (newNode != null)
                            {
                                // Device types 0, 1, 2 and 4 get a label, and any other value
                                // leaves the prefab's text unchanged.
                                switch (node_data.DeviceType)
                                {
                                    case 0:
                                        newNode.TypeText.text = "Pad";
                                        break;
                                    case 1:
                                        newNode.TypeText.text = "Mobile";
                                        break;
                                    case 2:
                                        newNode.TypeText.text = "PC";
                                        break;
                                    case 4:
                                        newNode.TypeText.text = "Web";
                                        break;
                                }

                                newNode.NameText.text = node_data.DevicName;
                                // The row for this machine is labeled as the current device
                                // instead of showing its last login time.
                                if (node_data.DeviceID == ZFTools.GetDeviceID())
                                {
                                    newNode.TimeText.text = MultilingualController.getMultilingualByKey("当前设备");
                                }
                                else
                                {
                                    newNode.TimeText.text = node_data.LastLoginTime;
                                }

                                //解绑
                                newNode.RemoveBtn.onClick.AddListener(delegate ()
                                {
                                    // Each iteration's node_data is captured by the listener, so
                                    // every button acts on its own row's device.
                                    if (ZFTools.GetDeviceID() == node_data.DeviceID)
                                    {
                                        GlobalAlterPanel.Instance.Open(MultilingualController.getMultilingualByKey("移除本机后，本账号将自动下线，本次移除操作，将消耗一次解绑次数"), MultilingualController.getMultilingualByKey("取消"), MultilingualController.getMultilingualByKey("解绑本机"), MultilingualController.getMultilingualByKey("移除本机"), (bool isConfirm) =>
                                        {
                                            if (isConfirm)
                                            {
                                                // Removing the current machine logs it off instead
                                                // of unbinding it by ID.
                                                PCController.pcController.PersonNewDeviceLogoff(AppIDType.YZAapp, NewDeviceLogoffCallback);
                                            }
                                        });
                                    }
                                    else
                                    {
                                        GlobalAlterPanel.Instance.Open(MultilingualController.getMultilingualByKey("移除设备后，该设备将无法继续使用喜云软件本次移除操作，将消耗一次解绑次数"), MultilingualController.getMultilingualByKey("取消"), MultilingualController.getMultilingualByKey("确定解绑"), MultilingualController.getMultilingualByKey("移除设备"), (bool isConfirm) =>
                                        {
                                            if (isConfirm)
                                            {
                                                PCController.pcController.personUnbindingDevice(node_data.DeviceID, UnbindCallback);
                                            }
                                        });
                                    }
                                });
                            }
                        }
                    }
                }
        }
    }


    /// <summary>
    /// 解绑回调
    /// </summary>
    /// <param name="data"></param>
    private void UnbindCallback(bool isSuccess, defaultData data)
    {
        if (isSuccess && data.IsOperationSuccess)
        {
            ZFTools.AlertTips(MultilingualController.getMultilingualByKey("解绑成功"));
            // Rows are cleared first because DeviceListCallback only appends. Without this the
            // list would show duplicates after the refresh.
            CleanUI();
            PCController.pcController.personGetAllBindDeviceList(DeviceListCallback);
        }
        else
        {
            ZFTools.AlertTips(MultilingualController.getMultilingualByKey("解绑失败") + ": " + data.ErrorMessage, 3);
        }
    }

    /// <summary>
    /// 在线设备登出回调
    /// </summary>
    /// <param name="isSuccess"></param>
    /// <param name="data"></param>
    private void NewDeviceLogoffCallback(bool isSuccess, defaultAddData data)
    {
        if (isSuccess && data.IsOperationSuccess)
        {
            // 当前设备登出
            ZFTools.DeleteCurSelectClientData();
            AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("退出成功"), 1.0f);
            // 退出
            Close();

            // The home panel is closed and the login panel opened after this panel closes, which
            // returns the user to login.
            UIManger.Instance.OpenPanel<PersonHomePanel>().Close();
            UIManger.Instance.OpenPanel<LoginPanel>().Open();
        }
        else
        {
            AlertGlobalTipPanel.Instance.ShowTipsMessgae(data.ErrorMessage, 2.5f);
        }
    }


    /// <summary>
    /// 清理UI
    /// </summary>
    public void CleanUI()
    {
        // Rows are destroyed immediately, walking backwards so the indices stay valid. The title
        // and limit texts are left for the next response to overwrite.
        if (DeviceContent.childCount > 0)
        {
            for (int i = DeviceContent.childCount - 1; i >= 0; i--)
            {
                GameObject.DestroyImmediate(DeviceContent.GetChild(i).gameObject);
            }
        }
        NumText.text = "";
        UsedText1.text = "";
        UsedText2.text = "";
    }

    /// <summary>
    /// 关闭界面
    /// </summary>
    public override void Close()
    {
        CleanUI();
        base.Close();
    }
}

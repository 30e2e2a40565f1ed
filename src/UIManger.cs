using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 首页界面管理：界面都在 MobileCanvas 下，以类名为节点名
/// </summary>
public class UIManger : MonoBehaviour
{
    public static UIManger Instance;

    private readonly HashSet<UIView> initedPanels = new HashSet<UIView>();

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// 返回界面；第一次请求时创建（关闭状态）并初始化一次，不负责显示
    /// </summary>
    public T OpenPanel<T>() where T : UIView
    {
        GameObject root = GameObject.Find("MobileCanvas");
        if (root == null)
            return null;
        Transform node = root.transform.Find(typeof(T).Name);
        T panel = node.GetComponent<T>();
        if (panel != null && !initedPanels.Contains(panel))
        {
            initedPanels.Add(panel);
            panel.Init();
            node.gameObject.SetActive(false);
        }
        return panel;
    }

    /// <summary>
    /// 版本检查的回调：服务器版本更新时打开更新对话框，否则继续启动
    /// </summary>
    public void myCheckVersionCallback(bool isSuccess, CheckVersionReposneData data)
    {
        Version current;
        Version latest;
        if (isSuccess && data != null && data.IsOperationSuccess && data.Result != null
            && Version.TryParse(data.Result.Version, out latest) && Version.TryParse(ZFTools.Version, out current) && latest > current)
        {
            OpenPanel<UpdatePanel>().OpenCheckVersion(data.Result.UpdateNotes, data.Result.DownloadUrl, data.Result.IsForceUpdate);
        }
        else
        {
            OpenStartPanel();
        }
    }

    /// <summary>
    /// 继续启动：打开当前版本的第一个界面（设计师版首页，工厂版登录）
    /// </summary>
    public void OpenStartPanel()
    {
        if (ZFTools.GetSetting("App") == "ZXB")
            OpenPanel<UltimateLoginPanel>().Open();
        else
            OpenPanel<HomePanel>().Open();
    }

    /// <summary>
    /// 注册送喜云礼包提示：未读过时提示一次
    /// </summary>
    public void openXiyunGiftPack(bool isShow, int registerfromSource, int openType)
    {
        if (isShow)
        {
            GlobalAlterPanel.Instance.Open(MultilingualController.GetLocalizationStringByKey("新用户注册礼包已发放到您的账户"), "",
                MultilingualController.GetLocalizationStringByKey("我知道了"), MultilingualController.GetLocalizationStringByKey("喜云礼包"), null);
        }
    }
}

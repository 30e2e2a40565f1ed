using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 设计场景窗口管理：窗口都在 PCCanvas 下，以类名为节点名；不在设计场景时返回 null
/// </summary>
public static class UIBaseManger
{
    /// <summary>
    /// 已初始化的窗口与打开过的弹框
    /// </summary>
    static readonly List<UIBase> inited = new List<UIBase>();
    static readonly List<UIBase> pops = new List<UIBase>();

    public static T GetWindow<T>() where T : UIBase
    {
        GameObject root = GameObject.Find("PCCanvas");
        if (root == null)
            return null;
        T window = root.transform.Find(typeof(T).Name).GetComponent<T>();
        if (!inited.Contains(window))
        {
            inited.RemoveAll(w => w == null);
            inited.Add(window);
            window.Init();
        }
        return window;
    }

    /// <summary>
    /// 登记弹框
    /// </summary>
    public static void AddPop(UIBase pop)
    {
        pops.RemoveAll(p => p == null);
        if (!pops.Contains(pop))
            pops.Add(pop);
    }
}

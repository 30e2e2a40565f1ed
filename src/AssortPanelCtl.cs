using UnityEngine;

/// <summary>
/// 产品弹框的搭配页
/// </summary>
public class AssortPanelCtl : MonoBehaviour
{
    /// <summary>
    /// 当前产品
    /// </summary>
    public int ProductID;

    public void Init()
    {
    }

    public void Close()
    {
    }
}

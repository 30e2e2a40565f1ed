using UnityEngine;

/// <summary>
/// 设计场景的窗口基类
/// </summary>
public class UIBase : MonoBehaviour
{
    /// <summary>
    /// 打开窗口时传入的数据（JSON）
    /// </summary>
    public string JsonValue;

    /// <summary>
    /// 是否为弹框
    /// </summary>
    public bool IsPopup;

    /// <summary>
    /// 初始化（窗口第一次取得时调用一次）
    /// </summary>
    public virtual void Init()
    {
    }

    public virtual void Open()
    {
        gameObject.SetActive(true);
    }

    public virtual void Open(string json)
    {
        JsonValue = json;
        Open();
    }

    public virtual void Close()
    {
        gameObject.SetActive(false);
    }
}

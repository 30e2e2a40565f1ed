using UnityEngine;

/// <summary>
/// 设计场景的窗口基类
/// </summary>
public class UIBase : MonoBehaviour
{
    public virtual void Open()
    {
        gameObject.SetActive(true);
    }

    public virtual void Close()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 打开时传入的数据
    /// </summary>
    public string JsonValue;

    public virtual void Open(string str)
    {
        JsonValue = str;
        Open();
    }
}

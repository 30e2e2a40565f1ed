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
}

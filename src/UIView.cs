using UnityEngine;

/// <summary>
/// 首页场景的界面基类：由 UIManger 创建并初始化一次，Open 显示，Close 隐藏
/// </summary>
public class UIView : MonoBehaviour
{
    public virtual void Init()
    {
    }

    public virtual void Open()
    {
        gameObject.SetActive(true);
        transform.SetAsLastSibling();
    }

    public virtual void Close()
    {
        gameObject.SetActive(false);
    }
}

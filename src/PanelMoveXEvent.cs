using UnityEngine;

/// <summary>
/// 横向移入移出的面板
/// </summary>
public class PanelMoveXEvent : MonoBehaviour
{
    public void CloseWithAnmi()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 面板是否打开（显示中）
    /// </summary>
    public bool IsOpen => gameObject.activeInHierarchy;
}

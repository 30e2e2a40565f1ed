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
}

/*
 * Hides this panel at once by deactivating its GameObject.
 */
using UnityEngine;

/// <summary>
/// 纵向移入移出的面板
/// </summary>
public class PanelMoveYEvent : MonoBehaviour
{
    public void CloseWithAnmi()
    {
        gameObject.SetActive(false);
    }
}

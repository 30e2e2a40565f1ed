using UnityEngine;

/// <summary>
/// 3D 中拖动产品的箭头
/// </summary>
public class DragArrow3D : MonoBehaviour
{
    public void openOrCloseDragArrow(bool isOpen)
    {
        gameObject.SetActive(isOpen);
    }
}

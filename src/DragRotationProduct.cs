/*
 * Sends each drag's horizontal pointer movement, in pixels, to RotationAngleHandle subscribers;
 * nothing is sent when no one has subscribed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 拖动旋转产品：横向拖动的距离即旋转角度
/// </summary>
public class DragRotationProduct : MonoBehaviour, IDragHandler
{
    public event System.Action<float> RotationAngleHandle;

    public void OnDrag(PointerEventData eventData)
    {
        if (RotationAngleHandle != null)
            RotationAngleHandle(eventData.delta.x);
    }
}

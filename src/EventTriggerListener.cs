/*
 * Adds an EventSystem click callback to any object. Get reuses an existing listener, so repeated
 * calls share one onClick field and the last assignment wins.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 给任意物体加点击事件
/// </summary>
public class EventTriggerListener : MonoBehaviour, IPointerClickHandler
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    public static EventTriggerListener Get(GameObject go)
    {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null)
            listener = go.AddComponent<EventTriggerListener>();
        return listener;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // When no handler is set, the click is ignored.
        onClick?.Invoke(gameObject);
    }
}

/*
 * Turns off raycasting on all child Images as soon as the mouse wheel moves and turns it back on
 * 0.1 seconds later. This keeps scrolling over the cells from triggering the images' pointer
 * handling.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 滚动拖拽替换事件
/// 此脚本绑定于滑动单元格及其子图组件
/// </summary>
public class ScrollDragUpdtateEvent : MonoBehaviour
{
    private void Update()
    {
        bool isScrolling = Mathf.Abs(Input.GetAxis("Mouse ScrollWheel")) > 0;
        // Only the first wheel frame schedules the reset, so further scrolling within 0.1 seconds
        // does not extend the delay. Scrolling that continues after the reset disables raycasting
        // again.
        if (!wasScrolling && isScrolling)
        {
            // 滚动时禁用Raycast
            SetRaycast(false);

            // 标记滚动状态
            wasScrolling = true;

            // 延时恢复
            Invoke("ResetScrolling", 0.1f);
        }
    }

    /// <summary>
    /// 滚动结束后恢复状态
    /// </summary>
    private void ResetScrolling()
    {
        wasScrolling = false;
        SetRaycast(true);
    }

    /// <summary>
    /// 设置Image组件的Raycast状态
    /// </summary>
    /// <param name="value">Raycast启用状态</param>
    private void SetRaycast(bool value)
    {
        foreach (var image in GetComponentsInChildren<Image>())
        {
            image.raycastTarget = value; // 设置Raycast启用状态，允许响应滚动事件时禁止Image被拖拽
        }
    }

    private bool wasScrolling; // 滚动状态
    private Image[] childImages;
}

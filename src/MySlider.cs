using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 调整 Slider的拖拽事件
/// </summary>
public class MySlider : Slider, IBeginDragHandler, IEndDragHandler
{
	/// <summary>
	/// 拖拽开始的事件
	/// </summary>
	public System.Action beginDrag { get; set; }
	/// <summary>
	/// 拖拽结束的事件
	/// </summary>
	public System.Action endDrag { get; set; }

	// 开始拖动
	public void OnBeginDrag(PointerEventData eventData)
	{
        // Either action may be unset; the null-conditional call then does nothing.
        beginDrag?.Invoke();
    }
	// 结束拖动
	public void OnEndDrag(PointerEventData eventData)
	{
        endDrag?.Invoke();
    }

}

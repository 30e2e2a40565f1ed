/*
 * One entry in a solution list. Clicking it reports its index through CallBack. In selection mode
 * its toggle reports the index and the new state through SelectCallBack.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 我的方案列表中的一项：点击打开方案，勾选模式下可选中
/// </summary>
public class SolutionButtonNode : MonoBehaviour, IPointerClickHandler
{
    public int index;
    public GameObject item;
    public Image ImageShow;
    public GameObject Loading;
    public GameObject TimeRemaingObj;
    public Text nameText;
    public Text timerText;
    public Text TimeRemaingText;
    public Text rangeText;
    public Toggle SelectToggle;

    public Action<int> CallBack;
    public Action<int, bool> SelectCallBack;

    private void Awake()
    {
        SelectToggle.gameObject.SetActive(false);
        SelectToggle.onValueChanged.AddListener(isOn => SelectCallBack?.Invoke(index, isOn));
    }

    /// <summary>
    /// 显示或隐藏勾选框
    /// </summary>
    public void SelectImageState(bool state)
    {
        // Setting isOn to false raises onValueChanged if the toggle was on, so SelectCallBack
        // receives (index, false) before the toggle is shown or hidden.
        SelectToggle.isOn = false;
        SelectToggle.gameObject.SetActive(state);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        CallBack?.Invoke(index);
    }
}

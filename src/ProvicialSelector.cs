/*
 * Wraps a Dropdown of region names and reports the chosen name, not its index, through CallBack.
 * Init replaces the list and announces its first entry; user picks and SetCurrentPos reach
 * CallBack through the listener added in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 地区选择（省、市或县）：下拉列表，选中时回调名称
/// </summary>
public class ProvicialSelector : MonoBehaviour
{
    public Dropdown dropdown;

    public Action<string> CallBack;

    private List<string> names = new List<string>();

    private void Awake()
    {
        dropdown.onValueChanged.AddListener(index =>
        {
            // The range check ignores indexes that have no matching name, such as after Init with
            // an empty list.
            if (index >= 0 && index < names.Count)
                CallBack?.Invoke(names[index]);
        });
    }

    /// <summary>
    /// 填入选项并选中第一项
    /// </summary>
    public void Init(List<string> names)
    {
        // The caller's list is kept by reference, so later changes to it shift which name each
        // index maps to.
        this.names = names;
        dropdown.ClearOptions();
        dropdown.AddOptions(names);
        if (names.Count > 0)
            CallBack?.Invoke(names[0]);
    }

    /// <summary>
    /// 选中名称以 name 开头的选项
    /// </summary>
    public void SetCurrentPos(string name)
    {
        // The first name that starts with name wins, so an empty name selects index 0. Setting
        // dropdown.value to a different index raises onValueChanged and so calls CallBack.
        int index = names.FindIndex(item => item.StartsWith(name));
        if (index >= 0)
            dropdown.value = index;
    }
}

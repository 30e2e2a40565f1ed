/*
 * Shows a list of unbound devices. Open builds one row per device from UnbindedListNodePrefab
 * under DeviceContent. Close destroys those rows before hiding the panel, so each opening starts
 * empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UnbindedListPanel : UIView
{
    public Button closeBtn; // 关闭按钮
    public Transform DeviceContent; // 解绑列表父节点
    public GameObject UnbindedListNodePrefab; // 解绑列表节点

    public List<GetAllBindDeviceListResultListData> OneYearUnbindedDeviceList;

    public override void Init()
    {
        closeBtn.onClick.AddListener(() =>
            {
                this.Close();
            });
    }

    public virtual void Open(List<GetAllBindDeviceListResultListData> OneYearUnbindedDeviceList)
    {
        base.Open();
        // The list passed in must not be null, because its Count is read before iterating.
        Debug.Log("OneYearUnbindedDeviceList.count = " + OneYearUnbindedDeviceList.Count);
        foreach (var device in OneYearUnbindedDeviceList)
        {
            UnbindedListNode unbindedListNode = Instantiate(UnbindedListNodePrefab, DeviceContent).GetComponent<UnbindedListNode>();
            // A row whose prefab has no UnbindedListNode stays in the hierarchy but is left
            // unfilled.
            if (unbindedListNode != null)
            {
                // Only types 0, 1, 2 and 4 get a label; any other value leaves the prefab's
                // default TypeText.
                switch (device.DeviceType)
                {
                    case 0:
                        unbindedListNode.TypeText.text = "Pad";
                        break;
                    case 1:
                        unbindedListNode.TypeText.text = "Mobile";
                        break;
                    case 2:
                        unbindedListNode.TypeText.text = "PC";
                        break;
                    case 4:
                        unbindedListNode.TypeText.text = "Web";
                        break;
                }
                unbindedListNode.NameText.text = device.DevicName;
                unbindedListNode.TimeText.text = device.LastLoginTime;
                unbindedListNode.UnbindedTimeText.text = device.unbindedTime;
                unbindedListNode.OperateDeviceText.text = device.operateDeviceName;
            }
        }
    }

    public override void Close()
    {
        // 删除子节点
        if (DeviceContent.childCount > 0)
        {
            // Iterates from the last child down because DestroyImmediate removes each child at
            // once, which would shift the indices of a forward loop.
            for (int i = DeviceContent.childCount - 1; i >= 0; i--)
            {
                GameObject.DestroyImmediate(DeviceContent.GetChild(i).gameObject);
            }
        }
        base.Close();
    }
}

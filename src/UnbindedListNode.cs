/*
 * Holds the text fields of one row in the unbound-device list, which UnbindedListPanel fills in.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 解绑列表节点
/// </summary>
public class UnbindedListNode : MonoBehaviour
{
    public Text TypeText;
    public Text NameText;
    public Text TimeText;
    public Text UnbindedTimeText;
    public Text OperateDeviceText;
}

/*
 * Holds the texts and remove button for one bound-device row.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeviceManageNode : MonoBehaviour
{
    public Text TypeText, NameText, TimeText;
    public Button RemoveBtn;
}

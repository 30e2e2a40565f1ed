/*
 * Holds the toggle, image and two text fields of one prefab row.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpGrapPrefabNode :MonoBehaviour
{
    public Toggle toggle;
    public Image image;
    public Text PropText;
    public Text CoinText;
}

/*
 * Holds the UI references of one entry in the tablet material list. The downloaded marker is
 * hidden in Awake, so every new entry starts without it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 平板换材质列表中的一个材质
/// </summary>
public class ChangeMatPadItem : MonoBehaviour
{
    public Image DragImage;
    public ScrollRect ScrollRect;
    public Text NameText;
    public int ID;
    /// <summary>
    /// 已下载标记，默认隐藏
    /// </summary>
    public GameObject DownLoadedObj;
    public Button ClickBtn;
    public Image Image;
    public Image LogoImage;

    private void Awake()
    {
        DownLoadedObj.SetActive(false);
    }
}

/*
 * Shows a panel with a caller-supplied title and a close button that the caller can show or hide.
 */
using UnityEngine.UI;

/// <summary>
/// 联系顾问二维码
/// </summary>
public class ShowCyleLixQRPanel : UIView
{
    public Text TitleText;
    public Button CloseBtn;

    public override void Init()
    {
        CloseBtn.onClick.AddListener(Close);
    }

    /// <summary>
    /// Sets the title and the close button's visibility before the base Open makes the panel
    /// visible.
    /// </summary>
    public void Open(string title, bool showClose)
    {
        TitleText.text = title;
        CloseBtn.gameObject.SetActive(showClose);
        Open();
    }
}

/*
 * Shows a modal yes/no dialog on top of UIView. Init wires the three buttons once. Open fills in
 * the texts, shows or hides the buttons and stores a single callback. Answer closes the panel and
 * hands that callback one result.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 全局对话框：内容、标题、取消与确定两个按钮；确定回调 true，取消或关闭回调 false
/// </summary>
public class GlobalAlterPanel : UIView
{
    /// <summary>
    /// Every read calls UIManger.Instance.OpenPanel; no cached field sits behind it.
    /// </summary>
    public static GlobalAlterPanel Instance => UIManger.Instance.OpenPanel<GlobalAlterPanel>();

    public Text TitleText;
    public Text ContentText;
    public Button CancelBtn;
    public Button ConfirmBtn;
    public Button CloseBtn;

    private Action<bool> callback;

    public override void Init()
    {
        ConfirmBtn.onClick.AddListener(() => Answer(true));
        CancelBtn.onClick.AddListener(() => Answer(false));
        CloseBtn.onClick.AddListener(() => Answer(false));
    }

    /// <summary>
    /// 空的按钮文字不显示该按钮
    /// </summary>
    public void Open(string content, string cancelText, string confirmText, string title, Action<bool> callback, bool showCloseBtn = true)
    {
        this.callback = callback;
        ContentText.text = content;
        TitleText.text = title ?? "";
        CancelBtn.gameObject.SetActive(!string.IsNullOrEmpty(cancelText));
        // Passing true makes GetComponentInChildren search inactive children as well, so the label
        // is set even on a button that was just hidden.
        CancelBtn.GetComponentInChildren<Text>(true).text = cancelText ?? "";
        ConfirmBtn.gameObject.SetActive(!string.IsNullOrEmpty(confirmText));
        ConfirmBtn.GetComponentInChildren<Text>(true).text = confirmText ?? "";
        CloseBtn.gameObject.SetActive(showCloseBtn);
        Open();
    }

    private void Answer(bool isConfirm)
    {
        Close();
        // The callback is cleared before it runs. A second click therefore cannot fire it again,
        // and an Open called from inside the callback keeps its new callback.
        Action<bool> call = callback;
        callback = null;
        call?.Invoke(isConfirm);
    }
}

/*
 * A loading overlay with a message and an optional cancel button that stops the coroutine entering
 * 3D.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 加载中遮罩
/// </summary>
public class LoadingPanel : UIView
{
    public static LoadingPanel loadingPanel;

    public Text LoadingText;

    /// <summary>
    /// 取消按钮：停止进入 3D
    /// </summary>
    public Button CancelBtn;

    public LoadingCancelType cancelType;

    private void Awake()
    {
        loadingPanel = this;
        // The listener is added once in Awake, and loadingPanel points at the latest instance.
        CancelBtn.onClick.AddListener(() =>
        {
            DrawRoomScript.drawRoomScript.stopGo3DCoroutine();
            CUserInterface.fnSetLoading("0");
        });
    }

    private void OnEnable()
    {
        // This is checked on every enable, so cancelType must be set before the panel is shown.
        CancelBtn.gameObject.SetActive(cancelType == LoadingCancelType.ShowCancle);
    }

    public void openLoading(string message = "")
    {
        LoadingText.text = message;
        Open();
    }

    public void closeLoading()
    {
        Close();
    }
}

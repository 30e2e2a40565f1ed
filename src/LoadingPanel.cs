using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 加载中遮罩
/// </summary>
public class LoadingPanel : UIView
{
    public static LoadingPanel loadingPanel;

    public Text LoadingText;

    private void Awake()
    {
        loadingPanel = this;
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

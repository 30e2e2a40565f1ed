/*
 * Share dialog. Share shows the loading overlay and asks PCController to share the current
 * solution by its GUID, and Close hides the panel.
 */
using UnityEngine.UI;

/// <summary>
/// 设计场景：分享方案窗口
/// </summary>
public class ShareHousePanel : UIBase
{
    public Button ShareBtn;
    public Button CloseBtn;

    private void Start()
    {
        ShareBtn.onClick.AddListener(() =>
        {
            LoadingPanel.loadingPanel.openLoading();
            PCController.pcController.personShareHouseLayoutSolution(ShareMethods.currentProgramData.gUID);
        });
        CloseBtn.onClick.AddListener(Close);
    }
}

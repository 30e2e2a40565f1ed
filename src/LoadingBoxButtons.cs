using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 产品占位框：点击选中，重新下载与删除按钮
/// </summary>
public class LoadingBoxButtons : MonoBehaviour
{
    public Button retryBtn;
    public Button deleteBtn;

    private void Start()
    {
        retryBtn.onClick.AddListener(() =>
        {
            OnClick();
            DownloadAndCreateAssect.downloadAndCreateAssect.ReDownloadLoadingBox(name);
        });
        deleteBtn.onClick.AddListener(() =>
        {
            OnClick();
            DownloadAndCreateAssect.downloadAndCreateAssect.DeleteLoadingBox();
        });
    }

    /// <summary>
    /// NGUI 点击：选中此占位框
    /// </summary>
    void OnClick()
    {
        DownloadAndCreateAssect.downloadAndCreateAssect.currentChooseBox = name;
    }
}

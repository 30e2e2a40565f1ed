/*
 * Wires the retry and delete buttons of a product placeholder box. Both handlers first record this
 * box's name as currentChooseBox and then call the download manager, which matters because
 * DeleteLoadingBox receives no argument.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 产品占位框：点击选中，重新下载与删除按钮（删除按钮只在 LoadingBoxDto.showDeleteBtn 时显示）
/// </summary>
public class LoadingBoxButtons : MonoBehaviour
{
    /// <summary>
    /// 重下与删除：NGUI 按钮（各带碰撞体）
    /// </summary>
    public GameObject retryBtn;
    public GameObject deleteBtn;

    private void Start()
    {
        // Whether the delete button shows is fixed once, in Start, from this box's LoadingBoxDto.
        deleteBtn.SetActive(GetComponent<LoadingBoxDto>().showDeleteBtn);
        UIEventListener.Get(retryBtn).onClick = go =>
        {
            OnClick();
            DownloadAndCreateAssect.downloadAndCreateAssect.ReDownloadLoadingBox(name);
        };
        UIEventListener.Get(deleteBtn).onClick = go =>
        {
            OnClick();
            DownloadAndCreateAssect.downloadAndCreateAssect.DeleteLoadingBox();
        };
    }

    /// <summary>
    /// NGUI 点击：选中此占位框
    /// </summary>
    void OnClick()
    {
        DownloadAndCreateAssect.downloadAndCreateAssect.currentChooseBox = name;
    }
}

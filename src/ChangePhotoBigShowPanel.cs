/*
 * Shows an image in a panel that is opened through the UI manager. A texture already in memory is
 * shown directly; otherwise a coroutine downloads the URL into the same RawImage.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 大图查看
/// </summary>
public class ChangePhotoBigShowPanel : UIView
{
    /// <summary>
    /// Each read of Instance calls OpenPanel, rather than returning a stored field.
    /// </summary>
    public static ChangePhotoBigShowPanel Instance => UIManger.Instance.OpenPanel<ChangePhotoBigShowPanel>();

    public RawImage BigImage;
    public Button CloseBtn;

    public override void Init()
    {
        CloseBtn.onClick.AddListener(Close);
    }

    /// <summary>
    /// 显示贴图，没有贴图时下载图片
    /// </summary>
    public void ShowImage(Texture2D texture, int type, string url, string id)
    {
        Open();
        if (texture != null)
            BigImage.texture = texture;
        else
            StartCoroutine(PCController.pcController.downloadImageURLSetSprite(url, null, BigImage, id, false, 0, 0, false));
    }
}

using UnityEngine.UI;

/// <summary>
/// 视频预览
/// </summary>
public class VideoPreviewPanel : UIView
{
    public static VideoPreviewPanel Instance => UIManger.Instance.OpenPanel<VideoPreviewPanel>();

    public Text UrlText;

    public void InitializeVideo(string url)
    {
        UrlText.text = url;
        Open();
    }
}

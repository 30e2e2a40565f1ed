using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// 视频预览
/// </summary>
public class VideoPreviewPanel : UIView
{
    public static VideoPreviewPanel Instance => UIManger.Instance.OpenPanel<VideoPreviewPanel>();

    public VideoPlayer videoPlayer;
    public Button CloseBtn;

    public override void Init()
    {
        CloseBtn.onClick.AddListener(Close);
    }

    public void InitializeVideo(string url)
    {
        Open();
        videoPlayer.url = url;
        videoPlayer.Play();
    }

    public override void Close()
    {
        videoPlayer.Stop();
        base.Close();
    }
}

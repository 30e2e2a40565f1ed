/*
 * Keeps the selected photo's thumbnail URL and large-image URL, and shows the thumbnail. Instance
 * loads the panel prefab from Resources on first use, keeps it across scene loads and starts it
 * hidden. RefreshImage stores both URLs and downloads the thumbnail only while the panel is
 * active.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 选中的图片：显示其缩略图，记下大图地址
/// </summary>
public class ClickPhotoPanel : MonoBehaviour
{
    private static ClickPhotoPanel instance;

    public static ClickPhotoPanel Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Instantiate(Resources.Load<GameObject>("PC/3D/ClickPhotoPanel")).GetComponent<ClickPhotoPanel>();
                DontDestroyOnLoad(instance);
                instance.gameObject.SetActive(false);
            }
            return instance;
        }
    }

    public RawImage SmallImage;
    public string url;
    public string smallUrl;

    public void updateMyURL(string url)
    {
        this.url = url;
    }

    /// <summary>
    /// 换成新的图片（打开时下载缩略图）
    /// </summary>
    public void RefreshImage(string smallUrl, string url)
    {
        this.smallUrl = smallUrl;
        this.url = url;
        // A coroutine cannot start on an inactive object, so a hidden panel only records the URLs.
        // An empty thumbnail URL also skips the download.
        if (gameObject.activeInHierarchy && !string.IsNullOrEmpty(smallUrl))
            StartCoroutine(PCController.pcController.downloadImageURLSetSprite(smallUrl, null, SmallImage, "ClickPhoto", false, 0, 0, false, false));
    }
}

/*
 * One entry in the desktop material list. A click shows the large-view object and hands setBigSHow
 * this entry's image URL, its ID as text, its sprite, its logo, its name and an empty brand.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 电脑端换材质列表中的一个材质；点击时显示大图
/// </summary>
public class ChangeMatItem : MonoBehaviour
{
    public delegate void SetBigShowDelegate(string imageUrl, string ID, Sprite sprite, Sprite Logo, string name, string brand);

    /// <summary>
    /// Must be assigned before the button is first clicked, because the click listener calls it
    /// directly.
    /// </summary>
    public SetBigShowDelegate setBigSHow;
    public Image DragImage;
    public GameObject BigShowObj;
    public Text NameText;
    public int ID;
    public string ImageUrl;
    public bool SpriteSet;
    public Button ClickBtn;
    public Image Image;
    public Image LogoImage;

    private void Start()
    {
        ClickBtn.onClick.AddListener(() =>
        {
            BigShowObj.SetActive(true);
            // The logo sprite is passed only while LogoImage is active. A hidden logo is sent as
            // null.
            setBigSHow(ImageUrl, ID.ToString(), Image.sprite, LogoImage.gameObject.activeSelf ? LogoImage.sprite : null, NameText.text, "");
        });
    }
}

/*
 * Lists the current solution's images as clickable thumbnails, optionally narrowed to one
 * category, and passes a clicked image to the photo view and the editor. Open(string) stores the
 * category and then calls Open(). Open() hides every child of content, then reactivates or creates
 * one node for each matching image. Each node is keyed by the image GUID in its name, so nodes are
 * reused across openings and never destroyed. Each node gets its type label, a fresh click handler
 * and a coroutine that downloads its thumbnail.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 设计场景：图库，按分类列出方案的图片；点击图片打开图片编辑
/// </summary>
public class PictureLibraryPanel : UIBase
{
    /// <summary>
    /// 当前显示的分类（空为全部）
    /// </summary>
    public string category;

    /// <summary>
    /// 图片节点的父节点（每张图片一个节点，由 itemPrefab 生成，以图片 GUID 命名）
    /// </summary>
    public Transform content;

    /// <summary>
    /// 图片节点的预制体
    /// </summary>
    public GameObject itemPrefab;

    public Button CloseBtn;

    private void Start()
    {
        CloseBtn.onClick.AddListener(Close);
    }

    public void Open(string category)
    {
        this.category = category;
        Open();
    }

    public override void Open()
    {
        base.Open();
        // Hiding every node first keeps images hidden when the current category filters them out
        // or they left the solution; only matching images are switched back on below.
        foreach (Transform node in content)
            node.gameObject.SetActive(false);
        // A null or empty category keeps every image; otherwise the type name that ReturnImageType
        // gives for the image must equal the category. Sorting by Type keeps images of one type
        // together.
        foreach (SolutionTextureDto texture in ShareMethods.currentProgramData.solutionTextures.Where(t => string.IsNullOrEmpty(category) || ZFTools.ReturnImageType(t.Type) == category).OrderBy(t => t.Type))
        {
            //节点在打开时按图片生成（场景中没有）
            Transform node = content.Cast<Transform>().FirstOrDefault(child => child.name == texture.gUID);
            if (node == null)
            {
                node = Instantiate(itemPrefab, content).transform;
                node.name = texture.gUID;
            }
            node.gameObject.SetActive(true);
            // Moving each node to the end in loop order makes the sibling order follow the sorted
            // list, even for reused nodes that were created in an earlier order.
            node.SetAsLastSibling();
            node.Find("TypeText").GetComponent<Text>().text = ZFTools.ReturnImageType(texture.Type);
            // Clearing first stops listeners from piling up on reused nodes; otherwise one click
            // would open the editor once for every past opening.
            node.GetComponent<Button>().onClick.RemoveAllListeners();
            node.GetComponent<Button>().onClick.AddListener(() => ClickImage(texture));
            StartCoroutine(PCController.pcController.downloadImageURLSetSprite(texture.SmallImageUrl, null, node.GetComponent<RawImage>(), texture.gUID, false, 0, 0, false));
        }
    }

    /// <summary>
    /// 选中图片：显示在 ClickPhotoPanel，打开图片编辑；关闭图片编辑时回到图库
    /// </summary>
    void ClickImage(SolutionTextureDto texture)
    {
        Close();
        ClickPhotoPanel.Instance.gameObject.SetActive(true);
        ClickPhotoPanel.Instance.RefreshImage(texture.SmallImageUrl, texture.downLoadUrl);
        ChangePhotoPanel.Instance.SetTexture(new RoomImage { imagepath = texture.downLoadUrl, imageID = texture.gUID, CloudRenderID = texture.CloudRenderID, HouseGUID = ShareMethods.currentProgramData.gUID }, null);
    }
}

/*
 * Builds a list of a product's parts and pages a material list for the chosen category and search
 * text. Open destroys the old nodes and creates one button per Renderer under the product object,
 * and clicking a button makes that renderer the current selection. ShowCategory sends every query
 * to the tablet pager on iPad and to the desktop pager elsewhere. After a material is applied,
 * ChangeMatRefresh finds the selected part's node by the renderer's name and updates its label and
 * image.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 迷你模型换材质面板：列出模型的部件，选中一个部件后从材质列表中替换它的材质
/// （电脑端用 pageCtl 分页，平板用 padPageCtl 滑动加载）
/// </summary>
public class ChangeMatNodePanel : UIBase
{
    public ChangeMatPageCtl pageCtl;
    public ChangeMatPadPageCtl padPageCtl;
    public Transform nodeParent;
    public GameObject nodePrefab;
    public Dropdown categoryDropdown;
    public InputField searchInput;

    /// <summary>
    /// 当前选中的部件
    /// </summary>
    public Renderer CurSelectMat { get; set; }

    /// <summary>
    /// 材质分类（ID 从 1 起）
    /// </summary>
    static readonly List<string> categories = new List<string> { "木纹", "布艺", "皮革", "金属", "石材" };

    private void Start()
    {
        categoryDropdown.ClearOptions();
        categoryDropdown.AddOptions(categories);
        // Dropdown indices start at 0 and category IDs start at 1, so choosing index 2 shows
        // category 3.
        categoryDropdown.onValueChanged.AddListener(index => ShowCategory(index + 1));
        // 搜索：按输入的文字重新分页当前分类
        searchInput.onEndEdit.AddListener(text => ShowCategory(categoryDropdown.value + 1));
        // 平板列表：滑动的是 ContentTrans，滑动时加载下一页
        padPageCtl.scroll.content = (RectTransform)padPageCtl.ContentTrans;
        // The scroll content is pointed at ContentTrans before the listener is added, so every
        // scroll movement of that content triggers ScrollRefresh.
        padPageCtl.scroll.onValueChanged.AddListener(position => padPageCtl.ScrollRefresh());
    }

    /// <summary>
    /// 打开产品的迷你模型：部件取自产品 3D 对象的渲染器
    /// </summary>
    public void Open(GameObject productObj)
    {
        Open();
        CurSelectMat = null;
        // Going from the last child keeps the remaining indices valid while each child is removed
        // at once. Immediate removal also stops an old node from matching Find by name in
        // ChangeMatRefresh.
        for (int i = nodeParent.childCount - 1; i >= 0; i--)
            DestroyImmediate(nodeParent.GetChild(i).gameObject);
        foreach (Renderer part in productObj.GetComponentsInChildren<Renderer>())
        {
            GameObject node = Instantiate(nodePrefab, nodeParent);
            node.name = part.name;
            node.GetComponentInChildren<Text>().text = part.material.name;
            // Each lambda captures its own loop variable, so a click selects the renderer of that
            // node.
            node.GetComponent<Button>().onClick.AddListener(() => CurSelectMat = part);
        }
        // The material list is reloaded for whatever category the dropdown already shows.
        ShowCategory(categoryDropdown.value + 1);
    }

    void ShowCategory(int categoryID)
    {
        if (ShareMethods.curDeviceType == MyDeviceType.iPad)
            padPageCtl.SetPageState(categoryID, 20, 0, searchInput.text);
        else
            pageCtl.SetPageState(categoryID, 20, 0, searchInput.text);
    }

    /// <summary>
    /// 替换后更新选中部件的显示
    /// </summary>
    public void ChangeMatRefresh(MaterialLibraryData data, Texture2D texture)
    {
        // Needs CurSelectMat to be set, and needs node names to match renderer names. With two
        // parts of the same name, Find returns the first matching node.
        Transform node = nodeParent.Find(CurSelectMat.name);
        node.GetComponentInChildren<Text>().text = data.Name;
        // The sprite covers the whole texture, with its pivot at the centre.
        node.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
}

/*
 * Shows the products of one series or of every series of a company, and lets the user delete them
 * all after confirming. ShowProducts takes a table of series IDs to names. If no product data is
 * passed, it fetches products for all those IDs and marks the panel as company level. If data is
 * passed, it renders that data directly as series level. getProductsCallback builds one series
 * block per key and one image per matching product, and LoadTexture loads each image. The delete
 * button sends the same IDs with the level flag. Close stops downloads, empties the data and the
 * list, and drops the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// 产品清除界面
/// </summary>
public class DeleteSeriesProductPanel : UIView
{

    /// <summary>
    /// 取消按钮
    /// </summary>
    public Button cancelBtn;
    /// <summary>
    /// 清除按钮
    /// </summary>
    public Button ClearAllBtn;
    /// <summary>
    /// 标题文本
    /// </summary>
    public Text TitleText;
    /// <summary>
    /// 系列预制件
    /// </summary>
    public GameObject SeriesPrefab;
    /// <summary>
    /// 产品的预制件
    /// </summary>
    public GameObject ProductPrefab;

    /// <summary>
    /// 显示的产品列表的父节点
    /// </summary>
    public Transform Content;
    /// <summary>
    /// 清除操作完成回调  
    /// </summary>
    public delegate void ClearfinishCallback();

    /// <summary>
    /// 系列数据
    /// </summary>
    private Hashtable Series = new Hashtable();

    /// <summary>
    /// 判断清除对象是系列还是公司
    /// </summary>
    private bool isSeries = false;
    /// <summary>
    /// 清除操作完成回调
    /// </summary>
    private ClearfinishCallback clearfinishCallback;
    /// <summary>
    /// 图片的最尺寸
    /// </summary>
    private Vector2 maxVec = new Vector2(200, 150);
    /// <summary>
    /// The handlers are added with AddListener here, so they exist only once Init has run.
    /// </summary>
    public override void Init()
    {
        base.Init();
        //关闭按钮
        cancelBtn.onClick.AddListener(() =>
        {
            Close();
        });
        //清除按钮
        ClearAllBtn.onClick.AddListener(() =>
        {
            // The warning text depends on isSeries, so it must match the mode that ShowProducts
            // set.
            string alertMessage = isSeries ? MultilingualController.GetLocalizationStringByKey("清空后将无法恢复，您确定要清空该系列下的所有产品？") : MultilingualController.GetLocalizationStringByKey("清空后将无法恢复，您确定要清空该品牌下的所有系列和产品？"); ;
            GlobalAlterPanel.Instance.Open(alertMessage, MultilingualController.GetLocalizationStringByKey("取消"), MultilingualController.GetLocalizationStringByKey("确定"), MultilingualController.GetLocalizationStringByKey("全部清空"), (bool isConfirm) =>
            {
                if (isConfirm)
                {
                    List<int> serieIDList = new List<int>();
                    // Keys are cast to int, so a Hashtable with non-int keys throws
                    // InvalidCastException here.
                    foreach (int SeriesId in Series.Keys)
                    {
                        serieIDList.Add(SeriesId);
                    }

                    ZFTools.OpenLoadingPanel(MultilingualController.GetLocalizationStringByKey("正在删除..."));
                    // !isSeries is sent as the flag, so it is true when the panel was opened
                    // without product data, which is company level.
                    PCController.pcController.personDeleteCustomerSeriesAndProduct(ZFTools.GetCustomerID(), serieIDList, !isSeries, ClearProductCallback);
                }
            });
        });
    }
    /// <summary>
    /// 清除产品回调
    /// </summary>
    /// <param name="isSuccess"></param>
    /// <param name="data"></param>
    public void ClearProductCallback(bool isSuccess, defaultData data)
    {
        ZFTools.CloseLoadingPanel();
        if (isSuccess && data.IsOperationSuccess)
        {
            ZFTools.AlertTips(MultilingualController.GetLocalizationStringByKey("删除成功"));
            if (clearfinishCallback != null)
            {
                // The callback runs before Close, because Close sets clearfinishCallback to null.
                clearfinishCallback();
            }
            Close();
        }
        else
        {
            // On failure the panel stays open, so the user can retry the delete.
            ZFTools.AlertTips(MultilingualController.GetLocalizationStringByKey("删除失败，请重新尝试"));
        }
    }

    /// <summary>
    /// 显示产品
    /// </summary>
    /// <param name="Name">主题名</param>
    /// <param name="series"></param>
    /// <param name="data"></param>
    public void ShowProducts(string Name, Hashtable series, ClearfinishCallback callback, ProductSummariesReponseData data = null)
    {
        // Open runs before any field is set.
        Open();
        ZFTools.OpenLoadingPanel(MultilingualController.GetLocalizationStringByKey("正在加载,请稍候..."));
        clearfinishCallback = callback;
        TitleText.text = Name;
        // The caller's Hashtable is kept by reference, not copied, so the Series.Clear() in Close
        // empties the caller's table as well.
        Series = series;
        if (data == null)
        {
            isSeries = false;
            List<int> serieIDList = new List<int>();
            foreach (int SeriesId in Series.Keys)
            {
                serieIDList.Add(SeriesId);
            }
            PCController.pcController.personGetAllCustomerProduceBySeriesIDs(ZFTools.GetCustomerID(), serieIDList, getProductsCallback);
        }
        else
        {
            // In series mode the loading panel opened above is closed at once, because
            // getProductsCallback runs synchronously.
            isSeries = true;
            getProductsCallback(true, data);
        }
    }

    /// <summary>
    /// 获取产品回调
    /// </summary>
    /// <param name="isSuccess"></param>
    /// <param name="data"></param>
    private void getProductsCallback(bool isSuccess, ProductSummariesReponseData data)
    {
        ZFTools.CloseLoadingPanel();
        if (isSuccess && data.IsOperationSuccess && data.Result != null)
        {
            // Every product list is scanned once per series, so only products whose SeriesID
            // equals the current key go into that block.
            foreach (int SeriesID in Series.Keys)
            {
                GameObject item = GameObject.Instantiate(SeriesPrefab, Content);
                Text name = item.GetComponentInChildren<Text>();
                if (name != null)
                {
                    name.text = Series[SeriesID].ToString();
                }

                if (data.Result.Products.Count > 0)
                {
                    Transform productContent = item.GetComponentInChildren<GridLayoutGroup>().transform;
                    if (productContent != null)
                    {
                        foreach (ProductSummariesData product in data.Result.Products)
                        {
                            if (product.SeriesID == SeriesID)
                            {
                                GameObject productNode = GameObject.Instantiate(ProductPrefab, productContent);
                                Image img = productNode.GetComponentInChildren<Image>();

                                // Each image downloads in its own coroutine, and Close stops all
                                // of them.
                                StartCoroutine(LoadTexture(product.MiddleImageURL, img));
                            }
                        }
                    }

                }
            }
        }
        else
        {
            ZFTools.AlertTips(MultilingualController.GetLocalizationStringByKey("产品信息获取失败，请重试"));
        }
    }

    /// <summary>
    /// 加载图片资源
    /// </summary>
    /// <param name="url"></param>
    /// <param name="img"></param>
    /// <returns></returns>
    private IEnumerator LoadTexture(string url, Image img)
    {
        using UnityWebRequest request = UnityWebRequestTexture.GetTexture(url);

        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            Texture2D texture = DownloadHandlerTexture.GetContent(request);

            if (img != null)
            {
                img.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                RectTransform rect = img.transform.GetComponent<RectTransform>();
                // The image is scaled to fit maxVec (200 by 150) with its aspect kept. A 400x300
                // texture becomes 200x150, and a 300x600 texture becomes 75x150.
                if (texture.width > texture.height)
                {
                    rect.sizeDelta = new Vector2(maxVec.x, texture.height * maxVec.x / texture.width);
                }
                else
                {
                    rect.sizeDelta = new Vector2(texture.width * maxVec.y / texture.height, maxVec.y);
                }
            }
        }
    }

    /// <summary>
    /// 关闭界面
    /// </summary>
    public override void Close()
    {
        StopAllCoroutines();
        Series.Clear();
        clearfinishCallback = null;
        isSeries = false;
        if (Content.childCount > 0)
        {
            // DestroyImmediate removes each child at once, so the loop walks backwards to keep the
            // remaining indices valid.
            for (int i = Content.childCount - 1; i >= 0; i--)
            {
                GameObject.DestroyImmediate(Content.GetChild(i).gameObject);
            }
        }
        base.Close();
    }
}

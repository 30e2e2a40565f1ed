/*
 * Lists the current customer's own products, ten per page, each with a name, price, image, detail
 * button and buy button. RefreshCurCustomer requests the first page. The page manager is given
 * GetProducts, so changing page requests that page. Every reply goes through SummariesCallBack,
 * which rebuilds the whole item list. The series table and brand name are refilled from each page
 * and handed to the clear panel, which calls RefreshCurCustomer again once clearing finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 单品：当前客户自己的产品，分页显示
/// </summary>
public class ShowSingleProduct : UIView
{
    public GameObject ItemPrefab;
    public Transform ItemTrans;
    public PageManager pageController;
    public Text RecordText;
    public Button ClearBtn;

    /// <summary>
    /// Page size sent to the server and also used to work out the page count.
    /// </summary>
    private int pageSize = 10;
    /// <summary>
    /// Image downloads started for the items now shown; they are stopped before those items are
    /// destroyed, so no download sets a sprite on a destroyed item.
    /// </summary>
    private readonly List<Coroutine> _coroutines = new List<Coroutine>();
    /// <summary>
    /// 列表中产品的系列（ID 与名称）与品牌，清除产品时用
    /// </summary>
    private readonly Hashtable series = new Hashtable();
    /// <summary>
    /// Brand of the last product listed on the current page, passed to the clear panel.
    /// </summary>
    private string brandName;

    public override void Init()
    {
        // 清除界面关闭时清空传入的表，所以传副本；清除完成后刷新列表
        ClearBtn.onClick.AddListener(() => UIManger.Instance.OpenPanel<DeleteSeriesProductPanel>().ShowProducts(brandName, new Hashtable(series), RefreshCurCustomer));
    }

    /// <summary>
    /// 重新取当前客户的产品（第一页）
    /// </summary>
    public void RefreshCurCustomer()
    {
        GetProducts(1);
    }

    private void GetProducts(int pageIndex)
    {
        GetProductsRequestData requestData = new GetProductsRequestData
        {
            CustomerID = ZFTools.GetCustomerID(),
            IsProductPortal = false,
            PurposeType = 1,
            PageIndex = pageIndex,
            PageSize = pageSize,
            OrderByType = 2,
            IsDescending = true,
            IsHotSale = false,
        };
        // The lambda carries pageIndex into the callback so it can tell a first-page load from a
        // page change.
        PCController.pcController.personGetProductSummaries(requestData, "SingleProduct", (isSuccess, data) => SummariesCallBack(isSuccess, data, pageIndex), null);
    }

    private void SummariesCallBack(bool isSuccess, ProductSummariesReponseData data, int pageIndex)
    {
        // The reply can arrive after the panel is destroyed or hidden; Unity's == reports a
        // destroyed component as null, and in either case the UI is left untouched.
        if (this == null || !gameObject.activeInHierarchy)
            return;
        if (!isSuccess || !data.IsOperationSuccess || data.Result == null)
        {
            ZFTools.AlertTips(data.ErrorMessage);
            return;
        }
        RecordText.text = data.Result.RecordCount.ToString();
        // Only a first-page load rebuilds the pager, e.g. 23 records with pageSize 10 give
        // CeilToInt(2.3) = 3 pages; other pages only update the pager's state.
        if (pageIndex == 1)
        {
            pageController.ResetPageControllerState();
            pageController.RefreshPageState(Mathf.CeilToInt(data.Result.RecordCount / (float)pageSize), GetProducts);
        }
        else
        {
            pageController.SetPageControllerState();
        }
        // Downloads are stopped before destroying the items whose images they target.
        foreach (Coroutine coroutine in _coroutines)
            StopCoroutine(coroutine);
        _coroutines.Clear();
        for (int i = ItemTrans.childCount - 1; i >= 0; i--)
            Destroy(ItemTrans.GetChild(i).gameObject);
        // Rebuilt from this page only, so the clear panel sees the series of the products
        // currently shown; a series shared by several products is stored once.
        series.Clear();
        foreach (ProductSummariesData product in data.Result.Products)
        {
            series[product.SeriesID] = product.SeriesName;
            brandName = product.BrandName;
            HotSellingItemNode item = Instantiate(ItemPrefab, ItemTrans).GetComponent<HotSellingItemNode>();
            item.NameText.text = product.Name;
            item.PriceText.text = string.Format("¥{0:F2}", product.DefaultFinallyPrice);
            // Products without a middle image keep the prefab's default image.
            if (!string.IsNullOrEmpty(product.MiddleImageURL))
                _coroutines.Add(StartCoroutine(PCController.pcController.downloadImageURLSetSprite(product.MiddleImageURL, null, item.image, product.ID.ToString(), true, 318, 318)));
            // Each foreach iteration has its own product variable, so every button acts on the
            // product of its own row.
            item.DetailBtn.onClick.AddListener(() =>
            {
                SingleDetailItem singleDetail = UIManger.Instance.OpenPanel<SingleDetailItem>();
                singleDetail.InitItemData(product.ID.ToString(), false);
                singleDetail.Open();
            });
            item.BuyBtn.onClick.AddListener(() =>
            {
                ShowLittleAppPanel showLittle = UIManger.Instance.OpenPanel<ShowLittleAppPanel>();
                // proID and buyNum must be set before Open, which sends them in the link request.
                showLittle.proID = product.ID;
                showLittle.buyNum = 1;
                showLittle.Open();
            });
        }
    }
}

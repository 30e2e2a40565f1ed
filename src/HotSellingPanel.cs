/*
 * Requests hot-sale product summaries page by page and rebuilds the card list from each reply.
 * Open requests page 1 and shows the loading mask. SummariesCallBack computes the page count, and
 * for page 1 registers a PageManager handler that stops pending image loads, records the page and
 * requests it, so every page reply flows back through the same callback. Each product becomes a
 * card whose image loads in a tracked coroutine and whose buttons open the detail or purchase
 * panel. Index decides whether a reply rebuilds the pager or only updates it.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Paged list of hot-sale products, pageSize items per page, with a single-item layout when a page
/// holds exactly one product.
/// </summary>
public class HotSellingPanel : UIView
{
    [Header("单间/多间模板预设")]
    public GameObject ItemPrefab;
    public GameObject ItemPrefabSingle;
    public Transform ItemTrans;

    /// <summary>
    /// Shown while a request is in flight and hidden by the next reply, whether it succeeds or
    /// fails.
    /// </summary>
    public GameObject LoadingMask;
    /// <summary>
    /// Handles of image-download coroutines, kept so a page change can stop just those loads.
    /// </summary>
    private List<Coroutine> _coroutines = new List<Coroutine>();
    public PageManager pageController;
    /// <summary>
    /// Current page, 1-based. Value 1 makes the next reply rebuild the pager; Close sets it to 0.
    /// </summary>
    private int Index;
    private int pageSize=4;
    private int pageCount;
    
    public override void Init()
    {
        base.Init();
    }

    public override void Open()
    {
        base.Open();
        Index = 1;
        GetProductsRequestData requestData = new GetProductsRequestData
        {
            CustomerID = ZFTools.GetCustomerID(),
            IsProductPortal = false,
            PurposeType = 1,
            PageIndex = 1,
            PageSize = pageSize,
            OrderByType = 2,
            isShowIn3D = false,
            IsOnlyPendingProductModelTest = false,
            IsDescending = true,
            IsHotSale = true,
        };
        LoadingMask.SetActive(true);      
        // getSendLogStr builds a new log payload for each request.
        PCController.pcController.personGetProductSummaries(requestData, "HotSelling", SummariesCallBack,getSendLogStr());
    }
    private string getSendLogStr()
    {
        // All six timestamps are read from DateTime.Now while the object is built, then Json.NET
        // serializes it into the string sent with the request.
        SendLogToServerRequest request = new SendLogToServerRequest
        {
            MethodName = "GetProductSummaries",
            CallerStartTime = System.DateTime.Now,
            StartTime = System.DateTime.Now,
            CheckOne = System.DateTime.Now,
            CheckTwo = System.DateTime.Now,
            CheckThree = System.DateTime.Now,
            EndTime = System.DateTime.Now
        };
        return JsonConvert.SerializeObject(request);
    }

    public void SummariesCallBack(bool isSuccess, ProductSummariesReponseData resultData)
    {
        // A reply can arrive after the panel was hidden or destroyed. Unity's overloaded == makes
        // a destroyed component compare equal to null, so such replies are dropped.
        if (!IsValid())
        {
            return;
        }
        // The mask is hidden even on failure. A failed or empty reply changes nothing else, so the
        // previous cards stay.
        LoadingMask?.SetActive(false);
        if (isSuccess)
        {
            if (resultData?.Result?.Products != null && resultData.Result.Products.Count > 0)
            {
                // Example: RecordCount 9 with pageSize 4 gives ceil(2.25) = 3 pages.
                pageCount = Mathf.CeilToInt(resultData.Result.RecordCount / (float)pageSize);
                // Only the reply for page 1 resets the pager and registers the page handler;
                // replies for other pages only refresh its state.
                if (Index==1)
                {
                    pageController.ResetPageControllerState();
                    pageController.RefreshPageState(pageCount, (int pageIndex) =>
                    {
                        // Stops the previous page's downloads before its cards are destroyed by
                        // ClearChildren in the coming reply.
                        StopAllLoadingCoroutines();
                        Index = pageIndex;
                        GetProductsRequestData requestData = CreateGetProductsRequestData(pageIndex);
                        // Turns the mask on only if it is off, since a request may already be in
                        // flight.
                        if (LoadingMask != null && !LoadingMask.activeSelf)
                        {
                            LoadingMask.SetActive(true);
                        }
                        PCController.pcController.personGetProductSummaries(requestData, "HotSelling", SummariesCallBack,getSendLogStr());
                    });
                }
                else
                    pageController.SetPageControllerState();
                // Destroy is deferred to the end of the frame, so old cards are still children
                // while the new ones are added.
                ClearChildren();
                foreach (var productData in resultData.Result.Products)
                {
                    // The single layout is used only when the page holds exactly one product, for
                    // example page 3 of RecordCount 9.
                    CreateProductItem(productData,resultData.Result.Products.Count==1);
                }                                     
            }
        }
    }

    private bool IsValid()
    {
        return this != null && gameObject != null && gameObject.activeInHierarchy;
    }

    private void StopAllLoadingCoroutines()
    {
        foreach (var coroutine in _coroutines)
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
        }
        _coroutines.Clear();
    }

    private GetProductsRequestData CreateGetProductsRequestData(int pageIndex)
    {
        return new GetProductsRequestData
        {
            CustomerID = ZFTools.GetCustomerID(),
            IsProductPortal = false,
            PurposeType = 1,
            PageIndex =pageIndex,
            PageSize = pageSize,
            OrderByType = 2,
            isShowIn3D = false,
            IsOnlyPendingProductModelTest = false,
            IsDescending = true,
            IsHotSale = true,
        };
    }

    private void CreateProductItem(ProductSummariesData productData,bool isSingle)
    {
        // A missing prefab or container skips this product without error.
        GameObject prefab = isSingle ? ItemPrefabSingle : ItemPrefab;
        if (prefab == null || ItemTrans == null)
        {
            return;
        }

        var item = Instantiate(prefab, ItemTrans).GetComponent<HotSellingItemNode>();
        if (item == null)
        {
            return;
        }

        item.NameText.text = productData.Name;
        // F2 gives two decimals; for example, 12.5 is shown as ¥12.50.
        item.PriceText.text = string.Format("¥{0:F2}", productData.DefaultFinallyPrice);     
        if (!string.IsNullOrEmpty(productData.MiddleImageURL) && IsParentValid())
        {
            // Size passed on to the download: 488 for the single layout, 318 for the multi-item
            // layout.
            Vector2 MinSize = isSingle? new Vector2(488,488) : new Vector2(318, 318);
            if (this != null && gameObject.activeSelf && gameObject.activeInHierarchy)
            {
                // The handle is recorded so StopAllLoadingCoroutines can cancel this load when the
                // page changes.
                _coroutines.Add(StartCoroutine(LoadTexture(productData.MiddleImageURL, MinSize, item.image, productData.ID.ToString())));
            }
        }

        // The lambdas capture this call's productData parameter, so each card's buttons act on
        // their own product.
        item.DetailBtn?.onClick.AddListener(() =>
        {
            SingleDetailItem singleDetail = UIManger.Instance.OpenPanel<SingleDetailItem>();
            if (singleDetail != null)
            {
                singleDetail.InitItemData(productData.ID.ToString(), true);
                singleDetail.Open();
            }
        });
        
        item.BuyBtn?.onClick.AddListener(() =>
        {
            ShowLittleAppPanel showLittle = UIManger.Instance.OpenPanel<ShowLittleAppPanel>();
            if (showLittle != null)
            {
                // The purchase panel always opens with a quantity of 1.
                showLittle.proID = productData.ID;
                showLittle.buyNum = 1;
                showLittle.Open();
            }
        });
    }

    private bool IsParentValid()
    {
        // Requires both this panel and its parent to be active in the hierarchy before a download
        // starts.
        return this != null &&
               gameObject != null &&
               gameObject.activeInHierarchy &&
               transform != null &&
               transform.parent != null &&
               transform.parent.gameObject.activeInHierarchy;
    }

    IEnumerator LoadTexture(string url, Vector2 MinSize, RawImage rawImage, string proID)
    {
        if (this == null || gameObject == null || !gameObject.activeSelf || !enabled)
        {
            yield return null; 
        }

        yield return PCController.pcController.downloadImageURLSetSprite(url, null, rawImage, proID, true, MinSize.x, MinSize.y, true, true);
        // Unloads assets that are no longer referenced after each image download, so this runs
        // once per card.
        Resources.UnloadUnusedAssets();

    }

    public void ClearChildren()
    {
        // Iterating children while calling Destroy works because destruction is deferred to the
        // end of the frame.
        foreach (Transform child in ItemTrans)
        {
            Destroy(child.gameObject);
        }
    }

    public override void Close()
    {
        // Stops every coroutine on this behaviour, tracked ones included, then drops the stale
        // handles.
        StopAllCoroutines();
        _coroutines.Clear();
        // Open sets Index back to 1 before the next request, so the first reply after reopening
        // rebuilds the pager.
        Index = 0;
        pageCount = 0;
        LoadingMask.SetActive(false);
        base.Close();
    }

} 

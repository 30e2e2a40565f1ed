/*
 * Shows a paged list of showcase solutions fetched from the server and builds one item node per
 * solution, with its name, prices and a thumbnail downloaded in the background. Toggles choose
 * which solution authority types to request, and ShowStore fills one shared request object that
 * the paging callback later reuses with a new page index. GetSolutionLayoutCallBack rebuilds the
 * list from each reply and rewires the pager on page 1. A mask and tip cover the list while a
 * request is pending, and FixedUpdate turns time spent under them into waiting alerts. Clicking a
 * node requests that solution's details and passes them, with its ID, to the details panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Newtonsoft.Json;
using System;


/// <summary>
/// Holds the references for one list entry: thumbnail, loading indicator shown until the thumbnail
/// arrives, click button and three texts.
/// </summary>
public class SolutionStoreItemNode : MonoBehaviour
{
    public RawImage image;
    public GameObject LoadingObj;
    public Button clickBtn;
    /// <summary>
    /// name receives the solution or factory solution name, DePrice shows FurnitureAmount and Price
    /// shows CorssedFurnitureAmount.
    /// </summary>
    public Text name, Price, DePrice;//称呼，家电，家装
}

public class SolutionStorePanel : UIView
{
    public GameObject showSingleProduct;
    public Button showSingleProductBtn;

    /// <summary>
    /// Starts at -1 until Open copies PCController.CurrentRangeType into it.
    /// </summary>
    int CurShowRangeType = -1;
    /// <summary>
    /// Filled by saveCurClientDataJson or reloaded in RefreshCurCustomer; SearchCallBack matches
    /// search results against its ID.
    /// </summary>
    private ClientsResponseData clientData
    {
        get;
        set;
    }
    /// <summary>
    /// Parses the stored JSON again on every read and returns null when nothing is stored.
    /// </summary>
    public MutilDeviceLoginReponseResultData D3UserData
    {
        get
        {
            var d3LoginInfo = ZFTools.GetLoginD3UserDataJsonStr();
            if (string.IsNullOrEmpty(d3LoginInfo))
                return null;
            return JsonConvert.DeserializeObject<MutilDeviceLoginReponseResultData>(d3LoginInfo);
        }
    }

    public Transform TogParent;
    public Toggle facHardTog, storeTog, FacTog;
    public Text facHardTogText, storeTogText, FacTogText;
    public Image facHardTogBG, storeTogBG, FacTogBG;
    public GameObject line1, line2;

    public GameObject facHardInfoGObj;
    public Button GetVIPBtn, selectCustomBtn, addCustomBtn;
    public Text customNameTxt;

    public Transform SolutionsParent;
    public GameObject SolutionPrefab;
    public Text recordTxt;
    public PageManager pageController;
    /// <summary>
    /// Index is the page last requested; 1 makes the callback rebuild the pager. pageCount is the
    /// record count divided by the page size of 15, rounded up.
    /// </summary>
    int Index, pageCount;
    public GameObject MaskBG;
    public Image tipImage;
    public override void Init()
    {
        base.Init();

        // Computed once here and captured by the toggle listeners. When the company ID equals
        // 1000, both the store and factory toggles request types 1 and 2; otherwise the store
        // toggle requests 2 and the factory toggle requests 1.
        bool isStandCompany = false;
        if (this.D3UserData != null)
        {
            isStandCompany = this.D3UserData.CompanyID == 1000;
        }

        showSingleProductBtn.onClick.AddListener(() =>
        {
            showSingleProductBtnClick();
        });

        // Fires when the toggle turns on and when it turns off; only turning on sends a request,
        // and turning off just restores the grey text and white background.
        storeTog.onValueChanged.AddListener((a) =>
        {
            if (storeTog.isOn)
            {
                int[] type = new int[] { 2 };
                if (isStandCompany)
                    type = new int[] { 1, 2 };
                ShowStore(type, false);
                storeTogText.color = Color.white;
                storeTogBG.color = ZFTools.ThemBlack;
            }
            else
            {
                storeTogText.color = new Color(0.3372549f, 0.3372549f, 0.3372549f);
                storeTogBG.color = Color.white;
            }
        });
        FacTog.onValueChanged.AddListener((a) =>
        {
            if (FacTog.isOn)
            {
                int[] type = new int[] { 1 };
                if (isStandCompany)
                    type = new int[] { 1, 2 };
                ShowStore(type, false);
                FacTogText.color = Color.white;
                FacTogBG.color = ZFTools.ThemBlack;
            }
            else
            {
                FacTogText.color = new Color(0.3372549f, 0.3372549f, 0.3372549f);
                FacTogBG.color = Color.white;
            }
        });
        // Requests type 2 with GetDisplayToFactory set. It places the info object 20 units right
        // of the toggle group's right edge: with TogParent at x 100 and width 300, the x becomes
        // 420.
        facHardTog.onValueChanged.AddListener((a) =>
        {
            if (facHardTog.isOn)
            {
                int[] type = new int[] { 2 };
                ShowStore(type, true);

                facHardTogText.color = Color.white;
                facHardTogBG.color = ZFTools.ThemBlack;
                facHardInfoGObj.SetActive(true);
                var facHardTrans = facHardInfoGObj.transform.GetComponent<RectTransform>();
                facHardTrans.anchoredPosition = new Vector2(TogParent.transform.GetComponent<RectTransform>().anchoredPosition.x + TogParent.transform.GetComponent<RectTransform>().sizeDelta.x + 20, facHardTrans.anchoredPosition.y);
            }
            else
            {
                facHardTogText.color = new Color(0.3372549f, 0.3372549f, 0.3372549f);
                facHardTogBG.color = Color.white;
                facHardInfoGObj.SetActive(false);
            }
        });
        // The info object, the hard toggle and line1 start hidden, so only the store and factory
        // toggles are offered.
        facHardInfoGObj.SetActive(false);
        facHardTog.gameObject.SetActive(false);
        line1.SetActive(false);
        GetVIPBtn.onClick.AddListener(() =>
        {
            // Lowercasing first lets "zh-Hans" match. That language opens the QR panel; any other
            // opens the pay order panel.
            if (CSencesController.curLanguageStr.ToLower() == "zh-hans")
            {
                UIManger.Instance.OpenPanel<ShowCyleLixQRPanel>().Open(MultilingualController.GetLocalizationStringByKey("喜云合作微信"), false);
            }
            else
            {
                PayOrderPanel.Instance.Open(null);
            }

        });
    }

    /// <summary>
    /// Switches the home panel to its single item tab, then runs the brand filter.
    /// </summary>
    private void showSingleProductBtnClick()
    {
        UIManger.Instance.OpenPanel<PersonHomePanel>().singleItemBtn.isOn = true;
        UIManger.Instance.OpenPanel<SingleProductFilter>().BrandBtnClick();
    }

    /// <summary>
    /// Thumbnail downloads started for the current page; a page change stops and clears them before
    /// the next request.
    /// </summary>
    List<Coroutine> _coroutines = new List<Coroutine>();
    /// <summary>
    /// Shows the chosen client's name and saves it as the current client.
    /// </summary>
    private void SelectCallBack(ClientsResponseData data)
    {
        customNameTxt.text = data.Name;
        saveCurClientDataJson(data);
    }

    public override void Open()
    {
        base.Open();
        if (this.D3UserData != null)
            this.FacTogText.text = this.D3UserData.CompanyName;
        // The VIP button is shown only to users who are not VIP.
        this.GetVIPBtn.gameObject.SetActive(!ZFTools.IsVip);
        if(PCController.CurrentRangeType != CurShowRangeType)
            CurShowRangeType = PCController.CurrentRangeType;
        // Setting false then true fires onValueChanged with true whether or not the toggle was
        // already on, so each Open sends a fresh store request.
        storeTog.isOn = false;
        storeTog.isOn = true;
        showSingleProduct.SetActive(true);
        ///Do-1712: UI-1 产品标签下 单品加载界面 隐藏公司过滤器
        TogParent.gameObject.SetActive(false);
    }

    public void RefreshCurCustomer()
    {

        // Reloads the saved client and searches the customer's clients by its name; the label is
        // set only if the reply contains the same ID.
        clientData = ZFTools.GetCurSelectClientDataJsonStr();
        if (clientData != null)
        {
            if (!string.IsNullOrEmpty(clientData.Name))
            {
                PCController.pcController.personalGetCustomerClients(
                ZFTools.GetCustomerID(), "SolutionStore", clientData.Name,
                SearchCallBack, 8, 1, string.Empty
            );
            }

        }
    }

    private void SearchCallBack(bool state, GetCustomerClientsData data)
    {
        // Unity reports a destroyed object as equal to null, so a reply arriving after the panel
        // is destroyed does nothing.
        if (this == null)
            return;
        if (data.IsOperationSuccess && ZFTools.IsCurrentScene(MainScenceType.HouseType))
        {
            if (data.Result.Items.Count > 0)
            {
                foreach (var item in data.Result.Items)
                {
                    if (item.ID == clientData.ID)
                    {
                        this.customNameTxt.text = clientData.Name;
                        return;
                    }
                }
            }
        }
    }

    void saveCurClientDataJson(ClientsResponseData data)
    {
        this.clientData = data;
        // Stamps the current customer ID on the client before it is saved.
        clientData.CustomerID = ZFTools.GetCustomerID();
        ZFTools.SetCurSelectClientDataJsonStr(this.clientData);
    }

    /// <summary>
    /// Shared by ShowStore and the paging callback, so a page change keeps the filters of the last
    /// ShowStore call.
    /// </summary>
    GetHouseLayoutSolutionsRequestData requestData = new GetHouseLayoutSolutionsRequestData();
    public void ShowStore(int[] type, bool GetDisplayToFactory)
    {
        requestData.GetDisplayToFactory = GetDisplayToFactory;
        requestData.IsListCustomerAllSolutions = false;
        requestData.IsOlnyCustomerFavorite = false;
        requestData.IsOrderByDescending = true;
        requestData.SolutionName = "";

        requestData.LoginCustomerID = ZFTools.GetCustomerID();


        requestData.SolutionAuthorityTypes = type;
        int[] status = { 3 }; //3:”PC同步”样板间
        requestData.Status = status;
        requestData.OrderBy = 8;
        requestData.PageSize = 15;
        // Each ShowStore starts again at page 1 and sets Index to 1, so the reply resets the
        // pager.
        requestData.PageIndex = 1;
        Index = 1;
        // The mask and tip stay visible until the request succeeds or the server refuses it. While
        // the tip is visible, FixedUpdate raises the slow-load alerts.
        MaskBG.SetActive(true);
        tipImage.gameObject.SetActive(true);

        PCController.pcController.personGetHouseLayoutSolutions(requestData, "STORE", GetSolutionLayoutCallBack);
    }

    /// <summary>
    /// 初始化套图集合
    /// </summary>
    private void GetSolutionLayoutCallBack(bool state, GetHouseLayoutSolutionResponseResultData data)
    {
        // Replies are ignored when the panel is destroyed or inactive, or when the scene is no
        // longer HouseType.
        if (this == null || gameObject == null || !gameObject.activeSelf)
            return;
        if (!ZFTools.IsCurrentScene(MainScenceType.HouseType))
            return;
        if (data.IsOperationSuccess)
        {
            if (tipImage != null && tipImage.gameObject != null && MaskBG != null)
            {
                MaskBG.GetComponent<UiappearAnmiEvent>().CloseWithAnmi();
                tipImage.gameObject.SetActive(false);
            }
            if (data.Result == null)
            {
                recordTxt.text = MultilingualController.GetLocalizationStringByKey("没有加载到数据");
                return;
            }
            // The "no data" text is cleared when there are records and shown when the count is
            // zero.
            recordTxt.text = data.Result.RecordCount > 0 ? "" : MultilingualController.GetLocalizationStringByKey("没有加载到数据");

            // 31 records give 31 / 15 = 2.07, so 3 pages; 0 records give 0 pages.
            pageCount = Mathf.CeilToInt(data.Result.RecordCount / 15f);
            // Only a page-1 reply rebuilds the pager and its callback; replies for later pages
            // just refresh its state.
            if (Index == 1)
            {
                pageController.ResetPageControllerState();
                pageController.RefreshPageState(pageCount, (n) =>
                {
                    requestData.PageIndex = n;
                    // Choosing page 1 again sets Index back to 1, so that reply also resets the
                    // pager.
                    Index = n;
                    foreach (var item in _coroutines)
                    {
                        StopCoroutine(item);
                    }
                    _coroutines.Clear();
                    MaskBG.SetActive(true);
                    tipImage.gameObject.SetActive(true);
                    PCController.pcController.personGetHouseLayoutSolutions(requestData, "STORE",
                        GetSolutionLayoutCallBack);

                });
            }
            else
            {
                pageController.SetPageControllerState();
            }
            ///destory Last
            for (int i = SolutionsParent.childCount - 1; i >= 0; i--)
            {
                // Walks backwards because DestroyImmediate removes children at once and shifts
                // later indices. Only active children are destroyed, so an inactive child under
                // the parent survives.
                if (SolutionsParent.transform.GetChild(i) != null && SolutionsParent.transform.GetChild(i).gameObject.activeSelf)
                    GameObject.DestroyImmediate(SolutionsParent.transform.GetChild(i).gameObject);
            }
            // Stops downloads still writing into the nodes just destroyed.
            StopAllCoroutines();
            foreach (var solution in data.Result.Solutions)
            {
                var node = Instantiate(SolutionPrefab, SolutionsParent).transform.GetComponent<SolutionStoreItemNode>();
                // With the hard toggle on, the factory solution name is shown instead of the
                // solution name.
                if (facHardTog.isOn)
                    node.name.text = solution.FactorySolutionName;///硬装方案的名称
                else
                    node.name.text = solution.SolutionName;

                /// 加载套图库下载图片,切换至其他页面,其他页面加载完毕后, 会关闭套图库,将会出现关闭后colme值未能回归,使滑动框无法滑动问题
                if (!string.IsNullOrEmpty(solution.SmallImageFullName) && this != null && gameObject != null && gameObject.activeInHierarchy && gameObject.transform.parent != null && gameObject.transform.parent.gameObject != null && gameObject.transform.parent.gameObject.activeInHierarchy && ZFTools.IsCurrentScene(MainScenceType.HouseType))
                    _coroutines.Add(StartCoroutine(SolutionStorePanelLoadTexture(solution.SmallImageFullName, node.image, node.LoadingObj, solution.SolutionID.ToString())));
                // Both prices start blank and show only a non-null, nonzero amount; a
                // FurnitureAmount of 12800 shows as "¥ 12800".
                node.DePrice.text = "";
                node.Price.text = "";
                if (solution.FurnitureAmount !=null)
                {
                    if(solution.FurnitureAmount.Value!=0.00)
                    {
                        node.DePrice.text ="¥ " + (solution.FurnitureAmount.Value).ToString();
                    }
                }
                if(solution.CorssedFurnitureAmount != null)
                {
                    if (solution.CorssedFurnitureAmount.Value != 0.00)
                    {
                        node.Price.text = "¥ " + (solution.CorssedFurnitureAmount.Value).ToString();
                    }
                }
                node.Price.gameObject.SetActive(true);
                // Each click requests details and opens the details panel at once, without waiting
                // for the reply; each listener keeps its own solution from this loop pass.
                node.clickBtn.onClick.AddListener(() =>
                {
                    PCController.pcController.personGetHouseLayoutSolutionDetails(
                        ZFTools.GetCustomerID(),
                        solution.SolutionGUID,
                        (n, detail) => { id = solution.SolutionID; GetSolutionLayoutDetailCallBack(n, detail); }
                    );

                    UIManger.Instance.OpenPanel<ViewSolutionsDetailsPanel>().Open();
                    // id is read by GetSolutionLayoutDetailCallBack and passed to Initialize with
                    // the returned details; each reply sets it to its own solution's ID first.
                    id = solution.SolutionID;
                }
                   );
            }
        }
        else if (state)
        {
            // The server answered unsuccessfully: the mask and tip close and its error is shown. A
            // failed request keeps them, and FixedUpdate's alerts ask to check the network.
            MaskBG.GetComponent<UiappearAnmiEvent>().CloseWithAnmi();
            // Closing the tip makes FixedUpdate reset its alert count.
            tipImage.gameObject.SetActive(false);
            AlertGlobalTipPanel.Instance.ShowTipsMessgae(data.ErrorMessage, 3f);
        }
    }
    /// <summary>
    /// The solution ID passed to the details panel along with the returned details.
    /// </summary>
    private int id;
    /// <summary>
    /// 查看样板间方案
    /// </summary>
    private void GetSolutionLayoutDetailCallBack(bool state, GetHouseLayoutSolutionDetailReponseResultData data)
    {
        if (ZFTools.IsCurrentScene(MainScenceType.HouseType))
        {
            if (data.IsOperationSuccess)
            {
                // A successful reply without a result shows an alert and closes the loading panel
                // before returning.
                if (data.Result == null)
                {
                    AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("没有正确加载到样板间"), 2f);
                    ZFTools.CloseLoadingPanel();
                    return;
                }
                // Initialize gets the ID saved for this reply.
                if(UIManger.Instance.OpenPanel<ViewSolutionsDetailsPanel>() != null)
                    UIManger.Instance.OpenPanel<ViewSolutionsDetailsPanel>().Initialize(data.Result, id, false,  false, false);
            }
            else
            {
                AlertGlobalTipPanel.Instance.ShowTipsMessgae(data.ErrorMessage, 3f);
            }
        }
        // Reached on every path except an empty result, including a scene change, so the loading
        // panel is closed either way.
        ZFTools.CloseLoadingPanel();
    }

    private IEnumerator SolutionStorePanelLoadTexture(string url, RawImage rawImage, GameObject LoadingObj, string solutionID)
    {
        // Waits for the download to fill rawImage at 315 by 195, then hides the loading indicator
        // and unloads unused assets.
        yield return PCController.pcController.downloadImageURLSetSprite(url, null, rawImage, solutionID, true, 315, 195);
        if (LoadingObj != null)
        {
            LoadingObj.SetActive(false);
        }
        Resources.UnloadUnusedAssets();
    }

    public override void Close()
    {
        // Hides the mask and tip so FixedUpdate stops raising alerts once the panel is closed.
        if (tipImage != null && tipImage.gameObject != null && MaskBG != null)
        {
            MaskBG.GetComponent<UiappearAnmiEvent>().CloseWithAnmi();
            tipImage.gameObject.SetActive(false);
        }
        base.Close();
        // Turns the factory toggle off; Open later turns the store toggle on.
        FacTog.isOn = false;
        StopAllCoroutines();
        // Index and pageCount go back to 0 until the next ShowStore.
        Index = 0;
        pageCount = 0;
    }

    /// <summary>
    /// Counts the 10-second intervals spent with the tip visible.
    /// </summary>
    public int alertCount;
    float passedTime;
    /// <summary>
    /// Time.deltaTime here is the fixed step. Every 10 seconds with the tip visible adds one to the
    /// count: alerts one to five say loading is in progress, and from the sixth, at about 60
    /// seconds, they ask to check the network.
    /// </summary>
    private void FixedUpdate()
    {
        if (tipImage.gameObject.activeSelf)
        {
            passedTime += Time.deltaTime;
            if (passedTime > 10f)
            {
                alertCount += 1;
                passedTime = 0;
                ///测试弹出提示.
                if (AlertGlobalTipPanel.Instance != null)
                {
                    if(alertCount >= 6)
                        AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("当前您的网络连接质量不佳,请检测网络状况..."), 2.5f);
                    else 
                        AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("资源加载中,请耐心等待..."), 2.5f);

                }
            }
        }
        else
        {
            // Hiding the tip resets the alert count and the elapsed time, so the next slow load
            // starts again with the waiting message, 10 seconds after it begins.
            if (alertCount > 0)
            {
                alertCount = 0;
            }
            passedTime = 0;
        }
    }
}

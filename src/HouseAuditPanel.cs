/*
 * Lists house layout solutions under audit, 15 per page, filtered by the text in mKeyInput. Open
 * and the search button both request page 1. GetSolutionLayoutCallBack rebuilds the pager for page
 * 1, replaces the solution cards and starts thumbnail downloads; the page handler it registers
 * requests later pages through the same callback. Clicking a card opens ViewSolutionsDetailsPanel
 * and requests that solution's details, which GetSolutionLayoutDetailCallBack passes to the panel
 * along with id. Replies are ignored once this panel is inactive or the HouseType scene is no
 * longer current.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;


public class HouseAuditPanel : UIView
{
    public PageManager pageController;
    /// <summary>
    /// Current page, 1-based. Value 1 makes the next reply rebuild the pager.
    /// </summary>
    int curIndex = 0;
    int pageCount = 0;

    public GameObject MaskBG;       //点击下方筛选按钮呼出的半透明遮罩
    public Image tipImage;          //查询/加载中的按钮
    public Button backBtn;
    public Button searchBtn;
    public InputField mKeyInput;

    public Transform SolutionsParent;
    public GameObject SolutionPrefab;
    List<Coroutine> _coroutines = new List<Coroutine>();
    GetHouseLayoutSolutionsRequestData requestData = new GetHouseLayoutSolutionsRequestData();

    ClientsResponseData clientData { get; set; } = null;

    /// <summary>
    /// Deserializes the stored login JSON on every read and returns null when nothing is stored.
    /// </summary>
    public MutilDeviceLoginReponseResultData D3UserData
    {
        get
        {
            string data = ZFTools.GetLoginD3UserDataJsonStr();
            if (string.IsNullOrEmpty(data))
                return null;
            return JsonConvert.DeserializeObject<MutilDeviceLoginReponseResultData>(data);
        }
    }
    /// <summary>
    /// Solution ID of the last clicked item; each detail reply sets its own before reading it.
    /// </summary>
    int id;

    public override void Init()
    {
        base.Init();
        searchBtn.onClick.AddListener(() =>
        {
            // Search restarts at page 1, so the reply rebuilds the pager for the new keyword.
            curIndex = 1;
            PCController.pcController.personGetHouseAuditing(mKeyInput.text, curIndex, 15, GetSolutionLayoutCallBack);
        });
        backBtn.onClick.AddListener(() =>
        {
            Close();
        });
    }

    public override void Open()
    {
        base.Open();
        curIndex = 1;
        PCController.pcController.personGetHouseAuditing(mKeyInput.text, curIndex, 15, GetSolutionLayoutCallBack);
    }
    private void GetSolutionLayoutCallBack(bool state, GetHouseLayoutSolutionResponseResultData data)
    {
        // Drops replies that arrive after the panel was destroyed or deactivated.
        if (this == null || gameObject == null || !gameObject.activeSelf)
            return;
        if (!ZFTools.IsCurrentScene(MainScenceType.HouseType))
            return;
        if (data.IsOperationSuccess)
        {
            // Closes the mask with its animation and hides the loading indicator, but only when
            // all three references are set.
            if (tipImage != null && tipImage.gameObject != null && MaskBG != null)
            {
                MaskBG.GetComponent<UiappearAnmiEvent>().CloseWithAnmi();
                tipImage.gameObject.SetActive(false);
            }
            if (data.Result == null) return;
            // For example, RecordCount 31 gives ceil(2.07) = 3 pages.
            pageCount = Mathf.CeilToInt((float)data.Result.RecordCount / 15);

            if (curIndex == 1)
            {
                pageController.ResetPageControllerState();
                pageController.RefreshPageState(pageCount, (int n) =>
                {
                    requestData.PageIndex = n;
                    curIndex = n;

                    // Stops the current page's thumbnail loads before requesting the next page.
                    foreach (var item in _coroutines)
                    {
                        StopCoroutine(item);
                    }

                    _coroutines.Clear();
                    // The mask and indicator are shown until the reply for the new page closes
                    // them.
                    MaskBG.SetActive(true);
                    tipImage.gameObject.SetActive(true);
                    PCController.pcController.personGetHouseAuditing(mKeyInput.text, curIndex, 15, GetSolutionLayoutCallBack);
                });
            }
            else
            {
                pageController.SetPageControllerState();
            }

            // Runs backwards because DestroyImmediate removes a child at once and shifts later
            // indices; only active children are destroyed.
            for (int i = SolutionsParent.childCount - 1; i >= 0; i--)
            if (SolutionsParent.transform.GetChild(i) != null && SolutionsParent.transform.GetChild(i).gameObject.activeSelf)
                    DestroyImmediate(SolutionsParent.transform.GetChild(i).gameObject);
            // Stops any thumbnail loads still running before the new page starts its own.
            StopAllCoroutines();
            foreach (var item in data.Result.Solutions)
            {
                SolutionStoreItemNode SolutionStoreItem = Instantiate(SolutionPrefab, SolutionsParent).transform.GetComponent<SolutionStoreItemNode>();
                SolutionStoreItem.name.text = item.SolutionName;

                if (!string.IsNullOrEmpty(item.SmallImageFullName) && this != null && gameObject != null && gameObject.activeSelf)
                {
                    _coroutines.Add(StartCoroutine(HouseAuditPanelLoadTexture(item.SmallImageFullName, item.SolutionID, SolutionStoreItem.image, SolutionStoreItem.LoadingObj)));
                }

                // Both price labels start empty and are filled only for a non-null, non-zero
                // amount; for example, FurnitureAmount 0 leaves DePrice blank.
                SolutionStoreItem.DePrice.text = "";
                SolutionStoreItem.Price.text = "";
                if (item.FurnitureAmount.HasValue)
                {
                    if (item.FurnitureAmount.Value != 0)
                        SolutionStoreItem.DePrice.text = "¥ " + item.FurnitureAmount.Value.ToString();
                }
                if (item.CorssedFurnitureAmount.HasValue)
                {
                    if (item.CorssedFurnitureAmount.Value != 0)
                        SolutionStoreItem.Price.text = "¥ " + item.CorssedFurnitureAmount.Value.ToString();

                }
                SolutionStoreItem.Price.gameObject.SetActive(true);
                // The foreach variable is fresh on each iteration, so each button's lambda refers
                // to its own solution.
                SolutionStoreItem.clickBtn.onClick.AddListener(() =>
                {
                    UIManger.Instance.OpenPanel<ViewSolutionsDetailsPanel>().Open();
                    PCController.pcController.personGetHouseLayoutSolutionDetails(ZFTools.GetCustomerID(), item.SolutionGUID, (n, detail) => { id = item.SolutionID; GetSolutionLayoutDetailCallBack(n, detail); });
                    // id is set after the request call, and again by the reply, so each reply gets its own solution's ID.
                    id = item.SolutionID;
                });
            }
        }
    }
    private void GetSolutionLayoutDetailCallBack(bool state, GetHouseLayoutSolutionDetailReponseResultData data)
    {
        // The reply is applied only in the HouseType scene, but the loading panel is closed at the
        // end in every case.
        if (ZFTools.IsCurrentScene(MainScenceType.HouseType))
        {
            if (data.IsOperationSuccess)
            {
                if (data.Result == null)
                {
                    AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("没有正确加载到样板间"), 2f);
                    ZFTools.CloseLoadingPanel();
                    return;
                }
                if (UIManger.Instance.OpenPanel<ViewSolutionsDetailsPanel>() != null)
                {
                    UIManger.Instance.OpenPanel<ViewSolutionsDetailsPanel>().Initialize(data.Result, id, false, false, true);
                }
            }
            else
                AlertGlobalTipPanel.Instance.ShowTipsMessgae(data.ErrorMessage, 3f);
        }

        ZFTools.CloseLoadingPanel();
    }
    IEnumerator HouseAuditPanelLoadTexture(string url, int solutionID, RawImage rawImage, GameObject LoadingObj)
    {
        // Downloads the thumbnail at 315 x 195 and hides the card's loading overlay once the
        // download coroutine has finished.
        yield return PCController.pcController.downloadImageURLSetSprite(url, null, rawImage, solutionID.ToString(), true, 315, 195, false, true);
        if (LoadingObj != null)
        {
            LoadingObj.SetActive(false);
        }
        Resources.UnloadUnusedAssets();
    }

    public override void Close()
    {
        // An active panel closes through the PanelMoveXEvent animation; coroutines are stopped and
        // base.Close runs here only when the panel is already inactive.
        if (gameObject.activeSelf)
        {
            transform.GetComponent<PanelMoveXEvent>().CloseWithAnmi();
        }
        else
        {
            StopAllCoroutines();
            base.Close();
        }
    }
}

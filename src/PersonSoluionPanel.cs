/*
 * A Unity panel that lists the logged-in customer's house layout solutions, ten per page, in a
 * reused pool of prefab slots. A search, OnEnable or a page change calls GetHouseSolution, which
 * stops pending thumbnail downloads, resets every slot to a placeholder and asks PCController for
 * one page. The reply stores the record count through ZFTools, fills the slots in
 * RefreshHouseLayout and, for page 1, rebuilds the page controller, whose page callback calls
 * GetHouseSolution again. A click on a slot passes checks on range type and provider version, then
 * requests details, and id carries the chosen solution into GetCallBack. Selection toggles collect
 * slot indices in solutionIndex, which ClickDelete turns into delete requests before reloading
 * page 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PersonSoluionPanel : MonoBehaviour
{
    /// <summary>
    /// Slot pool reused across pages; CreateSolutionPool only adds to it, and slot i shows
    /// houseLayoutMutiDataItems[i] of the current page.
    /// </summary>
    private List<SolutionButtonNode> solutionButonPool = new List<SolutionButtonNode>();
    /// <summary>
    /// Slot indices, and so positions in houseLayoutMutiDataItems, whose selection toggle is on;
    /// SelectCallBack fills it and ClickDelete consumes and clears it.
    /// </summary>
    private List<int> solutionIndex = new List<int>();
    /// <summary>
    /// 点击方案时记录的方案ID
    /// </summary>
    private int id = 0;

    public GameObject loadingObj;
    public GameObject noRecord;
    public GameObject solutionPrefab;
    public Transform solutionParent;
    public InputField mInput;
    public Button NewSolutionBtn;
    public Button SearchBtn;
    public Sprite PicLoad;

    public PageManager pageController;

    [HideInInspector]
    public bool IsFirstLoad = true;

    /// <summary>
    /// Handles of the thumbnail coroutines started by RefreshHouseLayout, kept so a reload can stop
    /// them.
    /// </summary>
    List<Coroutine> _coroutines = new List<Coroutine>();

    /// <summary>
    /// 获取到的方案列表
    /// </summary>
    private List<GetHouseLayoutMutiData> houseLayoutMutiDataItems { get; set; }

    private void Awake()
    {
        // Ten slots match the PageSize of 10 in ShowSolutionLayout.
        CreateSolutionPool(10);

        // Ending an edit reloads page 1 even with empty text, while the search button below
        // ignores empty text.
        mInput.onEndEdit.AddListener((string n) =>
        {
            GetHouseSolution(mInput.text, 1);
        });

        SearchBtn.onClick.AddListener(() =>
        {
            if (!string.IsNullOrEmpty(mInput.text))
            {
                GetHouseSolution(mInput.text, 1);
            }
        });

        NewSolutionBtn.onClick.AddListener(() =>
        {
            UIManger.Instance.OpenPanel<PersonHomePanel>().designBtn.isOn = true;
        });
    }

    private Vector2 SolutionSize = new Vector2(314.77f, 224.64f);


    /// <summary>
    /// Loads only until the first list is shown, because RefreshHouseLayout clears IsFirstLoad;
    /// after that, re-enabling keeps the last list and RefreshCurrentPage reloads it.
    /// </summary>
    void OnEnable()
    {
        if (IsFirstLoad)
        {
            GetHouseSolution(mInput.text, 1);
        }
    }

    /// <summary>
    /// 获取解决方案
    /// </summary>
    public void GetHouseSolution(string key, int index)
    {
        // The getter builds a new request object on each read, so setting name and page here
        // touches no other request.
        var request = ShowSolutionLayout;

        request.SolutionName = key;
        request.PageIndex = index;

        // Rebuilds the default ten slots when the pool is empty.
        if (solutionButonPool.Count == 0)
        {
            CreateSolutionPool(10);
        }

        // Thumbnail downloads of the previous list are stopped first, so they can't write into the
        // slots reset below.
        foreach (Coroutine c in _coroutines)
        {
            StopCoroutine(c);
        }
        _coroutines.Clear();
        // Every slot shows the placeholder sprite and spinner and loses its texts while the
        // request is pending.
        foreach (var item in solutionButonPool)
        {
            item.ImageShow.sprite = PicLoad;
            item.Loading.SetActive(true);
            item.nameText.text = null;
            item.timerText.text = null;
        }
        loadingObj.gameObject.SetActive(true);

        PCController.pcController.personGetHouseLayoutSolutions(request, "PERSON", (bool n, GetHouseLayoutSolutionResponseResultData data) =>
        {
            // The reply can arrive after the panel is destroyed; Unity's overloaded == makes this
            // check true for a destroyed object.
            if (this == null || this.gameObject == null) { return; }
            loadingObj.gameObject.SetActive(false);
            // n is the transport result and IsOperationSuccess the server result; if either fails,
            // the retry alert below runs.
            if (n && data.IsOperationSuccess)
            {
                // When the panel is hidden, only the record count is stored and the slots are left
                // alone.
                if (this.gameObject.activeSelf)
                {
                    if (data.Result == null || data.Result.Solutions == null || data.Result.Solutions.Count == 0 || data.Result.RecordCount == 0)
                    {
                        // A count of 0 adds no slots but still hides every existing one.
                        CreateSolutionPool(0);

                        noRecord.GetComponent<Image>().sprite = MultilingualController.GetLocalizationSpriteByKey("none_tip");
                        noRecord.gameObject.SetActive(true);

                        pageController.RefreshPageState(0);
                        ZFTools.setSolutionNum(0);
                    }
                    else
                    {
                        ZFTools.setSolutionNum(data.Result.RecordCount);
                        noRecord.gameObject.SetActive(false);
                        RefreshHouseLayout(data.Result.Solutions);

                        // Only page-1 requests rebuild the pager, with ceil(RecordCount / 10)
                        // pages; for example, 23 records give 2.3, rounded up to 3 pages. Later
                        // pages are requested from its callback and call only
                        // SetPageControllerState, so the pager is not reset to page 1.
                        if (index == 1)
                        {
                            pageController.ResetPageControllerState();
                            pageController.RefreshPageState(Mathf.CeilToInt(data.Result.RecordCount / 10f), (page) =>
                            {
                                if (this == null || this.gameObject == null) { return; }
                                if (!this.gameObject.activeSelf) { return; }

                                foreach (Coroutine c in _coroutines)
                                {
                                    StopCoroutine(c);
                                }
                                _coroutines.Clear();

                                // Uses the field's current text, so text typed but not submitted
                                // changes what later pages search for.
                                GetHouseSolution(mInput.text, page);
                            });
                        }
                        else
                        {
                            pageController.SetPageControllerState();
                        }
                    }
                }
                else
                {
                    if (data.Result == null || data.Result.RecordCount == 0)
                    {
                        ZFTools.setSolutionNum(0);
                    }
                    else
                    {
                        ZFTools.setSolutionNum(data.Result.RecordCount);
                    }

                    return;
                }
            }
            else
            {
                // The alert is shown only when a customer ID is set; a true answer reloads page 1.
                if (ZFTools.GetCustomerID() != 0)
                {
                    GlobalAlterPanel.Instance.Open(MultilingualController.GetLocalizationStringByKey("别紧张，试试刷新一下页面~"), MultilingualController.GetLocalizationStringByKey("取消"), MultilingualController.GetLocalizationStringByKey("刷新"), MultilingualController.GetLocalizationStringByKey("竟然刷新失败了"), (reload) =>
                    {
                        if (reload)
                        {
                            GetHouseSolution(mInput.text, 1);
                        }
                    });
                }
            }
        });
    }

    /// <summary>
    /// Reloads the page the pager is on; before the first list is shown it does nothing, since
    /// OnEnable loads then.
    /// </summary>
    public void RefreshCurrentPage()
    {
        if (!IsFirstLoad)
        {
            GetHouseSolution(mInput.text, pageController.CurrentIndex);
        }
    }

    /// <summary>
    /// 初始化方案的空间
    /// </summary>
    /// <param name="count">The count.</param>
    private bool CreateSolutionPool(int count)
    {
        if (solutionPrefab == null) { return false; }

        if (solutionButonPool == null)
        {
            solutionButonPool = new List<SolutionButtonNode>();
        }

        for (int i = solutionButonPool.Count; i < count; i++)
        {
            var item = Instantiate(solutionPrefab);
            item.name = (i + 1).ToString();
            var trans = item.transform;
            // The world position is kept on parenting, then rotation and scale are reset to local
            // identity.
            trans.SetParent(solutionParent, true);
            trans.localEulerAngles = Vector3.zero;
            trans.localScale = Vector3.one;

            SolutionButtonNode itemNode = item.GetComponent<SolutionButtonNode>();
            // The node component is added when the prefab lacks one.
            if (itemNode == null)
            {
                itemNode = item.AddComponent<SolutionButtonNode>();
            }
            itemNode.index = i;
            itemNode.item = item;
            solutionButonPool.Add(itemNode);
        }

        for (int i = 0; i < solutionButonPool.Count; i++)
        {
            if (solutionButonPool[i].item != null)
            {
                solutionButonPool[i].item.SetActive(false);
            }
        }

        return true;
    }

    /// <summary>
    /// 刷新房源列表
    /// </summary>
    private void RefreshHouseLayout(List<GetHouseLayoutMutiData> data)
    {
        if (IsFirstLoad)
        {
            IsFirstLoad = false;
        }

        // Outside the HouseType scene, the stored list and the slots keep their earlier state.
        if (ZFTools.IsCurrentScene(MainScenceType.HouseType))
        {
            houseLayoutMutiDataItems = data;

            // CreateSolutionPool hides every slot first, so only the first data.Count slots end up
            // visible.
            if (CreateSolutionPool(data.Count))
            {
                bool _isDemo = false;
                /// 不是vip  不是业主
                _isDemo = !ZFTools.IsVip && ZFTools.PersonIdentity != CustomerIdentity.YeZhu;

                for (int i = 0; i < data.Count; i++)
                {
                    if (solutionButonPool[i] == null) { continue; }

                    solutionButonPool[i].item.SetActive(true);

                    // UpdatedOn is shown when set, otherwise CreatedOn.
                    if (!string.IsNullOrEmpty(data[i].UpdatedOn))
                    {
                        solutionButonPool[i].timerText.text = data[i].UpdatedOn;
                    }
                    else
                    {
                        solutionButonPool[i].timerText.text = data[i].CreatedOn;
                    }

                    if (_isDemo)
                    {
                        int remained = data[i].TimeRemaining;
                        solutionButonPool[i].TimeRemaingObj.SetActive(true);
                        // A positive count shows the days, with the number first for "en" and
                        // between two localized strings otherwise; zero or less shows the expired
                        // text.
                        if (remained > 0)
                        {
                            if (CSencesController.curLanguageStr == "en")
                            {
                                solutionButonPool[i].TimeRemaingText.text = remained.ToString() + MultilingualController.GetLocalizationStringByKey("体验余");
                            }
                            else
                            {
                                solutionButonPool[i].TimeRemaingText.text = MultilingualController.GetLocalizationStringByKey("体验余") + remained.ToString() + MultilingualController.GetLocalizationStringByKey("天");
                            }
                        }
                        else
                        {
                            solutionButonPool[i].TimeRemaingText.text = MultilingualController.GetLocalizationStringByKey("体验已过期");
                        }
                    }
                    else
                    {
                        solutionButonPool[i].TimeRemaingObj.SetActive(false);
                    }

                    solutionButonPool[i].nameText.text = data[i].SolutionName;
                    // Range type 0 picks one label key, and any other value picks the other.
                    solutionButonPool[i].rangeText.text = data[i].SolutionRangeType == 0 ? MultilingualController.GetLocalizationStringByKey(" 办 公") : MultilingualController.GetLocalizationStringByKey(" 民 用");

                    if (!string.IsNullOrEmpty(data[i].SmallImageFullName))
                    {
                        // StartCoroutine needs an active object; when this check fails, the slot
                        // keeps its placeholder and spinner.
                        if (this != null && this.gameObject != null && this.gameObject.activeSelf && this.gameObject.activeInHierarchy)
                        {
                            _coroutines.Add(StartCoroutine(GetSprite(data[i].SmallImageFullName, solutionButonPool[i].ImageShow, solutionButonPool[i].Loading, data[i].SolutionID.ToString())));
                        }
                    }
                    else
                    {
                        solutionButonPool[i].ImageShow.sprite = null;
                        solutionButonPool[i].Loading.SetActive(false);
                    }

                    // Removing before adding leaves each reused slot with one subscription per
                    // handler; otherwise each reload would add another, and one click would fire
                    // several times.
                    solutionButonPool[i].CallBack -= new Action<int>(ClickSolution);
                    solutionButonPool[i].SelectCallBack -= new Action<int, bool>(SelectCallBack);
                    solutionButonPool[i].CallBack += new Action<int>(ClickSolution);
                    solutionButonPool[i].SelectCallBack += new Action<int, bool>(SelectCallBack);
                }
            }
        }
    }

    /// <summary>
    /// 点击某一个解决方案
    /// </summary>
    /// <param name="index">The index.</param>
    private void ClickSolution(int index)
    {
        // index is the slot index into the current page's list. A range type that differs from the
        // current one opens an alert whose confirmation leads to CallBack.
        if (houseLayoutMutiDataItems[index].SolutionRangeType != PCController.CurrentRangeType)
        {
            GlobalAlterPanel.Instance.Open(MultilingualController.GetLocalizationStringByKey("选择的类型不匹配，无法操作，如果查看请切换类型"), MultilingualController.GetLocalizationStringByKey("取消"), MultilingualController.GetLocalizationStringByKey("确定"), "", new Action<bool>(CallBack));
            return;
        }

        // Solutions with ProviderVersion 2 get only a message alert whose answer is ignored.
        if (houseLayoutMutiDataItems[index].ProviderVersion ==2)
        {
            GlobalAlterPanel.Instance.Open(MultilingualController.GetLocalizationStringByKey("电脑端暂时不支持查看精准量房方案，请使用iPad进行查看"), "", MultilingualController.GetLocalizationStringByKey("确定"), "", (bool a) =>
            {

            });
            return;
        }
        // The details panel opens before the request, and GetCallBack fills it when the reply
        // arrives.
        UIManger.Instance.OpenPanel<ViewSolutionsDetailsPanel>().Open();
        var solution = houseLayoutMutiDataItems[index];
        PCController.pcController.personGetHouseLayoutSolutionDetails(ZFTools.GetCustomerID(), houseLayoutMutiDataItems[index].SolutionGUID, (n, detail) => { id = solution.SolutionID; GetCallBack(n, detail); });

        // The ID is kept so GetCallBack can pass it to the details panel once the asynchronous
        // reply comes back; each reply sets it to its own solution's ID first.
        id = houseLayoutMutiDataItems[index].SolutionID;
    }


    /// <summary>
    /// A true answer closes this panel and opens the home panel at its basic view; false does
    /// nothing.
    /// </summary>
    private void CallBack(bool state)
    {
        if (state)
        {
            Close();

            var homePanel = UIManger.Instance.OpenPanel<PersonHomePanel>();
            homePanel.Open();
            homePanel.ClickBaic();
        }
    }

    private void Close()
    {
        gameObject.SetActive(false);
        loadingObj.gameObject.SetActive(false);
        // This stops the thumbnail coroutines too; _coroutines keeps their handles until the next
        // GetHouseSolution clears it.
        StopAllCoroutines();
    }

    /// <summary>
    /// The branch depends on data.IsOperationSuccess; an exception from Initialize is shown as a
    /// tip and reported with the house ID and GUID when the result is present.
    /// </summary>
    private void GetCallBack(bool state, GetHouseLayoutSolutionDetailReponseResultData data)
    {
        if (data.IsOperationSuccess)
        {
            if (data.Result == null)
            {
                AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("没有正确加载到样板间"));
                return;
            }
            try
            {
                if (UIManger.Instance.OpenPanel<ViewSolutionsDetailsPanel>() != null)
                {
                    UIManger.Instance.OpenPanel<ViewSolutionsDetailsPanel>().Initialize(data.Result, id, true, false, false);
                }
            }
            catch (Exception e)
            {
                AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("没有正确加载到样板间"));
                string errorStr = "个人方案列表点击进入方案详情 : " + e.Message;
                if (data != null && data.Result != null)
                {
                    errorStr = errorStr + " houseID : " + data.Result.ID.ToString() + " houseGUID : " + data.Result.GUID;
                }
                PCExampleClass example = new PCExampleClass();
                example.UploadAppDiagnosisForError(errorStr);
                return;
            }

        }
        else
        {
            AlertGlobalTipPanel.Instance.ShowTipsMessgae(data.ErrorMessage);
        }
        ZFTools.CloseLoadingPanel();
    }

    private bool selectionState;
    /// <summary>
    /// The setter does nothing when the value is unchanged; otherwise it pushes the state to every
    /// slot in the pool, hidden ones included.
    /// </summary>
    public bool SelectionState
    {
        get
        {
            return selectionState;
        }
        set
        {
            if (selectionState == value)
            {
                return;
            }
            selectionState = value;
            for (int i = 0; i < solutionButonPool.Count; i++)
            {
                solutionButonPool[i].SelectImageState(value);
            }
        }
    }

    /// <summary>
    /// Toggles selection mode, sends one delete request per selected slot, clears the selection and
    /// schedules a page-1 reload; the reload runs on CoroutineRunner, so this panel's
    /// StopAllCoroutines does not cancel it.
    /// </summary>
    private void ClickDelete()
    {
        SelectionState = !SelectionState;
        if (solutionIndex != null)
        {
            ///获取选中的索引键
            for (int i = 0; i < solutionIndex.Count; i++)
            {
                // The solution GUID is read when the request is made, before solutionIndex is
                // cleared.
                PCController.pcController.personDeleteHouseLayoutSolution(ZFTools.GetCustomerID(), houseLayoutMutiDataItems[solutionIndex[i]].SolutionGUID, (bool n, DeleteHouseLayoutSolutionReponseResultData data) =>
                {
                    if (!n || !data.IsOperationSuccess)
                    {
                        PCController.pcController.showAlertMessage(data.ErrorMessage);
                    }
                }
                );
            }
            ///清空索引键
            solutionIndex.Clear();

            if (this != null && this.gameObject != null && this.gameObject.activeSelf && this.gameObject.activeInHierarchy)
            {
                CoroutineRunner.Instance.StartCoroutine(Wait());
            }
        }
    }

    IEnumerator Wait()
    {
        // The reload waits until the end of the current frame.
        yield return new WaitForEndOfFrame();
        GetHouseSolution(mInput.text, 1);
    }

    /// <summary>
    /// flag true records the slot index and false removes one occurrence of it.
    /// </summary>
    public void SelectCallBack(int index, bool flag)
    {
        if (flag)
        {
            solutionIndex.Add(index);
        }
        else
        {
            solutionIndex.Remove(index);
        }
    }

    #region Image Url Fun
    /// <summary>
    /// Gets the sprite.
    /// </summary>
    IEnumerator GetSprite(string url, Image image, GameObject loading, string solutionID)
    {
        // Waits for the download, which receives a target size of 285 by 215.65 and the solution
        // ID, then hides the slot's spinner if it still exists.
        yield return PCController.pcController.downloadImageURLSetSprite(url, image, null, solutionID, true,285f,215.65f);
        if (loading != null)
        {
            loading.SetActive(false);
        }
    }

    /// <summary>
    /// Gets the show solution layout.
    /// </summary>
    /// <value>The show solution layout.</value>
    private GetHouseLayoutSolutionsRequestData ShowSolutionLayout
    {
        // Fixed query passed to the service as numeric codes; its PageSize of 10 must stay equal
        // to the divisor in the page count and to the ten-slot pool.
        get
        {
            GetHouseLayoutSolutionsRequestData request = new GetHouseLayoutSolutionsRequestData();
            request.LoginCustomerID = ZFTools.GetCustomerID();
            request.SolutionAuthorityTypes = new int[] { 0 };
            request.Status = new int[] { 1, 2, 3, 4, 5, 6, 7 };
            request.OrderBy = 8;
            request.IsOrderByDescending = true;
            request.IsOlnyCustomerFavorite = false;
            request.IsListCustomerAllSolutions = true;
            request.PageSize = 10;

            return request;
        }
    }
    #endregion
}

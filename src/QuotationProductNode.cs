/*
 * Shows one room's quotation as a pooled list of QuotationButtonNode rows, keeps their running
 * money total, and reads the edited rows back out for export and saving. Assigning SortData stops
 * the tracked image downloads and passes the list to CreatePool. CreatePool grows and hides the
 * pool through CreateProduct, then fills one row per entry, taking saved edits from _writeData and
 * descriptions from tempOrders, so both must be set before SortData to have any effect. Row
 * callbacks come back through CountBack, DeleteBack and ChangeBack. The mode properties push their
 * flags to the shown rows. Details, TempData and WriteData pair sortData[i] with node[i] by index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuotationProductNode : MonoBehaviour
{
    public string titleStr;
    public Image BGImg;
    public GameObject shoppingCartAlertGObj;
    public Text title;
    public Button DeleteBtn;
    public InputField titlefield;
    public Text totalText;
    public GameObject productPrefab;
    public Transform productParent;
    public GameObject item;
    public GameObject callCompanyGObj;
    public string solutionGUID;
    public string RoomGuid;
    public string RoomName;
    public Text unitText;

    // 报价删除回调事件
    public System.Action<string> DeleteCallBack;
    public System.Action<bool> ChangedCallback;

    /// <summary>
    /// Row pool; node[i] shows sortData[i]. CreateProduct only appends to it, so it can hold more
    /// rows than the current data, and the extra rows stay hidden.
    /// </summary>
    public List<QuotationButtonNode> node; //节点
    /// <summary>
    /// Row whose image button was last clicked in edit mode. UploadImageCallback uses it to find
    /// the row for the new picture and sets it back to null after the upload answers.
    /// </summary>
    public QuotationButtonNode ChangeImageNode;

    /// <summary>
    /// When set, CreatePool takes each row's description from its Details through GetDescription
    /// instead of from the price data; Close sets it back to null.
    /// </summary>
    public OrdersData tempOrders { get; set; }
    /// <summary>
    /// Saved row edits; GetReadInfo looks a row up here by room GUID, ID, price ID and spec.
    /// </summary>
    public WriteData _writeData { get; set; }

    private List<PrintDataproductlist> sortData;

    /// <summary>
    /// 协程数量
    /// </summary>
    public int CoroutinesCount = 0;
    /// <summary>
    /// Holds each image-download enumerator that has been started so it can be stopped later.
    /// CoroutinesCount goes up at each start and down when a download ends. A stopped download
    /// never counts down, so every place that stops them also sets the count back to 0.
    /// </summary>
    public List<IEnumerator> Coroutines = new List<IEnumerator>();

    /// <summary>
    /// 订单数据
    /// </summary>
    public List<PrintDataproductlist> SortData
    {
        get
        {
            return sortData;
        }
        set
        {
            //移除之前的协程数据
            foreach (var coroutine in Coroutines)
            {
                StopCoroutine(coroutine);
            }
            Coroutines.Clear();
            CoroutinesCount = 0;
            // The enumerators of the previous data are stopped before refilling. An empty list
            // skips CreatePool, so rows already shown stay as they were while sortData becomes
            // empty.
            if(value.Count > 0)
                CreatePool(value);
            sortData = value;
        }
    }


    /// <summary>
    /// 数量回调
    /// </summary>
    public System.Action<double> CallBack;

    /// <summary>
    /// 列表长度
    /// </summary>
    public int NumberCount
    {
        get
        {
            // Sums the counts of the shown rows only; for example, shown rows with 2 and 3 plus a
            // hidden row with 5 give 5.
            int number = 0;
            if (node != null)
            {
                for(int i = 0; i < node.Count; i++)
                {
                    if (node[i].gameObject.activeSelf)
                    {
                        number += node[i].NumberCount;
                    }
                }
            }
            return number;
        }
    }

    public double TotalOriginalAmount
    {
        get
        {
            // Count times the row's original price, summed over shown rows; for example, 2 × 10.5
            // plus 3 × 4 gives 33.
            double totalCount = 0;
            if (node != null)
            {
                for (int i = 0; i < node.Count; i++)
                {
                    if (node[i].gameObject.activeSelf)
                    {
                        totalCount += node[i].NumberCount * node[i].originPrice;
                    }
                }
            }
            return totalCount;
        }
    }

    /// <summary>
    /// 编辑状态
    /// </summary>
    private bool editorState = false;
    public bool EditorState
    {
        get
        {
            return editorState;
        }
        set
        {
            // Only rows shown at this moment get the new state; hidden rows keep their previous
            // one. The title input field is shown only while editing.
            for (int i = 0; i < node.Count; i++)
            {
                if (node[i].item.activeSelf)
                {
                    node[i].EditorState = value;
                }
            }
            titlefield.gameObject.SetActive(value);
            editorState = value;
        }
    }

    /// <summary>
    /// 开关状态
    /// </summary>
    private bool toggleState = false;
    public bool ToggleState
    {
        get
        {
            return toggleState;
        }
        set
        {
            // Same pattern as EditorState: shown rows take the flag, and hidden rows are left
            // alone.
            for (int i = 0; i < node.Count; i++)
            {
                if (node[i].item.activeSelf)
                {
                    node[i].ToggleState = value;
                }
            }
            toggleState = value;
        }
    }

    /// <summary>
    /// 可移动状态
    /// </summary>
    private bool moveState = false;
    public bool MoveState
    {
        get
        {
            return moveState;
        }
        set
        {
            for (int i = 0; i < node.Count; i++)
            {
                if (node[i].item.activeSelf)
                {
                    node[i].DragObj.SetActive(value);
                }
            }
            // Turning move mode off renumbers the shown rows 1, 2, 3… in pool order through
            // ResetOrder.
            if (value == false)
            {
                ResetOrder();
            }
            moveState = value;
        }
    }

    /// <summary>
    /// 勾选状态
    /// </summary>
    private bool setToggleState = false;
    public bool SetToggleState
    {
        get
        {
            return setToggleState;
        }
        set
        {
            for (int i = 0; i < node.Count; i++)
            {
                if (node[i].item.activeSelf)
                {
                    // Setting Toggle.isOn raises each toggle's onValueChanged when the value
                    // changes, so the rows' own toggle handlers run for every shown row.
                    node[i].SelectToggle.isOn = value;
                }
            }
            setToggleState = value;
        }
    }

    /// <summary>
    /// 合计总数
    /// </summary>
    private double totalCount = 0;
    public double TotalCount
    {
        get
        {
            return totalCount;
        }
        set
        {
            // Totals below zero are clamped to 0 before anything else uses the value.
            if (value <= 0)
            {
                value = 0;
            }
            if (CallBack != null)
            {
                // CallBack gets the change, not the new total, and runs before the field is
                // stored. For example, going from 100 to 80 reports -20 and then shows "80.00".
                CallBack(value - totalCount);
            }
            totalCount = value;
            TotalContent = value.ToString("F2");
        }
    }

    public string TotalContent
    {
        get
        {
            return totalText.text;
        }
        set
        {
            // Any language other than zh-hans (checked without case) shows USD. A null or empty
            // language string shows the yuan sign. The value is already a string with two decimals
            // from TotalCount, so the F2 in the format changes nothing. The getter returns the
            // full text, markup included.
            if (!string.IsNullOrEmpty(CSencesController.curLanguageStr) && CSencesController.curLanguageStr.ToLower() != "zh-hans")
            {
                totalText.text = string.Format("<color=red>USD {0:F2}</color>", value);
            }
            else
            {
                totalText.text = string.Format("<color=red>￥{0:F2}</color>", value);
            }
            
        }
    }

    public void CreatePool(List<PrintDataproductlist> data)
    {
        // Outside Chinese the header unit label is emptied; each row's unit is handled the same
        // way further down.
        if (!string.IsNullOrEmpty(CSencesController.curLanguageStr) && CSencesController.curLanguageStr.ToLower() != "zh-hans")
        {
            unitText.text = "";
        }
        // CreateProduct returns false only when there is no prefab. Otherwise it has just hidden
        // every row, so only the rows filled below end up shown.
        if (data == null || data.Count <= 0 || CreateProduct(data.Count) == false)
        {
            return;
        }
        for (int i = 0; i < data.Count; i++)
        {
            node[i].item.SetActive(true);
            node[i].item.name = data[i].ID;
            // Order labels are 1-based positions in the data.
            node[i].orderText.text = (i + 1).ToString();

            node[i].originPrice = data[i].price;
            // ID must be a whole number. A non-numeric ID throws here and leaves the later rows
            // unfilled.
            node[i].productID = int.Parse(data[i].ID);

            // Removing before adding keeps one subscription per handler on a row that is reused
            // across refills.
            node[i].deleteCallBack -= DeleteBack;
            node[i].deleteCallBack += DeleteBack;

            node[i].ChangedCallback -= ChangeBack;
            node[i].ChangedCallback += ChangeBack;

            node[i].priceID = data[i].PriceID;
            // Returns null when there is no saved data and an empty DetailsInfo when nothing
            // matches; both cases count as no saved edit below.
            DetailsInfo info = GetReadInfo(data[i].RoomGUID, data[i].ID, data[i].PriceID, data[i].GuiGe);
            // noSavedEdit is true when there is no saved edit for this row, so the name and count
            // come from the order data.
            bool noSavedEdit = info == null || string.IsNullOrEmpty(info.ID);

            node[i].nameInput.text = noSavedEdit ? data[i].Name : info.Name;
            // The spec always comes from the order data, even when a saved edit exists.
            node[i].sizeInput.text = data[i].GuiGe;

            // Each download is tracked so SortData, Close and OnDestroy can stop it. Without an
            // image URL no download starts and the row keeps whatever sprite it already had.
            if (!string.IsNullOrEmpty(data[i].imageurl))
            {
                Coroutines.Add(QuotationProductNodeLoadSprite(data[i].imageurl, node[i].image, data[i].ID));
                StartCoroutine(Coroutines[Coroutines.Count - 1]);
                CoroutinesCount++;
            }

            // A reused row drops the logo of the product it held before, from the view and the
            // export; only a logo found below is shown.
            node[i].Logoimage.texture = null;
            node[i].Logoimage.gameObject.SetActive(false);
            // A company ID of 0 means no logo and no contact button for the row.
            if (data[i].CompanyID != 0)
            {
                if (!PCController.DisplayLogoOnQuotation)
                {
                    node[i].Logoimage.gameObject.SetActive(false);
                }
                else
                {
                    string logoPath = ZFTools.GetLogoPath(data[i].CompanyID.ToString());
                    // The logo is shown only when a path is returned and the file exists locally.
                    if (!string.IsNullOrEmpty(logoPath) && ZFTools.FileExists(logoPath))
                    {
                        node[i].Logoimage.gameObject.SetActive(true);
                        Texture2D tx = ZFTools.ReadTexture(logoPath);
                        if (tx != null)
                        {
                            tx.filterMode = FilterMode.Trilinear;
                            int width = tx.width;
                            int height = tx.height;
                            node[i].Logoimage.texture = tx;
                            // Square logos get 25×25. Otherwise the long side gets 50, or 25 when
                            // the short-to-long ratio is above 0.8, and the short side is scaled
                            // to match. For example, 200×100 gives 50×25, 100×90 gives 25×22.5,
                            // and 100×200 gives 25×50.
                            float boxSize = 50;
                            if (width == height)
                            {
                                boxSize = 25;
                                node[i].Logoimage.GetComponent<RectTransform>().sizeDelta = new Vector2(boxSize, boxSize);
                            }
                            else if (width > height)
                            {
                                if ((float)height / width > 0.8f)
                                {
                                    boxSize = 25;
                                }
                                node[i].Logoimage.GetComponent<RectTransform>().sizeDelta = new Vector2(boxSize, boxSize / width * height);
                            }
                            else
                            {
                                if ((float)width / height > 0.8f)
                                {
                                    boxSize = 25;
                                }
                                node[i].Logoimage.GetComponent<RectTransform>().sizeDelta = new Vector2(boxSize / height * width, boxSize);
                            }
                        }
                    }
                }
                // 绑定联系商家按钮事件
                    if(data[i].CompanyID != 21740 & data[i].CompanyID != 21746 & data[i].CompanyID != 21811& data[i].CompanyID != 1000 && !string.IsNullOrEmpty(data[i].CompanyName))
                    {
                    // The values are copied into locals before the lambda captures them. Each
                    // button then opens the panel for its own row's company and product, not the
                    // values left when the loop ends. A reused row is shown again and loses the
                    // handler of the product it held before.
                    string companyname = data[i].CompanyName;
                    string productIDText = data[i].ID;
                    int proID = int.Parse(data[i].ID);
                    // The button is shown only for companies outside the listed IDs that have a
                    // name.
                    node[i].ContactButton.gameObject.SetActive(true);
                    node[i].ContactButton.onClick.RemoveAllListeners();
                    node[i].ContactButton.onClick.AddListener(() => {
                        ProductContactPanel.Instance.OpenPanel(companyname, productIDText, proID);
                    });
                }
                else
                {
                    // The button is hidden for listed company IDs or an empty company name.
                    node[i].ContactButton.gameObject.SetActive(false);
                }
            }
            else
            {
                // Rows without a company never show the contact button.
                node[i].ContactButton.gameObject.SetActive(false);
            }
            // Outside Chinese the row unit is emptied and the spec field widened to 240 with a
            // 6-wide unit; Chinese uses 180 and 66. Both layouts add up to 246, so the row width
            // stays the same.
            if (!string.IsNullOrEmpty(CSencesController.curLanguageStr) && CSencesController.curLanguageStr.ToLower() != "zh-hans")
            {
                node[i].unitText.text = "";
                node[i].sizeInput.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(240, 44);
                node[i].sizeInput.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(240, 44);
                node[i].unitText.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(6, 44);
                node[i].unitText.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(6, 44);
            }
            else
            {
                node[i].unitText.text = data[i].unit;
                node[i].sizeInput.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(180, 44);
                node[i].sizeInput.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(180, 44);
                node[i].unitText.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(66, 44);
                node[i].unitText.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(66, 44);
            }
            // The count comes from the saved edit when one exists; the price is always the order
            // data's.
            node[i].numberInput.text = noSavedEdit ? data[i].count.ToString() : info.count.ToString();
            node[i].priceInput.text = data[i].price.ToString("F2");
            // The amount uses the order data's count even when a saved count was shown; for
            // example, price 12.5 and count 3 give "37.50".
            node[i].amountText.text = (data[i].price * data[i].count).ToString("F2");
            // The rounded amount text is what gets added. It builds on the current totalCount
            // field, which only Close sets back to 0, and it skips TotalCount, so CallBack does
            // not run and the total text is not redrawn here.
            totalCount += double.Parse(node[i].amountText.text);
            if (tempOrders == null)
            {
                int priceID = 0;
                // An empty or non-numeric price ID gives an empty description.
                if (int.TryParse(data[i].PriceID, out priceID))
                {
                    // The material description wins, then the database text for the price ID, and
                    // the saved description only when both are empty and a saved edit exists.
                    string priceDescription = string.IsNullOrEmpty(data[i].MaterialDescription) ? PCDatabase.pcDatabase.GetPriceDescription(priceID) : data[i].MaterialDescription;
                    if (string.IsNullOrEmpty(priceDescription) && !noSavedEdit)
                    {
                        priceDescription = info.Description;
                    }
                    node[i].describInput.text = priceDescription;
                }
                else
                {
                    node[i].describInput.text = "";
                }
            }
            else
            {
                // With order data present, the description is taken from the order line that
                // matches both the product and the price ID (an empty price ID as 0, as the export
                // reads it), or is empty when none matches.
                node[i].describInput.text = GetDescription(int.Parse(data[i].ID), string.IsNullOrEmpty(data[i].PriceID) ? 0 : int.Parse(data[i].PriceID));
            }

            node[i].AmountCallBack -= CountBack;
            node[i].AmountCallBack += CountBack;

            // The row's total starts from the rounded amount text, so it matches what was added to
            // the room total.
            node[i].totalCount = double.Parse(node[i].amountText.text);
            node[i].imageUrl = data[i].imageurl;
            node[i].SolutionGuid = data[i].SolutionGuid;
            node[i].RoomGuid = data[i].RoomGUID;
            node[i].RoomName = data[i].RoomName;
            node[i].CompanyID = data[i].CompanyID;
            node[i].CompanyName = data[i].CompanyName;
            // While MineState is on, the image cannot be changed. Otherwise a click opens the
            // picture picker, but only in edit mode.
            if (!QuotationOrderPanel.Instance.MineState)
            {
                // The row is copied to a local so the click handler sets ChangeImageNode to this
                // row, not to whatever node[i] refers to when the click happens. A reused row
                // keeps one handler.
                QuotationButtonNode rowNode = node[i];
                node[i].parentNode = this;
                node[i].ImageBtn.onClick.RemoveAllListeners();
                node[i].ImageBtn.onClick.AddListener(() =>
                {
                    if (!EditorState)
                    {
                        ZFTools.AlertTips(MultilingualController.GetLocalizationStringByKey("请先进入编辑状态"), 1f);
                        return;
                    }
                    ChangeImageNode = rowNode;
                    SelectPicturePanel.Instance.OpenDialogBack(UploadImageCallback);
                });
            }
            else
            {
                // Only this branch sets interactable; the other branch leaves it as it was.
                node[i].ImageBtn.interactable = false;
            }
        }
    }

    public void CountBack(double value)
    {
        // Rows report a change, not a new value. For example, a total of 50 and a change of +12.5
        // give 62.5; a change that goes below zero is clamped to 0 by TotalCount.
        TotalCount += value;
    }

    private void DeleteBack(string value)
    {
        // Forwards a row's delete to the outer listener, if there is one.
        if (DeleteCallBack != null)
        {
            DeleteCallBack(value);
        }
    }

    private void ChangeBack(bool value)
    {
        if (ChangedCallback != null)
        {
            ChangedCallback(value);
        }
    }

    public void UploadImageCallback(Texture2D texture, string ImagePath, bool flag)
    {
        // When the picker comes back with flag false, nothing happens and ChangeImageNode keeps
        // the row it was given.
        if (flag)
        {
            ZFTools.OpenLoadingPanel(MultilingualController.GetLocalizationStringByKey("正在上传..."));
            //上传该产品的图片到服务器上
            PCController.pcController.personUploadFiles(ImagePath, System.IO.Path.GetFileName(ImagePath), delegate (bool n, UploadFilesReponseData tempData)
            {
                // Upload failure, a null reply or an unsuccessful operation all show the retry
                // tip, with the server message when a reply exists.
                if (n && tempData != null && tempData.IsOperationSuccess)
                {
                    // Only the first returned file URL is used; a successful reply with no results
                    // is shown as a failure.
                    if (tempData.Result != null && tempData.Result.Count > 0 && tempData.Result[0] != null)
                    {
                        string imagePath = tempData.Result[0].FileUrl;
                        for (int i = 0; i < node.Count; i++)
                        {
                            // The row is matched by reference to the one saved when the button was
                            // clicked. If it is null by now, no row changes.
                            if (node[i] != null && (node[i] == ChangeImageNode))
                            {
                                if (!string.IsNullOrEmpty(imagePath))
                                {
                                    //下载图片并设上去
                                    Coroutines.Add(QuotationProductNodeLoadSprite(imagePath, node[i].image, node[i].productID.ToString()));
                                    StartCoroutine(Coroutines[Coroutines.Count - 1]);
                                    CoroutinesCount++;
                                    // The stored URL is what Details exports as the product image.
                                    node[i].imageUrl = imagePath;
                                }
                                break;
                            }
                        }
                    }
                    else
                    {
                        ZFTools.AlertTips(MultilingualController.GetLocalizationStringByKey("图片上传失败.请重新尝试.") + tempData.ErrorMessage, 1f);
                    }
                }
                else
                {
                    ZFTools.AlertTips(MultilingualController.GetLocalizationStringByKey("图片上传失败.请重新尝试.") + (tempData != null ? tempData.ErrorMessage : ""), 1f);
                }
                // Every answer, success or failure, clears the clicked row and closes the loading
                // panel opened before the upload.
                ChangeImageNode = null;
                ZFTools.CloseLoadingPanel();
            });
        }
    }

    //重设排序序列
    public void ResetOrder()
    {
        // Hidden rows are skipped so the numbers stay consecutive; for example, with the second of
        // three rows hidden, the labels become 1 and 2.
        int order = 1;
        for (int i = 0; i < node.Count; i++)
        {
            if (node[i].item.activeSelf)
            {
                node[i].orderText.text = order.ToString();
                order++;
            }
        }
    }

    private bool CreateProduct(int count)
    {
        // Without a prefab no rows can be made, and CreatePool leaves everything as it is.
        if (productPrefab == null)
        {
            return false;
        }
        if (node == null)
        {
            node = new List<QuotationButtonNode>();
        }
        // Only the missing rows are made. A pool of 5 asked for 3 makes none, while asked for 8 it
        // makes three rows named "6" to "8" with indexes 5 to 7.
        for (int i = node.Count; i < count; i++)
        {
            GameObject tempObj = Instantiate(productPrefab);
            tempObj.name = (i + 1).ToString();
            // SetParent keeps the world transform by default, so the local scale and rotation are
            // reset right after to undo any parent scaling or rotation.
            tempObj.transform.SetParent(productParent);
            tempObj.transform.localScale = Vector3.one;
            tempObj.transform.localEulerAngles = Vector3.zero;
            QuotationButtonNode tempNode = tempObj.GetComponent<QuotationButtonNode>();
            if (tempNode != null)
            {
                tempNode.item = tempObj;
                tempNode.index = i;
            }
            node.Add(tempNode);
        }
        // Every row, old or new, is hidden so the caller decides which ones to show.
        for (int j = 0; j < node.Count; j++)
        {
            node[j].item.SetActive(false);
        }
        return true;
    }

    //下载图片
    private IEnumerator QuotationProductNodeLoadSprite(string url, Image image, string proID)
    {
        // The count drops only when the download finishes; a stopped coroutine never reaches this
        // line.
        yield return PCController.pcController.downloadImageURLSetSprite(url, image, null, proID, true, 110f, 100f, true, true);
        CoroutinesCount--;
    }

    /// <summary>
    /// Stops downloads, detaches the amount and delete handlers, clears sprites and hides rows
    /// while keeping them in the pool for reuse. It also clears the order data and the total field,
    /// but leaves sortData and the total text as they are.
    /// </summary>
    public void Close()
    {
        //移除之前的协程数据
        foreach (var coroutine in Coroutines)
        {
            StopCoroutine(coroutine);
        }
        Coroutines.Clear();
        CoroutinesCount = 0;
        if (node != null)
        {
            for (int i = 0; i < node.Count; i++)
            {
                node[i].AmountCallBack -= CountBack;
                node[i].deleteCallBack -= DeleteBack;
                node[i].image.sprite = null;
                node[i].item.SetActive(false);
            }
        }
        tempOrders = null;
        totalCount = 0;
    }

    public void DeleteAmountCallback()
    {
        // Setting the delegate to null removes every subscriber on shown rows, not only CountBack.
        // Hidden rows keep theirs, and CreatePool adds CountBack again when it refills a row.
        for (int i = 0; i < node.Count; i++)
        {
            if (node[i].item.activeSelf)
            {
                node[i].AmountCallBack = null;
            }
        }
    }

    //获取修改过的信息
    private DetailsInfo GetReadInfo(string roomGUID, string id, string priceID, string guiGe)
    {
        // No saved data returns null; callers treat this the same as an empty match.
        if (_writeData == null || _writeData.info.Count <= 0)
        {
            return null;
        }
        // When no entry matches, this empty object is returned instead of null, with a null ID.
        DetailsInfo temp = new DetailsInfo();
        foreach (var item in _writeData.info)
        {
            // All four keys must be equal; the first match wins.
            if (item.RoomGUID == roomGUID && item.ID == id && item.PriceID == priceID && item.GuiGe == guiGe)
            {
                temp = item;
                break;
            }
        }
        return temp;
    }

    private string GetDescription(int id, int priceID)
    {
        // With no order data there is no description to look up.
        if (tempOrders == null)
        {
            return string.Empty;
        }
        string description = string.Empty;
        // The first order line with the same product and price ID gives the description; none
        // leaves it empty.
        foreach (var item in tempOrders.Details)
        {
            if (item.ProductID.Equals(id) && item.PriceID.Equals(priceID))
            {
                description = item.ProductMaterialDescription;
                break;
            }
        }
        return description;
    }

    /// <summary>
    /// 打印数据
    /// </summary>
    public List<DetailsData> Details
    {
        get
        {
            List<DetailsData> temp = new List<DetailsData>();
            // Only IsDeleted filters entries here; unlike TempData and WriteData, whether the row
            // is shown is not checked.
            if (SortData == null)
            {
                return null;
            }
            for (int i = 0; i < sortData.Count; i++)
            {
                if (!sortData[i].IsDeleted)
                {
                    DetailsData data = new DetailsData();
                    data.RoomGUID = sortData[i].RoomGUID;
                    data.SolutionGUID = solutionGUID;
                    data.IsCustomizedImage = false;
                    // An empty price ID is exported as 0; anything else must parse as a whole
                    // number.
                    data.PriceID = string.IsNullOrEmpty(sortData[i].PriceID) ? 0 : int.Parse(sortData[i].PriceID);
                    data.ProductID = int.Parse(sortData[i].ID);
                    data.ProductName = node[i].nameInput.text;
                    data.ProductSpecification = node[i].sizeInput.text;
                    data.ProductMaterialDescription = node[i].describInput.text;
                    data.ProductUnit = node[i].unitText.text;
                    data.ProductCount = node[i].NumberCount;
                    data.Price = node[i].originPrice;
                    data.ModifiedPrice = double.Parse(node[i].priceInput.text);
                    // A zero original price gives a discount of 0 instead of dividing by zero.
                    if (node[i].originPrice == 0)
                    {
                        data.PriceDiscount = 0;
                    }
                    else
                    {
                        // The ratio is rounded to six decimals by formatting and parsing again.
                        // For example, 85 over 100 gives 0.85, and 30 over 90 gives 0.333333.
                        data.PriceDiscount = double.Parse(string.Format("{0:F6}", double.Parse(node[i].priceInput.text) / node[i].originPrice));
                    }
                    data.FormulaModifiledAmount = node[i].totalCount;
                    data.ProductImageUrl = node[i].imageUrl;
                    // The room name comes from the header title, not from the row's own RoomName.
                    data.RoomName = title.text;
                    temp.Add(data);
                }
            }
            return temp;
        }
    }
    public List<TempNode> CustomDetailsPanelTempData { get; set; }

    public List<TempNode> TempData
    {
        get
        {
            List<TempNode> temp = new List<TempNode>();
            if (sortData == null)
            {
                return null;
            }
            for(int i = 0; i < sortData.Count; i++)
            {
                // Only shown rows with data are exported, and each UI part is checked before it is
                // read.
                if(node[i] != null && node[i].item != null && node[i].item.activeSelf && sortData[i] != null)
                {
                    TempNode tempNode = new TempNode();
                    tempNode.ID = sortData[i].ID;
                    tempNode.CompanyID = sortData[i].CompanyID;
                    tempNode.CompanyName = sortData[i].CompanyName;
                    if (node[i].nameInput != null)
                    {
                        tempNode.Name = node[i].nameInput.text;
                    }
                    if (node[i].sizeInput)
                    {
                        tempNode.Size = node[i].sizeInput.text;
                    }
                    if (node[i].unitText)
                    {
                        tempNode.Unit = node[i].unitText.text;
                    }
                    if (node[i].image != null && node[i].image.sprite != null)
                    {
                        tempNode.texture = node[i].image.sprite.texture;
                    }
                    
                    if(node[i].Logoimage != null && node[i].Logoimage.mainTexture != null)
                    {
                        tempNode.LogoTexture = node[i].Logoimage.mainTexture as Texture2D;
                    }
                    
                    tempNode.Number = node[i].NumberCount.ToString();
                    tempNode.Price = node[i].Price.ToString();
                    // modifyPrice is filled from originPrice, and Price from the row's Price.
                    tempNode.modifyPrice = node[i].originPrice.ToString(); // 修改之前价格
                    tempNode.Count = node[i].totalCount.ToString();
                    if (node[i].describInput != null)
                    {
                        tempNode.Description = node[i].describInput.text;
                    }   
                    temp.Add(tempNode);
                }
            }
            return temp;
        }
    }

    public List<DetailsInfo> WriteData
    {
        get
        {
            // Builds the saved-edit list that GetReadInfo later searches, matched on room GUID,
            // ID, price ID and spec.
            List<DetailsInfo> temp = new List<DetailsInfo>();
            if (sortData == null)
            {
                return null;
            }
            // The pool only grows, so it may hold more rows than sortData; the index pairing below
            // needs at least one row for each entry. Fewer rows return null instead of partial data.
            if (node == null || SortData.Count == 0 || SortData.Count > node.Count)
            {
                return null;
            }

            //化成字典
            Dictionary<string, RoomProductDto> localDic = new Dictionary<string, RoomProductDto>();
            // Room products with DeleteStatus 1 are left out. For duplicate GUIDs the first entry
            // is kept.
            foreach (var item in ShareMethods.currentProgramData.RoomProductDtoList)
            {
                if (item != null && item.DeleteStatus != 1)
                {
                    if(!localDic.ContainsKey(item.gUID))
                        localDic.Add(item.gUID, item);
                }
            }
            for(int i = 0; i < SortData.Count; i++)
            {
                if (node[i].gameObject.activeSelf && !SortData[i].IsDeleted)
                {
                    DetailsInfo info = new DetailsInfo();
                    info.ID = node[i].productID.ToString();
                    info.Name = node[i].nameInput.text;
                    info.GuiGe = node[i].sizeInput.text;
                    info.imageurl = node[i].imageUrl;
                    info.count = node[i].NumberCount;
                    info.modifyPrice = node[i].Price;
                    info.price = node[i].originPrice;
                    info.Description = node[i].describInput.text;
                    info.RoomName = node[i].RoomName;
                    info.unit = node[i].unitText.text;
                    info.RoomGUID = SortData[i].RoomGUID;
                    info.SolutionGuid = SortData[i].SolutionGuid;
                    info.PriceID = SortData[i].PriceID;
                    // 暂存一份安装规格，并将产品的lastSetSize设置为安装规格
                    info.CompanyID = SortData[i].CompanyID;
                    info.CompanyName = SortData[i].CompanyName;
                    temp.Add(info);

                    // Reading this property also writes each row's spec text into lastSetSize of
                    // every room product listed in its roomProGUIDs, so the program data changes.
                    if (SortData[i].roomProGUIDs != null)
                    {
                        foreach (var item in SortData[i].roomProGUIDs)
                        {
                            if (!string.IsNullOrEmpty(item) && localDic.ContainsKey(item))
                            {
                                localDic[item].lastSetSize = node[i].sizeInput.text;
                            }
                        }
                    }
                }
            }
            return temp;
        }
    }

    private void OnDestroy()
    {
        // Stops the tracked downloads when the component is destroyed.
        foreach (var coroutine in Coroutines)
        {
            StopCoroutine(coroutine);
        }
        Coroutines.Clear();
        CoroutinesCount = 0;
    }
}

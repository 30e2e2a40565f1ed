/*
 * Runs the pop-up shown for a double-clicked 3D product in a room. It offers size inputs with an
 * optional proportion lock, nudge, rotate, mirror, copy, delete, favourite, chair and material
 * actions, and a tab of price options. Scene changes are serialized as ChangeType JSON and passed
 * to CUserInterface, mostly through CombineMethod, which appends a method suffix. Open must run
 * first: Initialized reads JsonValue, fills the inputs and sets curProductID, and DCPType then
 * writes that ID into each fresh copy of the room product. The price tab fetches the parent
 * product and fills the mModels to mPriceOptionDetails lists from PCDatabase or from the network.
 * initPriceView turns those lists into option buttons, and a click on one picks a price through
 * allPriceRelationship and sends the change through toU3dEngine.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// 放大镜界面，产品弹框。透视窗，窗帘等
/// </summary>
public class HouseChick3DEventPanel : UIBase
{
    /// <summary>
    /// Initialized sets this from the opened room product, and toU3dEngine replaces it after a
    /// model change. DCPType copies it over the deserialized productID on every read, so after a
    /// change every DCPType.RoomProduct.productID reads this value.
    /// </summary>
    private string curProductID { get; set; } //收藏 移动 复制 删除放大镜展示图片会换产品ID 这里根据ID发请求

    public Button closeBtn;

    public Text text;

    public Button sureBtn;

    public DragRotationProduct dragRotation;

    public Button copyBtn;

    public Button favroiteBtn;

    public Button delBtn;

    public Button mirrorBtn;

    public Button putChiarBtn;

    public Button editMatBtn;

    public Button ApplySameBtn;

    public Button ChairArrayBtn;

    public Button ReplaceBtn;

    public Button upBtn;

    public Button downBtn;

    public Button leftBtn;

    public Button rightBtn;
     
    public Toggle orderTog;

    public Toggle fineTog;

    public Toggle AssortToggle;

    public GameObject orderUnselectGObj;

    public GameObject assortUnselectGObj;

    public GameObject moveUnselectGObj;

    public AssortPanelCtl assortPanelCtl;

    public GameObject AssortNewTip;  //AssortPanelCtl 中已经添加==》new tip

    public InputField lengthInput;

    public InputField widthInput;

    public InputField heightIput;

    public InputField disLandInput;

    public GameObject finePanel;

    public GameObject orderPanel;

    public GameObject BtnPar;

    public Transform parent;

    public GameObject titlePrefab;

    public GameObject contentPrefab;

    public GameObject contentTitlePrefab;

    public GameObject setContentPrefab;

    public Transform priceParent;

    public Sprite unFavrioutSprite;

    public Sprite favrioutSprite;

    /// <summary>
    /// Maps each price ID to the distinct price-option-detail IDs that price uses; a price with no
    /// details gets no entry. initPriceView rebuilds it, and IsSelectable, IsSelected, the default
    /// price pick and setCurChoosedPriceByPriceOptionDetailData read it.
    /// </summary>
    Dictionary<int, List<int>> allPriceRelationship = new Dictionary<int, List<int>>();

    /// <summary>
    /// Size string sent as SelectOptionSize on confirm. It starts as the product's lastSetSize. An
    /// input edit turns it into "length_width_height" (for example "1200_600_750"), and a selected
    /// 规格 option button sets it to that button's title.
    /// </summary>
    public string curChoosePriceSize="";

    /// <summary>
    /// Title of the selected 产品型号 option button, sent as SelectOptionTitle on confirm; Open resets
    /// it to empty.
    /// </summary>
    public string curSelectOptionTitle = "";

    /// <summary>
    /// Every option button that initPriceView built; after each click the list is walked to refresh
    /// selection and text colour.
    /// </summary>
    List<PriceOptionButtonNode> allButtonList= new List<PriceOptionButtonNode>();

    /// <summary>
    /// 缩放锁定按钮
    /// </summary>
    public Toggle lockTogle;

    /// <summary>
    /// Proportion ratios for the size lock: length/width, height/width and length/height. They are
    /// set in Initialized and again when the lock is switched on; with 2000, 1000 and 500 they are
    /// 2, 0.5 and 4.
    /// </summary>
    private float percentlw;

    private float percenthw;

    private float percentlh;

    /// <summary>
    /// 保存选中的priceoptiondetail 供恢复上次选中时使用
    /// </summary>
    private PriceOptionButtonNode selectButtonNode;

    /// <summary>
    /// 产品型号版本
    /// </summary>
    public List<ServiceResponseProductModelData> mModels;
    /// <summary>
    /// 产品价格
    /// </summary>
    public List<ServiceResponseProductPriceData> mPrices;
    /// <summary>
    /// 产品价格描述列表
    /// </summary>
    public List<ServiceResponseProductPriceDetailData> mPriceDetails;
    /// <summary>
    /// 产品价格组
    /// </summary>
    public List<ServiceResponseProductPriceOptionData> mPriceOptions;
    /// <summary>
    /// 产品价格组详情
    /// </summary>
    public List<ServiceResponseProductPriceOptionDetailData> mPriceOptionDetails;

    /// <summary>
    /// The price that the current option selection maps to. initPriceView picks a default and
    /// setCurChoosedPriceByPriceOptionDetailData moves it on clicks; IsSelected and toU3dEngine
    /// read it.
    /// </summary>
    public ServiceResponseProductPriceData curChoosedPrice;

    /// <summary>
    /// Enumerators for the option-image loads, kept so that DestroyChild and Close can stop them by
    /// the same enumerator.
    /// </summary>
    public List<IEnumerator> Coroutines = new List<IEnumerator>();
   
    /// <summary>
    /// Shared handle: Open stores the favourite lookup here and the detail request reuses it, so
    /// stopping it before a new detail request also cancels a pending favourite lookup.
    /// </summary>
    private Coroutine detailCoroutine;
    /// <summary>
    /// Handle of the parent-product request; RefreshPriceOptions stops it before starting a new
    /// one, and Close stops it.
    /// </summary>
    private Coroutine productParentCoroutine;

    /// <summary>
    /// Room product from the latest DCPType read. It is assigned only inside DCPType, so the height
    /// checks that read it see the state from the last access, and null before any access.
    /// </summary>
    private RoomProductDto product;
    /// <summary>
    /// Suffix that CombineMethod appends to most commands, so "copy" becomes "copy_3DProduct".
    /// </summary>
    private const string commandSuffix = "_3DProduct";

    //收藏
    private Image favSprite;
    /// <summary>
    /// Local favourite flag. Open sets it from the server lookup, and the FavrioutState setter sets
    /// it on clicks.
    /// </summary>
    private bool favrioutState = false;

    private Vector3 showimageVec = new Vector3(-330, -97, 0);

    /// <summary>
    /// The edit-material button's own position and size, taken at Init. It moves into the chair
    /// button's place while that is hidden, and back here while it is shown.
    /// </summary>
    private Vector3 editMatBtnPosition;
    private Vector2 editMatBtnSize;

    /// <summary>
    /// Finds the Image on the favourite button's child named "Image" once and caches it; returns
    /// null while no favourite button is assigned.
    /// </summary>
    public Image FavrioutIcon
    {
        get
        {
            if (favroiteBtn == null)
                return null;
            if (favSprite == null) favSprite = favroiteBtn.transform.Find("Image").GetComponent<Image>();
            return favSprite;

        }
    }
    public bool FavrioutState
    {
        get
        {
            return favrioutState;
        }
        private set
        {
            // Setting the value it already has does nothing and sends no request. Otherwise the
            // new value goes out for curProductID parsed as an int. The icon changes only when the
            // callback reports success, while the flag below is set at once.
            if (value == favrioutState) return;
            ZFTools.SetFavrioutState(int.Parse(DCPType.RoomProduct.productID), value,
                (n =>
                {
                    if (n)
                    {
                        if (FavrioutIcon != null)
                        {
                            FavrioutIcon.sprite = value ? favrioutSprite : unFavrioutSprite;
                        }
                    }
                }));
            favrioutState = value;

        }
    }

    /// <summary>
    /// Counter into MirrorEnum. The mirror button increments it, and confirm and mirror read it
    /// modulo 4, so it cycles through four enum values; Initialized seeds it from the product's
    /// FlipStatus.
    /// </summary>
    public int EnumIndex { private set; get; }
    //收藏

    public override void Init()
    {
        //关闭按钮
        closeBtn.onClick.AddListener(() =>
         {
             this.Close();
         });

        //尺寸确定
        sureBtn.onClick.AddListener(() =>
        {
            // The checks run in order, and the first failure stops the confirm with the panel
            // still open. ZFTools.JudgeInput gets each field's allowed range and its localized
            // name.
            if (!ZFTools.JudgeInput(lengthInput, 10.0f, 100000000,
                MultilingualController.GetLocalizationStringByKey("长")))
            {
                return;
            }
            if (!ZFTools.JudgeInput(widthInput, 10.0f, 9999999,
                MultilingualController.GetLocalizationStringByKey("宽")))
            {
                return;
            }
            // Height must be at least 10, except for category 3180 where 0 is allowed. With
            // product null neither height check runs; product is whatever the last DCPType read
            // left.
            if (product != null &&
                    product.categoryID != 3180 &&
                (!ZFTools.JudgeInput(heightIput, 10.0f, 100000000,
                MultilingualController.GetLocalizationStringByKey("高"))))
            {
                return;
            }
            if (product != null && 
                product.categoryID == 3180 && 
                (!ZFTools.JudgeInput(heightIput, 0, 100000000,
                MultilingualController.GetLocalizationStringByKey("高"))))
            {
                return;
            }
            if (!ZFTools.JudgeInput(disLandInput, 0f, 1000000000,
                MultilingualController.GetLocalizationStringByKey("离地高")))
            {
                return;
            }

            ChangeType cType = new ChangeType();
            // Enum names carry one leading character (Initialized parses "a" + FlipStatus), so
            // Substring(1) yields the plain flip value that is sent as MirrorValue.
            string tempStr = ((MirrorEnum)(this.EnumIndex % 4)).ToString();
            string MirrorValue = tempStr.Substring(1, tempStr.Length - 1);
            cType.paramsAry.MirrorValue = MirrorValue;
            // These parse the raw field text, and they run only after every JudgeInput check above
            // has passed.
            cType.paramsAry.length = double.Parse(lengthInput.text);
            cType.paramsAry.height = double.Parse(heightIput.text);
            cType.paramsAry.width = double.Parse(widthInput.text);
            // The margin goes out as the number shown in the field, which Initialized fills with
            // marginFloor times 10.
            cType.paramsAry.margin = double.Parse(disLandInput.text);
            cType.paramsAry.SelectOptionSize = this.curChoosePriceSize;
            cType.paramsAry.SelectOptionTitle = this.curSelectOptionTitle;

            // A negative margin is sent as 0.
            if (cType.paramsAry.margin < 0)
            {
                cType.paramsAry.margin = 0;
            }

            // Confirm uses the _3DProductSucai suffix instead of commandSuffix, giving
            // "sure_3DProductSucai", and then closes the panel.
            CombineMethod("sure", cType, "_3DProductSucai");
            this.Close();
        });

        //方式上下左右 清空顺序（包含位置）
        upBtn.onClick.AddListener(() =>
        {
            // Each arrow button sends finetuning_3DProduct with changeType set to its direction
            // word.
            FineTune("up");
        });
        downBtn.onClick.AddListener(() =>
        {
            FineTune("down");
        });
        leftBtn.onClick.AddListener(() =>
        {
            FineTune("left");
        });
        rightBtn.onClick.AddListener(() =>
        {
            FineTune("right");
        });

        //拖拽组件事件
        dragRotation = this.transform.GetComponentInChildren<DragRotationProduct>();
        if (dragRotation != null)
            dragRotation.RotationAngleHandle += RotationHandle;

        //删除
        delBtn.onClick.AddListener(() =>
         {
             CombineMethod("delete", new ChangeType(), commandSuffix);
             this.Close();
         });
        //复制
        copyBtn.onClick.AddListener(() =>
        {
            // Copy leaves the panel open, unlike delete.
            CombineMethod("copy", new ChangeType(), commandSuffix);
        });
        //镜像
        mirrorBtn.onClick.AddListener(() =>
        {
            // Each click moves to the next of the four mirror states and sends it at once; for
            // example, EnumIndex 5 gives enum value 1.
            EnumIndex++;

            string tempStr = ((MirrorEnum)(this.EnumIndex % 4)).ToString();
            string str = tempStr.Substring(1, tempStr.Length - 1);
            Mirror(str);
        });

        //摆椅子
        putChiarBtn.onClick.AddListener(() =>
        {
            // The chair panel receives the product size before this panel closes. CUserInterface
            // is notified next, and the chair panel opens last.
            UIBaseManger.GetWindow<PutTheChairPanel>().SetSize(DCPType.RoomProduct);
            this.Close();

            CUserInterface.userInterface.fnGetCurrentAroundData(MultilingualController.GetLocalizationStringByKey("开始摆椅子"));
            UIBaseManger.GetWindow<PutTheChairPanel>().Open("");
        });
        //编辑材质
        editMatBtnPosition = editMatBtn.transform.localPosition;
        editMatBtnSize = editMatBtn.transform.GetComponent<RectTransform>().sizeDelta;
        editMatBtn.onClick.AddListener(() =>
        {
            CUserInterface.userInterface.fnEditMiniModelMaterial();
            this.Close();
        });
        ApplySameBtn.onClick.AddListener(() =>
        {
            CUserInterface.userInterface.fnSetMatSameAs();
        });
        ChairArrayBtn.onClick.AddListener(() =>
        {
            UIBaseManger.GetWindow<ChairArrayPanel>().Open("");
            this.Close();
        });
        ReplaceBtn.onClick.AddListener(() =>
        {
            // The replace request carries this instance's GUID and the current product ID with
            // type 0. The left menu then shows the replacement view for the product's category.
            var replaceData = new OpenReplaceProductData() { productGUID = DCPType.RoomProduct.gUID, originalProductID = DCPType.RoomProduct.productID, type = 0 };
            CUserInterface.userInterface.fnOpenReplaceProduct(Newtonsoft.Json.JsonConvert.SerializeObject(replaceData));
            UIBaseManger.GetWindow<LeftMenuManger>().displayReplaceViewByCategoryID(DCPType.RoomProduct.categoryID);
            Close();
        });

        // Turning the lock on recaptures the ratios from the current inputs, but only when all
        // three parse; otherwise the earlier ratios stay.
        this.lockTogle.onValueChanged.AddListener((n) =>
        {
            if (n && !string.IsNullOrEmpty(this.lengthInput.text) && !string.IsNullOrEmpty(this.heightIput.text) && !string.IsNullOrEmpty(this.widthInput.text))
            {
                var length = 1.0f;
               var width = 1.0f;
                var height = 1.0f;
                if (float.TryParse(this.lengthInput.text, out length) && float.TryParse(this.widthInput.text, out width) && float.TryParse(this.heightIput.text, out height))
                {
                    percentlw = length / width;
                    percenthw = height / width;
                    percentlh = length / height;
                }
            }
        });
        //长度
        this.lengthInput.onValueChanged.AddListener((string a) =>
        {
            // Only the focused field drives the others, so the text set below, which fires the
            // other fields' listeners, does not cascade back. For example, ratios 2 and 4 with
            // length 3000 give width 1500 and height 750, rounded by F0.
            if (this.lockTogle.isOn && this.lengthInput.isFocused && !string.IsNullOrEmpty(lengthInput.text))//锁定
            {
                var length = 1.0f;
                if (float.TryParse(this.lengthInput.text, out length))
                {
                    this.widthInput.text = (length / percentlw).ToString("F0");
                    this.heightIput.text = (length / percentlh).ToString("F0");
                }
            }
        });

        //宽度
        this.widthInput.onValueChanged.AddListener((string a) =>
        {
            if (this.lockTogle.isOn && widthInput.isFocused && !string.IsNullOrEmpty(widthInput.text))//锁定
            {
                var width = 1.0f;
                if (float.TryParse(this.widthInput.text, out width))
                {
                    // Width 1500 with ratios 2 and 0.5 gives length 3000 and height 750.
                    this.lengthInput.text = (width * percentlw).ToString("F0");
                    this.heightIput.text = (width * percenthw).ToString("F0");
                }
            }
        });

        //高度
        this.heightIput.onValueChanged.AddListener((string a) =>
        {
            if (this.lockTogle.isOn && heightIput.isFocused && !string.IsNullOrEmpty(heightIput.text))//锁定
            {
                var height = 1.0f;
                if (float.TryParse(this.heightIput.text, out height))
                {
                    // Height 750 gives width 750 / 0.5 = 1500 and length 750 × 4 = 3000.
                    this.widthInput.text = (height / percenthw).ToString("F0");
                    this.lengthInput.text = (height * percentlh).ToString("F0");
                }
            }
        });

        // The end-edit handlers only validate through JudgeInput and ignore its result. Once all
        // three fields are filled, the size string is rebuilt from them.
        lengthInput.onEndEdit.AddListener((string a) =>
        {
            ZFTools.JudgeInput(lengthInput, 10.0f, 9999999,
                MultilingualController.GetLocalizationStringByKey("长"));
            if (!string.IsNullOrEmpty(this.lengthInput.text) && !string.IsNullOrEmpty(this.widthInput.text) && !string.IsNullOrEmpty(this.heightIput.text))
            {
                this.curChoosePriceSize = this.lengthInput.text + "_" + this.widthInput.text + "_" + this.heightIput.text;
            }
        });
        widthInput.onEndEdit.AddListener((string a) =>
        {
            ZFTools.JudgeInput(widthInput, 10.0f, 9999999,
                MultilingualController.GetLocalizationStringByKey("宽"));
            if (!string.IsNullOrEmpty(this.lengthInput.text) && !string.IsNullOrEmpty(this.widthInput.text) && !string.IsNullOrEmpty(this.heightIput.text))
            {
                this.curChoosePriceSize = this.lengthInput.text + "_" + this.widthInput.text + "_" + this.heightIput.text;
            }
        });
        heightIput.onEndEdit.AddListener((string a) =>
        {
            // Height may be 0 when product is null or is in category 3180; otherwise it must be at
            // least 10.
            if (product != null && product.categoryID != 3180)
            {
                ZFTools.JudgeInput(heightIput, 10.0f, 9999999,
                MultilingualController.GetLocalizationStringByKey("高"));
            }
            else
            {
                ZFTools.JudgeInput(heightIput, 0, 9999999,
                MultilingualController.GetLocalizationStringByKey("高"));
            }
            

            if (!string.IsNullOrEmpty(this.lengthInput.text) && !string.IsNullOrEmpty(this.widthInput.text) && !string.IsNullOrEmpty(this.heightIput.text))
            {
                this.curChoosePriceSize = this.lengthInput.text + "_" + this.widthInput.text + "_" + this.heightIput.text;
            }
        });
        disLandInput.onEndEdit.AddListener((string a) =>
        {
            // The distance from the floor may be 0.
            ZFTools.JudgeInput(disLandInput, 0, 9999999,
                MultilingualController.GetLocalizationStringByKey("离地高"));
        });

        //收藏按钮
        favroiteBtn.onClick.AddListener(() =>
            {
                // Goes through the property setter, which sends the change and updates the icon.
                this.FavrioutState = !FavrioutState;

            }
        );

        // Both sub-panels start hidden; Open shows the fine-tune panel and turns its toggle on.
        finePanel.SetActive(false);
        orderPanel.SetActive(false);

        //勾选微调方式
        orderTog.onValueChanged.AddListener((n) =>
        {
            // Selecting the order/price tab rebuilds the price options from scratch via
            // RefreshPriceOptions. The three "unselect" objects act as the tab highlight, so exactly
            // one is hidden.
            if (n)
            {
                // Passing true makes RefreshPriceOptions clear the old buttons and request the
                // parent product.
                RefreshPriceOptions(true);
                orderUnselectGObj.SetActive(false);
                assortUnselectGObj.SetActive(true);
                moveUnselectGObj.SetActive(true);
            }
        });
        fineTog.onValueChanged.AddListener((n) =>
        {
            if (n)
            {
                finePanel.SetActive(true);
                // Each tab hides its own cover and shows the other two; the fine tab's cover is
                // moveUnselectGObj.
                orderUnselectGObj.SetActive(true);
                assortUnselectGObj.SetActive(true);
                moveUnselectGObj.SetActive(false);
            }
        });

        AssortToggle.onValueChanged.AddListener((n) =>
        {
            if (n)
            {
                orderUnselectGObj.SetActive(true);
                assortUnselectGObj.SetActive(false);
                moveUnselectGObj.SetActive(true);
            }
        });
        // The assort panel is set up once, at the same time as this panel's listeners.
        if(null!=assortPanelCtl)
        assortPanelCtl.Init();
    }

    /// <summary>
    /// Only true does anything. It clears the built option rows and image loads, stops earlier
    /// detail and parent requests, and asks for the parent of the current product;
    /// ProductParentCallback receives the answer.
    /// </summary>
    private void RefreshPriceOptions(bool state)
    {
        if (state == true)
        {
            DestroyChild();
            if (detailCoroutine != null)
                StopCoroutine(detailCoroutine);
            if (productParentCoroutine != null)
                StopCoroutine(productParentCoroutine);
            productParentCoroutine = PCController.pcController.GetProductParentController(long.Parse(DCPType.RoomProduct.productID), ProductParentCallback);
        }
    }

    private void ProductParentCallback(bool isSuccess, GetProductParentResponseData data)
    {
        // A failed parent request is dropped without an alert.
        if (isSuccess && data.IsOperationSuccess)
        {
            // this == null uses Unity's destroyed-object check, so answers that arrive after the
            // panel was destroyed or hidden are dropped.
            if (this == null || this.gameObject == null ||  !this.gameObject.activeSelf)
                return;
            List<string> productIDs = new List<string>();
            productIDs.Add(data.Result.ParentProductID.ToString());
            if (detailCoroutine != null)
                StopCoroutine(detailCoroutine);
            // The detail request asks for the parent product. It goes online when the parent
            // differs from the current product or the product is missing from PCDatabase; only a
            // cached product that is its own parent is built locally below.
            if (data.Result.ParentProductID != long.Parse(DCPType.RoomProduct.productID) || !PCDatabase.allProductsDataDic.ContainsKey(DCPType.RoomProduct.productID))
            {
                detailCoroutine = PCController.pcController.GetProductDetailOnlineController(productIDs, false, ProductCallBack);
            }
            else
            {
                #region 转换开始

                string pID = DCPType.RoomProduct.productID;
                                                            //产品型号
                if (mModels != null)
                {
                    // Each old list is emptied and then replaced with a new one for this product.
                    mModels.Clear();
                }
                mModels = new List<ServiceResponseProductModelData>();
                if (PCDatabase.proAndModelRelationalDic.ContainsKey(pID))
                {
                    List<string> modelIds = PCDatabase.proAndModelRelationalDic[pID];
                    foreach (string tmpModelId in modelIds)
                    {
                        if (PCDatabase.allProductModelsDataDic.ContainsKey(tmpModelId))
                        {
                            ServiceResponseProductModelData tmpData = PCDatabase.allProductModelsDataDic[tmpModelId];
                            mModels.Add(tmpData);
                        }
                    }
                }

                if (mPrices != null)
                {
                    mPrices.Clear();
                }
                mPrices = new List<ServiceResponseProductPriceData>();
                if (mPriceDetails != null)
                {
                    mPriceDetails.Clear();
                }
                mPriceDetails = new List<ServiceResponseProductPriceDetailData>();
                if (mPriceOptions != null)
                {
                    mPriceOptions.Clear();
                }
                mPriceOptions = new List<ServiceResponseProductPriceOptionData>();
                if (mPriceOptionDetails != null)
                {
                    mPriceOptionDetails.Clear();
                }
                mPriceOptionDetails = new List<ServiceResponseProductPriceOptionDetailData>();
                //price
                foreach (string pKey in PCDatabase.allProductPriceDic.Keys)
                {
                    ServiceResponseProductPriceData tmpData = PCDatabase.allProductPriceDic[pKey];
                    if (tmpData.ProductID.ToString() == pID)
                    {
                        mPrices.Add(tmpData);
                        foreach (string pdKey in PCDatabase.allProductPriceDetailsDic.Keys)
                        {
                            ServiceResponseProductPriceDetailData pdData = PCDatabase.allProductPriceDetailsDic[pdKey];
                            if (pdData.PriceID == tmpData.ID)
                            {
                                mPriceDetails.Add(pdData);
                            }
                        }
                    }
                }
                //priceOption
                foreach (string poKey in PCDatabase.allProductPriceOptionsDic.Keys)
                {
                    ServiceResponseProductPriceOptionData tmpData = PCDatabase.allProductPriceOptionsDic[poKey];
                    if (tmpData.ProductID.ToString() == pID)
                    {
                        mPriceOptions.Add(tmpData);
                    }
                }
                //priceOptionDetail
                foreach (string pdKey in PCDatabase.allProductPriceOptionsDetailDic.Keys)
                {
                    ServiceResponseProductPriceOptionDetailData tmpData = PCDatabase.allProductPriceOptionsDetailDic[pdKey];
                    if (tmpData.ProductID.ToString() == pID)
                    {
                        mPriceOptionDetails.Add(tmpData);
                    }
                }

                #endregion 转换结束
                // Uses the same view builder as the online path in ProductCallBack.
                initPriceView(mPriceOptions, mPriceOptionDetails, mPrices, mPriceDetails, curChoosedPrice);
            }
        }
    }

    /// <summary>
    /// 微调
    /// </summary>
    /// <param name="dir"></param>
    private void FineTune(string dir)
    {
        // Produces, for example, finetuning_3DProduct with changeType "left".
        var ctype = new ChangeType();
        //changeTypes
        ctype.paramsAry.changeType = dir;

        CombineMethod("finetuning", ctype, commandSuffix);
    }

    /// <summary>
    /// 镜像
    /// </summary>
    /// <param name="value"></param>
    private void Mirror(string value)
    {
        // MirrorValue is the enum name without its first character, the same form that confirm
        // sends.
        var ctype = new ChangeType();
        ctype.paramsAry.MirrorValue = value;
        CombineMethod("mirror", ctype, commandSuffix);
    }

    public override void Open(string str)
    {
        // The lock starts off on every opening, and Initialized then refills the inputs, ratios
        // and curProductID.
        base.Open(str);
        lockTogle.isOn = false;
        Initialized();
        //记录上传
        curChoosePriceSize = DCPType.RoomProduct.lastSetSize;
        curSelectOptionTitle = "";
        // The favourite lookup is stored in detailCoroutine, so a later detail or parent answer
        // stopping that handle can cancel it. Code 0 means favourite, 1 means not, and 2 leaves
        // the icon and state unchanged.
        detailCoroutine= ZFTools.GetProductFavrioutState(DCPType.RoomProduct.productID, (n) =>
         {
             bool value = false;

             switch (n)
             {
                 case 0:
                     value = true;
                     break;
                 case 1:
                     value = false;
                     break;
                 case 2:
                     return;
             }
             if (FavrioutIcon != null)
             {
                 FavrioutIcon.sprite = value ? favrioutSprite : unFavrioutSprite;
             }

             favrioutState = value;
         });
        //开启微调
        finePanel.SetActive(true);
        // Setting the fine toggle shows its panel and sets the tab covers through its listener;
        // changeToggleValue does this again 0.3 seconds later.
        fineTog.isOn = true;

        var categoryIDStr = DCPType.RoomProduct.categoryID.ToString();

        // The chair button appears only for categories listed in DrawRoomScript's
        // aroundTableCategorys.
        if (!string.IsNullOrEmpty(categoryIDStr))
        {
            if (DrawRoomScript.drawRoomScript != null && DrawRoomScript.drawRoomScript.aroundTableCategorys != null && DrawRoomScript.drawRoomScript.aroundTableCategorys.Contains(categoryIDStr))
            {
                putChiarBtn.gameObject.SetActive(true);
            }
            else
            {
                putChiarBtn.gameObject.SetActive(false);
            }
        }
        else
        {
            putChiarBtn.gameObject.SetActive(false);
        }

        // When the chair button is hidden, the edit-material button takes its position and size so
        // no gap is left; when it is shown, the edit-material button is back in its own place.
        if (!putChiarBtn.gameObject.activeSelf)
        {
            editMatBtn.transform.localPosition = putChiarBtn.transform.localPosition;
            editMatBtn.transform.GetComponent<RectTransform>().sizeDelta = putChiarBtn.transform.GetComponent<RectTransform>().sizeDelta;
        }
        else
        {
            editMatBtn.transform.localPosition = editMatBtnPosition;
            editMatBtn.transform.GetComponent<RectTransform>().sizeDelta = editMatBtnSize;
        }
        // Edit-material shows only for mini-version products, and apply-same only when
        // ShowMatSameAs is set.
        editMatBtn.gameObject.SetActive(DCPType.RoomProduct.isMiniVersion);
        ApplySameBtn.gameObject.SetActive(DCPType.RoomProduct.ShowMatSameAs);

        // The assort panel gets the current product ID. The new tip shows only when the locally
        // cached product's company is among the customer's extra company IDs.
        assortPanelCtl.ProductID = int.Parse(DCPType.RoomProduct.productID);
        AssortNewTip.SetActive(false);
        List<int> productIDs = new List<int>();
        productIDs.Add(int.Parse(DCPType.RoomProduct.productID));
        List<ServiceResponseProductData> products = PCDatabase.pcDatabase.GetProduct(productIDs);
        if (products != null && products.Count >= 1)
        {
            if (DrawRoomScript.drawRoomScript.CustomerExtraCompanyIDs.Contains(products[0].ProductCompanyID))
            {
                AssortNewTip.SetActive(true);
            }
        }

        // Sets the fine toggle again after 0.3 seconds; Close or the StopAllCoroutines in
        // ProductCallBack can cancel this first.
        StartCoroutine(changeToggleValue());
    }

    IEnumerator changeToggleValue()
    {
        yield return new WaitForSeconds(0.3f);
        fineTog.isOn = true;
    }

    /// <summary>
    /// Handles the detail answer for the parent product. StopAllCoroutines halts every coroutine on
    /// this component, including image loads and the delayed toggle. The data is then stored in
    /// PCDatabase, and the first product's lists replace the fields; nothing is built when the
    /// insert returns false.
    /// </summary>
    private void ProductCallBack(bool state, GetProductDetailsResponseData data)
    {
        if (state && data != null && data.IsOperationSuccess)
        {
            if (this == null || this.gameObject == null || !this.gameObject.activeSelf)
                return;
            if (data.Result != null && data.Result.Products != null && data.Result.Products.Count > 0)
            {
                this.StopAllCoroutines();
                //遍历数据数组
                if (PCDatabase.pcDatabase.insertProductByServiceResponseDatas(data.Result.Products))
                {
                    if (data.Result.Products.Count > 0)
                    {


                        ServiceResponseProductData mProductDetail = data.Result.Products[0];
                        if (mProductDetail != null)
                        {
                            mModels = mProductDetail.Models;
                            mPrices = mProductDetail.Prices;
                            mPriceDetails = mProductDetail.PriceDetails;
                            mPriceOptions = mProductDetail.PriceOptions;
                            mPriceOptionDetails = mProductDetail.PriceOptionDetails;
                            initPriceView(mPriceOptions, mPriceOptionDetails, mPrices, mPriceDetails, curChoosedPrice);
                        }

                    }
                }
            }
        }
        else
        {
            // Reached when state is false or data is not successful. With data null, the alert
            // and the diagnostic go out without a message.
            PCController.pcController.showAlertMessage(data != null ? data.ErrorMessage : "", 3);
            PCExampleClass tmp = new PCExampleClass();
            tmp.UploadAppDiagnosisForError("HouseChick3DEventPanel - ProductCallBack ErrorMessage: " + (data != null ? data.ErrorMessage : ""));
        }
    }

    /// <summary>
    /// Turns a clicked option detail into a scene command. The base values come from the room
    /// product: flip state, angle, size from realSize, and marginFloor. A detail with a child
    /// product becomes ChangeModel; a specification detail sends a new size; other non-model
    /// details send model, texture and price IDs. It runs after
    /// setCurChoosedPriceByPriceOptionDetailData, so curChoosedPrice already reflects the click.
    /// </summary>
    private void toU3dEngine(ServiceResponseProductPriceOptionDetailData clickedDetail)
    {

        var ctype = new ChangeType();
        ctype.paramsAry.MirrorValue = DCPType.RoomProduct.FlipStatus;
        ctype.paramsAry.angle = DCPType.RoomProduct.angle;
        string[] realSizeArr = DCPType.RoomProduct.realSize.Split('_');

        if (realSizeArr.Length == 3)
        {
            // realSize must split into three parts on '_' to set a size; a part that fails to
            // parse gives 0.
            double.TryParse(realSizeArr[0], out double length);
            double.TryParse(realSizeArr[1], out double width);
            double.TryParse(realSizeArr[2], out double height);
            ctype.paramsAry.length = length;
            ctype.paramsAry.width = width;
            ctype.paramsAry.height = height;
        }

        ctype.paramsAry.margin = DCPType.RoomProduct.marginFloor;
        List<int> recentPriceOptionDetailIDs = new List<int>();
        // Child-product branch. It starts from the clicked child product and price 0. It then
        // looks through the details of the newly chosen price for the first one whose ID matches
        // exactly one option detail that has a child product, and that child and its price ID are
        // used.
        if (clickedDetail.ChildProductID != null && clickedDetail.ChildProductID > 0)
        {
            int cProductId = (int)clickedDetail.ChildProductID;
            int cPriceId = 0;
            List<ServiceResponseProductPriceDetailData> curSelectPriceDetails = new List<ServiceResponseProductPriceDetailData>(mPriceDetails.Where(d => d.PriceID == curChoosedPrice.ID));
            bool hasFind = false;
            foreach (ServiceResponseProductPriceDetailData priceD in curSelectPriceDetails)
            {
                List<ServiceResponseProductPriceOptionDetailData> tData = new List<ServiceResponseProductPriceOptionDetailData>(mPriceOptionDetails.Where(d => { return d.ID == priceD.PriceOptionDetailID; }));
                if (tData.Count == 1)
                {
                    if (tData[0].ChildProductID != null)
                    {
                        cProductId = (int)tData[0].ChildProductID;
                        cPriceId = priceD.PriceID;
                        hasFind = true;
                        break;
                    }
                }
            }
            // Fallback when no detail of the chosen price names a child product. It takes the
            // option details matching the first price detail, records the first price whose
            // details share that child product, and uses the child when present. If nothing
            // matches, the clicked child product goes out with PriceID 0.
            if (!hasFind)
            {
                foreach (ServiceResponseProductPriceOptionDetailData optionDetail in new List<ServiceResponseProductPriceOptionDetailData>(mPriceOptionDetails.Where((d =>
               {
                   return d.ID == curSelectPriceDetails[0].PriceOptionDetailID;
               }))))
                {
                    foreach (ServiceResponseProductPriceDetailData priceD in curSelectPriceDetails)//每个价格的选用配置比较
                    {
                        if (new List<ServiceResponseProductPriceOptionDetailData>(mPriceOptionDetails.Where(d =>
                    {
                        return (d.ID == priceD.PriceOptionDetailID && d.ChildProductID == optionDetail.ChildProductID);
                    })).Count == 0)
                        {
                            continue;
                        }
                        cPriceId = priceD.PriceID;
                        break;//当前已选项是该选项，检测相同则换之前的模型
                    }
                    if (optionDetail.ChildProductID == null)
                        break;
                    cProductId = (int)optionDetail.ChildProductID;
                    hasFind = true;
                    break;
                }
            }

            ctype.paramsAry.ChildProductID = cProductId;
            ctype.paramsAry.roomProductGUID = DCPType.RoomProduct.gUID;
            ctype.paramsAry.PriceID = cPriceId;
            // curProductID becomes the child product, so later DCPType reads and the default price
            // choice in initPriceView follow it.
            this.curProductID = ctype.paramsAry.ChildProductID.ToString();
            CombineMethod("ChangeModel", ctype, commandSuffix);
            return;
        }
        else if (clickedDetail.BindType == ProductPriceOptionDetailDtoBindType.ProductPriceOptionDetailDtoSpecification)
        {
            // A specification title holds three numbers joined by '*'; for example, "1200*600*750"
            // gives length 1200, width 600 and height 750. This JSON goes straight to
            // fnClickToModifyTheProductSize rather than through CombineMethod, so no methodType is
            // set here.
            string[] titleArr = clickedDetail.Title.Split('*');
            if (titleArr.Length == 3)
            {
                ctype.paramsAry.length = double.Parse(titleArr[0]);
                ctype.paramsAry.width = double.Parse(titleArr[1]);
                ctype.paramsAry.height = double.Parse(titleArr[2]);
                string json = JsonConvert.SerializeObject(ctype);
                CUserInterface.userInterface.fnClickToModifyTheProductSize(json);
            }
            else
            {
                // Any other title shape shows the localized data-error alert and reports the
                // option's ProductID as a diagnostic.
                var tipsStr = MultilingualController.GetLocalizationStringByKey("数据异常");
                PCController.pcController.showAlertMessage(tipsStr, 3);
                PCExampleClass tmp = new PCExampleClass();
                tipsStr+= "HouseChick3DEventPanel toU3dEngine: ";
                tipsStr += string.Format(" ProducProductPriceOptionDetailtPrice.ProductID: {0} ", clickedDetail.ProductID);
                tmp.UploadAppDiagnosisForError(tipsStr);
            }
        }
        else if (clickedDetail.BindType != ProductPriceOptionDetailDtoBindType.ProductPriceOptionDetailDtoSpecification)
        {
            // A model-bound detail, or a missing current price, sends nothing here.
            if (clickedDetail.BindType != ProductPriceOptionDetailDtoBindType.ProductPriceOptionDetailDtoProductModel && curChoosedPrice != null)
            {
                // textureId becomes the first positive TextureID among the option details of the
                // current price, or stays 0 when there is none.
                int priceID = curChoosedPrice.ID;
                int textureId = 0;
                int ii = 0;
                for (; ii < ProductPriceOptionDetailsByPrice(curChoosedPrice).Count; ii++)
                {
                    if (ProductPriceOptionDetailsByPrice(curChoosedPrice)[ii].TextureID != null && ProductPriceOptionDetailsByPrice(curChoosedPrice)[ii].TextureID > 0)
                    {
                        textureId = (int)ProductPriceOptionDetailsByPrice(curChoosedPrice)[ii].TextureID;
                    }
                    if (textureId > 0)
                        break;
                }
                int modelID = 0;
                if (mModels != null)
                {
                    // modelID is the ModelID of a texture in mModels whose ID equals textureId;
                    // the break leaves only the texture loop. When mModels is null nothing is
                    // sent.
                    for (int i = 0; i < mModels.Count; i++)
                    {
                        ServiceResponseProductModelData md = mModels[i];
                        for (int j = 0; j < md.Textures.Count; j++)
                        {
                            if (textureId == md.Textures[j].ID)
                            {
                                modelID = md.Textures[j].ModelID;
                                break;
                            }
                        }
                    }
                    // Sent as ChangeModel, with MakeupID set to the texture and PriceID set to the
                    // current price.
                    ctype.paramsAry.ModelID = modelID;
                    ctype.paramsAry.MakeupID = textureId;
                    ctype.paramsAry.PriceID = priceID;
                    // Only the model and makeup change here: curProductID stays the option's product.
                    this.curProductID = clickedDetail.ProductID.ToString();
                    CombineMethod("ChangeModel", ctype, commandSuffix);
                    return;
                }

            }
        }
    }

    /// <summary>
    /// Builds one title and one button row per price option. Relationships are rebuilt first
    /// because IsSelectable and IsSelected read them while the buttons are being created.
    /// </summary>
    private void initPriceView(List<ServiceResponseProductPriceOptionData> PriceOptions
        , List<ServiceResponseProductPriceOptionDetailData> PriceOptionDetails
        , List<ServiceResponseProductPriceData> Prices
        , List<ServiceResponseProductPriceDetailData> PriceDetails
        , ServiceResponseProductPriceData choosedPrice)
    {
        // The button list and the relationships are reset, so no entries from an earlier build
        // remain.
        if (allButtonList == null)
        {
            allButtonList = new List<PriceOptionButtonNode>();
        }
        if (this.allButtonList.Count > 0)
        {
            this.allButtonList.Clear();
        }

        if (allPriceRelationship == null)
        {
            allPriceRelationship = new Dictionary<int, List<int>>();
        }
        if (allPriceRelationship.Count > 0) { allPriceRelationship.Clear(); }
        // Built from the mPrices and mPriceDetails fields. For example, details (price 3 → 7), (3
        // → 9) and (3 → 7) give 3 → [7, 9].
        for (int i = 0; i < mPrices.Count; i++)
        {
            ServiceResponseProductPriceData tmpPrice = mPrices[i];
            List<int> priceOptionDetailIDs = new List<int>();
            foreach (ServiceResponseProductPriceDetailData priceDetail in mPriceDetails)
            {
                if (priceDetail.PriceID == tmpPrice.ID)
                {
                    if (!priceOptionDetailIDs.Contains(priceDetail.PriceOptionDetailID))
                    {
                        priceOptionDetailIDs.Add(priceDetail.PriceOptionDetailID);
                    }
                }
            }
            if (priceOptionDetailIDs.Count > 0)
            {
                allPriceRelationship.Add(tmpPrice.ID, priceOptionDetailIDs);
            }
        }

        #region   //默认选中价格
        // Default price: gather the option details whose child product is curProductID, then
        // choose the first price in the dictionary's enumeration that uses all of them. With no
        // such detail or price, the first price is used; for example, "15" named by detail 7 picks
        // price 3 → [7, 9]. With no prices, curChoosedPrice keeps its earlier value.
        if (mPrices.Count > 0)
        {
            List<ServiceResponseProductPriceOptionDetailData> curSelectPriceOptionDetailDatas = new List<ServiceResponseProductPriceOptionDetailData>();
            List<int> curSelectPriceOptionDetailIDs = new List<int>();
            foreach (ServiceResponseProductPriceOptionDetailData optionDetail in mPriceOptionDetails)
            {
                if (optionDetail.ChildProductID != null && optionDetail.ChildProductID.ToString() == this.curProductID)
                {
                    curSelectPriceOptionDetailIDs.Add(optionDetail.ID);
                    curSelectPriceOptionDetailDatas.Add(optionDetail);
                }
            }
            if (curSelectPriceOptionDetailDatas.Count > 0)
            {
                bool find = true;
                foreach (int priceID in this.allPriceRelationship.Keys)
                {
                    List<int> priceOptionDetailIDs = this.allPriceRelationship[priceID];
                    find = true;
                    foreach (ServiceResponseProductPriceOptionDetailData chosenDetail in curSelectPriceOptionDetailDatas)
                    {
                        if (!priceOptionDetailIDs.Contains(chosenDetail.ID))
                        {
                            find = false;
                            break;
                        }
                    }
                    if (find)
                    {
                        this.curChoosedPrice = getPriceByID(priceID);
                        break;
                    }
                }
                if (!find)
                {
                    this.curChoosedPrice = mPrices[0];
                }
            }
            else
            {
                this.curChoosedPrice = mPrices[0];
            }
        }
        #endregion

        // Each option with at least two distinct details gets a title and a panel; an option with
        // a single choice gets no row. Details are counted by ID, so duplicates count once.
        for (int o = 0; o < PriceOptions.Count; o++)
        {
            ServiceResponseProductPriceOptionData td = PriceOptions[o];

            int buttonCount = 0;
            List<int> buttonIDs = new List<int>();
            for (int p = 0; p < PriceOptionDetails.Count; p++)
            {
                ServiceResponseProductPriceOptionDetailData tPriceOptionDetail = PriceOptionDetails[p];
                if (td.ID == tPriceOptionDetail.PriceOptionID)
                {
                    if (!buttonIDs.Contains(tPriceOptionDetail.ID))
                    {
                        buttonIDs.Add(tPriceOptionDetail.ID);
                        buttonCount += 1;
                    }
                }
            }
            if (buttonCount < 2)
            {
                continue;
            }

            GameObject title = Instantiate(titlePrefab);
            title.transform.SetParent(priceParent);
            title.name = td.Title;
            title.GetComponent<Text>().text = td.Title;
            // SetParent keeps the world transform by default, so local rotation and scale are
            // reset after each parenting.
            title.transform.localEulerAngles = Vector3.zero;
            title.transform.localScale = Vector3.one;

            GameObject panelObj = Instantiate(this.setContentPrefab);
            panelObj.name = td.Title + "Panel";
            panelObj.transform.SetParent(priceParent);
            panelObj.transform.localEulerAngles = Vector3.zero;
            panelObj.transform.localScale = Vector3.one;

            buttonIDs = new List<int>();
            for (int p = 0; p < PriceOptionDetails.Count; p++)
            {
                ServiceResponseProductPriceOptionDetailData tPriceOptionDetail = PriceOptionDetails[p];
                if (td.ID == tPriceOptionDetail.PriceOptionID)
                {
                    if (!buttonIDs.Contains(tPriceOptionDetail.ID))
                    {
                        buttonIDs.Add(tPriceOptionDetail.ID);

                        GameObject btnObj = null;

                        // DisplayType 0 uses the text prefab. Any other type uses the content
                        // prefab and loads TitleImageURL into its ContentImage when one is given.
                        if (tPriceOptionDetail.DisplayType == 0)
                        {
                            btnObj = Instantiate(this.contentTitlePrefab);
                        }
                        else
                        {
                            btnObj = Instantiate(this.contentPrefab);
                        }
                        btnObj.name = tPriceOptionDetail.Title;
                        btnObj.transform.SetParent(panelObj.transform);
                        btnObj.transform.localEulerAngles = Vector3.zero;
                        btnObj.transform.localScale = Vector3.one;
                        PriceOptionButtonNode pBtnNode = btnObj.GetComponent<PriceOptionButtonNode>();
                        if (pBtnNode == null)
                        {
                            pBtnNode = btnObj.AddComponent<PriceOptionButtonNode>();
                        }
                        pBtnNode.priceOptionDetailData = tPriceOptionDetail;
                        pBtnNode.OptionTitle = td.Title;

                        // A detail that no price uses is greyed out; SelectState marks the details
                        // used by curChoosedPrice.
                        if (!IsSelectable(pBtnNode.priceOptionDetailData))
                        {
                            pBtnNode.GetComponentInChildren<Text>().color = Color.gray;
                        }
                        pBtnNode.SelectState = IsSelected(pBtnNode.priceOptionDetailData);
                        if (tPriceOptionDetail.DisplayType == 0)
                        {
                            pBtnNode.ContextTitle = tPriceOptionDetail.Title;
                        }
                        else
                        {
                            pBtnNode.ContextTitle = tPriceOptionDetail.Title;
                            if (!string.IsNullOrEmpty(tPriceOptionDetail.TitleImageURL))
                            {
                                // The enumerator is stored before it starts, so DestroyChild and
                                // Close can stop it by the same reference.
                                Coroutines.Add(LoadSprite(tPriceOptionDetail.TitleImageURL, pBtnNode.ContentImage));
                                StartCoroutine(Coroutines[Coroutines.Count - 1]);
                            }
                        }

                        allButtonList.Add(pBtnNode);
                        // Removing before adding keeps at most one subscription of this handler on
                        // the node.
                        pBtnNode.CallBack -= OptionButtonCallBack;
                        pBtnNode.CallBack += OptionButtonCallBack;

                    }
                }
            }
        }

    }

    /// <summary>
    /// Order matters: the price is chosen first, toU3dEngine then reads it, and every button is
    /// repainted from the new price. Selectable text becomes dark grey (50, 50, 50) and the rest
    /// turns grey.
    /// </summary>
    private void OptionButtonCallBack(GameObject go)
    {
        PriceOptionButtonNode priceOptionButtonNode = go.GetComponent<PriceOptionButtonNode>();
        if (priceOptionButtonNode != null)
        {
            setCurChoosedPriceByPriceOptionDetailData(priceOptionButtonNode.priceOptionDetailData);
            toU3dEngine(priceOptionButtonNode.priceOptionDetailData);
            for (int i = 0; i < allButtonList.Count; i++)
            {
                if (allButtonList[i] != null)
                {
                    if (allButtonList[i].priceOptionDetailData != null)
                    {
                        allButtonList[i].SelectState = IsSelected(allButtonList[i].priceOptionDetailData);
                        if (allButtonList[i].GetComponentInChildren<Text>() != null)
                        {
                            if (!IsSelectable(allButtonList[i].priceOptionDetailData))
                            {
                                allButtonList[i].GetComponentInChildren<Text>().color = Color.gray;
                            }
                            else
                            {
                                allButtonList[i].GetComponentInChildren<Text>().color = new Color(50f / 255, 50f / 255, 50f / 255);
                            }
                            bool choosedState = IsSelected(allButtonList[i].priceOptionDetailData);
                            allButtonList[i].SelectState = choosedState;
                            if (choosedState)
                            {
                                // Matched by localized option title: a selected 规格 button sets the
                                // size string to its title, and a selected 产品型号 button sets the
                                // option title sent on confirm.
                                if (allButtonList[i].OptionTitle == MultilingualController.GetLocalizationStringByKey("规格"))
                                {
                                    this.curChoosePriceSize = allButtonList[i].priceOptionDetailData.Title;
                                }

                                if (allButtonList[i].OptionTitle == MultilingualController.GetLocalizationStringByKey("产品型号"))
                                {
                                    this.curSelectOptionTitle = allButtonList[i].priceOptionDetailData.Title;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    //点击选项按钮之后。选择定价
    private void setCurChoosedPriceByPriceOptionDetailData(ServiceResponseProductPriceOptionDetailData priceOptionDetailData)
    {
        // Nothing changes when no price uses the clicked detail, when there is no current price or
        // relationship entry for it, or when the current price already includes the detail.
        if (IsSelectable(priceOptionDetailData))
        {

            if (priceOptionDetailData != null)
            {
                if (this.curChoosedPrice != null)
                {
                    if (this.allPriceRelationship != null)
                    {
                        if (this.allPriceRelationship.ContainsKey(curChoosedPrice.ID))
                        {
                            List<int> curChoosedPriceOptionDetailIDs = this.allPriceRelationship[curChoosedPrice.ID];
                            if (!curChoosedPriceOptionDetailIDs.Contains(priceOptionDetailData.ID))//这是新增的内容，说明其他的也需要动
                            {
                                // The wanted set is the current price's details from other options
                                // plus the clicked one. For example, with price 1 → [size A, red],
                                // a click on size B wants [red, size B]. The first price holding
                                // all of these wins, say price 2. If none does, the first price
                                // holding size B wins, say price 3 → [size B, blue].
                                List<ServiceResponseProductPriceOptionDetailData> allPriceOptions = new List<ServiceResponseProductPriceOptionDetailData>();
                                List<int> tCurChoosedPriceOptionDetailIDs = new List<int>();
                                foreach (ServiceResponseProductPriceOptionDetailData optionDetail in this.mPriceOptionDetails)
                                {
                                    if (curChoosedPriceOptionDetailIDs.Contains(optionDetail.ID) && !tCurChoosedPriceOptionDetailIDs.Contains(optionDetail.ID))
                                    {
                                        if (optionDetail.PriceOptionID != priceOptionDetailData.PriceOptionID)
                                        {
                                            tCurChoosedPriceOptionDetailIDs.Add(optionDetail.ID);
                                            allPriceOptions.Add(optionDetail);
                                        }
                                    }
                                }
                                allPriceOptions.Add(priceOptionDetailData);
                                if (allPriceOptions.Count > 0)
                                {
                                    bool find = true;
                                    foreach (int priceID in this.allPriceRelationship.Keys)
                                    {
                                        List<int> priceOptionDetailIDs = this.allPriceRelationship[priceID];
                                        find = true;
                                        foreach (ServiceResponseProductPriceOptionDetailData chosenDetail in allPriceOptions)
                                        {
                                            if (!priceOptionDetailIDs.Contains(chosenDetail.ID))
                                            {
                                                find = false;
                                                break;
                                            }
                                        }
                                        if (find)
                                        {
                                            this.curChoosedPrice = getPriceByID(priceID);
                                            break;
                                        }
                                    }
                                    if (!find)//没有找到合适的定价
                                    {
                                        foreach (int priceID in this.allPriceRelationship.Keys)
                                        {
                                            List<int> priceOptionDetailIDs = this.allPriceRelationship[priceID];
                                            if (priceOptionDetailIDs.Contains(priceOptionDetailData.ID))
                                            {
                                                this.curChoosedPrice = getPriceByID(priceID);
                                                return;
                                            }
                                        }
                                    }

                                }

                            }
                        }
                    }
                }
            }
        }

    }

    //竞选得到价格的方法
    private ServiceResponseProductPriceData getPriceByID(int id)
    {
        // Linear search of mPrices; returns null when no price has the ID.
        ServiceResponseProductPriceData choosedPrice = null;
        foreach (ServiceResponseProductPriceData td in mPrices)
        {
            if (td.ID == id)
            {
                choosedPrice = td;
                break;
            }
        }
        return choosedPrice;
    }

    #region 展示数据工具方法
    /// <summary>
    /// 此选项值是否可选择
    /// </summary>
    /// <param name="BtnPriceOptionDetail"></param>
    /// <returns></returns>

    private bool IsSelectable(ServiceResponseProductPriceOptionDetailData BtnPriceOptionDetail)
    {
        // True when at least one price in allPriceRelationship uses the detail, so choosing it can
        // lead to some price.
        bool state = false;
        foreach (int pID in allPriceRelationship.Keys)
        {
            if (allPriceRelationship[pID].Contains(BtnPriceOptionDetail.ID))
            {
                state = true;
            }
        }
        return state;
    }

    /// <summary>
    /// 选项值是否以选中
    /// </summary>
    /// <param name="BtnPriceOptionDetail"></param>
    /// <returns></returns>
    private bool IsSelected(ServiceResponseProductPriceOptionDetailData BtnPriceOptionDetail)
    {
        // True only when the current price's relationship entry holds the detail ID; false when
        // there is no current price or no entry for it.
        bool state = false;
        List<int> optionDetailIDs = new List<int>();
        if (curChoosedPrice != null)
        {
            if (this.allPriceRelationship != null)
            {
                if (this.allPriceRelationship.ContainsKey(curChoosedPrice.ID))
                {
                    optionDetailIDs = this.allPriceRelationship[curChoosedPrice.ID];
                    for (int i = 0; i < optionDetailIDs.Count; i++)
                    {
                        if (BtnPriceOptionDetail.ID == optionDetailIDs[i])
                        {
                            state = true;
                            break;
                        }
                    }
                }
            }
        }
        return state;
    }

    #region 网络获取数据

    /// <summary>
    /// 此定价对应的价格描述信息
    /// </summary>
    /// <param name="tPrice"></param>
    private List<ServiceResponseProductPriceDetailData> PriceDetailsByPrice(ServiceResponseProductPriceData tPrice)
    {
        // Returns the entries of mPriceDetails whose PriceID is the given price's ID, in list
        // order.
        List<ServiceResponseProductPriceDetailData> tPriceDetail = new List<ServiceResponseProductPriceDetailData>();
        for (int i = 0; i < mPriceDetails.Count; i++)
        {
            if (tPrice.ID == mPriceDetails[i].PriceID)
            {
                tPriceDetail.Add(mPriceDetails[i]);
            }
        }
        return tPriceDetail;
    }
    private List<ServiceResponseProductPriceOptionDetailData> PriceOptiondetailsByPriceOptiondetailIDs(List<int> PriceOptiondetailIDs)
    {
        // Keeps the order of mPriceOptionDetails and adds each matching object once, whatever the
        // order or repeats in the ID list.
        List<ServiceResponseProductPriceOptionDetailData> ProductPriceOptionDetails = new List<ServiceResponseProductPriceOptionDetailData>();
        for (int i = 0; i < mPriceOptionDetails.Count; i++)
        {
            for (int j = 0; j < PriceOptiondetailIDs.Count; j++)
            {
                if (PriceOptiondetailIDs[j] == mPriceOptionDetails[i].ID && !ProductPriceOptionDetails.Contains(mPriceOptionDetails[i]))
                {
                    ProductPriceOptionDetails.Add(mPriceOptionDetails[i]);
                }
            }
        }
        return ProductPriceOptionDetails;
    }

    /// <summary>
    /// 此定价对应的价格选项信息
    /// </summary>
    /// <param name="tPrice"></param>
    /// <returns></returns>
    private List<ServiceResponseProductPriceOptionDetailData> ProductPriceOptionDetailsByPrice(ServiceResponseProductPriceData tPrice)
    {
        // Chains the two helpers: price → its price details → their option detail IDs → the option
        // detail objects.
        List<ServiceResponseProductPriceDetailData> tPriceDetails = PriceDetailsByPrice(tPrice);
        List<int> tPriceOptionDetailIDs = new List<int>();
        for (int i = 0; i < tPriceDetails.Count; i++)
        {
            tPriceOptionDetailIDs.Add(tPriceDetails[i].PriceOptionDetailID);
        }
        return PriceOptiondetailsByPriceOptiondetailIDs(tPriceOptionDetailIDs);
    }

    #endregion 网络获取数据

    #endregion 展示数据工具方法

    private void Initialized()
    {
        // Registers the panel as a pop-up with UIBaseManger on each Open.
        IsPopup = true;
        UIBaseManger.AddPop(this);
        // JsonValue may hold either a DoubleClickProduct or a bare RoomProductDto, and the second
        // parse covers the bare form. curProductID is taken here before DCPType is read below,
        // because DCPType overwrites productID with curProductID.
        var obj = JsonConvert.DeserializeObject<DoubleClickProduct>(JsonValue);
        if (obj.RoomProduct == null)
        {
            var roomProduct = JsonConvert.DeserializeObject<RoomProductDto>(JsonValue);
            obj.RoomProduct = roomProduct;
        }
        if (obj.RoomProduct != null)
        {
            this.curProductID = obj.RoomProduct.productID;
        }
        text.text = DCPType.RoomProduct.productID;
        // realSize is read as three '_'-separated parts; for example, "1200_600_750" fills length,
        // width and height.
        string[] realSizeArr = DCPType.RoomProduct.realSize.Split('_');
        lengthInput.text = realSizeArr[0];
        widthInput.text = realSizeArr[1];
        heightIput.text = realSizeArr[2];
        // Shows marginFloor times 10 as a whole number; for example, 7.5 shows as "75".
        disLandInput.text = string.Format("{0:F0}", (DCPType.RoomProduct.marginFloor * 10.0f));
        // FlipStatus, with an "a" in front, names a MirrorEnum member, and that member's numeric
        // value starts the mirror counter.
        EnumIndex = (int)Enum.Parse(typeof(MirrorEnum), "a" + DCPType.RoomProduct.FlipStatus);

        // The lock ratios are taken from the freshly filled inputs.
        percentlw = float.Parse(lengthInput.text) / float.Parse(widthInput.text);
        percenthw = float.Parse(heightIput.text) / float.Parse(widthInput.text);
        percentlh = float.Parse(lengthInput.text) / float.Parse(heightIput.text);
    }

    private void RotationHandle(float angle)
    {
        // The angle reported by the drag component is sent as rotation_3DProduct.
        var ctype = new ChangeType();
        //changeTypes
        ctype.paramsAry.angle = angle;

        CombineMethod("rotation", ctype, commandSuffix);
    }

    /// <summary>
    /// methodType is the method plus the suffix, so "delete" with the default becomes
    /// "delete_3DProduct". The whole ChangeType is then serialized with Json.NET and passed to
    /// fnModifyProduce3D.
    /// </summary>
    private void CombineMethod(string method, ChangeType ctype, string suffix = commandSuffix)
    {
        ctype.methodType = string.Format("{0}{1}", method, suffix);
        string json = JsonConvert.SerializeObject(ctype);
        CUserInterface.userInterface.fnModifyProduce3D(json);
    }

    public DoubleClickProduct DCPType
    {
        get
        {
            // Each read deserializes JsonValue afresh, so changes to the returned object last only
            // for that read. productID is replaced by curProductID, and product is refreshed as a
            // side effect.
            var obj = JsonConvert.DeserializeObject<DoubleClickProduct>(JsonValue);
            if (obj.RoomProduct == null)
            {
                var roomProduct = JsonConvert.DeserializeObject<RoomProductDto>(JsonValue);
                obj.RoomProduct = roomProduct;
            }
            if (obj.RoomProduct != null)
            {
                obj.RoomProduct.productID = curProductID;
            }
            this.product = obj.RoomProduct;
            return obj;
        }
    }

    /// <summary>
    /// 清除所有子节点(用于重建之前)
    /// </summary>
    private void DestroyChild()
    {
        // The sprite loads were started by enumerator, so they are stopped by theirs, as in Close.
        foreach (IEnumerator tmpCo in Coroutines)
        {
            StopCoroutine(tmpCo);
        }
        Coroutines.Clear();
        // DestroyImmediate in reverse order removes each child at once, so indices stay valid as
        // the count shrinks. New option rows added in the same frame never sit beside old ones.
        if (priceParent.childCount > 0)
        {
            for (int i = priceParent.childCount - 1; i >= 0; i--)
            {
                DestroyImmediate(priceParent.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// An empty URL or a missing image ends the load at once. On success the texture becomes a
    /// sprite covering the whole image with a centred pivot; on failure the image keeps its sprite.
    /// The request is disposed once it completes.
    /// </summary>
    private IEnumerator LoadSprite(string url, Image image)
    {
        if (string.IsNullOrEmpty(url) || image == null)
        {
            yield break;
        }
        UnityWebRequest request = UnityWebRequestTexture.GetTexture(url);
        yield return request.SendWebRequest();
        if (request.result == UnityWebRequest.Result.Success)
        {
            Texture2D content = DownloadHandlerTexture.GetContent(request);
            if (content != null)
            {
                Sprite spr = Sprite.Create(content, new Rect(0, 0, content.width, content.height), new Vector2(0.5f, 0.5f));
                image.sprite = spr;
            }
        }
        request.Dispose();
    }
   
    public override void Close()
    {
        // Leaves the fine toggle on, then stops the image loads, the detail or favourite request
        // and the parent request. The assort panel closes before base.Close.
        fineTog.isOn = true;
        foreach (IEnumerator tmpCo in Coroutines)
        {
            StopCoroutine(tmpCo);
        }
        Coroutines.Clear();
        if (detailCoroutine != null)
            StopCoroutine(detailCoroutine);
        if (productParentCoroutine != null)
            StopCoroutine(productParentCoroutine);
        this.assortPanelCtl.Close();
        base.Close();
    }
}

/*
 * Shows the details of one saved layout solution: a pageable gallery of its rendered images, a
 * list of its products, and buttons to favourite, edit, delete, save a copy or open it in 3D. Init
 * wires the buttons once. Initialize takes a detail response, filters its products, registers
 * every image URL in imageTextures with a null placeholder, shows page 0 and calls CallbackOpen.
 * CallbackOpen starts one download coroutine per image and fills pooled product rows. Each
 * finished download stores its texture under its URL and re-sets PageIndex, so the visible page
 * redraws once its texture arrives. Close empties every cache and stops pending downloads, so the
 * panel must be initialized again before it shows data.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ViewSolutionsDetailsPanel : UIView
{
    /// <summary>
    /// Pages of the gallery in display order; Initialize adds only images that have both an
    /// ImageURL and a SmallImageURL.
    /// </summary>
    public List<BuildingImages> imagesList = new List<BuildingImages>();
    /// <summary>
    /// Keyed by image URL; a null value is a placeholder for a download that has not finished or
    /// has failed. The PageIndex setter reads entries with the indexer, so a key must exist before
    /// its page is drawn.
    /// </summary>
    private Dictionary<string, Texture2D> imageTextures = new Dictionary<string, Texture2D>();
    /// <summary>
    /// Overwritten from result.TimeRemaining in Initialize; a value of 0 or below there turns on
    /// NoPermission.
    /// </summary>
    private int timeRemaining = 10;

    public Button closeBtn;
    public Button favrioutnBtn;
    public Button enterBtn;
    public Button saveAsBtn;

    public RawImage solutionImage;
    public Button ShowPanoBtn;
    public Image ShowPanoImage;
    public Text ShowPannoText;
    public Button leftBtn;
    public Button rightBtn;

    public GameObject furPrefab;
    public Transform parent;
    public GameObject mask;

    private int solutionID;
    private string jsonValue;
    private List<ProductNode> _nodeList;
    private bool editorState;

    /// <summary>
    /// Product thumbnail URLs already requested, kept without duplicates and emptied in
    /// CloseWithActive.
    /// </summary>
    private List<string> loadedSmallImage = new List<string>();
    /// <summary>
    /// Bounding box for the main image; the longer side of a texture is stretched to this box and
    /// the other side is scaled to keep the aspect ratio.
    /// </summary>
    private Vector2 maxVec = new Vector2(983, 740.48f);
    public Sprite favrioutSprite, unFavrioutSprite;

    private Image favrioutImage;
    public Image FavrioutImage
    {
        // Finds the child named "Image" under favrioutnBtn on first access and caches it, so that
        // child must exist in the button's hierarchy.
        get
        {
            if (favrioutImage == null)
                favrioutImage = favrioutnBtn.transform.Find("Image").GetComponent<Image>();
            return favrioutImage;
        }
    }
    /// <summary>
    /// Set in Initialize; most button handlers dereference it, so they expect Initialize to have
    /// run with a non-null result.
    /// </summary>
    private GetHouseLayoutSolutionDetailReponseData Result { get; set; }

    public Text NameText, ProductNum;

    //添加编辑和删除面板
    public Button EditBtn, solutionImageBtn, BiggerBtn, DeleteBtn;
    /// <summary>
    /// 修图：自己的方案可修改当前图片
    /// </summary>
    public Button ChangePhotoBtn;


    //添加登录时长面板
    public Button TimeRemaingTip;
    public Text TimeRemaingText;

    public Text typeText;    
    public GameObject lightPackageTypeGObj;
    public Text lightPackageTypeText;
    public Sprite videoBtnSprite, panoBtnSprite, roamingBtnSprite;
    public Text allTitleText;
    /// <summary>
    /// Chooses which category list filters the products in Initialize and is passed on to
    /// OpenExistingDesign.
    /// </summary>
    private bool displayFactoryHard = false;

    private int pageIndex;
    [HideInInspector]
    public int PageIndex
    {
        get { return pageIndex; }
        // Single place that redraws the gallery: it updates arrow visibility, the light package
        // and type labels, the overlay button, the loading mask and the image size for the chosen
        // page.
        private set
        {
            try
            {
                // Cleared first so a page whose texture is not yet available shows nothing instead
                // of the previous page's picture.
                solutionImage.texture = null;
                if (value >= PageCount)
                {
                    value = PageCount;
                }

                if (value <= 0)
                {
                    value = 0;
                }

                // Left arrow is hidden on the first page and right arrow on the last; with
                // PageCount 3 and value 2, left is shown and right hidden.
                ButtonState(value > 0, value + 1 < PageCount);
                pageIndex = value;
                // Records the requested page; GetSmallTexture compares it with PageIndex before
                // forcing a redraw.
                TempIndex = value;

                if (imagesList.Count > 0)
                {
                    // Draws only when either URL of the page has a dictionary entry; Initialize
                    // creates these entries and CloseWithActive removes them, so after closing
                    // nothing is drawn.
                    if (imagesList.Count > value && (imageTextures.ContainsKey(imagesList[value].ImageURL)
                        || imageTextures.ContainsKey(imagesList[value].SmallImageURL)))
                    {
                        if(!string.IsNullOrEmpty(ShareMethods.returnLightPackageStringByID(imagesList[value].RenderLightPackage)))
                        {
                            lightPackageTypeGObj.SetActive(true);
                            lightPackageTypeText.text = ShareMethods.returnLightPackageStringByID(imagesList[value].RenderLightPackage);
                        }
                        else
                        {
                            lightPackageTypeGObj.SetActive(false);
                            lightPackageTypeText.text = "";
                        }

                        string typestr = ZFTools.ReturnImageType(imagesList[value].Type);
                        typeText.text = typestr;
                        // Types 3 and 5 show the small image with an overlay button that calls
                        // OpenPano; type 3 uses the pano sprite and type 5 the roaming sprite, and
                        // the enlarge button is hidden.
                        if (imagesList[value].Type == 3 || imagesList[value].Type == 5)
                        {
                            // The mask stays visible while the small image's placeholder is still
                            // null, i.e. until its download stores a texture.
                            if (!string.IsNullOrEmpty(imagesList[value].SmallImageURL) && imageTextures[imagesList[value].SmallImageURL] == null)
                            {
                                mask.SetActive(true);
                            }
                            else
                            {
                                mask.SetActive(false);
                            }

                            if (!string.IsNullOrEmpty(imagesList[value].SmallImageURL))
                            {
                                solutionImage.texture = imageTextures[imagesList[value].SmallImageURL];
                                ShowPanoBtn.onClick.RemoveAllListeners();
                                ShowPanoBtn.gameObject.SetActive(false);
                                ShowPannoText.text = "";
                                BiggerBtn.gameObject.SetActive(true);
                            }

                            if (imagesList[value].Type == 3)
                            {
                                ShowPanoBtn.onClick.RemoveAllListeners();
                                ShowPanoBtn.gameObject.SetActive(true);
                                ShowPanoImage.sprite = panoBtnSprite;
                                ShowPannoText.text = "";
                                BiggerBtn.gameObject.SetActive(false);
                                // The lambda captures the setter's value, so the button opens the
                                // image of the page that was current when it was wired.
                                ShowPanoBtn.onClick.AddListener(() =>
                                {
                                    OpenPano(imagesList[value].ImageURL, imagesList[value].GUID);
                                });
                            }
                            else if (imagesList[value].Type == 5)
                            {
                                ShowPanoBtn.onClick.RemoveAllListeners();
                                ShowPanoBtn.gameObject.SetActive(true);
                                ShowPanoImage.sprite = roamingBtnSprite;
                                ShowPannoText.text = "";
                                BiggerBtn.gameObject.SetActive(false);
                                ShowPanoBtn.onClick.AddListener(() =>
                                {
                                    OpenPano(imagesList[value].ImageURL, imagesList[value].GUID);
                                });
                            }
                        }
                        else if (imagesList[value].Type == 7 || imagesList[value].Type == 8 || imagesList[value].Type == 9)
                        {
                            if (!string.IsNullOrEmpty(imagesList[value].SmallImageURL) && imageTextures[imagesList[value].SmallImageURL] == null)
                            {
                                mask.SetActive(true);
                            }
                            else
                            {
                                mask.SetActive(false);
                            }

                            if (!string.IsNullOrEmpty(imagesList[value].SmallImageURL))
                            {
                                ShowPanoBtn.onClick.RemoveAllListeners();
                                solutionImage.texture = imageTextures[imagesList[value].SmallImageURL];
                                ShowPanoBtn.gameObject.SetActive(true);
                                ShowPanoImage.sprite = videoBtnSprite;
                                ShowPannoText.text = "";
                                BiggerBtn.gameObject.SetActive(false);
                                ShowPanoBtn.onClick.AddListener(() =>
                                {
                                    openVideo(imagesList[value].ImageURL, imagesList[value].GUID);
                                });
                            }
                        }
                        else
                        {
                            // Every other type shows the full ImageURL texture with no overlay
                            // button and with the enlarge button available.
                            if (!string.IsNullOrEmpty(imagesList[value].ImageURL) && imageTextures[imagesList[value].ImageURL] == null)
                            {
                                mask.SetActive(true);
                            }
                            else
                            {
                                mask.SetActive(false);
                            }
                            if (!string.IsNullOrEmpty(imagesList[value].ImageURL))
                            {
                                solutionImage.texture = imageTextures[imagesList[value].ImageURL];
                                ShowPanoBtn.onClick.RemoveAllListeners();
                                ShowPanoBtn.gameObject.SetActive(false);
                                ShowPannoText.text = "";
                                BiggerBtn.gameObject.SetActive(true);
                            }
                        }


                        //计算图片宽高比，显示图片
                        var rect = solutionImage.transform.GetComponent<RectTransform>();
                        // Landscape 2000x1000 gives 983 x (1000*983/2000) = 983 x 491.5; portrait
                        // 800x1600 gives (800*740.48/1600) x 740.48 = 370.24 x 740.48; a square
                        // texture takes the else branch and becomes 740.48 x 740.48.
                        if (solutionImage.texture != null)
                        {
                            if (solutionImage.texture.width > solutionImage.texture.height)
                            {
                                rect.sizeDelta = new Vector2(maxVec.x, solutionImage.texture.height * (maxVec.x / solutionImage.texture.width));
                            }
                            else
                            {
                                rect.sizeDelta = new Vector2(solutionImage.texture.width * (maxVec.y / solutionImage.texture.height), maxVec.y);
                            }
                        }

                        
                    }
                }
                else
                    mask.SetActive(false);
            }
            catch (Exception e)
            {
            }

        }
    }

    private void openVideo(string imageUrl, string imageGuid)
    {
        // Only the URL is passed to the video preview; the GUID is not used here.
        VideoPreviewPanel.Instance.InitializeVideo(imageUrl);
    }

    /// <summary>
    /// 打开全景图
    /// </summary>
    private void OpenPano(string imageUrl, string imageGuid)
    {
        // A URL not ending in .png or .jpg (case-insensitive) is treated as a ready viewing link:
        // it gets a QR code titled with the solution name and is opened directly. Image URLs
        // instead go to the server to generate a link first.
        if (!imageUrl.ToLower().EndsWith(".png") && !imageUrl.ToLower().EndsWith(".jpg"))
        {
            if (Result != null)
                QrCodeManger.Instance.InitializeQC(imageUrl, Result.Name);
            else
                QrCodeManger.Instance.InitializeQC(imageUrl, "");
            OpenWithBrowser(imageUrl);
        }
        else
        {
            var data = new RenderHousePanoramaRequestData()
            {
                RoomGUID = "",
                SolutionGUID = "",
                ImageGUID = imageGuid,
                ImageURL = imageUrl
            };
            // The loading panel stays up until the link request calls back; the callback closes it
            // on success and on failure.
            ZFTools.OpenLoadingPanel(MultilingualController.GetLocalizationStringByKey("正在生成链接,请稍候...")); //正在生成链接,请稍候...
            if (data != null)
            {
                PCController.pcController.personRenderHousePanorama(data, (n, tempData) =>
                 {
                     ZFTools.CloseLoadingPanel();
                     // n reports whether the request itself succeeded and IsOperationSuccess
                     // whether the server produced a link; both must hold before the returned link
                     // is shown as a QR code and opened.
                     if (n && tempData.IsOperationSuccess)
                     {
                         if (Result != null)
                             QrCodeManger.Instance.InitializeQC(tempData.Result, Result.Name);
                         else
                             QrCodeManger.Instance.InitializeQC(tempData.Result, "");
                         OpenWithBrowser(tempData.Result);
                     }
                     else
                         ZFTools.AlertTips(MultilingualController.GetLocalizationStringByKey("全景图链接生成失败") + " :" + tempData.ErrorMessage, 1f);  //全景图链接生成失败
                 });
            }
            else
                ZFTools.CloseLoadingPanel();
        }
    }

    /// <summary>
    /// Process.Start with a URL hands it to the operating system's default handler. On failure only
    /// a tip is shown, pointing the user to the QR code that OpenPano set up just before this call.
    /// </summary>
    private void OpenWithBrowser(string url)
    {
        try
        {
            System.Diagnostics.Process.Start(url);
        }
        catch (Exception e)
        {
            ZFTools.AlertTips(MultilingualController.GetLocalizationStringByKey("浏览器打开全景图失败，请扫描二维码查看"), 1f);  //浏览器打开全景图失败，请扫描二维码查看
        }
    }

    private bool favrioutSate;
    public bool FavrioutState
    {
        get { return favrioutSate; }
        // The stored state changes right away while RoomSolutionState runs. Its callback swaps the
        // sprite when the change succeeded and flips the stored value back when it failed. Setting
        // the current value again returns early and sends no request.
        private set
        {
            if (value == favrioutSate)
                return;
            ZFTools.RoomSolutionState(value, Result.GUID, n =>
            {
                if (n)
                {
                    FavrioutImage.sprite = value ? favrioutSprite : unFavrioutSprite;
                    //将文本设置为‘收藏’
                    favrioutnBtn.GetComponentInChildren<Text>().text = MultilingualController.GetLocalizationStringByKey("收藏"); //收藏
                    LayoutRebuilder.ForceRebuildLayoutImmediate(favrioutnBtn.GetComponent<RectTransform>());
                }
                else
                    favrioutSate = !value;
            });
            favrioutSate = value;
        }
    }

    /// <summary>
    /// Equals imagesList.Count after Initialize and is reset to 0 in CloseWithActive.
    /// </summary>
    public int PageCount;
    public Texture2D defalutTex;
    int TempIndex;
    /// <summary>
    /// Set by Initialize when a non-VIP customer's trial time has run out; it blocks entering 3D
    /// and editing.
    /// </summary>
    private bool NoPermission = false;

    public override void Init()
    {
        closeBtn.onClick.AddListener(() =>
        {
            // If the custom details panel is showing, it is opened again before this panel closes.
            if (UIManger.Instance.OpenPanel<CustomDetailsPanel>().gameObject.activeSelf)
            {
                UIManger.Instance.OpenPanel<CustomDetailsPanel>().Open();
            }
            Close();
        });

        enterBtn.onClick.AddListener(() =>
        {
            // Without permission the user gets an upgrade path instead: the payment panel for any
            // language other than "zh-hans", otherwise the trial QR panel.
            if (NoPermission)
            {
                //查看无限试用方式
                if (CSencesController.curLanguageStr.ToLower() != "zh-hans")
                {
                    PayOrderPanel.Instance.Open(null);
                }
                else
                {
                    UIManger.Instance.OpenPanel<ShowCyleLixQRPanel>().Open(MultilingualController.GetLocalizationStringByKey("会员试用"), true);
                }
            }
            else
                To3DScenceClick(0);
        });

        saveAsBtn.onClick.AddListener(() =>
        {
            // Limits on copies for non-VIP users: CustomerIdentity.YeZhu may save while
            // getSolutionNum() is below 10, other identities only while it is 0. A YeZhu user with
            // 9 solutions proceeds; with 10 the no-permission panel opens. Copies pass stateID 1,
            // entering passes 0.
            if (!ZFTools.IsVip)
            {
                //游客
                if (ZFTools.PersonIdentity == CustomerIdentity.YeZhu)
                {
                    if (ZFTools.getSolutionNum() >= 10)
                    {
                        NoPermissionPanel.Instance.Open(0);
                        return;
                    }
                    To3DScenceClick(1);
                }
                else
                {
                    if (ZFTools.getSolutionNum() >= 1)
                    {
                        NoPermissionPanel.Instance.Open(0);
                        return;
                    }
                    To3DScenceClick(1);
                }
            }
            else
                To3DScenceClick(1);
        });

        favrioutnBtn.onClick.AddListener(() =>
        {
            // Goes through the FavrioutState setter, which sends the change to the server.
            FavrioutState = !FavrioutState;
        });

        leftBtn.onClick.AddListener(() =>
        {
            // Paging relies on the setter for clamping and redrawing.
            PageIndex--;
        });
        rightBtn.onClick.AddListener(() =>
        {
            PageIndex++;
        });

        EditBtn.onClick.AddListener(() =>
        {
            if(NoPermission)
                NoPermissionPanel.Instance.Open(1);
            else
            {
                UIManger.Instance.OpenPanel<SaveWithSolutionPanel>().Result = Result;
                UIManger.Instance.OpenPanel<SaveWithSolutionPanel>().Open();
            }

        });

        solutionImageBtn.onClick.AddListener(() =>
        {
            // Both enlarge handlers look up the ImageURL texture. CallbackOpen downloads only
            // SmallImageURL for types 3, 5, 7, 8 and 9, so for those pages the entry stays null
            // and the downloading tip appears.
            if (pageIndex <= imagesList.Count - 1)
            {
                if (imageTextures[imagesList[pageIndex].ImageURL] != null)
                {
                    ChangePhotoBigShowPanel.Instance.ShowImage(null, imagesList[pageIndex].Type, imagesList[pageIndex].ImageURL, solutionID.ToString());
                }
                else
                    ZFTools.AlertTips(MultilingualController.GetLocalizationStringByKey("图片下载中..."), 1f);
            }
        });

        BiggerBtn.onClick.AddListener(() =>
        {
            if (pageIndex <= imagesList.Count - 1)
            {
                if (imageTextures[imagesList[pageIndex].ImageURL] != null)
                {
                    ChangePhotoBigShowPanel.Instance.ShowImage(null, imagesList[pageIndex].Type, imagesList[pageIndex].ImageURL, solutionID.ToString());
                }
                else
                    ZFTools.AlertTips(MultilingualController.GetLocalizationStringByKey("图片下载中..."), 1f);
            }
        });


        ChangePhotoBtn.onClick.AddListener(() =>
        {
            // Passes the current page's image identifiers plus the solution GUID and id; the
            // button is shown only when Initialize received IsCustomer.
            BuildingImages image = imagesList[pageIndex];
            ChangePhotoPanel.Instance.SetTexture(image.ImageURL, image.GUID, image.CloudRenderID, Result.GUID, solutionID);
        });

        DeleteBtn.onClick.AddListener(() =>
        {
            // Non-VIP users get the no-permission panel; VIP users must confirm in a dialog before
            // the delete request is sent with DeleteCallBack.
            if (!ZFTools.IsVip)
            {
                NoPermissionPanel.Instance.Open(3);
                return;
            }
            
            GlobalAlterPanel.Instance.Open(MultilingualController.GetLocalizationStringByKey("是否删除当前样板间?"), MultilingualController.GetLocalizationStringByKey("取消"), MultilingualController.GetLocalizationStringByKey("确定"), "", n =>
            {
                if (n)
                {
                    PCController.pcController.personDeleteHouseLayoutSolution(ZFTools.GetCustomerID(), Result.GUID,
            DeleteCallBack);
                }
            });
        });

        TimeRemaingTip.onClick.AddListener(() =>
        {
            PayOrderPanel.Instance.Open(null);
        });

        editorState = false;
        // Pre-creates three product rows; CreatePool grows the pool later as needed.
        CreatePool(3);
        mask.SetActive(false);
    }

    /// <summary>
    /// 删除成功回调事件
    /// </summary>
    /// <param name="state"></param>
    /// <param name="data"></param>
    private void DeleteCallBack(bool state, DeleteHouseLayoutSolutionReponseResultData data)
    {
        // The response may arrive after the panel was destroyed or hidden; Unity's overloaded ==
        // makes this null check true for a destroyed object, and in all three cases the response
        // is ignored.
        if (this == null || this.gameObject == null || this.gameObject.activeSelf == false)
        {
            return;
        }
        
        if (state && data.IsOperationSuccess)
        {
            try
            {
                // Invoking the other panel's solution button reloads its list so the deleted
                // solution disappears; errors there are ignored so the rest of the success path
                // still runs.
                if (UIManger.Instance.OpenPanel<CustomDetailsPanel>().gameObject.activeSelf)
                {
                    UIManger.Instance.OpenPanel<CustomDetailsPanel>().solutionBtn.onClick.Invoke();
                }
            }
            catch (Exception e)
            {
            }

            UIManger.Instance.OpenPanel<PersonHomePanel>().personSolutionGameObject.transform.GetComponent<PersonSoluionPanel>().RefreshCurrentPage();
            ZFTools.AlertTips(MultilingualController.GetLocalizationStringByKey("删除成功"), 1f);  //删除成功
            Close();
        }
        else
        {
            // On failure the server message is shown and also uploaded as a diagnostic report.
            PCController.pcController.showAlertMessage(data.ErrorMessage, 3);
            PCExampleClass PcExample = new PCExampleClass();
            PcExample.UploadAppDiagnosisForError("ViewSolutionsDetailsPanel - DeleteCallBack ErrorMessage: " + data.ErrorMessage);
        }
    }


    public void Initialize(GetHouseLayoutSolutionDetailReponseData result, int id, bool IsCustomer, bool isDisplayToFactory = false, bool isHouseAudit = false)
    {
        // A null result is ignored and leaves the panel's previous state unchanged.
        if (result == null)
            return;

        displayFactoryHard = isDisplayToFactory;

        NoPermission = false;
        // The backing field is set directly so the FavrioutState setter does not send a request
        // while loading.
        favrioutSate = result.IsCustomerFavourite;
        Result = result;
        FavrioutImage.sprite = result.IsCustomerFavourite ? favrioutSprite : unFavrioutSprite;
        favrioutnBtn.GetComponentInChildren<Text>(true).text = MultilingualController.GetLocalizationStringByKey("收藏");  //收藏

        if (isDisplayToFactory)
        {
            NameText.text = result.FactorySolutionName;
        }
        else
        {
            NameText.text = result.Name;
        }


        // Products are removed from result.Products itself, so the caller's object loses them too.
        // The loop runs from the end so removals do not shift items it has not visited yet.
        if (displayFactoryHard)
        {
            //当KS选择为"工厂软件"时内部布局数据只能显示硬装类,非硬装类不显示
            for (int i = result.Products.Count - 1; i >= 0; i--)
            {
                var product = result.Products[i];
                if(!PCDatabase.facHardDisplayCategoryCIDs.Contains(product.Product.CategoryID))
                    result.Products.Remove(product);
            }
        }
        else
        {
            //当客户选择为"设计师应用"时内部布局数据只能显示设计师应用类,非设计师应用类不显示
            for (int i = result.Products.Count - 1; i >= 0; i--)
            {
                var product = result.Products[i];
                if (!PCDatabase.allOfficeCategoryCIDList.Contains(product.Product.CategoryID)
                    && !PCDatabase.allHomeCategoryCIDList.Contains(product.Product.CategoryID))
                    result.Products.Remove(product);
            }
        }

        // The count shown is the count after filtering.
        ProductNum.text = MultilingualController.GetLocalizationStringByKey("共") + " " + result.Products.Count.ToString() + " " + MultilingualController.GetLocalizationStringByKey("件"); //共    件

        if(IsCustomer)
        {
            //如果不是会员并且用户身份不是游客的情况下，提示样板间试用时间，否则不提示
            if (ZFTools.IsVip == false && ZFTools.PersonIdentity != CustomerIdentity.YeZhu)
            {
                TimeRemaingTip.gameObject.SetActive(true);
                timeRemaining = result.TimeRemaining;
                if (timeRemaining > 0)
                {
                    if (CSencesController.curLanguageStr == "en") //体验剩余   天，到期后将无法操作该方案，请尽快升级→
                        TimeRemaingText.text = timeRemaining.ToString() + MultilingualController.GetLocalizationStringByKey("体验剩余") + "，" + MultilingualController.GetLocalizationStringByKey("到期后将无法操作该方案，请尽快升级→");
                    else
                        TimeRemaingText.text = MultilingualController.GetLocalizationStringByKey("体验剩余") + " " + timeRemaining.ToString() + " " + MultilingualController.GetLocalizationStringByKey("天") + "，" + MultilingualController.GetLocalizationStringByKey("到期后将无法操作该方案，请尽快升级→");
                }
                else
                {
                    NoPermission = true;
                    TimeRemaingText.text = MultilingualController.GetLocalizationStringByKey("体验已过期，请升级会员获取操作权限→"); //体验已过期，请升级会员获取操作权限→
                }
            }
            else
            {
                TimeRemaingTip.gameObject.SetActive(false);
            }
        }
        else
        {
            TimeRemaingTip.gameObject.SetActive(false);
        }


        if (Result.Images.Count > 0) //通过接口返回
        {
            try
            {
                // Errors while saving the images to the local database are ignored so the gallery
                // still loads.
                PCDatabase.pcDatabase.insertD3ProductScreenshotRelationshipDto(Result.Images, Result.GUID);
            }
            catch (Exception e)
            {
            }
            


            imagesList.Clear();
            foreach (var item in Result.Images)
            {
                // Images missing either URL are skipped and never become pages. Both URLs get null
                // placeholders, and a URL shared by several images is added only once.
                if (!string.IsNullOrEmpty(item.ImageURL) && !string.IsNullOrEmpty(item.SmallImageURL))
                {
                    imagesList.Add(item);

                    //添加placeholder
                    if (!imageTextures.ContainsKey(item.SmallImageURL))
                        imageTextures.Add(item.SmallImageURL, null);
                    if (!imageTextures.ContainsKey(item.ImageURL))
                        imageTextures.Add(item.ImageURL, null); //预览大图
                }
            }
            PageCount = imagesList.Count;
        }

        PCDatabase.pcDatabase.InsertLocation(result.SolutionArea);   //添加地址和房屋详细信息到数据库

        // Runs before any download finishes, so the first page usually shows only the mask until
        // GetSmallTexture redraws it.
        PageIndex = 0;
        // Must be set before CallbackOpen, because each download coroutine reads solutionID at
        // once to build its local cache path.
        solutionID = id;
        ChangePhotoBtn.gameObject.SetActive(IsCustomer);
        // Audit view hides every action except save-as. Otherwise a positive Authority hides edit,
        // delete and save-as, and enter and favourite stay available.
        if (isHouseAudit)
        {
            favrioutnBtn.gameObject.SetActive(false);
            enterBtn.gameObject.SetActive(false);
            BiggerBtn.gameObject.SetActive(false);
            ShowPanoBtn.gameObject.SetActive(false);
            EditBtn.gameObject.SetActive(false);
            DeleteBtn.gameObject.SetActive(false);
            saveAsBtn.gameObject.SetActive(true);
        }
        else
        {
            var display = result.Authority > 0;
            EditBtn.gameObject.SetActive(!display);
            DeleteBtn.gameObject.SetActive(!display);
            saveAsBtn.gameObject.SetActive(!display);
            enterBtn.gameObject.SetActive(true);
            favrioutnBtn.gameObject.SetActive(true);
            BiggerBtn.gameObject.SetActive(true);
            ShowPanoBtn.gameObject.SetActive(false);
        }

        CallbackOpen();
    }


    /// <summary>
    /// 获取缩略图线程
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    IEnumerator GetSmallTexture(string url)
    {
        //缩略图为空的时候
        //使用 afterSavePath
        //如果选择不成功使用远端
        string afterSavePath = ShareMethods.ReturnPanoramaChoosePath(url, solutionID.ToString());

        string useUrl = url;

        bool isNeedSave = false;

        // 3DAssets/ChoosePicture/SolutionGUID/Panoramagram/12341234.png
        if (new System.IO.FileInfo(afterSavePath.Replace("file://", "")).Exists && url.ToLower().Contains("_auto.") == false)
        {
            useUrl = afterSavePath;
        }
        else
        {
            isNeedSave = true;
        }

        using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(useUrl))
        {
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
                Debug.Log(www.error);
            else
            {
                Texture2D texture = DownloadHandlerTexture.GetContent(www);
                var newSizeTexture = ZFTools.SetTextureUseMipMap(texture);

                // The texture is stored only into an existing null placeholder, so a late result
                // after CloseWithActive has cleared the dictionary is dropped.
                if (imageTextures.ContainsKey(url) && imageTextures[url] == null)
                {
                    imageTextures[url] = newSizeTexture;
                }

                // Redraws only if the current page's texture is now present and the user has not
                // moved to another page in between.
                if ((imageTextures.ContainsKey(imagesList[PageIndex].ImageURL) && imageTextures[imagesList[PageIndex].ImageURL] != null && TempIndex == PageIndex)
                    || (imageTextures.ContainsKey(imagesList[PageIndex].SmallImageURL) && imageTextures[imagesList[PageIndex].SmallImageURL] != null && TempIndex == PageIndex))
                    PageIndex = TempIndex;

                //储存为文档
                if (isNeedSave)
                {
                    byte[] bytes;
                    // The file format follows the URL's extension: .png as PNG, .tga as TGA,
                    // anything else as JPG at quality 100. The texture as downloaded is encoded,
                    // not the mipmapped copy.
                    if (url.ToLower().EndsWith(".png"))
                    {
                        bytes = texture.EncodeToPNG();
                    }
                    else if (url.ToLower().EndsWith(".tga"))
                    {
                        bytes = texture.EncodeToTGA();
                    }
                    else
                    {
                        bytes = texture.EncodeToJPG(100);
                    }
                    // Directory creation and write errors are ignored; the image was already shown
                    // and is simply downloaded again next time.
                    try
                    {
                        //创建文档目录
                        string pathDir = Path.GetDirectoryName(afterSavePath);
                        if (!Directory.Exists(pathDir))
                        {
                            Directory.CreateDirectory(pathDir);
                        }
                        File.WriteAllBytes(afterSavePath, bytes);
                    }
                    catch (Exception e)
                    {
                    }

                }
            }
        }
    }

    public override void Open()
    {
        base.Open();
    }

    private void Update()
    {
        // Keeps the full-title tooltip 30 pixels right of and 30 pixels below the mouse while it
        // is visible.
        if (allTitleText.transform.parent.gameObject.activeSelf)
        {
            allTitleText.transform.parent.position = Input.mousePosition + new Vector3(30, -30);
        }
    }

    public void CallbackOpen()
    {
        // For each image, the URL downloaded follows the same type rule as the PageIndex setter:
        // SmallImageURL for types 3, 5, 7, 8 and 9, ImageURL for the rest. Coroutines start only
        // while the object is active, because Unity cannot run coroutines on an inactive object.
        ZFTools.CloseLoadingPanel();
        if (imagesList.Count > 0 && imagesList != null)
        {
            var count = imagesList.Count;
            for (int i = 0; i < count; i++)
            {
                if (imagesList[i].Type == 3 || imagesList[i].Type == 5)
                {
                    if (!string.IsNullOrEmpty(imagesList[i].SmallImageURL))
                        if (gameObject.activeSelf)
                            StartCoroutine(GetSmallTexture(imagesList[i].SmallImageURL));
                }
                else if (imagesList[i].Type == 7 || imagesList[i].Type == 8 || imagesList[i].Type == 9)
                {
                    if (!string.IsNullOrEmpty(imagesList[i].SmallImageURL))
                        if (gameObject.activeSelf)
                            StartCoroutine(GetSmallTexture(imagesList[i].SmallImageURL));
                }
                else
                {
                    if (!string.IsNullOrEmpty(imagesList[i].ImageURL)){
                        if (gameObject.activeSelf)
                            StartCoroutine(GetSmallTexture(imagesList[i].ImageURL));
                    }
                }
                    
            }
        }
        //显示方案详情界面
        {
            // CreatePool makes sure there is one row per product and hides all rows; it returns
            // false only when furPrefab is missing, and then no product rows are filled.
            if (CreatePool(Result.Products.Count) && Result.Products.Count > 0)
            {
                for (int i = 0; i < Result.Products.Count; i++)
                {
                    _nodeList[i].image.sprite = null;
                    _nodeList[i].item.SetActive(true);
                    var fullText = string.Format("{0}/{1}", Result.Products[i].ProductID, Result.Products[i].Product.Name);
                    // "12345/Large Oak Table" has 21 characters, so the row shows "12345/Large
                    // Oak..." and the full text moves to a hover tooltip.
                    if (fullText.Length > 15)
                    {
                        _nodeList[i].topText.text = fullText.Substring(0,15) + "...";
                        AddTooltipEvents(_nodeList[i].topText.gameObject, fullText);
                    }
                    else
                    {
                        _nodeList[i].topText.text = fullText;
                    }
                    
                    // Products from these four company IDs show the localized "素材" label in place
                    // of a brand name.
                    if (Result.Products[i].Product.ProductCompanyID == 21740
                        || Result.Products[i].Product.ProductCompanyID == 21746
                        || Result.Products[i].Product.ProductCompanyID == 21811
                        || Result.Products[i].Product.ProductCompanyID == 1000)
                    {
                        _nodeList[i].infoText.text = MultilingualController.GetLocalizationStringByKey("素材"); //素材
                    }
                    else if(!string.IsNullOrEmpty(Result.Products[i].Product.BrandName))
                    {
                        _nodeList[i].infoText.text = Result.Products[i].Product.BrandName;
                    }
                    else
                    {
                        _nodeList[i].infoText.text = null;
                    }

                    if (Result.Products[i].Product.DefaultFinallyPrice > 0)
                    {
                        var currency_symbol = MultilingualController.GetLocalizationStringByKey("¥");
                        // Invariant "F2" always gives a dot and two decimals: 1234.5 becomes
                        // "1234.50" and is shown as the symbol, "1234", then ".50" inside a
                        // size=14 rich-text tag.
                        var priceStr = Result.Products[i].Product.DefaultFinallyPrice.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
                        int dotIndex = priceStr.IndexOf(".");
                        var intPart = priceStr.Substring(0, dotIndex);
                        var decimalPart = priceStr.Substring(dotIndex);
                        _nodeList[i].PriceText.text = currency_symbol + intPart + "<size=14>" + decimalPart + "</size>";
                    }
                    else
                        _nodeList[i].PriceText.text = null;

                    // Declared inside the loop so each row's listener captures its own product id.
                    // Old listeners are removed first because rows are reused between solutions.
                    var proId = Result.Products[i].Product.ID.ToString();
                    _nodeList[i].DetailBtn.onClick.RemoveAllListeners();
                    _nodeList[i].DetailBtn.onClick.AddListener(() =>
                    {
                        var panel = UIManger.Instance.OpenPanel<SingleDetailItem>();
                        panel.InitItemData(proId, false);
                        panel.Open();
                    });

                    if (gameObject.activeSelf)
                    {
                        if (!loadedSmallImage.Contains(Result.Products[i].Product.SmallImageURL))
                            loadedSmallImage.Add(Result.Products[i].Product.SmallImageURL);
                        StartCoroutine(this.downloadProTexture(Result.Products[i].Product.SmallImageURL, _nodeList[i].image.gameObject.GetComponent<Image>(), Result.Products[i].Product.ID.ToString()));
                    }
                }
            }
        }
    }

    /// <summary>
    /// 商品信息第二个地方调用
    /// </summary>
    IEnumerator downloadProTexture(string url, Image image, string proID)
    {
        // Runs the controller's image download from this panel's coroutine for the row image,
        // passing the product id and sizes through unchanged.
        yield return PCController.pcController.downloadImageURLSetSprite(url, image, null, proID, true, 193f, 165f, true, true);
    }

    void AddTooltipEvents(GameObject target, string fullText)
    {
        // Reuses a row's existing EventTrigger and clears its entries, so calling this again on a
        // reused row does not stack handlers.
        var eventTrigger = target.GetComponent<EventTrigger>();
        if (eventTrigger == null)
        {
            eventTrigger = target.AddComponent<EventTrigger>();
        }
        else
        {
            eventTrigger.triggers.Clear();
        }

        // 添加 PointerEnter 事件
        var pointerEnter = new EventTrigger.Entry();
        pointerEnter.eventID = EventTriggerType.PointerEnter; // 鼠标进入事件
        pointerEnter.callback.AddListener((eventData) =>
        {
            allTitleText.text = fullText;
            // The layout is rebuilt before the tooltip is shown so its background already fits the
            // new text.
            LayoutRebuilder.ForceRebuildLayoutImmediate(allTitleText.transform.parent.GetComponent<RectTransform>());
            allTitleText.transform.parent.gameObject.SetActive(true);
        });

        // 添加 PointerExit 事件
        var pointerExit = new EventTrigger.Entry();
        pointerExit.eventID = EventTriggerType.PointerExit; // 鼠标离开事件
        pointerExit.callback.AddListener((eventData) =>
        {
            allTitleText.transform.parent.gameObject.SetActive(false);
        });

        // 将事件添加到 EventTrigger 中
        eventTrigger.triggers.Add(pointerEnter);
        eventTrigger.triggers.Add(pointerExit);
    }

    private void To3DScenceClick(int stateID)
    {
        // If the solution belongs to a client other than the currently selected one, that client
        // is requested by GUID. The request is not awaited; OpenExistingDesign below runs at once.
        if (Result != null && Result.SummaryItem != null && Result.SummaryItem.ClientID != null)
        {
            ClientsResponseData selectedClient = ZFTools.GetCurSelectClientDataJsonStr();
            if (selectedClient == null || selectedClient.GUID != Result.SummaryItem.ClientGUID)
            {
                //这里不是语言，请求服务器
                PCController.pcController.personalGetCustomerClients(ZFTools.GetCustomerID(), "SolutionDetails", "", this.GetLayoutClientCallBack, 1, 1, Result.SummaryItem.ClientGUID);
            }
        }

        if (Result != null)
        {
            PCController.pcController.OpenExistingDesign(Result, solutionID, stateID, displayFactoryHard);
        }
        else
        {
            // Without a result nothing opens; a diagnostic report with the stateID and the
            // selected client, if any, is uploaded instead.
            var clients = ZFTools.GetCurSelectClientDataJsonStr();
            var errLog = "";
            if (clients != null)
            {
                errLog = $"No Result value, client.ID: {clients.ID}";
            }
            else
            {
                errLog = $"No Result value, no client value";
            }
                

            var log = $"获取方案信息失败 Result 为空";
            PCExampleClass PcExample = new PCExampleClass();
            log += "To3DScenceClick: ";
            log += $" stateID: {stateID} errLog: {errLog}";
            PcExample.UploadAppDiagnosisForError(log);
        }

    }

    void GetLayoutClientCallBack(bool isSuccess, GetCustomerClientsData data)
    {
        if (isSuccess && data.IsOperationSuccess)
        {
            // The selection changes only when exactly one client is returned.
            if (data.Result != null && data.Result.Items.Count == 1)
            {
                ZFTools.SetCurSelectClientDataJsonStr(data.Result.Items[0]);
            }
        }
    }

    void ButtonState(bool left, bool right)
    {
        leftBtn.gameObject.SetActive(left);
        rightBtn.gameObject.SetActive(right);
    }

    /// <summary>
    /// Hides the action buttons so the next Initialize decides their visibility again, then
    /// releases all loaded data.
    /// </summary>
    public override void Close()
    {
        base.Close();

        EditBtn.gameObject.SetActive(false);
        DeleteBtn.gameObject.SetActive(false);
        saveAsBtn.gameObject.SetActive(false);
        enterBtn.gameObject.SetActive(false);
        favrioutnBtn.gameObject.SetActive(false);
        BiggerBtn.gameObject.SetActive(false);

        CloseWithActive();
    }

    public void CloseWithActive()
    {
        // Clearing the dictionary makes late downloads drop their textures, and UnloadUnusedAssets
        // can then free textures nothing else references.
        if (imageTextures.Count > 0 && imageTextures != null)
        {
            imageTextures.Clear();
        }

        if (loadedSmallImage.Count > 0)
        {
            loadedSmallImage.Clear();
        }

        Resources.UnloadUnusedAssets();
        // Stops pending image and product downloads so they cannot redraw or write after closing.
        StopAllCoroutines();
        imagesList.Clear();
        pageIndex = 0;
        TempIndex = 0;
        PageCount = 0;
        if (_nodeList != null)
        {
            foreach (var item in _nodeList)
            {
                item.item.SetActive(false);
            }
        }
        TimeRemaingTip.gameObject.SetActive(false);
        solutionImage.texture = null;
    }

    /// <summary>
    /// 构建产品列表
    /// </summary>
    /// <param name="count"></param>
    /// <returns></returns>
    private bool CreatePool(int count)
    {
        // Without a prefab no rows can be made; CallbackOpen then skips filling the product list.
        if (furPrefab == null)
        {
            return false;
        }

        if (_nodeList == null) _nodeList = new List<ProductNode>();

        // The pool only grows: rows already created are kept and only the missing ones are made,
        // each named after its index.
        for (int i = _nodeList.Count; i < count; i++)
        {
            var furItem = Instantiate(furPrefab);

            furItem.name = i.ToString();
            // SetParent keeps the world transform by default, so rotation and scale are reset to
            // local defaults afterwards.
            furItem.transform.SetParent(parent);
            furItem.transform.localEulerAngles = Vector3.zero;
            furItem.transform.localScale = Vector3.one;
            var node = new ProductNode();
            node.item = furItem;
            node.DetailBtn = furItem.transform.GetComponent<Button>();
            // The prefab must contain TitleText, BrandText, PriceText and a Mask child whose first
            // child has an Image; otherwise Find returns null and GetComponent throws.
            node.topText = furItem.transform.Find("TitleText").GetComponent<Text>();
            node.infoText = furItem.transform.Find("BrandText").GetComponent<Text>();
            node.PriceText = furItem.transform.Find("PriceText").GetComponent<Text>();
            node.image = furItem.transform.Find("Mask").GetChild(0).GetComponent<Image>();

            _nodeList.Add(node);
        }

        // Every row is hidden; CallbackOpen shows only the rows it fills.
        for (int i = 0; i < _nodeList.Count; i++)
        {
            _nodeList[i].item.SetActive(false);
        }

        return true;
    }

    /// <summary>
    /// One pooled product row: its instance and the components CallbackOpen fills in.
    /// </summary>
    public class ProductNode
    {
        public GameObject item;
        public Button DetailBtn;
        public Image image;
        public Text topText;
        public Text infoText;
        public Text PriceText;
    }
}

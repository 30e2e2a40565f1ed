/*
 * A lazily created, scene-persistent panel for contacting the seller of a product. OpenPanel picks
 * a layout by language: outside simplified Chinese it shows a form with brand, product and a phone
 * field prefilled from login data, which ConfirmContact validates and submits as a feedback
 * string. In simplified Chinese it fetches the product's details and shows brand, name, series,
 * category, the account manager's phone, which can be copied, and a downloaded picture. Close
 * resets the IDs and names and stops pending downloads.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections;
using Newtonsoft.Json;

public class ProductContactPanel : MonoBehaviour
{
    private static ProductContactPanel instance;
    /// <summary>
    /// The first read loads the prefab from Resources, sets its CanvasScaler to scale with a 1920
    /// by 1080 reference, expanding to fit, and keeps it across scene loads.
    /// </summary>
    public static ProductContactPanel Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject panelObj = Instantiate(Resources.Load<GameObject>(@"PC/3D/ProductContactPanel"));
                instance = panelObj.GetComponent<ProductContactPanel>();
                CanvasScaler scaler = panelObj.GetComponent<CanvasScaler>();
                scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                scaler.referenceResolution = new Vector2(1920, 1080);
                scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
                DontDestroyOnLoad(instance);
            }
            return instance;
        }
    }


    #region pc panel ui
    public Button cancelBtn;
    public Button ConfirmBtn;
    public Button CopyBtn;
    public Text BrandNameText;
    public Text ProductNameText;
    public InputField PhoneNumberField;
    public int ProductID;
    #endregion

    #region phone panel ui
    public GameObject EmailGObj;
    public GameObject PhoneGObj;
    public Text phoneViewBrandNameText;
    public Text phoneViewProductNameText;
    public Text phoneViewCategoryNameText;
    public Text phoneViewSeriesNameText;
    public Text phoneViewPhoneNameText;
    public Image phoneViewProImage;
    // The sprite made from the last downloaded picture; it and its texture are destroyed when the
    // next picture replaces it.
    Sprite loadedSprite;
    #endregion

    #region Pc Controller Event
    public void Start()
    {
        cancelBtn.onClick.AddListener(() =>
        {
            Close();
        });

        ConfirmBtn.onClick.AddListener(() =>
        {
            ConfirmContact();
        });

        CopyBtn.onClick.AddListener(() =>
        {
            CopyBtnClick();
        });
        // Each finished edit is checked, and an invalid number shows a tip.
        PhoneNumberField.onEndEdit.AddListener(OnCheckPhoneNumber);
    }

    public void CopyBtnClick()
    {
        // Copies the account manager phone shown in the simplified-Chinese layout.
        GUIUtility.systemCopyBuffer = phoneViewPhoneNameText.text;
        ZFTools.AlertTips(MultilingualController.GetLocalizationStringByKey("已复制成功"));
    }

    public void ConfirmContact()
    {
        // A phone number that fails the check is not submitted; the check's tip is shown again.
        if (!IsPhoneNumberValid)
        {
            OnCheckPhoneNumber(PhoneNumberField.text);
            return;
        }
        ZFTools.OpenLoadingPanel(MultilingualController.GetLocalizationStringByKey("正在提交,请稍候..."));

        // The fields are joined with '#' in the order phone, product ID, product name, brand name,
        // and sent with feedback type 201.
        string content = PhoneNumberField.text + "#" + ProductID + "#" + ProductNameText.text + "#" + BrandNameText.text;//因为他们要求这个数据来源就不能用json
        PCController.pcController.personUploadFeedBack(content, 201, FeedbackCallback);
    }

    void FeedbackCallback(bool isSuccess, UploadFeedBackResponsetData data)
    {
        // The loading panel closes on every reply, before the result is checked.
        ZFTools.CloseLoadingPanel();
        if (isSuccess)
        {
            // Only an ActionResult of "Success" counts as submitted and closes the panel.
            if (data != null && data.ActionResult != null && data.ActionResult.Result == "Success")
            {
                ZFTools.AlertTips(MultilingualController.GetLocalizationStringByKey("提交成功"));
                Close();
            }
            else
            {
                ZFTools.AlertTips(MultilingualController.GetLocalizationStringByKey("提交失败,请重试"));
            }
        }
        else
        {
            ZFTools.AlertTips(MultilingualController.GetLocalizationStringByKey("提交失败,请重试"));
        }
    }
    #endregion

    #region 外部调用
    public void OpenPanel(string brandName, string productName, int productID)
    {
        gameObject.SetActive(true);
        ProductID = productID;

        // 非简体中文 （网页端的布局和方法）
        if (CSencesController.curLanguageStr.ToLower() != "zh-hans")
        {
            EmailGObj.SetActive(true);
            PhoneGObj.SetActive(false);

            BrandNameText.text = brandName;
            ProductNameText.text = productName;

            // The phone field is prefilled only when the login data has a phone number; otherwise
            // it keeps its previous text, since Close does not clear it.
            var user = JsonConvert.DeserializeObject<MutilDeviceLoginReponseResultData>(ZFTools.GetLoginD3UserDataJsonStr());
            if (user != null && !string.IsNullOrEmpty(user.PhoneNumber))
            {
                PhoneNumberField.text = user.PhoneNumber;
            }

            // 简体平板 （手机端的布局和方法）
        }
        else
        {
            // The loading panel stays open until ProductCallBack runs.
            ZFTools.OpenLoadingPanel(MultilingualController.GetLocalizationStringByKey("正在获取数据..."));
            EmailGObj.SetActive(false);
            PhoneGObj.SetActive(true);

            var list = new System.Collections.Generic.List<string>();
            list.Add(productID.ToString());
            PCController.pcController.GetProductDetailOnlineController(list, true, ProductCallBack);
        }
    }

    public void ProductCallBack(bool isSuccess, GetProductDetailsResponseData data)
    {
        ZFTools.CloseLoadingPanel();
        // Only the first returned product is shown.
        if (isSuccess && data.Result.Products.Count > 0)
        {
            ServiceResponseProductData pData = data.Result.Products[0];
            phoneViewBrandNameText.text = pData.BrandName;
            phoneViewProductNameText.text = pData.Name;
            phoneViewSeriesNameText.text = pData.SeriesName;
            phoneViewPhoneNameText.text = pData.CompanyAccountManagePhone;
            // A product whose category is unknown shows none, not the previous product's.
            phoneViewCategoryNameText.text = "";

            if (pData.CategoryID > 0)
            {
                // The category name prefers its LanguageValue and falls back to Value.
                if (PCDatabase.allD3ProductCategoryDic.ContainsKey(pData.CategoryID.ToString()))
                {
                    var cat = PCDatabase.allD3ProductCategoryDic[pData.CategoryID.ToString()];
                    if (cat != null)
                    {
                        phoneViewCategoryNameText.text = string.IsNullOrEmpty(cat.LanguageValue) ? cat.Value : cat.LanguageValue;
                    }
                }
            }

            // The old picture is cleared so it does not show while the new one downloads.
            phoneViewProImage.sprite = null;
            StartCoroutine(LoadTexture(pData.ImageURL));

        }
    }

    IEnumerator LoadTexture(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            Debug.LogWarning("LoadTexture: URL is null or empty.");
            yield break;
        }

        // The using block disposes the request when the coroutine ends or is stopped.
        using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(url))
        {
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                Texture2D texture = DownloadHandlerTexture.GetContent(request);
                // An empty or invalid texture leaves the image unchanged.
                if (texture == null || texture.width <= 0 || texture.height <= 0)
                {
                    yield break;
                }
                Texture2D newTexture = ZFTools.SetTextureUseMipMap(texture);
                // The sprite uses the mipmapped copy, so the downloaded texture is destroyed.
                Destroy(texture);
                if (newTexture != null)
                {
                    Sprite sprite = Sprite.Create(newTexture, new Rect(0, 0, newTexture.width, newTexture.height), new Vector2(0.5f, 0.5f));
                    if (phoneViewProImage != null)
                    {
                        // The previous sprite and its texture are destroyed before the new one
                        // takes their place, to release their memory.
                        if (loadedSprite != null)
                        {
                            Destroy(loadedSprite.texture);
                            Destroy(loadedSprite);
                        }
                        phoneViewProImage.sprite = sprite;
                        loadedSprite = sprite;
                    }
                }
            }
        }
    }

    bool IsPhoneNumberValid
    {
        get
        {
            // Texts shorter than two characters are rejected before the ZFTools check.
            if (PhoneNumberField.text.Length < 2)
            {
                return false;
            }
            return ZFTools.IsValidPhone(PhoneNumberField.text);
        }
    }

    void OnCheckPhoneNumber(string value)
    {
        if (!IsPhoneNumberValid)
        {
            // 请输入正确的手机号
            AlertGlobalTipPanel.Instance.ShowTipsMessgae(MultilingualController.GetLocalizationStringByKey("请输入正确的手机号"), 1.5f);
        }
    }

    public void Close()
    {
        if (this.gameObject.activeSelf)
        {
            // An active panel closes through its animation; an inactive one is only deactivated.
            transform.GetComponent<UiappearAnmiEvent>().CloseWithAnmi();
        }
        else
        {
            gameObject.SetActive(false);
        }

        // This also stops an image download in progress; the phone field and the phone-layout
        // texts keep their values.
        StopAllCoroutines();
        BrandNameText.text = "";
        ProductNameText.text = "";
        ProductID = 0;
    }
    #endregion
}

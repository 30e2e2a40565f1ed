/*
 * Shows one product's name, brand, price, price breakdown and image, loaded by ID. InitItemData
 * clears the fields and asks the controller for details, online or not. DetailsCallBack fills the
 * fields from the first product returned and keeps that product for the 3D button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 单品详情：名称、品牌、价格与图片
/// </summary>
public class SingleDetailItem : UIView
{
    public Text NameText;
    public Text BrandText;
    public Text PriceText;
    public RawImage ProductImage;
    public Button CloseBtn;
    public Button Show3DBtn;
    public PriceDetailNode PriceDetail;

    /// <summary>
    /// Set only by a successful DetailsCallBack; the 3D button reads its name, brand and ID.
    /// </summary>
    private ServiceResponseProductData product;

    public override void Init()
    {
        CloseBtn.onClick.AddListener(Close);
        // product.ID is a string here and must parse as an int for the 3D panel.
        Show3DBtn.onClick.AddListener(() => UIManger.Instance.OpenPanel<ProductShow3DPanel>().OpenShow3D(product.Name, product.BrandName, int.Parse(product.ID)));
    }

    /// <summary>
    /// 取产品详情显示；isOnline 时总是向服务器取
    /// </summary>
    public void InitItemData(string productID, bool isOnline)
    {
        // Cleared first so the previous product's text does not show while the request is pending.
        NameText.text = "";
        BrandText.text = "";
        PriceText.text = "";
        List<string> ids = new List<string> { productID };
        if (isOnline)
            PCController.pcController.GetProductDetailOnlineController(ids, false, DetailsCallBack);
        else
            PCController.pcController.GetProductDetailController(ids, false, DetailsCallBack);
    }

    private void DetailsCallBack(bool isSuccess, GetProductDetailsResponseData data)
    {
        // Any failure, including an empty product list, shows a localized alert and leaves the
        // fields blank and product unchanged.
        if (!isSuccess || !data.IsOperationSuccess || data.Result == null || data.Result.Products.Count == 0)
        {
            ZFTools.AlertTips(MultilingualController.GetLocalizationStringByKey("产品信息获取失败，请重试"));
            return;
        }
        product = data.Result.Products[0];
        NameText.text = product.Name;
        BrandText.text = product.BrandName;
        PriceText.text = string.Format("¥{0:F2}", product.DefaultFinallyPrice);
        // The breakdown uses the price whose ID equals DefaultPriceID; when none matches, a null
        // price and an empty unit are passed.
        ServiceResponseProductPriceData price = product.Prices.Find(p => p.ID == product.DefaultPriceID);
        PriceDetail.SetPriceDetail(price, price == null ? "" : price.Unit, "", true);
        // StartCoroutine needs an active GameObject, so the image is skipped when the reply
        // arrives after the panel is hidden.
        if (!string.IsNullOrEmpty(product.ImageURL) && gameObject.activeInHierarchy)
            StartCoroutine(PCController.pcController.downloadImageURLSetSprite(product.ImageURL, null, ProductImage, product.ID.ToString(), true, 600, 600));
    }
}

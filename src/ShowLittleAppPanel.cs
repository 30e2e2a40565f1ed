/*
 * Shows a product's name, the amount to buy, and a purchase link fetched from the server for that
 * product and amount. The caller sets proID and buyNum first, then calls Open. Open clears the old
 * name and link and sends the request. The reply either fills in the name and link or shows an
 * alert.
 */
using UnityEngine.UI;

/// <summary>
/// 购买：产品与数量，以及服务器给出的小程序购买链接（这里不支付）
/// </summary>
public class ShowLittleAppPanel : UIView
{
    public int proID;
    public int buyNum;

    public Text ProductNameText;
    public Text BuyNumText;
    public Text LinkText;
    public Button CloseBtn;

    public override void Init()
    {
        CloseBtn.onClick.AddListener(Close);
    }

    public override void Open()
    {
        base.Open();
        ProductNameText.text = "";
        BuyNumText.text = buyNum.ToString();
        LinkText.text = "";
        // The request uses the proID and buyNum current at Open, so both must be set before Open
        // is called.
        PCController.pcController.personGetLittleAppUrl(proID, buyNum, (isSuccess, data) =>
        {
            if (isSuccess && data.IsOperationSuccess)
            {
                ProductNameText.text = data.Result.ProductName;
                LinkText.text = data.Result.Url;
            }
            else
            {
                ZFTools.AlertTips(data.ErrorMessage);
            }
        });
    }
}

using UnityEngine.UI;

/// <summary>
/// 单品详情
/// </summary>
public class SingleDetailItem : UIView
{
    public Text NameText;
    private string productID;

    public void InitItemData(string productID, bool isOnline)
    {
        this.productID = productID;
        NameText.text = "";
    }
}

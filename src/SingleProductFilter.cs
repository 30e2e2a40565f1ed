using UnityEngine;

/// <summary>
/// 单品筛选
/// </summary>
public class SingleProductFilter : UIView
{
    /// <summary>
    /// 联系顾问入口（仅简体中文）
    /// </summary>
    public GameObject callCyleLixParent;

    /// <summary>
    /// 按品牌筛选
    /// </summary>
    public GameObject BrandContent;

    /// <summary>
    /// 打开筛选，显示品牌
    /// </summary>
    public void BrandBtnClick()
    {
        Open();
        BrandContent.SetActive(true);
    }
}

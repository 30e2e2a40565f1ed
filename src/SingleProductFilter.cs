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
}

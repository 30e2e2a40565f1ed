using System.Collections.Generic;

/// <summary>
/// 产品库中的产品
/// </summary>
public class Products
{
    public int ID;
    public string Name;
    public string BrandName;
    public int CategoryID;
    public int ProductCompanyID;
    public string SmallImageURL;
    public double DefaultFinallyPrice;
}

/*
 * Data types for the quotation: rows merged per room, product and price, order details, cart
 * entries, and the rows and totals passed to PDF export. They hold no behaviour.
 * QuotationOrderPanel builds the PrintDataproductlist rows and the ExportData. TempNode values are
 * preformatted strings apart from its two textures.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 报价单的一行（同一房间、同一产品与价格的产品合为一行）
/// </summary>
public class PrintDataproductlist
{
    public string ID;
    public string Name;
    public string GuiGe;
    public string unit;
    public double price;
    /// <summary>
    /// count and roomProGUIDs grow together, one step for each merged room product, so for rows
    /// built by the quotation panel count equals roomProGUIDs.Count.
    /// </summary>
    public int count;
    /// <summary>
    /// PriceID is a string here, while DetailsData.PriceID is an int.
    /// </summary>
    public string PriceID;
    public string imageurl;
    public int CompanyID;
    public string CompanyName;
    public string MaterialDescription;
    public string RoomGUID;
    public string RoomName;
    public string SolutionGuid;
    public bool IsDeleted;
    public List<string> roomProGUIDs = new List<string>();
}

/// <summary>
/// 已下的订单（其明细）
/// </summary>
public class OrdersData
{
    public List<DetailsData> Details = new List<DetailsData>();
}

/// <summary>
/// 打印与下单用的明细
/// </summary>
public class DetailsData
{
    public string RoomGUID;
    public string SolutionGUID;
    public string RoomName;
    public bool IsCustomizedImage;
    public int PriceID;
    public int ProductID;
    public string ProductName;
    public string ProductSpecification;
    public string ProductMaterialDescription;
    public string ProductUnit;
    public int ProductCount;
    public double Price;
    public double ModifiedPrice;
    public double PriceDiscount;
    public double FormulaModifiledAmount;
    public string ProductImageUrl;
}

/// <summary>
/// 报价的修改记录与购物车：每行一条
/// </summary>
public class WriteData
{
    public List<DetailsInfo> info = new List<DetailsInfo>();
}

public class DetailsInfo
{
    public string ID;
    public string Name;
    public string GuiGe;
    public string imageurl;
    public int count;
    public double price;
    public double modifyPrice;
    public string Description;
    public string unit;
    public string PriceID;
    public string RoomGUID;
    public string RoomName;
    public string SolutionGuid;
    public int CompanyID;
    public string CompanyName;
}

/// <summary>
/// 导出 PDF 的一行
/// </summary>
public class TempNode
{
    public string ID;
    public int CompanyID;
    public string CompanyName;
    public string Name;
    public string Size;
    public string Unit;
    public Texture2D texture;
    public Texture2D LogoTexture;
    public string Number;
    public string Price;
    public string modifyPrice;
    public string Count;
    public string Description;
}

/// <summary>
/// 导出 PDF 的数据：公司与客户、各分组的行（键的最后一个字符不显示）、备注、收款账号、合计
/// </summary>
public class ExportData
{
    public string companyName;
    public string userName;
    public string userPhone;
    public string clientName;
    public string clientContanctName;
    public string clientPhone;
    /// <summary>
    /// Keys are numbered section titles such as "1.Living room " whose trailing space is the
    /// character that is not displayed. The number prefix keeps keys unique for Dictionary.Add.
    /// </summary>
    public Dictionary<string, List<TempNode>> dicProducts = new Dictionary<string, List<TempNode>>();
    public List<string> Notes = new List<string>();
    public List<BankAccountData> Banks = new List<BankAccountData>();
    public string dis;
    public string totalCount;
    /// <summary>
    /// The percentage of the total shown as the deposit; QuotationOrderPanel derives disCount and
    /// remindCount from it, so 30 on 1000.00 gives 300.00 and 700.00.
    /// </summary>
    public int DepositPercent;
    public string disCount;
    public string remindCount;
}

public class BankAccountData
{
    public string CustomerName;
    public string BankName;
    public string BankBranchName;
    public string BankAccountNumber;
    public string BankNote;
}

/// <summary>
/// 网页文件选择器选中的文件
/// </summary>
public class JSFileInfo
{
    public string Path;
    public string FileName;
}

/*
 * Rebuilds the quotation from the current solution each time the panel opens, with one section for
 * each room that has products, and keeps a running total in totalText. Open discards the old
 * sections and groups each room's live products into rows by product and price. It then adds each
 * section's total; after that, changes reach the total only through each section's CallBack. The
 * cart button copies ticked, visible rows into shoppingOrder, which persists across openings. The
 * export button fills ExportData from the login data, the selected client and the sections, and
 * passes it to GeneratingPdf.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 报价单：每个房间一节（房间里的产品按产品与价格合并计数），订单合计，加入购物车，导出 PDF
/// </summary>
public class QuotationOrderPanel : UIBase
{
    public static QuotationOrderPanel Instance
    {
        get { return UIBaseManger.GetWindow<QuotationOrderPanel>(); }
    }

    /// <summary>
    /// 只看模式：不能编辑、不能换图
    /// </summary>
    public bool MineState;
    public Texture2D texture;
    public Texture2D texture_en;
    public GameObject sectionPrefab;
    public Transform sectionParent;
    public Text totalText;
    public Button ShoppingCartBtn;
    public Button ExportBtn;
    public Button CloseBtn;

    /// <summary>
    /// 购物车
    /// </summary>
    public WriteData shoppingOrder = new WriteData();

    private List<QuotationProductNode> sections = new List<QuotationProductNode>();
    private double totalCount;

    private double TotalCount
    {
        get { return totalCount; }
        set
        {
            totalCount = value;
            // The setter keeps the label in step, so 1234.5 shows as ￥1234.50; always assign
            // through TotalCount, not totalCount.
            totalText.text = string.Format("￥{0:F2}", value);
        }
    }

    private void Start()
    {
        ShoppingCartBtn.onClick.AddListener(AddShoppingCart);
        ExportBtn.onClick.AddListener(Export);
        CloseBtn.onClick.AddListener(Close);
    }

    /// <summary>
    /// 按当前设计重新生成报价
    /// </summary>
    public override void Open()
    {
        base.Open();
        // Destroy takes effect at the end of the frame, so old and new sections briefly coexist;
        // clearing the list makes sure only the new ones are summed and exported.
        foreach (QuotationProductNode old in sections)
            Destroy(old.gameObject);
        sections.Clear();
        TotalCount = 0;
        HouseLayoutSolutionDto house = ShareMethods.currentProgramData;
        // DeleteStatus 1 marks a deleted room or product; those entries are skipped, along with
        // null ones.
        foreach (RoomDto room in house.RoomList.Where(room => room != null && room.DeleteStatus != 1))
        {
            List<PrintDataproductlist> rows = new List<PrintDataproductlist>();
            foreach (RoomProductDto dto in house.RoomProductDtoList.Where(p => p != null && p.DeleteStatus != 1 && p.RoomDtoGuid == room.gUID))
            {
                // Room products with the same productID and productPriceID merge into one row, so
                // three identical chairs give a row with count 3 and three GUIDs in roomProGUIDs.
                PrintDataproductlist row = rows.Find(r => r.ID == dto.productID && r.PriceID == dto.productPriceID);
                if (row == null)
                {
                    // The cast requires fnGetProducts to return a ServiceResponseProductData for
                    // this ID; a plain Products instance would throw InvalidCastException.
                    ServiceResponseProductData product = (ServiceResponseProductData)CSencesController.Instance.fnGetProducts(dto.productID);
                    // 换型号后房间产品是子产品，价格仍是原产品的价格：按价格 ID 在已取得的全部价格中找
                    ServiceResponseProductPriceData price = PCDatabase.allProductPriceDic[dto.productPriceID];
                    // The size text uses lastSetSize, falls back to realSize when that is null,
                    // and shows underscores as stars, so "1200_600_750" becomes "1200*600*750".
                    row = new PrintDataproductlist
                    {
                        ID = dto.productID, Name = product.Name, GuiGe = (dto.lastSetSize ?? dto.realSize).Replace('_', '*'), unit = price.Unit,
                        price = price.FinallyPrice, PriceID = dto.productPriceID, imageurl = product.ImageURL, CompanyID = product.ProductCompanyID,
                        CompanyName = product.BrandName, RoomGUID = room.gUID, RoomName = room.name, SolutionGuid = house.gUID
                    };
                    rows.Add(row);
                }
                row.count++;
                row.roomProGUIDs.Add(dto.gUID);
            }
            // Rooms without products get no section.
            if (rows.Count == 0)
                continue;
            QuotationProductNode section = Instantiate(sectionPrefab, sectionParent).GetComponent<QuotationProductNode>();
            section.gameObject.name = room.gUID;
            section.title.text = room.name;
            section.solutionGUID = house.gUID;
            section.RoomGuid = room.gUID;
            section.RoomName = room.name;
            // Whatever value the section reports is added to the running total, so it must be a
            // change rather than a new section total.
            section.CallBack = value => TotalCount += value;
            section.SortData = rows;
            // 行预制件里“删除”按钮的点击（编辑器里连好的 OnClick）
            foreach (QuotationButtonNode node in section.node)
                node.transform.Find("DeleteBtn").GetComponent<Button>().onClick.AddListener(node.Delete);
            // In view-only mode (MineState) editing and row toggles are turned off.
            section.EditorState = !MineState;
            section.ToggleState = !MineState;
            section.TotalContent = section.TotalCount.ToString("F2");
            // Each section's starting total is added once here; from then on only CallBack changes
            // the panel total.
            TotalCount += section.TotalCount;
            sections.Add(section);
        }
    }

    /// <summary>
    /// 勾选的行加入购物车（同一房间的同一产品合并数量）
    /// </summary>
    void AddShoppingCart()
    {
        foreach (QuotationProductNode section in sections)
            foreach (QuotationButtonNode node in section.node)
                if (node.item.activeSelf && node.SelectToggle.isOn)
                    node.AddShoppingOrder(ref shoppingOrder);
        ZFTools.AlertTips(MultilingualController.GetLocalizationStringByKey("已加入购物车"));
    }

    /// <summary>
    /// 导出 PDF 到本机数据目录
    /// </summary>
    void Export()
    {
        MutilDeviceLoginReponseResultData user = JsonConvert.DeserializeObject<MutilDeviceLoginReponseResultData>(ZFTools.GetLoginD3UserDataJsonStr());
        ClientsResponseData client = ZFTools.GetCurSelectClientDataJsonStr();
        ExportData data = new ExportData();
        data.companyName = user.CompanyName;
        data.userName = user.Name;
        data.userPhone = user.PhoneNumber;
        // Without a selected client, clientName stays null.
        if (client != null)
            data.clientName = client.Name;
        for (int i = 0; i < sections.Count; i++)
            data.dicProducts.Add((i + 1) + "." + sections[i].title.text + " ", sections[i].TempData);
        data.totalCount = TotalCount.ToString("F2");
        // DepositPercent is not set here, so it stays 0: disCount is 0.00 and remindCount equals
        // the total.
        data.disCount = (TotalCount * data.DepositPercent / 100).ToString("F2");
        data.remindCount = (TotalCount * (100 - data.DepositPercent) / 100).ToString("F2");
        // The file is named after the solution and placed in persistentDataPath; the tip with this
        // path shows as soon as GeneratingPdf.Instance.Open returns.
        string path = Path.Combine(Application.persistentDataPath, ShareMethods.currentProgramData.name + ".pdf");
        GeneratingPdf.Instance.Open(data, path);
        ZFTools.AlertTips(MultilingualController.GetLocalizationStringByKey("报价单已导出") + ": " + path);
    }
}

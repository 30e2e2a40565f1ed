/*
 * Builds a quotation PDF with iTextSharp from an ExportData object and Unity textures. Open
 * creates the file and writes, in order, an optional logo, a centred company title, a two-column
 * salesperson/client block, and one nine-column table. In that table each product group gets a
 * heading row, a header row, one row per product and a subtotal row, and the table ends with a
 * notes/bank cell and a totals cell. AddCell and SetBottomInfo rely on the fonts and document that
 * Open sets up. Textures reach the PDF by being copied to a readable texture and encoded as PNG.
 */
using System;
using System.IO;
using System.Resources;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections.Generic;

using Document = iTextSharp.text.Document;
using iTextSharp.text.pdf;
using iTextSharp.text;
using Image = iTextSharp.text.Image;
using Font = iTextSharp.text.Font;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;

//生成pdf需要用到
using System.Net.Mail;
using System.Security.Cryptography;

public class GeneratingPdf
{
    /// <summary>
    /// Created on first access, so the constructor runs once and the header labels and icon are
    /// localized in whatever language is current at that moment.
    /// </summary>
    static GeneratingPdf instance;
    iTextSharp.text.Document document;
    PdfWriter writer;
    Font titlefont = null;//标题字体
    Font cellFont = null;//内容字体
    Font cellCenterFont = null;//内容居中字体
    public Texture2D iconTexture;
    List<string> headerLabels;
    public static GeneratingPdf Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GeneratingPdf();
            }
            return instance;
        }
    }
    GeneratingPdf()
    {
        // Nine labels, one per table column; their order must match the order in which Open writes
        // each product row's cells and the entries of the widths array.
        headerLabels = new List<string>()
        {
            MultilingualController.GetLocalizationStringByKey("序号"),
            MultilingualController.GetLocalizationStringByKey("名称"),
            MultilingualController.GetLocalizationStringByKey("规格（mm）"),
            MultilingualController.GetLocalizationStringByKey("商品图片"),
            MultilingualController.GetLocalizationStringByKey("单位"),
            MultilingualController.GetLocalizationStringByKey("数量"),
            MultilingualController.GetLocalizationStringByKey("单价(元)"),
            MultilingualController.GetLocalizationStringByKey("金额(元)"),
            MultilingualController.GetLocalizationStringByKey("材质说明")
        };
        iconTexture = QuotationOrderPanel.Instance.texture;
        // Any language other than "zh-hans" (compared in lower case) switches to the English icon
        // texture.
        if (CSencesController.curLanguageStr.ToLower() != "zh-hans")
            iconTexture = QuotationOrderPanel.Instance.texture_en;
    }

    /// <summary>
    /// Builds a font from simsun.ttf in the Unity data folder; Identity-H maps Unicode text,
    /// including CJK, to glyphs, and false leaves the font unembedded.
    /// </summary>
    public Font CreateFont(float fontSize, int fontStyle)
    {
        return new Font(iTextSharp.text.pdf.BaseFont.CreateFont(Application.dataPath + "/font/simsun.ttf", "Identity-H", false), fontSize,
    fontStyle);
    }

    public void Open(ExportData exportData, string path)
    {
        // Every table font used by Open comes from this system font file, so the file must exist
        // at that path for export to work.
        BaseFont baseFont = BaseFont.CreateFont("C:/Windows/Fonts/simhei.ttf", "Identity-H", false);
        // The page is 2280 by 3308 points, far larger than A4, and all sizes below (fonts 20 to
        // 70, indents up to 1500, icon at y 3140) are scaled to it.
        Rectangle rectPageSize = new Rectangle(2280, 3308);
        document = new iTextSharp.text.Document(rectPageSize);
        // FileMode.Create replaces any existing file at path.
        writer = PdfWriter.GetInstance(document, new FileStream(path, FileMode.Create));
        titlefont = new iTextSharp.text.Font(baseFont, 20);//标题字体
        cellFont = new Font(baseFont, 30);//内容字体
        cellCenterFont = new Font(baseFont, 30);//内容字体

        // The document must be opened before the first Add, so the icon and title come after this
        // call.
        document.Open();
        // The icon is drawn only when a texture exists and curCompanyIsSolriTia_PC() returns
        // false.
        if (iconTexture != null)
        {
            if (!ShareMethods.curCompanyIsSolriTia_PC())
            {
                SetTitleIcon();
            }
        }
        // The two trailing line breaks leave space between the title and the people table.
        Paragraph title = new Paragraph(exportData.companyName + "\n\n", new Font(baseFont, 70, iTextSharp.text.Font.BOLD, iTextSharp.text.BaseColor.Black));
        title.Alignment = Element.ALIGN_CENTER;
        document.Add(title);
        PdfPCell cell = null;

        PdfPTable pdfPTablePeople = new PdfPTable(2);//人物信息
        pdfPTablePeople.SpacingBefore = 20;
        var widths = new float[] { 1025, 1025 };
        // Passing the page rectangle turns the absolute widths into a percentage: 2050 / 2280 is
        // about 89.9 percent of the page width, split evenly across the two columns.
        pdfPTablePeople.SetWidthPercentage(widths, rectPageSize);

        cell = new PdfPCell(new Paragraph(MultilingualController.GetLocalizationStringByKey("业务员信息"), new Font(baseFont, 35, iTextSharp.text.Font.NORMAL, iTextSharp.text.BaseColor.Black)));//标题字体
        // White borders make these cells look borderless on the white page.
        cell.BorderColor = new BaseColor(255, 255, 255);
        pdfPTablePeople.AddCell(cell);

        cell = new PdfPCell(new Paragraph(MultilingualController.GetLocalizationStringByKey("客户信息"), new Font(baseFont, 35, iTextSharp.text.Font.NORMAL, iTextSharp.text.BaseColor.Black)));//标题字体
        cell.BorderColor = new BaseColor(255, 255, 255);
        pdfPTablePeople.AddCell(cell);

        // The leading line break pushes the details below the heading row, and contact and phone
        // share one line separated by spaces.
        string customerManagerInfo = string.Format("\n" + MultilingualController.GetLocalizationStringByKey("公司名称：") + "{0}\n" + MultilingualController.GetLocalizationStringByKey("联系人：") + "{1}   " + MultilingualController.GetLocalizationStringByKey("联系方式：") + "{2}", exportData.companyName, exportData.userName, exportData.userPhone);
        string clientInfo = string.Format("\n" + MultilingualController.GetLocalizationStringByKey("客户名称") + "：{0}\n" + MultilingualController.GetLocalizationStringByKey("联系人：") + "{1}   " + MultilingualController.GetLocalizationStringByKey("联系方式：") + "{2}", exportData.clientName, exportData.clientContanctName, exportData.clientPhone);
        cell = new PdfPCell(new Paragraph(customerManagerInfo, cellFont));
        cell.BorderColor = new BaseColor(255, 255, 255);
        pdfPTablePeople.AddCell(cell);

        cell = new PdfPCell(new Paragraph(clientInfo, cellFont));
        cell.BorderColor = new BaseColor(255, 255, 255);
        pdfPTablePeople.AddCell(cell);

        document.Add(pdfPTablePeople);

        //大空格
        Paragraph paragraph = new Paragraph("\n");
        document.Add(paragraph);

        PdfPTable pdfPTable = new PdfPTable(headerLabels.Count);
        pdfPTable.DefaultCell.PaddingTop = 10f;					//设置表格顶部到表格第一行的间距为 10		
        // One width per header label; these must match headerLabels.Count, or the table's widths
        // no longer line up with its columns.
        var widthsTable = new float[] { 100f, 250, 250, 250, 100, 100, 250f, 250f, 500 };
        // These widths also sum to 2050, so the product table is exactly as wide as the people
        // table above it.
        pdfPTable.SetWidthPercentage(widthsTable, rectPageSize);

        if (exportData != null)
        {
            List<string> listKey = new List<string>();
            // Groups are printed in the order the dictionary enumerates its keys.
            foreach (var item in exportData.dicProducts.Keys)
            {
                listKey.Add(item);
            }
            for (int i = 0; i < listKey.Count; i++)
            {
                cell = new PdfPCell();
                // Spanning all nine columns gives the group heading a row of its own.
                cell.Colspan = 9;//合并列数
                cell.SetLeading(1f, 0);//设置行间距只适用于单元格带一行的情况
                cell.BorderColor = new BaseColor(255, 255, 255);
                // The last character of the key is dropped before display, for example "ABC1"
                // shows as "ABC", so an empty key would throw.
                Paragraph p = new Paragraph(listKey[i].Remove(listKey[i].Length - 1), cellCenterFont);
                p.Alignment = PdfPCell.ALIGN_LEFT;
                cell.AddElement(p);
                cell.AddElement(new Paragraph("\n", new Font(baseFont, 20, iTextSharp.text.Font.NORMAL, iTextSharp.text.BaseColor.Black)));

                pdfPTable.AddCell(cell);
                for (int j = 0; j < headerLabels.Count; j++)
                {
                    // The header row is repeated for every group; the non-zero leading of 35 also
                    // gives these cells a grey background in AddCell.
                    AddCell(headerLabels[j], pdfPTable, false, 50, 35);
                }
                List<TempNode> rows = exportData.dicProducts[listKey[i]];

                double subtotal = 0;//小计
                for (int k = 0; k < rows.Count; k++)
                {
                    // Eight text cells plus the picture cell make nine per row, written in header
                    // order; adding or skipping one shifts every later cell into the wrong column.
                    AddCell(rows[k].ID, pdfPTable, false, 200);
                    AddCell(rows[k].Name, pdfPTable, false, 200);
                    AddCell(rows[k].Size, pdfPTable, false, 200);

                    // The picture column gets the picture when a texture is set, else an empty
                    // cell, so that every row keeps its nine cells.
                    if (rows[k].texture != null)
                    {
                        // The cell argument is replaced inside AddImageToCell, so the group
                        // heading cell is not modified.
                        AddImageToCell(rows[k].texture, rows[k].LogoTexture, cell, pdfPTable);
                    }
                    else
                    {
                        AddCell("", pdfPTable, false, 200);
                    }

                    AddCell(rows[k].Unit, pdfPTable, false, 200);
                    AddCell(rows[k].Number, pdfPTable, false, 200);
                    AddCell(rows[k].Price, pdfPTable, false, 200);
                    AddCell(rows[k].Count, pdfPTable, false, 200);
                    AddCell(rows[k].Description, pdfPTable, false, 200);

                    //小计加值
                    subtotal += double.Parse(rows[k].Price) * double.Parse(rows[k].Number);
                }

                //创建小计行单元格
                cell = new PdfPCell();
                // A full-width row closes the group, and the 1380 indent moves the subtotal text
                // toward the right side of the table.
                cell.Colspan = 9;
                Paragraph textp = new Paragraph(string.Format(MultilingualController.GetLocalizationStringByKey("小计:") + "￥{0}\n ", subtotal), cellCenterFont);
                textp.IndentationLeft = 1380;
                textp.Alignment = PdfPCell.ALIGN_LEFT;
                cell.AddElement(textp);
                pdfPTable.AddCell(cell);
            }

            cell = new PdfPCell();
            // This seven-column cell and the two-column totals cell fill one nine-column row; it
            // is added even when there are no notes or banks, so the row stays complete.
            cell.Colspan = 7;
            if (exportData.Notes != null && exportData.Notes.Count > 0)
            {
                string str = MultilingualController.GetLocalizationStringByKey("备注") + "：\n";
                int nCount = 0;
                foreach (var Note in exportData.Notes)
                {
                    nCount += 1;
                    // Notes are numbered from 1, giving lines such as "1.first" and "2.second".
                    str += string.Format("{0}.{1}\n", nCount, Note);
                }
                str += "\n";
                Paragraph infop = new Paragraph(str, cellCenterFont);
                infop.IndentationLeft = 10;
                infop.Alignment = PdfPCell.ALIGN_LEFT;
                cell.AddElement(infop);
            }
            if (exportData.Banks != null && exportData.Banks.Count > 0)
            {
                string str = MultilingualController.GetLocalizationStringByKey("汇款账号") + "：\n";
                foreach (var Bank in exportData.Banks)
                {
                    str += MultilingualController.GetLocalizationStringByKey("户名") + "：" + Bank.CustomerName + "\n";
                    str += MultilingualController.GetLocalizationStringByKey("开户行") + "：" + Bank.BankBranchName + "\n";
                    // The bank note is appended in parentheses only when it is not empty.
                    if (!string.IsNullOrEmpty(Bank.BankNote))
                        str += string.Format("{0}：{1} （{2}）", Bank.BankName, Bank.BankAccountNumber, Bank.BankNote);
                    else
                        str += string.Format("{0}：{1}", Bank.BankName, Bank.BankAccountNumber);
                    str += "\n\n";
                }
                Paragraph infop = new Paragraph(str, cellCenterFont);
                infop.IndentationLeft = 10;
                infop.Alignment = PdfPCell.ALIGN_LEFT;
                cell.AddElement(infop);
            }
            pdfPTable.AddCell(cell);
            // The balance percentage is derived as 100 minus the deposit percentage, so a 30
            // percent deposit shows a 70 percent balance.
            string total_string = string.Format(MultilingualController.GetLocalizationStringByKey("订单总价：") + "{0}:     ￥{1}\n" + MultilingualController.GetLocalizationStringByKey("定金") + "：{2}%:       ￥{3}\n" + MultilingualController.GetLocalizationStringByKey("尾款") + "{4}%:       ￥{5}\n ", exportData.dis, exportData.totalCount, exportData.DepositPercent, exportData.disCount, 100 - exportData.DepositPercent, exportData.remindCount);
            cell = new PdfPCell();
            cell.Colspan = 2;
            Paragraph totalp = new Paragraph(total_string, cellCenterFont);
            totalp.IndentationLeft = 120;
            totalp.Alignment = PdfPCell.ALIGN_LEFT;
            cell.AddElement(totalp);
            pdfPTable.AddCell(cell);

            // The table is added only after it is fully built, and iTextSharp lays it out across
            // as many pages as it needs.
            document.Add(pdfPTable);//Document添加Table
        }
        // Close finishes the PDF structure and writes it to the file.
        document.Close();
    }

    /// <summary>
    /// Adds an indented paragraph directly to the document rather than to a table, so it only works
    /// while the document is open.
    /// </summary>
    void SetBottomInfo(string info)
    {
        Paragraph infop = new Paragraph(info, cellCenterFont);
        infop.IndentationLeft = 1500;
        infop.Alignment = PdfPCell.ALIGN_LEFT;
        document.Add(infop);
    }

    /// <summary>
    /// Adds one cell with text centred in cellCenterFont; a non-zero setLeading marks a header cell
    /// with a grey background, otherwise the leading is half the minimum height.
    /// </summary>
    void AddCell(string value, PdfPTable table, bool state, float minHeight = 200, float setLeading = 0)
    {
        PdfPCell cell = new PdfPCell();
        cell.MinimumHeight = minHeight;
        Paragraph p = new Paragraph(value, cellCenterFont);
        if (state)
        {
            cell.PaddingLeft = cell.PaddingRight = cell.PaddingTop = cell.Padding = 0f;
            p.Alignment = PdfPCell.ALIGN_LEFT;
        }
        else
        {
            p.Alignment = PdfPCell.ALIGN_CENTER;
            // This changes only the table's default cell, not the explicit cell built here.
            table.DefaultCell.SetLeading(0f, 0);//设置默认行间距
            if (setLeading != 0)
            {
                p.SetLeading(setLeading, 0);
                cell.BackgroundColor = new BaseColor(200, 200, 200, 128);
            }
            else
            {
                // For example, a minimum height of 200 gives a leading of 100, which places a
                // single line of text roughly in the middle of the cell.
                p.SetLeading(cell.MinimumHeight / 2, 0);
            }
        }

        //设置对齐方式
        p.Alignment = PdfPCell.ALIGN_CENTER;
        //设置内容
        cell.AddElement(p);
        table.AddCell(cell);

        if (state)
        {
            p.MultipliedLeading = 0.0f;
            p.IndentationLeft = 0;
            cell.NoWrap = false;
        }
    }

    /// <summary>
    /// Builds a picture cell: an optional small logo at the left above the product picture, which
    /// is centred.
    /// </summary>
    void AddImageToCell(Texture2D texture, Texture2D LogoTexture, PdfPCell cell, PdfPTable table)
    {
        cell = new PdfPCell();
        if (LogoTexture != null)
        {
            Image logoImg = MakeImage(LogoTexture);
            // The logo is fitted into a 70-point-wide box whose height follows the product
            // texture's aspect ratio; ScaleToFit keeps the logo's own proportions.
            logoImg.ScaleToFit(70f, (70f * texture.height) / texture.width);
            logoImg.Alignment = Image.ALIGN_LEFT;//设置图片左对齐
            cell.AddElement(logoImg);
        }
        Image img = MakeImage(texture);
        // The product picture is always 200 points wide with its aspect kept, for example 400 by
        // 300 pixels becomes 200 by 150 points.
        img.ScaleAbsolute(200f, (200f * texture.height) / texture.width);
        img.Alignment = Image.ALIGN_CENTER;//设置图片中心
        cell.VerticalAlignment = PdfPCell.ALIGN_CENTER;
        cell.AddElement(img);//把图片添加到单元格上
        cell.SetLeading(cell.MinimumHeight / 2, 0f);//设置默认行间距
        table.AddCell(cell);
    }

    void SetTitleIcon()
    {
        Image icon = MakeImage(iconTexture);
        icon.ScaleAbsolute(103, 95);
        // Absolute coordinates ignore the text flow; on this 3308-point-high page the 95-point
        // icon reaches from y 3140 to 3235, in the top-left area.
        icon.SetAbsolutePosition(150, 3140);
        document.Add(icon);
    }

    /// <summary>
    /// Copies a texture that may be compressed or not readable into a new readable Texture2D by
    /// rendering it to a temporary RenderTexture and reading the pixels back; the caller owns the
    /// returned texture.
    /// </summary>
    public Texture2D DeCompress(Texture2D source)
    {
        RenderTexture renderTex = RenderTexture.GetTemporary(
                    source.width,
                    source.height,
                    0,
                    RenderTextureFormat.Default,
                    RenderTextureReadWrite.Linear);
        Graphics.Blit(source, renderTex);
        RenderTexture previous = RenderTexture.active;
        // ReadPixels reads from the active RenderTexture, so it is swapped in here and the
        // previous one is restored afterwards.
        RenderTexture.active = renderTex;
        Texture2D readableTexture = new Texture2D(source.width, source.height);

        readableTexture.ReadPixels(new Rect(0, 0, renderTex.width, renderTex.height), 0, 0);
        readableTexture.Apply();
        RenderTexture.active = previous;
        // Temporary render textures return to Unity's pool; without this release each call would
        // keep one allocated.
        RenderTexture.ReleaseTemporary(renderTex);
        return readableTexture;
    }

    Image MakeImage(Texture2D texture)
    {
        // PNG bytes give iTextSharp an image format it can load; the readable copy is then
        // destroyed.
        Texture2D readable = DeCompress(texture);
        Image image = Image.GetInstance(readable.EncodeToPNG());
        UnityEngine.Object.Destroy(readable);
        return image;
    }

    [ContextMenu("send email")]
    public void SendEmail()
    {
        MailMessage message = new MailMessage();
        message.From = new MailAddress("@qq.com");//发送者
        message.To.Add("@qq.com");//接收者（能添加多个）
        message.Subject = "text mail";
        message.Body = "";//主题
        string filePath = Application.streamingAssetsPath + "/Demo.pdf";
        message.Attachments.Add(new Attachment(filePath));

        SmtpClient client = new SmtpClient("smtp.qq.com");
        client.Credentials = new System.Net.NetworkCredential("@qq.com", "passwordd");
        client.EnableSsl = true;

        // 调用Send方法将消息发送出去
        client.Send(message);
    }
}

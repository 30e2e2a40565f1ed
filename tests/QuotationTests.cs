/*
 * Opens the sample design through DesignTests.OpenSample and presses the quotation button. It then
 * checks the quotation: one section per room with rows named by product ID, row fields, red room
 * totals and the grand total, and how edits and deletions move them. It also covers image upload,
 * the contact button, refilling a section through its SortData setter, merging into the cart, the
 * PDF export and the hot-selling price details. Section and row paths come from the Q, Living and
 * Sofa constants, and the sofa is row 103 of the living room. Static flags the tests change are
 * reset in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using iTextSharp.text.pdf;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The quotation of the open design: its rows and totals, edits, images, the cart, the PDF; the hot-selling price details.</summary>
public class QuotationTests
{
    const string Q = "PCCanvas/QuotationOrderPanel/";
    /// <summary>
    /// Rows are named by product ID, so Sofa addresses product 103 inside the living-room section.
    /// </summary>
    const string Living = Q + "sectionParent/" + DesignTests.LivingRoom + "/", Sofa = Living + "productParent/103/";

    /// <summary>
    /// The optional callback changes server data before the design loads, so the quotation is built
    /// from the changed data.
    /// </summary>
    static Session Open(Action<Server.BackEnd> before = null)
    {
        var s = DesignTests.OpenSample(before: before);
        s.Run("click PCCanvas/TopOpratePanel/QuotationBtn");
        return s;
    }

    [Fact]
    public void OpeningShowsASectionPerRoomWithItsRowsAndTotals()
    {
        using (var s = Open())
        {
            Assert.Equal(new[] { "客厅", "卧室" }, s.Player.Find(Q + "sectionParent").transform.Cast<Transform>().Select(t => t.GetComponent<QuotationProductNode>().title.text).ToArray());
            Assert.Equal(new[] { "103", "110", "102", "106" }, s.Player.Find(Living + "productParent").transform.Cast<Transform>().Select(t => t.name).ToArray());
            Assert.Equal("简约布艺沙发", s.Find<InputField>(Sofa + "nameInput").text);
            Assert.Equal("2000*900*800", s.Find<InputField>(Sofa + "sizeInput").text);
            Assert.Equal("套", s.Text(Sofa + "unitText"));
            Assert.Equal("1", s.Find<InputField>(Sofa + "numberInput").text);
            Assert.Equal("3299.00", s.Find<InputField>(Sofa + "priceInput").text);
            Assert.Equal("3299.00", s.Text(Sofa + "amountText"));
            Assert.Equal(400, s.Find<Image>(Sofa + "image").sprite.texture.width);
            // A living room of 5031 and a grand total of 5888 leave 857 for the bedroom. The room
            // total is wrapped in a red color tag, while the grand total is plain.
            Assert.Equal("<color=red>￥5031.00</color>", s.Text(Living + "totalText"));
            Assert.Equal("￥5888.00", s.Text(Q + "totalText"));
        }
    }

    [Fact]
    public void EditingCountAndPriceMovesTheAmountAndTotalsAndDeletingDropsThem()
    {
        using (var s = Open())
        {
            // Count 2 gives 2 × 3299 = 6598. The living room rises by 3299 to 8330, and the grand
            // total to 9187.
            s.Run("type " + Sofa + "numberInput 2");
            Assert.Equal("6598.00", s.Text(Sofa + "amountText"));
            Assert.Equal("<color=red>￥8330.00</color>", s.Text(Living + "totalText"));
            Assert.Equal("￥9187.00", s.Text(Q + "totalText"));
            // Price 3000 at count 2 gives 6000, which is 598 less, so the grand total falls from
            // 9187 to 8589.
            s.Run("type " + Sofa + "priceInput 3000");
            Assert.Equal("6000.00", s.Text(Sofa + "amountText"));
            Assert.Equal("￥8589.00", s.Text(Q + "totalText"));
            // Non-numeric input is replaced by 0. The sofa then adds nothing, and 8589 − 6000 =
            // 2589.
            s.Run("type " + Sofa + "numberInput 两");
            Assert.Equal("0", s.Find<InputField>(Sofa + "numberInput").text);
            Assert.Equal("￥2589.00", s.Text(Q + "totalText"));
            // With the sofa at 0 the living room stands at 5031 − 3299 = 1732. Dropping row 102
            // brings it to 1644, so that row was worth 88, and the grand total goes from 2589 to
            // 2501.
            s.Run("click " + Living + "productParent/102/DeleteBtn");
            Assert.Null(s.Player.Find(Living + "productParent/102"));
            Assert.Equal("<color=red>￥1644.00</color>", s.Text(Living + "totalText"));
            Assert.Equal("￥2501.00", s.Text(Q + "totalText"));
        }
    }

    [Fact]
    public void ARowsImageIsReplacedByAnUploadAndItsContactButtonOpensTheProductContact()
    {
        using (var s = Open())
        {
            string picture = Path.Combine(Application.persistentDataPath, "row.png");
            // Writes a 64×32 PNG for the picture dialog to pick.
            File.WriteAllBytes(picture, new Texture2D(64, 32).EncodeToPNG());
            s.Run("click " + Sofa + "ImageBtn");
            s.Run("type SelectPicturePanel/FileNameInput " + picture);
            s.Run("click SelectPicturePanel/OpenBtn");
            var row = s.Find<QuotationButtonNode>(Sofa);
            Assert.Equal(64, row.image.sprite.texture.width);
            // The server keeps uploads keyed by the part of imageUrl from "uploads/" on, and the
            // stored bytes must equal the picked file.
            Assert.Equal(File.ReadAllBytes(picture), s.Server.Uploads[row.imageUrl.Substring(row.imageUrl.IndexOf("uploads/"))]);

            // The row's contact button opens ProductContactPanel for that row's product, showing
            // its name and the account manager's phone.
            s.Run("click " + Sofa + "ContactButton");
            Assert.Equal("简约布艺沙发", ProductContactPanel.Instance.phoneViewProductNameText.text);
            Assert.Equal("13500000005", ProductContactPanel.Instance.phoneViewPhoneNameText.text);
        }
    }

    [Fact]
    public void ARefilledSectionShowsItsNewRowsWithTheirOwnLogoContactAndTotal()
    {
        using (var s = Open())
        {
            var section = s.Find<QuotationProductNode>(Living.TrimEnd('/'));
            var rows = section.SortData;
            // The section's current rows and its first row node are kept so the rows can be put
            // back and the same node checked after each refill.
            var first = section.node[0];
            // Writes a 40×20 logo where GetLogoPath("50") points and turns on the static
            // DisplayLogoOnQuotation flag. The finally block turns it off again for other tests.
            string logo = ZFTools.GetLogoPath("50");
            Directory.CreateDirectory(Path.GetDirectoryName(logo));
            File.WriteAllBytes(logo, new Texture2D(40, 20).EncodeToPNG());
            PCController.DisplayLogoOnQuotation = true;
            try
            {
                // Assigning SortData rebuilds the rows. A logo width of 40 shows the refill loaded
                // the written file.
                section.SortData = rows;
                Assert.Equal(40, first.Logoimage.texture.width);
                // an order's row without a company and without a price ID, in the pool of four
                section.tempOrders = new OrdersData();
                section.SortData = new List<PrintDataproductlist> { new PrintDataproductlist { ID = "110", Name = "实木餐桌", price = 1599, count = 1, PriceID = "" } };
                Assert.False(first.Logoimage.gameObject.activeSelf || first.ContactButton.gameObject.activeSelf);
                Assert.Null(first.Logoimage.texture);
                // One row of price 1599 at count 1 gives a total of 1599, and WriteData holds only
                // that row.
                Assert.Equal(1599, section.TotalCount);
                Assert.Equal("实木餐桌", section.WriteData.Single().Name);
                // Clearing tempOrders and assigning the saved rows again brings back the contact
                // button and the room total of 5031.
                section.tempOrders = null;
                section.SortData = rows;
                Assert.True(first.ContactButton.gameObject.activeSelf);
                Assert.Equal(5031, section.TotalCount);
            }
            finally { PCController.DisplayLogoOnQuotation = false; }
        }
    }

    [Fact]
    public void TickedRowsGoToTheCartWhereTheSameProductOfARoomMerges()
    {
        using (var s = Open())
        {
            s.Run("toggle " + Sofa + "SelectToggle");
            s.Run("click " + Q + "ShoppingCartBtn");
            s.Run("type " + Sofa + "numberInput 2");
            // The first add puts the ticked sofa in the cart at count 1. Adding it again at count
            // 2 merges into the same line, giving 1 + 2 = 3 rather than a second line.
            s.Run("click " + Q + "ShoppingCartBtn");
            var line = QuotationOrderPanel.Instance.shoppingOrder.info.Single();
            Assert.Equal(new object[] { "103", 3, "设计示例_客厅" }, new object[] { line.ID, line.count, line.RoomName });
        }
    }

    [Fact]
    public void ExportWritesAPdfWithTheCompanyTheRoomTablesAndTheTotals()
    {
        // the skirting's picture is missing: its row keeps its nine cells, so the room's subtotal keeps its width
        using (var s = Open(server => server.Table("products").Single(p => (int)p["ID"] == 106)["ImageURL"] = "files/images/none.jpg"))
        {
            // Export writes a one-page PDF named after the design into persistentDataPath.
            s.Run("click " + Q + "ExportBtn");
            var reader = new PdfReader(Path.Combine(Application.persistentDataPath, "设计示例.pdf"));
            Assert.Equal(1, reader.NumberOfPages);
            // Latin-1 maps every byte to one character, so byte sequences survive as substrings
            // for searching.
            string content = Latin1(reader.GetPageContent(1));
            // the text is shown as glyph IDs: the fonts' ToUnicode maps give each character's glyph
            PdfDictionary fonts = reader.GetPageN(1).GetAsDict(new PdfName("Resources")).GetAsDict(new PdfName("Font"));
            // Parses each font's ToUnicode CMap entries of the form <code><code><unicode>. The
            // first group is the glyph code and the last is the character, giving a map from
            // character to glyph ID. ToDictionary throws if two fonts map the same character.
            var glyphs = fonts.Keys.Cast<PdfName>().Select(k => ((PdfDictionary)PdfReader.GetPdfObject(fonts.Get(k))).Get(new PdfName("ToUnicode"))).Where(m => m != null)
                .SelectMany(m => Regex.Matches(Latin1(PdfReader.GetStreamBytes((PrStream)PdfReader.GetPdfObject(m))), "<(\\w{4})><\\w{4}><(\\w{4})>").Cast<Match>())
                .ToDictionary(m => (char)Convert.ToInt32(m.Groups[2].Value, 16), m => Convert.ToInt32(m.Groups[1].Value, 16));
            // Each expected text is encoded as two-byte big-endian glyph IDs and escaped as a PDF
            // string. The parentheses are trimmed so the bytes can be found inside the page's
            // show-text operators.
            foreach (string text in new[] { "测试公司", "客厅", "简约布艺沙发", "2000*900*800", "3299", "小计", "5031", "卧室吊灯", "订单总价", "5888.00" })
                Assert.Contains(Latin1(PdfContentByte.EscapeString(text.SelectMany(c => new[] { (byte)(glyphs[c] >> 8), (byte)glyphs[c] }).ToArray())).Trim('(', ')'), content);
        }
    }

    /// <summary>
    /// Code page 28591 is ISO-8859-1, which decodes each byte to the character with the same value.
    /// </summary>
    static string Latin1(byte[] bytes) => Encoding.GetEncoding(28591).GetString(bytes);

    [Fact]
    public void HotSellingDetailShowsItsDefaultPricesDetailsWithoutPromotion()
    {
        using (var s = new Session(beforeBoot: b => b.Server.Account(1001)["IdentityType"] = (int)CustomerIdentity.Office))
        {
            s.SignIn();
            s.Run("click MobileCanvas/PersonHomePanel/singleItemBtn");
            s.Run("click MobileCanvas/HotSellingPanel/pageController/NextBtn");
            // Opens the detail of the only item on the second hot-selling page.
            s.Player.Do("click", s.Player.Find("MobileCanvas/HotSellingPanel/ItemTrans").GetComponentInChildren<HotSellingItemNode>().DetailBtn.gameObject);
            var detail = s.Find<PriceDetailNode>("MobileCanvas/SingleDetailItem/PriceDetail");
            // The first child of detailParent is skipped. Each remaining spec label starts with a
            // space.
            Assert.Equal(new[] { " 标准款", " 布艺", " 米白" }, detail.detailParent.Cast<Transform>().Skip(1).Select(t => t.GetComponent<Text>().text).ToArray());
            // Compares material description, code, unit, volume, count unit and weight in that
            // order.
            Assert.Equal(new[] { "实木框架，高回弹海绵，云朵造型扶手", "YD-501", "套", "1.8", "2", "68" },
                new[] { detail.mMaterialDesTxt, detail.mCodeTxt, detail.mUnitTxt, detail.mVolumeTxt, detail.mNumberUnitTxt, detail.mKgTxt }.Select(t => t.text).ToArray());
        }
    }
}

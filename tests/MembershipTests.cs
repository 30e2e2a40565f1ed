/*
 * Drives the membership flows through a Session's scripted UI commands and checks both the screen
 * state and the fake server's records. The limit pop-up is opened once per type and then leads
 * into the pay-order panel. OpenOrder brings that panel up to its QR stage and returns a live
 * counter of its close callback, which the unpaid and paid tests drive to each outcome. Two more
 * tests cover the slider check that gates the SMS code and the address dropdowns that save to the
 * account.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MembershipTests
{
    /// <summary>
    /// Path prefix of the spawned pay-order panel, joined with a child name to form click targets.
    /// </summary>
    const string Pay = "PayOrderPanel(Clone)/";

    /// <summary>
    /// Signs a fresh Session in with the number these tests expect to be a non-member; the caller
    /// owns the Session and disposes it.
    /// </summary>
    static Session NonMember()
    {
        var s = new Session();
        s.SignIn("13900000002");
        return s;
    }

    [Fact]
    public void LimitPopUpShowsEachTypeAndLeadsToThePurchase()
    {
        using (var s = NonMember())
        {
            var panel = NoPermissionPanel.Instance;
            // Ordered so that index i is the content Open(i) should show; types 0 and 1 share a
            // title but not a content.
            var contents = new[] { panel.SolutionFullContent, panel.TimeOutContent, panel.AddLicenceContent, panel.UnUseContent, panel.FullRoomContent };
            var titles = new[] { "升级扩容", "升级扩容", "添加工厂授权码", "会员专享", "房间已满" };
            for (int type = 0; type < 5; type++)
            {
                panel.Open(type);
                s.Settle();
                Assert.Equal(titles[type], panel.TitleText.text);
                // Exactly one content may be active, the one at the type's index: for type 2 the
                // expected array is false, false, true, false, false.
                Assert.Equal(Enumerable.Range(0, 5).Select(i => i == type).ToArray(), contents.Select(c => c.activeSelf).ToArray());
            }
            // Read without Settle, so Open must fill SetText2 synchronously.
            panel.Open(0);
            Assert.Equal("当前为免费版，最多支持 1 个项目", panel.SetText2.text);

            panel.OpenOnlyForm();
            s.Settle();
            Assert.Contains("Tip: 浏览器打开失败，请重试", s.Output);

            panel.Open(1);
            // SureBtn swaps the limit pop-up for the pay-order panel, whose image must already be
            // loaded by then.
            s.Run("click NoPermissionPanel(Clone)/SureBtn");
            Assert.False(panel.gameObject.activeSelf);
            Assert.True(PayOrderPanel.Instance.gameObject.activeSelf);
            Assert.Equal(400, PayOrderPanel.Instance.ShowImage.sprite.texture.width);
        }
    }

    static (PayOrderPanel pay, System.Func<int> calls) OpenOrder(Session s)
    {
        // Each call makes a fresh counter, so a second OpenOrder in the same test starts again
        // from zero.
        int called = 0;
        var pay = PayOrderPanel.Instance;
        pay.Open(() => called++);
        s.Settle();
        // The open button is shown first; only clicking it reveals the QR group and its code
        // image.
        Assert.True(pay.openBtn.gameObject.activeSelf);
        s.Run("click " + Pay + "openBtn");
        Assert.True(pay.QcGame.activeSelf);
        Assert.Equal("请使用支付宝或微信进行扫码够买", pay.QcGame.GetComponentInChildren<Text>().text);
        Assert.NotNull(pay.QCImage.sprite);
        // The getter closes over called, so it reports callbacks that happen after this method
        // returns.
        return (pay, () => called);
    }

    [Fact]
    public void UnpaidOrderLeavesMembershipUnchanged()
    {
        using (var s = NonMember())
        {
            var (pay, calls) = OpenOrder(s);
            // Waiting without marking the order paid must produce no completion tip.
            s.Run("wait 3");
            Assert.DoesNotContain("Tip: 扫码完成", s.Output);
            // Completing an unpaid order still fires the close callback once and closes the panel,
            // but grants no membership.
            s.Run("click " + Pay + "compleBtn");
            Assert.Equal(1, calls());
            Assert.False(pay.gameObject.activeSelf);
            Assert.False(ZFTools.IsVip);

            (pay, calls) = OpenOrder(s);
            s.Run("click " + Pay + "giveUpBtn");
            // This is the second order's counter, so 1 means giving up fired that order's own
            // callback exactly once.
            Assert.Equal(1, calls());
            Assert.False(ZFTools.IsVip);
            // The server record keeps an empty expiry string when no order was paid.
            Assert.Equal("", (string)s.Server.Account(1002)["MemberShipExpriedOn"]);
        }
    }

    [Fact]
    public void PaidOrderStoresTheNewExpiryAndCloses()
    {
        using (var s = NonMember())
        {
            var (pay, calls) = OpenOrder(s);
            // Marks the most recent order paid on the fake server; the wait that follows lets the
            // open panel notice it.
            s.Server.MarkOrderPaid((string)s.Server.Data["orders"].Last()["OrderID"]);
            s.Run("wait 3");
            // Twelve months from today in yyyy-MM-dd, the same string the client stores locally
            // and shows in its tip.
            var expiry = System.DateTime.Today.AddMonths(12).ToString("yyyy-MM-dd");
            Assert.Equal(expiry, PlayerPrefs.GetString("YZAppMemberShipExpiredOn"));
            Assert.True(ZFTools.IsVip);
            Assert.Contains("Tip: 付款完成,会员到期时间: " + expiry, s.Output);
            Assert.False(pay.gameObject.activeSelf);
            Assert.Equal(1, calls());
        }
    }

    [Fact]
    public void CodeButtonSendsTheCodeOnlyAfterTheSliderCheck()
    {
        using (var s = new Session())
        {
            const string Ctl = "MobileCanvas/GetPermissionPanel/ctr";
            s.Run("click MobileCanvas/HomePanel/Bttom/LoginBtn");
            s.Run("type MobileCanvas/LoginPanel/Center/PhoneInput 13700000007");
            s.Run("click MobileCanvas/LoginPanel/Center/Check/VeriCodeBtn");
            var ctl = s.Find<GetPermissionCtl>(Ctl);
            Assert.Null(s.Player.Find(Ctl + "/FailTipTrans"));

            // Maps the puzzle piece's x onto the slider's 0..1 range, with -215 at 0 and 115 at 1:
            // x 50 gives 265 / 330, about 0.8.
            float gap = (ctl.PhotoSquare.localPosition.x + 215) / 330;
            // Sliding to the end opposite the gap guarantees a miss.
            s.Run("slide " + Ctl + "/DragSlider " + (gap > 0.5f ? "0.05" : "0.95"));
            // After the failed drag the slider and the mask return to their start and the fail tip
            // appears.
            s.Run("drag " + Ctl + " 0 0");
            Assert.Equal(0f, ctl.DragSlider.value);
            Assert.Equal(-215f, ctl.MaskTrans.localPosition.x);
            Assert.NotNull(s.Player.Find(Ctl + "/FailTipTrans"));
            s.Run("slide " + Ctl + "/DragSlider 0.5");
            // Refresh also resets the slider, and neither a failure nor a refresh sends a code.
            s.Run("click MobileCanvas/GetPermissionPanel/RefreshBtn");
            Assert.Equal(0f, ctl.DragSlider.value);
            Assert.DoesNotContain("SMS to", s.Output);

            s.PassSliderCheck();
            Assert.Contains("SMS to 13700000007", s.Output);
            // Passing the check sends the code to the typed number and removes the panel.
            Assert.Null(s.Player.Find("MobileCanvas/GetPermissionPanel"));
        }
    }

    [Fact]
    public void ChoosingACitySavesTheAccountsAddress()
    {
        using (var s = new Session())
        {
            const string Address = "MobileCanvas/PersonHomePanel/AddressSelector/";
            s.SignIn();
            var selector = s.Find<OptionSelector>(Address);
            var provinces = selector.provice.dropdown.options.Select(o => o.text).ToList();
            Assert.Equal(34, provinces.Count);

            // Selects by index looked up from the option list, so the test does not depend on the
            // province's position.
            s.Run("select " + Address + "provice/dropdown " + provinces.IndexOf("广东"));
            Assert.Equal(new[] { "广州", "深圳", "佛山", "东莞" }, selector.city.dropdown.options.Select(o => o.text).ToArray());
            s.Run("select " + Address + "city/dropdown 1");
            // Picking the second city saves the address as province-city on account 1001.
            Assert.Equal("广东-深圳", (string)s.Server.Account(1001)["Address"]);
            Assert.Contains("Tip: 保存成功", s.Output);
            // the hub built again on returning from a design shows the saved address
            s.Run("toggle MobileCanvas/PersonHomePanel/designBtn");
            s.Run("click PCCanvas/TopOpratePanel/HomeBtn");
            Assert.Equal("广东-深圳", s.Find<OptionSelector>(Address).LocalPos);
        }
    }
}

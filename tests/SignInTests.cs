/*
 * Drives the sign-in flows by giving a Session text commands (click, type, wait, toggle) on scene
 * paths. It then checks the scene tree, the session's output log, the server's tables and
 * PlayerPrefs. Each test owns its Session in a using block, so it is disposed when the test ends.
 * Most tests open the login panel from the home panel, type a phone number, request a code, pass
 * the slider check and submit. The edition booted with app "ZXB" instead starts on a different
 * login panel that also asks for an invite code.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SignInTests
{
    /// <summary>
    /// The prefix ends in a slash so child names can be appended directly; Find on the prefix
    /// itself checks whether the whole panel is present.
    /// </summary>
    const string Login = "MobileCanvas/LoginPanel/";

    [Fact]
    public void RegisterAndSignInOpenTheSignInPanelAndCloseGoesHome()
    {
        using (var s = new Session())
        {
            // Both home buttons run in one session, so the second pass also proves that closing
            // the panel the first time left the home panel usable again.
            foreach (var button in new[] { "RegisterBtn", "LoginBtn" })
            {
                s.Run("click MobileCanvas/HomePanel/Bttom/" + button);
                // While the login panel is open the home panel must be gone from the tree, not
                // merely hidden: Find is expected to return null for it.
                Assert.Null(s.Player.Find("MobileCanvas/HomePanel"));
                s.Run("click " + Login + "Top/CloseBtn");
                Assert.Null(s.Player.Find("MobileCanvas/LoginPanel"));
                Assert.NotNull(s.Player.Find("MobileCanvas/HomePanel"));
            }
        }
    }

    [Fact]
    public void TestAccountSignsInAndOpensHomeForItsIdentityAndAddress()
    {
        // beforeBoot edits account 1001 before the player starts, so the address is already stored
        // when sign-in loads the profile; the address selector's LocalPos must read this same
        // value back.
        using (var s = new Session(beforeBoot: b => b.Server.Account(1001)["Address"] = "广东-深圳"))
        {
            s.SignIn();
            Assert.True(s.Player.Find("MobileCanvas/PersonHomePanel/OfficeContent").activeSelf);
            Assert.Null(s.Player.Find("MobileCanvas/PersonHomePanel/CivilContent"));
            Assert.Equal("广东-深圳", s.Find<OptionSelector>("MobileCanvas/PersonHomePanel/AddressSelector").LocalPos);
            // The automatic-code notice must appear but the save-success tip must not, so signing
            // in with an address already set must not save the profile again.
            Assert.DoesNotContain("保存成功", s.Output);
            Assert.Contains("测试账号,验证码自动输入", s.Output);
            Assert.Equal("测试账号 13800000000", s.Text("MobileCanvas/PersonHomePanel/UserText"));
            Assert.Equal(1001, PlayerPrefs.GetInt("CustomerID"));
            // Sign-in must also fill PCDatabase's static category dictionary and property list;
            // the counts 5 and 2 are fixed by the session's data.
            Assert.Equal(5, PCDatabase.allD3ProductCategoryDic.Count);
            Assert.Equal(2, PCDatabase.pcDatabase.categoryProperties.Count);
            Assert.Null(s.Player.Find(Login));
        }
    }

    [Fact]
    public void CodeButtonCountsDownAndBadPhoneSendsNothing()
    {
        using (var s = new Session())
        {
            s.Run("click MobileCanvas/HomePanel/Bttom/LoginBtn");
            // A five-digit number is rejected with a tip as soon as it is typed, and the code
            // button then sends nothing, which shows as no "SMS to" line in the output.
            s.Run("type " + Login + "Center/PhoneInput 12345");
            Assert.Contains("Tip: 请输入正确的手机号", s.Output);
            s.Run("click " + Login + "Center/Check/VeriCodeBtn");
            Assert.DoesNotContain("SMS to", s.Output);

            s.Run("type " + Login + "Center/PhoneInput 13700000007");
            s.Run("click " + Login + "Center/Check/VeriCodeBtn");
            // The code is only requested once the slider check is passed; after that the button is
            // disabled and shows the seconds left.
            s.PassSliderCheck();
            var button = s.Find<Button>(Login + "Center/Check/VeriCodeBtn");
            Assert.False(button.interactable);
            Assert.Equal("59S", button.GetComponentInChildren<Text>().text);
            // The countdown shows 59S at first. After 57 seconds the button is still disabled, and
            // after 2 more (59 in total) it is enabled with its first caption, so it re-enables
            // between 57 and 59 seconds.
            s.Run("wait 57");
            Assert.False(button.interactable);
            s.Run("wait 2");
            Assert.True(button.interactable);
            Assert.Equal("获取验证码", button.GetComponentInChildren<Text>().text);
        }
    }

    [Fact]
    public void WrongCodeShowsTheServerMessageAndKeepsTheInputs()
    {
        using (var s = new Session())
        {
            s.Run("click MobileCanvas/HomePanel/Bttom/LoginBtn");
            s.Run("type " + Login + "Center/PhoneInput 13700000007");
            s.Run("click " + Login + "Center/Check/VeriCodeBtn");
            s.PassSliderCheck();
            s.Run("type " + Login + "Center/Check/CheckInput 000000");
            s.Run("click " + Login + "Center/LoginBtn");
            Assert.Contains("Tip: 验证码错误", s.Output);
            // A failed attempt keeps both inputs and signs no one in, so CustomerID stays 0, which
            // is GetInt's default for a missing key.
            Assert.Equal("13700000007", s.Find<InputField>(Login + "Center/PhoneInput").text);
            Assert.Equal("000000", s.Find<InputField>(Login + "Center/Check/CheckInput").text);
            Assert.Equal(0, PlayerPrefs.GetInt("CustomerID"));
        }
    }

    [Fact]
    public void NewPhoneRegistersAndCompletesItsIdentity()
    {
        using (var s = new Session())
        {
            // The phone is not among the seeded accounts, so sign-in must append a new row at the
            // end of the accounts table, which Last() reads.
            s.SignIn("13700000007");
            var account = s.Server.Table("accounts").Last();
            Assert.Equal("13700000007", (string)account["PhoneNumber"]);
            Assert.Equal("新用户注册礼包已发放到您的账户", s.Text("MobileCanvas/GlobalAlterPanel/ContentText"));
            // Showing the gift alert must also set IsReadRegisterXiyunGiftPack on the new account;
            // a new account has no identity yet, so the identity panel opens.
            Assert.True((bool)account["IsReadRegisterXiyunGiftPack"]);
            Assert.NotNull(s.Player.Find("MobileCanvas/CustomerIdentityPanel"));

            // Option 3 shows its Mask when picked. Completing stores 3 as IdentityType on the
            // server row and CustomerIdentity.Office in ZFTools.PersonIdentity, the identity that
            // shows OfficeContent.
            s.Run("click MobileCanvas/CustomerIdentityPanel/ContentFirst/3");
            Assert.True(s.Player.Find("MobileCanvas/CustomerIdentityPanel/ContentFirst/3/Mask").activeSelf);
            s.Run("click MobileCanvas/CustomerIdentityPanel/completeBtn");
            Assert.Equal(3, (int)account["IdentityType"]);
            Assert.Equal(CustomerIdentity.Office, ZFTools.PersonIdentity);
            Assert.Null(s.Player.Find("MobileCanvas/CustomerIdentityPanel"));
            Assert.True(s.Player.Find("MobileCanvas/PersonHomePanel/OfficeContent").activeSelf);
            // the hub built again on returning from a design keeps the chosen identity
            s.Run("toggle MobileCanvas/PersonHomePanel/designBtn");
            // OfficeContent being present and CivilContent absent proves the rebuilt hub read the
            // stored identity rather than a default.
            s.Run("click PCCanvas/TopOpratePanel/HomeBtn");
            Assert.NotNull(s.Player.Find("MobileCanvas/PersonHomePanel/OfficeContent"));
            Assert.Null(s.Player.Find("MobileCanvas/PersonHomePanel/CivilContent"));
        }
    }

    [Fact]
    public void FactoryEditionChecksTheInviteCode()
    {
        // app "ZXB" boots the other edition, which skips the home panel and starts on
        // UltimateLoginPanel.
        using (var s = new Session(app: "ZXB"))
        {
            const string Panel = "MobileCanvas/UltimateLoginPanel/";
            Assert.Null(s.Player.Find("MobileCanvas/HomePanel"));
            s.Run("type " + Panel + "phoneInput 13800000000");
            s.Run("click " + Panel + "veriCodeBtn");
            s.PassSliderCheck();
            // A wrong invite code leaves the user on the login panel with a tip. The phone, code
            // and invite are then all entered again, so the second attempt does not depend on
            // inputs kept from the first.
            s.Run("type " + Panel + "inviteInput WRONG");
            s.Run("click " + Panel + "loginBtn");
            Assert.Contains("Tip: 邀请码错误", s.Output);
            Assert.Null(s.Player.Find("MobileCanvas/PersonHomePanel"));

            s.Run("type " + Panel + "phoneInput 13800000000");
            s.Run("click " + Panel + "veriCodeBtn");
            s.PassSliderCheck();
            // ZXB2026 is the invite code the session's data accepts; success lands on the same
            // home view as the test account.
            s.Run("type " + Panel + "inviteInput ZXB2026");
            s.Run("click " + Panel + "loginBtn");
            Assert.Equal("测试账号 13800000000", s.Text("MobileCanvas/PersonHomePanel/UserText"));
        }
    }
}

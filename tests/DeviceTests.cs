/*
 * Tests the device-management panel of the signed-in account 1001. Each test opens it through
 * OpenDevices. Row looks up a device row by its name, and Remove clicks that row's remove button
 * and confirms the alert. The tests compare panel texts and the fake server's Devices and
 * UnbindedDevices arrays, covering the yearly unbind quota of 3 and removal of this machine, which
 * logs off.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class DeviceTests
{
    const string Panel = "MobileCanvas/DeviceManagePanel/";

    static Session OpenDevices()
    {
        var s = new Session();
        s.SignIn();
        s.Run("click MobileCanvas/PersonHomePanel/DeviceManageBtn");
        return s;
    }

    /// <summary>
    /// Single throws when no row, or more than one, has that name.
    /// </summary>
    static DeviceManageNode Row(Session s, string name) =>
        s.Player.Find(Panel + "DeviceContent").GetComponentsInChildren<DeviceManageNode>().Single(n => n.NameText.text == name);

    static void Remove(Session s, string name)
    {
        // A row has no fixed path, so its button's GameObject is clicked directly.
        s.Player.Do("click", Row(s, name).RemoveBtn.gameObject);
        s.Run("click MobileCanvas/GlobalAlterPanel/ConfirmBtn");
    }

    [Fact]
    public void ListShowsLimitsQuotaAndOneRowPerDevice()
    {
        using (var s = OpenDevices())
        {
            Assert.Contains("网页端软件可绑定1台;电脑端软件可绑定2台; iPad端软件可绑定1台;手机端软件可绑定1台", s.Text(Panel + "NumText"));
            // Before any unbinding, all 3 of the year's unbinds remain.
            Assert.Equal("剩余次数 3/3", s.Text(Panel + "UsedText2"));
            Assert.Equal("目前在绑设备 (3)", s.Text(Panel + "listTitleText"));
            var rows = s.Player.Find(Panel + "DeviceContent").GetComponentsInChildren<DeviceManageNode>();
            Assert.Equal(new[] { "Pad", "Mobile", "PC" }, rows.Select(r => r.TypeText.text).ToArray());
            // This machine's row shows 当前设备 in place of a time.
            Assert.Equal("当前设备", Row(s, SystemInfo.deviceName).TimeText.text);
            Assert.Equal("2026-12-01 08:30:00", Row(s, "手机").TimeText.text);

            s.Run("click " + Panel + "ruleBtn");
            var rules = s.Text("MobileCanvas/GlobalAlterPanel/ContentText");
            Assert.Contains("2.手机可绑定1台设备; iPad可绑定1台设备;电脑端可绑定2台设备;web端可绑定1台设备", rules);
            Assert.Contains("3.每年支持最多解绑3次", rules);
            Assert.DoesNotContain("设备登录规则详细", rules);
            Assert.Equal("每年可解绑3次", s.Text(Panel + "UnbindMaxText"));
        }
    }

    [Fact]
    public void TwoAlertsInARowKeepOneLabelPerButton()
    {
        using (var s = OpenDevices())
        {
            s.Run("click " + Panel + "ruleBtn");
            s.Run("click MobileCanvas/GlobalAlterPanel/ConfirmBtn");
            s.Player.Do("click", Row(s, SystemInfo.deviceName).RemoveBtn.gameObject);
            var alert = s.Find<GlobalAlterPanel>("MobileCanvas/GlobalAlterPanel");
            // GetComponentsInChildren(true) also returns inactive children, so a hidden label left
            // over from the first alert would be counted too.
            Assert.Equal(new[] { "取消" }, alert.CancelBtn.GetComponentsInChildren<UnityEngine.UI.Text>(true).Select(t => t.text));
            Assert.Equal(new[] { "解绑本机" }, alert.ConfirmBtn.GetComponentsInChildren<UnityEngine.UI.Text>(true).Select(t => t.text));
        }
    }

    [Fact]
    public void UnbindingAnotherDeviceUsesTheQuotaAndListsItAsUnbound()
    {
        using (var s = OpenDevices())
        {
            Remove(s, "手机");
            Assert.Contains("Tip: 解绑成功", s.Output);
            // Unbinding the phone leaves 2 of the 3 rows and lowers the quota from 3/3 to 2/3.
            Assert.Equal(2, s.Player.Find(Panel + "DeviceContent").transform.childCount);
            Assert.Equal("剩余次数 2/3", s.Text(Panel + "UsedText2"));
            Assert.DoesNotContain(s.Server.Account(1001)["Devices"], d => (string)d["DeviceID"] == "PHONE-1001");

            s.Run("click " + Panel + "unbindedListBtn");
            var unbound = s.Player.Find("MobileCanvas/UnbindedListPanel/DeviceContent").GetComponentsInChildren<UnbindedListNode>().Single();
            Assert.Equal("手机", unbound.NameText.text);
            Assert.Equal("Mobile", unbound.TypeText.text);
            // The unbound entry records the machine that did the unbinding, here this one.
            Assert.Equal(SystemInfo.deviceName, unbound.OperateDeviceText.text);
            Assert.StartsWith(DateTime.Now.ToString("yyyy-MM-dd"), unbound.UnbindedTimeText.text);
        }
    }

    [Fact]
    public void UsedUpQuotaRefusesUnbindingAndRemovingThisMachine()
    {
        using (var s = OpenDevices())
        {
            var now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // Three unbinds dated now use up the yearly quota of 3 before any removal.
            s.Server.Account(1001)["UnbindedDevices"] = new JArray(Enumerable.Range(0, 3).Select(i => new JObject { ["DeviceID"] = "X" + i, ["unbindedTime"] = now, ["DeviceType"] = 2 }));
            Remove(s, "手机");
            Assert.Contains("Tip: 解绑失败: 本年度解绑次数已用完", s.Output);
            Assert.Contains(s.Server.Account(1001)["Devices"], d => (string)d["DeviceID"] == "PHONE-1001");

            // Removing this machine with no quota left is refused with its own tip, and the panel
            // stays open.
            Remove(s, SystemInfo.deviceName);
            Assert.Contains("Tip: 本年度解绑次数已用完", s.Output);
            Assert.NotNull(s.Player.Find(Panel));
            Assert.Contains(s.Server.Account(1001)["Devices"], d => (string)d["DeviceID"] == ZFTools.GetDeviceID());
        }
    }

    [Fact]
    public void RemovingThisMachineLogsOff()
    {
        using (var s = OpenDevices())
        {
            Remove(s, SystemInfo.deviceName);
            Assert.Null(s.Player.Find("MobileCanvas/PersonHomePanel"));
            Assert.Null(s.Player.Find(Panel));
            Assert.NotNull(s.Player.Find("MobileCanvas/LoginPanel"));
            Assert.DoesNotContain(s.Server.Account(1001)["Devices"], d => (string)d["DeviceID"] == ZFTools.GetDeviceID());
        }
    }

    [Fact]
    public void AnAccountWithoutAnAddressSignedInAfterAnotherGetsThePickerAtItsStart()
    {
        // beforeBoot gives account 1001 an address on the server before the player starts.
        using (var s = new Session(beforeBoot: b => b.Server.Account(1001)["Address"] = "广东-佛山"))
        {
            s.SignIn();
            s.Run("click MobileCanvas/PersonHomePanel/DeviceManageBtn");
            Remove(s, SystemInfo.deviceName);
            // Removing this machine logged 1001 off, so a second account that has no address now
            // signs in.
            s.SignIn("13700000041");
            s.Run("click MobileCanvas/GlobalAlterPanel/ConfirmBtn");
            s.Run("click MobileCanvas/CustomerIdentityPanel/ContentFirst/1");
            s.Run("click MobileCanvas/CustomerIdentityPanel/completeBtn");
            var selector = s.Find<OptionSelector>("MobileCanvas/PersonHomePanel/AddressSelector");
            // The picker starts at the first province and city, not at the previous account's
            // 广东-佛山, and the server's Address stays null.
            Assert.Equal(selector.provice.dropdown.options[0].text + "-" + selector.city.dropdown.options[0].text, selector.LocalPos);
            Assert.Null(s.Server.Table("accounts").OfType<JObject>().Single(a => (string)a["PhoneNumber"] == "13700000041")["Address"]);
        }
    }
}

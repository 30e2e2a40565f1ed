/*
 * Covers the version check at boot and the update panel. Newer makes the server report version
 * 1.1.0, forced or not, before boot, so the update panel opens instead of the home panel. With and
 * WithoutOpeners change an environment variable for one action and restore it afterwards. A test
 * can thus point HOME at a folder it controls, or empty PATH so launching an installer or browser
 * fails.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;
using Xunit;

public class UpdateTests
{
    const string Panel = "MobileCanvas/UpdatePanel/";

    /// <summary>
    /// The edit runs before boot so the start-up check already sees the higher version.
    /// </summary>
    static Session Newer(bool force) => new Session(beforeBoot: s =>
    {
        s.Server.Data["config"]["Version"]["Version"] = "1.1.0";
        s.Server.Data["config"]["Version"]["IsForceUpdate"] = force;
    });

    /// <summary>Runs an action with an environment variable set to a value.</summary>
    static void With(string variable, string value, Action action)
    {
        // The old value may be null; setting null back removes the variable, so a variable that
        // was unset stays unset.
        var old = Environment.GetEnvironmentVariable(variable);
        Environment.SetEnvironmentVariable(variable, value);
        try { action(); }
        finally { Environment.SetEnvironmentVariable(variable, old); }
    }

    /// <summary>Runs an action with no program on the PATH that could open a file or a page.</summary>
    static void WithoutOpeners(Action action) => With("PATH", "", action);

    [Fact]
    public void SameVersionOpensTheFirstPanel()
    {
        using (var s = new Session())
        {
            Assert.Null(s.Player.Find(Panel));
            Assert.NotNull(s.Player.Find("MobileCanvas/HomePanel"));
        }
    }

    [Fact]
    public void NewerVersionShowsTheNotesAndCancelGoesOn()
    {
        using (var s = Newer(false))
        {
            Assert.Null(s.Player.Find("MobileCanvas/HomePanel"));
            Assert.StartsWith("1. 新增渲染灯光包", s.Text(Panel + "AlertContent/AlertText"));
            s.Run("click " + Panel + "CancelBtn");
            Assert.Null(s.Player.Find(Panel));
            Assert.NotNull(s.Player.Find("MobileCanvas/HomePanel"));
        }
    }

    [Fact]
    public void ForcedUpdateHasNoCancelAndCloseAsksAgain()
    {
        using (var s = Newer(true))
        {
            // A forced update has no cancel button. The notes are changed before Close, so the new
            // text shows Close fetches the config again and reopens the panel.
            Assert.Null(s.Player.Find(Panel + "CancelBtn"));
            s.Server.Data["config"]["Version"]["UpdateNotes"] = "必须更新";
            s.Run("click " + Panel + "CloseBtn");
            Assert.Equal("必须更新", s.Text(Panel + "AlertContent/AlertText"));
            Assert.Null(s.Player.Find("MobileCanvas/HomePanel"));
        }
    }

    [Fact]
    public void DownloadButtonSavesTheInstallerInDownloadsAndAFailedInstallIsReported()
    {
        using (var s = Newer(false))
        {
            var panel = s.Find<UpdatePanel>(Panel);
            var home = UnityEngine.Application.persistentDataPath;
            Directory.CreateDirectory(Path.Combine(home, "Downloads"));
            // HOME points at persistentDataPath, whose Downloads folder is created first, and PATH
            // is emptied so the installer cannot be launched.
            With("HOME", home, () => WithoutOpeners(() => s.Run("click " + Panel + "DownLoadButton")));
            var served = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "files", "installer", "HomeDesignSetup.msi"));
            // the program joins the name on with Windows' separator
            Assert.Equal(served, File.ReadAllBytes(Path.Combine(home, "Downloads\\HomeDesignSetup.msi")));
            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal("下载更新", panel.TitleText.text);
            // The download still completes: slider at its maximum, 100.00% and 0.12 Mb. The failed
            // install is both shown as a tip and posted to the server's diagnoses.
            Assert.Equal(panel.ProcessSlider.maxValue, panel.ProcessSlider.value);
            Assert.Equal("100.00%", panel.ProcessText.text);
            Assert.Equal("Total:0.12Mb", panel.TotalText.text);
            Assert.Contains("Tip: 自动安装更新失败,请尝试手动下载更新", s.Output);
            Assert.Contains("自动安装更新失败", (string)s.Server.Data["diagnoses"].Last()["Message"]);
        }
    }

    [Fact]
    public void ManualDownloadThatCannotOpenShowsTheTip()
    {
        using (var s = Newer(false))
        {
            // With no opener on PATH the manual-download address cannot be opened, so the
            // browser-error tip appears.
            WithoutOpeners(() => s.Run("click " + Panel + "HandleBtn"));
            Assert.Contains("Tip: 浏览器打开地址出错,请稍候再试", s.Output);
        }
    }
}

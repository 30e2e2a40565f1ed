using System;
using System.IO;
using Newtonsoft.Json;
using PlayerHost;
using Server;
using UnityEngine;

/// <summary>
/// The program booted by the player against an in-process server stand-in, with its own
/// settings and PlayerPrefs folder.
/// </summary>
public sealed class Session : IDisposable
{
    public readonly BackEnd Server = new BackEnd();
    public readonly Player Player;
    readonly string folder = Path.Combine(Path.GetTempPath(), "HomeDesignTest", Guid.NewGuid().ToString("N"));
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    public Session(string app = "YZAapp", string version = "1.0.0", Action<Session> beforeBoot = null)
    {
        var assets = Path.Combine(folder, "src", "StreamingAssets");
        Directory.CreateDirectory(assets);
        var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "src", "Assembly-CSharp.csproj"))) dir = dir.Parent;
        foreach (var file in Directory.GetFiles(Path.Combine(dir.FullName, "src", "StreamingAssets")))
            File.Copy(file, Path.Combine(assets, Path.GetFileName(file)));
        File.WriteAllText(Path.Combine(folder, "src", "StreamingAssets", "settings.json"), JsonConvert.SerializeObject(new
        {
            ServiceUrl = Server.Url,
            OrderUrl = Server.Url.TrimEnd('/'),
            App = app,
            Version = version,
            Key3D = (string)Server.Data["config"]["ModelKey"],
        }));
        Console.SetOut(output);
        beforeBoot?.Invoke(this);
        Player = Player.Boot(Path.Combine(folder, "src"), Path.Combine(folder, "persistent"));
    }

    /// <summary>What the program and the server printed so far.</summary>
    public string Output => output.ToString();

    public string Run(string command) => Player.Run(command);

    public T Find<T>(string path) => Player.Find(path).GetComponent<T>();

    public string Text(string path) => Find<UnityEngine.UI.Text>(path).text;

    /// <summary>Signs in from the home panel with the phone's code (the test account's comes in the reply).</summary>
    public void SignIn(string phone = "13800000000")
    {
        const string Login = "MobileCanvas/LoginPanel/Center/";
        Run("click MobileCanvas/HomePanel/Bttom/LoginBtn");
        Run("type " + Login + "PhoneInput " + phone);
        Run("click " + Login + "Check/VeriCodeBtn");
        PassSliderCheck();
        if (Find<UnityEngine.UI.InputField>(Login + "Check/CheckInput").text == "")
            Run("type " + Login + "Check/CheckInput " + System.Text.RegularExpressions.Regex.Match(Output, "SMS to " + phone + ": (\\d+)").Groups[1].Value);
        Run("click " + Login + "LoginBtn");
    }

    /// <summary>Slides the check's piece onto the gap it shows, and waits until the check has reported and closed.</summary>
    public void PassSliderCheck()
    {
        const string Ctl = "MobileCanvas/GetPermissionPanel/ctr";
        float gap = (Player.Find(Ctl + "/PhotoSquare").transform.localPosition.x + 215) / 330;
        Run("slide " + Ctl + "/DragSlider " + gap.ToString(System.Globalization.CultureInfo.InvariantCulture));
        Run("drag " + Ctl + " 0 0");
        Run("wait 3");
    }

    /// <summary>Runs frames until the replies of the calls just made have come back.</summary>
    public void Settle() => Player.Settle();

    public void Dispose()
    {
        Console.SetOut(console);
        Server.Dispose();
        Engine.Reset();
        try { Directory.Delete(folder, true); } catch (IOException) { }
    }
}

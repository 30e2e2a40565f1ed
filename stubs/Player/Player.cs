// Stand-in for the Unity player (the host): boots the program's start, Launch.Launcher, runs
// frames and carries out typed commands, one a line (shared/DESIGN.md, "The start and the player").
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PlayerHost
{
    public class Player
    {
        public bool Quit { get; private set; }

        /// <summary>Boots scene 0: one object holding Launcher, then frames until the start settles.
        /// dataPath is the program's folder (src, found beside the player by default).</summary>
        public static Player Boot(string dataPath = null, string persistentDataPath = null)
        {
            Engine.Reset();
            Application.dataPath = dataPath ?? FindSrc();
            if (persistentDataPath != null) Application.persistentDataPath = persistentDataPath;
            PlayerPrefs.Reload();
            new GameObject("Launcher").AddComponent<Launch.Launcher>();
            var player = new Player();
            player.Settle();
            return player;
        }

        static string FindSrc()
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "src", "Assembly-CSharp.csproj"))) return Path.Combine(dir.FullName, "src");
            return Path.GetFullPath("src");
        }

        /// <summary>Runs frames until no request is pending (and a few more for the replies' callbacks).</summary>
        public void Settle()
        {
            for (int idle = 0, n = 0; idle < 3 && n < 3000; n++)
            {
                Engine.Step();
                idle = Engine.PendingRequests > 0 ? 0 : idle + 1;
            }
        }

        /// <summary>Carries out one command; returns what it prints.</summary>
        public string Run(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, 2);
            string cmd = words[0], rest = words.Length > 1 ? words[1].Trim() : "";
            string output = "";
            switch (cmd)
            {
                case "": case "#": return "";
                case "quit": Quit = true; return "";
                case "tree": return Tree(rest);
                case "wait":
                    for (float t = 0; t < Float(rest); t += Engine.FrameTime) Engine.Step();
                    break;
                case "wheel":
                    Engine.SetAxis("Mouse ScrollWheel", Float(rest));
                    break;
                default:
                    var (path, arg) = Split(rest);
                    var go = Find(path);
                    if (go == null) return "no active object at " + path + Environment.NewLine;
                    return Do(cmd, go, arg);
            }
            Settle();
            return output;
        }

        /// <summary>Carries out a command (click, type, toggle, select, slide, drag) on an object, then settles.</summary>
        public string Do(string cmd, GameObject go, string arg = "")
        {
            var output = Act(cmd, go, arg);
            Settle();
            return output;
        }

        static (string, string) Split(string rest)
        {
            var parts = rest.Split(new[] { ' ' }, 2);
            return (parts[0], parts.Length > 1 ? parts[1] : "");
        }

        static float Float(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>An exception in a handler is logged and the frame loop goes on, as Unity's event system does.</summary>
        string Act(string cmd, GameObject go, string arg)
        {
            if (!go.activeInHierarchy) return "no active object at " + go.name + Environment.NewLine;
            EventSystem.pointerTarget = go;
            try { return Dispatch(cmd, go, arg); }
            catch (Exception ex) { Debug.LogException(ex); return ""; }
            finally { EventSystem.pointerTarget = null; }
        }

        string Dispatch(string cmd, GameObject go, string arg)
        {
            var data = new PointerEventData(EventSystem.current);
            switch (cmd)
            {
                case "click":
                    if (EventSystem.Reaches(go))
                        foreach (var h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
                    if (Reached(go))
                    {   // NGUI's UICamera: press, release and click on the object under the pointer (the first collider its ray hits)
                        go.SendMessage("OnPress", true);
                        go.SendMessage("OnPress", false);
                        go.SendMessage("OnClick");
                    }
                    return "";
                case "type":
                    var input = go.GetComponent<InputField>();
                    if (input == null) return "no InputField at " + go.name + Environment.NewLine;
                    input.isFocused = true;
                    input.text = arg;
                    input.isFocused = false;
                    input.onEndEdit.Invoke(input.text);
                    return "";
                case "toggle":
                    var toggle = go.GetComponent<Toggle>();
                    if (toggle == null) return "no Toggle at " + go.name + Environment.NewLine;
                    toggle.isOn = !toggle.isOn;
                    return "";
                case "select":
                    var dropdown = go.GetComponent<Dropdown>();
                    if (dropdown == null) return "no Dropdown at " + go.name + Environment.NewLine;
                    dropdown.value = int.Parse(arg);
                    return "";
                case "slide":
                    var slider = go.GetComponent<Slider>();
                    if (slider == null) return "no Slider at " + go.name + Environment.NewLine;
                    slider.value = Float(arg);
                    return "";
                case "drag":
                    var d = arg.Split(' ');
                    data.delta = new Vector2(Float(d[0]), Float(d[1]));
                    bool ui = EventSystem.Reaches(go);
                    if (ui)
                    {
                        foreach (var h in go.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(data);
                        foreach (var h in go.GetComponents<IDragHandler>()) h.OnDrag(data);
                        foreach (var h in go.GetComponents<IEndDragHandler>()) h.OnEndDrag(data);
                    }
                    if (go.GetComponents<Collider>().Length > 0 && !(ui && go.GetComponents<IDragHandler>().Length > 0))
                    {   // NGUI's UICamera (an object that takes no UI drag): press with the pointer on it, move it by the delta, release
                        Vector3 at = go.transform.position;
                        Input.mousePosition = at;
                        go.SendMessage("OnPress", true);
                        Input.mousePosition = new Vector3(at.x + data.delta.x, at.y + data.delta.y, at.z);
                        go.SendMessage("OnDrag", data.delta);
                        go.SendMessage("OnPress", false);
                    }
                    return "";
                default:
                    return "unknown command " + cmd + Environment.NewLine;
            }
        }

        /// <summary>Whether NGUI's UICamera can deliver a click to the object: at some point of one of its colliders, a ray from outside
        /// the collider's bounds hits that collider first. Only the plan's camera sees the plan (DesignScene's houseParent and Lines), looking
        /// along +z from 1000 units off; the 3D camera orbits in the room, 1 unit (a metre) off along an axis.</summary>
        static bool Reached(GameObject go)
        {
            bool plan = false;
            for (var t = go.transform; t.parent != null; t = t.parent)
                plan |= (t.name == "houseParent" || t.name == "Lines") && t.parent.name == "DesignScene";
            var views = plan ? new[] { (0, 0, 1, 1000f) } : new[] { (0, 0, 1, 1f), (0, 0, -1, 1), (1, 0, 0, 1), (-1, 0, 0, 1), (0, 1, 0, 1), (0, -1, 0, 1) };
            foreach (var collider in go.GetComponents<Collider>())
            {
                Bounds b = collider.bounds;
                foreach (var (x, y, z, distance) in views)
                {
                    var direction = new Vector3(x, y, z);
                    float back = distance + System.Math.Abs(b.size.x * x + b.size.y * y + b.size.z * z) / 2;
                    for (int i = 1; i < 8; i++)
                        for (int j = 1; j < 8; j++)
                        {   // a point of the bounds' middle section across the direction, the ray starting that far off its face
                            float[] f = { i / 8f, j / 8f };
                            int k = 0;
                            Vector3 at = b.min + new Vector3(b.size.x * (x != 0 ? 0.5f : f[k++]), b.size.y * (y != 0 ? 0.5f : f[k++]), b.size.z * (z != 0 ? 0.5f : f[k++]));
                            if (Physics.Raycast(new Ray(at - direction * back, direction), out RaycastHit hit) && hit.collider == collider) return true;
                        }
                }
            }
            return false;
        }

        /// <summary>The active object at a scene path such as MobileCanvas/HomePanel/Bttom/LoginBtn; nothing is created.</summary>
        public GameObject Find(string path)
        {
            var parts = path.TrimEnd('/').Split('/');
            var at = Engine.Roots.FirstOrDefault(r => r.name == parts[0] && r.activeInHierarchy)?.transform;
            foreach (var p in parts.Skip(1))
                at = at?.Cast<Transform>().FirstOrDefault(c => c.name == p && c.gameObject.activeInHierarchy);
            return at?.gameObject;
        }

        /// <summary>The active objects under PATH (all roots without one), one a line, with their components' state.</summary>
        public string Tree(string path = "")
        {
            var sb = new StringBuilder();
            if (string.IsNullOrEmpty(path))
                foreach (var r in Engine.Roots.Where(r => r.activeInHierarchy)) Print(sb, r, 0);
            else if (Find(path) is GameObject go) Print(sb, go, 0);
            else sb.AppendLine("no active object at " + path);
            return sb.ToString();
        }

        static void Print(StringBuilder sb, GameObject go, int depth)
        {
            var parts = go.GetComponents<Component>().Where(c => !(c is Transform)).Select(Engine.Describe);
            sb.Append(' ', depth * 2).Append(go.name);
            foreach (var p in parts) sb.Append("  ").Append(p);
            if (go.transform.localPosition != Vector3.zero) sb.Append("  at ").Append(go.transform.localPosition);
            if (go.transform.localScale != Vector3.one) sb.Append("  scale ").Append(go.transform.localScale);
            sb.AppendLine();
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) Print(sb, child.gameObject, depth + 1);
        }

        public static int Main(string[] args)
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            var files = args.Where(a => a != "--pad").ToArray();
            if (files.Length < args.Length) Application.platform = RuntimePlatform.IPhonePlayer; // --pad: runs as on a pad
            var input = files.Length > 0 ? new StreamReader(files[0]) : Console.In;
            var player = Boot();
            string line;
            while (!player.Quit && (line = input.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                Console.Write(player.Run(line));
            }
            return 0;
        }
    }
}

// Stand-in for the Unity engine's player loop: lifecycle messages, coroutines, Invoke, simulated
// time, destruction, Instantiate's deep copy and the inspector's wiring of MonoBehaviour fields
// (shared/DESIGN.md, rules 2, 3, 5, 6, 7). The host (stubs/Player) drives it through Step().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 30f;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<(MonoBehaviour mb, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
        internal static readonly HashSet<GameObject> kept = new HashSet<GameObject>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        [ThreadStatic] static HashSet<Type> wiring;
        internal static float time;
        internal static int frame;
        internal static int activeScene;
        static int pending;

        /// <summary>Web requests in flight; the host runs frames until none is left.</summary>
        public static int PendingRequests => Volatile.Read(ref pending);
        public static void RequestStarted() => Interlocked.Increment(ref pending);
        public static void RequestEnded() => Interlocked.Decrement(ref pending);

        public static IEnumerable<GameObject> Roots => roots.ToArray();

        /// <summary>Sets an input axis (such as "Mouse ScrollWheel") for the next frame only.</summary>
        public static void SetAxis(string axis, float value) => axes[axis] = value;

        /// <summary>Destroys every object and clears time, so that the host can boot anew.</summary>
        public static void Reset()
        {
            foreach (var go in roots.ToArray()) DestroyNow(go);
            roots.Clear(); behaviours.Clear(); routines.Clear(); invokes.Clear(); doomed.Clear(); kept.Clear(); axes.Clear();
            time = 0; frame = 0; activeScene = 0;
            SceneManagement.SceneManager.Clear();
        }

        /// <summary>Runs one frame of 1/30 s: Start, Update, Invoke, coroutines, FixedUpdate, LateUpdate, destruction.</summary>
        public static void Step()
        {
            // Rule 7: while a request is in flight, the frame waits for it (real time, bounded).
            for (int i = 0; i < 300 && PendingRequests > 0; i++) Thread.Sleep(10);
            time += FrameTime;
            frame++;
            foreach (var mb in behaviours.ToArray())
                if (!mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    if (Send(mb, "Start") is IEnumerator e) mb.StartCoroutine(e);
                }
            Broadcast("Update");
            foreach (var call in invokes.Where(i => i.at <= time).ToArray())
            {
                invokes.Remove(call);
                if (!call.mb.destroyed) Send(call.mb, call.method);
            }
            foreach (var c in routines.ToArray())
                if (!c.done && c.steppedFrame < frame && Ready(c)) Resume(c);
            // FixedUpdate runs here once per frame, after Update, Invoke and coroutines. In Unity
            // it runs before Update on its own fixed timestep, so a frame can have zero or several
            // calls.
            Broadcast("FixedUpdate");
            Broadcast("LateUpdate");
            axes.Clear();
            foreach (var d in doomed.Where(d => d.at <= time).ToArray())
            {
                doomed.Remove(d);
                DestroyNow(d.obj);
            }
        }

        static void Broadcast(string message)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.started && mb.isActiveAndEnabled) Send(mb, message);
        }

        /// <summary>Calls a message by name, private ones too; an exception is logged, as Unity logs it.</summary>
        internal static object Send(MonoBehaviour mb, string name)
        {
            var type = mb.GetType();
            if (!messages.TryGetValue((type, name), out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(type, name)] = method;
            }
            if (method == null) return null;
            try { return method.Invoke(mb, null); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); return null; }
        }

        internal static bool CanAdd(Type type) =>
            typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !typeof(Transform).IsAssignableFrom(type);

        internal static Component Add(GameObject go, Type type, bool wire)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (wire) Wire(mb);
                if (go.activeInHierarchy) Wake(mb);
            }
            return c;
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
        }

        /// <summary>Rule 3: the inspector's wiring of a script's serialized fields that are left null.</summary>
        static void Wire(MonoBehaviour mb)
        {
            wiring = wiring ?? new HashSet<Type>();
            var type = mb.GetType();
            if (!wiring.Add(type)) return;
            try
            {
                foreach (var f in SerializedFields(type))
                {
                    if (f.GetValue(mb) != null && !(f.GetValue(mb) is Object o && !o)) continue;
                    var ft = f.FieldType;
                    object value = null;
                    if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
                    else if (ft == typeof(GameObject)) value = Child(mb, f.Name);
                    else if (typeof(Transform).IsAssignableFrom(ft)) value = Child(mb, f.Name).transform;
                    else if (CanAdd(ft) && !wiring.Contains(ft)) value = Child(mb, f.Name).GetComponent(ft);
                    else if (ft == typeof(Sprite) || ft == typeof(Texture2D) || ft == typeof(Texture) || ft == typeof(Shader) || ft == typeof(Material)) value = Blank(ft, f.Name);
                    if (value != null) f.SetValue(mb, value);
                }
            }
            finally { wiring.Remove(type); }
        }

        static GameObject Child(Component parent, string name)
        {
            var go = new GameObject(name) { placeholder = true };
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>A blank placeholder asset (missing art).</summary>
        internal static Object Blank(Type type, string name)
        {
            if (type == typeof(Shader)) return new Shader { name = name };
            if (type == typeof(Material)) return new Material(new Shader { name = name }) { name = name };
            var tex = new Texture2D(2, 2) { name = name };
            return type == typeof(Sprite) ? (Object)Sprite.Create(tex, new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f)) : tex;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        internal static IEnumerable<GameObject> Walk(GameObject go, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) yield break;
            yield return go;
            foreach (var child in go.transform.children.ToArray())
                foreach (var g in Walk(child.gameObject, includeInactive)) yield return g;
        }

        internal static IEnumerable<Component> AllComponents() =>
            roots.ToArray().SelectMany(r => Walk(r, true)).SelectMany(g => g.components);

        /// <summary>GameObject.Find: an active object by name, or by path from a root.</summary>
        internal static GameObject FindActive(string name)
        {
            var parts = name.Trim('/').Split('/');
            foreach (var root in roots.ToArray())
            {
                if (parts.Length > 1 || name.StartsWith("/"))
                {
                    if (root.name != parts[0] || !root.activeInHierarchy) continue;
                    var t = root.transform;
                    foreach (var p in parts.Skip(1))
                        t = t?.children.FirstOrDefault(c => c.gameObject.name == p && c.gameObject.activeInHierarchy);
                    if (t != null) return t.gameObject;
                }
                else
                {
                    var found = Walk(root, false).FirstOrDefault(g => g.name == name);
                    if (found != null) return found;
                }
            }
            return null;
        }

        /// <summary>Runs OnEnable/OnDisable (and a pending Awake) where a change of parent or activeSelf changed activeInHierarchy.</summary>
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            foreach (var g in Flipped(go).ToArray())
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (now) Wake(mb);
                    else
                    {
                        if (mb.awoken && mb.enabled) Send(mb, "OnDisable");
                        StopRoutines(mb);
                    }
                }
        }

        static IEnumerable<GameObject> Flipped(GameObject go) =>
            new[] { go }.Concat(go.transform.children.Where(c => c.gameObject.activeSelf).SelectMany(c => Flipped(c.gameObject)));

        internal static void EnabledChanged(MonoBehaviour mb, bool enabled)
        {
            if (enabled) Wake(mb);
            else Send(mb, "OnDisable");
        }

        public static void Destroy(Object obj, float delay)
        {
            if (!ReferenceEquals(obj, null)) doomed.Add((obj, time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (var c in go.components.ToArray()) Kill(c, active);
                if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
                roots.Remove(go);
                kept.Remove(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                Kill(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }

        static void Kill(Component c, bool active)
        {
            if (c is MonoBehaviour mb)
            {
                if (active && mb.awoken && mb.enabled) Send(mb, "OnDisable");
                if (mb.awoken) Send(mb, "OnDestroy");
                StopRoutines(mb);
                CancelInvoke(mb);
                behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        internal static void LoadScene(int index, Action loaded)
        {
            foreach (var root in roots.ToArray())
                if (!kept.Contains(root)) DestroyNow(root);
            // The old roots are destroyed and loaded runs before this call returns. Unity's
            // SceneManager.LoadScene finishes the load in the next frame.
            activeScene = index;
            loaded();
        }

        internal static void KeepOnLoad(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            while (go?.transform.parent != null) go = go.transform.parent.gameObject;
            if (go != null) kept.Add(go);
        }

        /// <summary>Rule 5: Instantiate deep-copies the tree; references inside it point at the copies.</summary>
        internal static Object Clone(Object original, Transform parent)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
            copy.transform.SetParent(parent, false);
            foreach (var mb in Walk(copy, true).SelectMany(g => g.components).OfType<MonoBehaviour>().ToArray())
            {
                behaviours.Add(mb);
                if (mb.gameObject.activeInHierarchy) Wake(mb);
            }
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { placeholder = source.placeholder, tag = source.tag, layer = source.layer };
            go.sceneHandle = activeScene;
            go.activeSelfFlag = source.activeSelfFlag;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.components.Skip(1))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.gameObject = go;
                go.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in source.transform.children)
            {
                var cg = CopyTree(child.gameObject, map);
                roots.Remove(cg);
                cg.transform.parentTransform = go.transform;
                go.transform.children.Add(cg.transform);
            }
            return go;
        }

        static readonly string[] engineOnly = { "owner", "destroyed", "awoken", "started", "children", "parentTransform" };

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Engine).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Fields whose type derives from UnityEventBase are skipped, so a clone's
                    // events keep the values the new instance was created with. Unity's
                    // Instantiate copies serialized UnityEvent listeners.
                    if (engineOnly.Contains(f.Name) || typeof(Delegate).IsAssignableFrom(f.FieldType)
                        || typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType)) continue;
                    if (!engineType && !SerializedFields(t).Contains(f)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (value is Array a)
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        // Coroutines (rule 6).
        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                c.done = true;
                return c;
            }
            c.stack.Push(routine);
            routines.Add(c);
            Resume(c);
            return c;
        }

        static void Resume(Coroutine c)
        {
            c.steppedFrame = frame;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); moved = false; c.stack.Clear(); }
                if (!moved)
                {
                    if (c.stack.Count > 0) c.stack.Pop();
                    if (c.stack.Count == 0) Finish(c);
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = y;
                if (y is WaitForSeconds w) c.resumeAt = time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine c)
        {
            switch (c.wait)
            {
                case WaitForSeconds _: return time >= c.resumeAt - 1e-4f;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case WWW www: return www.isDone;
                // WaitForEndOfFrame falls to this default, as does a yielded null. Because
                // steppedFrame must be below frame, both resume in the coroutine pass of the next
                // Step. Unity resumes WaitForEndOfFrame at the end of the same frame, after
                // rendering.
                default: return true;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            routines.Remove(c);
        }

        internal static void StopRoutine(Coroutine c)
        {
            if (c != null) Finish(c);
        }

        internal static void StopRoutine(IEnumerator routine)
        {
            foreach (var c in routines.Where(r => r.stack.Contains(routine)).ToArray()) Finish(c);
        }

        internal static void StopRoutines(MonoBehaviour mb)
        {
            foreach (var c in routines.Where(r => r.owner == mb).ToArray()) Finish(c);
        }

        internal static void Invoke(MonoBehaviour mb, string method, float delay) => invokes.Add((mb, method, time + delay));
        internal static void CancelInvoke(MonoBehaviour mb) => invokes.RemoveAll(i => i.mb == mb);

        /// <summary>What the player's tree command shows of a component: its type and state.</summary>
        public static string Describe(Component c)
        {
            var state = c.State();
            return c.GetType().Name + (state == null ? "" : "(" + state + ")");
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object wait;
        internal float resumeAt;
        internal int steppedFrame;
        internal bool done;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
    }
}

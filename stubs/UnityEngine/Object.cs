// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour): the scene that the editor would have made is played by the rules of
// shared/DESIGN.md ("the scene that is not written"). Called members only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name { get => objectName; set => objectName = value; }

        static bool IsDead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !IsDead(o);
        public static bool operator ==(Object a, Object b) => IsDead(a) || IsDead(b) ? IsDead(a) && IsDead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object obj) => Engine.KeepOnLoad(obj);
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copy = (T)Engine.Clone(original, null);
            var t = copy is GameObject g ? g.transform : (copy as Component)?.transform;
            if (t != null) { t.position = position; t.localRotation = rotation; }
            return copy;
        }
        public static T FindObjectOfType<T>() where T : Object =>
            Engine.AllComponents().OfType<T>().FirstOrDefault(c => (c as Component).gameObject.activeInHierarchy);
    }

    /// <summary>Marks a field as serialized (inspector wiring, rule 3).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class HideInInspector : Attribute { }

    /// <summary>Adds a method to the inspector's context menu (editor only).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        /// <summary>True for objects the unwritten scene holds (rule 1, 3, 4): missing components are added on request.</summary>
        internal bool placeholder;
        internal int sceneHandle;
        /// <summary>A prefab loaded from Resources: an asset, not in the scene.</summary>
        internal bool asset;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            sceneHandle = Engine.activeScene;
            // Every object gets a RectTransform, unlike Unity, where a plain GameObject gets a
            // Transform.
            var t = new RectTransform();
            t.gameObject = this;
            components.Add(t);
            Engine.roots.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && (transform.parent == null ? !asset : transform.parent.gameObject.activeInHierarchy);
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            Engine.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => Engine.Add(this, type, true);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            var found = components.FirstOrDefault(type.IsInstanceOfType);
            // On a placeholder a missing component is added and returned, where Unity's
            // GetComponent gives null.
            if (found == null && placeholder && Engine.CanAdd(type)) found = Engine.Add(this, type, true);
            return found;
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var found = Engine.Walk(this, includeInactive).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
            // The same holds for children: when no object in the walk has the component, it is
            // added to this object itself, where Unity gives null.
            if (found == null && placeholder && Engine.CanAdd(typeof(T))) return (T)(object)Engine.Add(this, typeof(T), true);
            return found;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Engine.Walk(this, includeInactive).SelectMany(g => g.components).OfType<T>().ToArray();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public static GameObject Find(string name) => Engine.FindActive(name);
        /// <summary>A unit cube centred on its pivot, with its mesh, a renderer (the default material) and a box collider, as Unity makes it.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var cube = new GameObject(type.ToString());
            var mesh = Mesh.Box(Vector3.one * -0.5f, Vector3.one * 0.5f);
            mesh.name = type.ToString();
            cube.AddComponent<MeshFilter>().mesh = mesh;
            cube.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = "Default-Material" };
            cube.AddComponent<BoxCollider>();
            return cube;
        }

        /// <summary>Calls the method by name on every script of the object (private ones too); no receiver is no error.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // With no receiver nothing is logged, unlike Unity, whose default RequireReceiver
            // option logs an error.
            foreach (var mb in components.OfType<MonoBehaviour>().ToArray())
            {
                var m = mb.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (m == null) continue;
                try { m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { value }); }
                catch (System.Reflection.TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            }
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        public GameObject gameObject { get => owner; internal set => owner = value; }
        public Transform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }
        public string tag { get => owner.tag; set => owner.tag = value; }
        public bool CompareTag(string t) => owner.CompareTag(t);
        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public T[] GetComponents<T>() => owner.GetComponents<T>();

        /// <summary>What the player's tree command shows of this component's state.</summary>
        internal virtual string State() => null;
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;
        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (gameObject.activeInHierarchy && this is MonoBehaviour mb) Engine.EnabledChanged(mb, value);
            }
        }
        public bool isActiveAndEnabled => enabledFlag && !destroyed && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopRoutine(routine);
        public void StopCoroutine(IEnumerator routine) => Engine.StopRoutine(routine);
        /// <summary>Stops coroutines started by name; none is (StartCoroutine(string) is not called), so nothing stops.</summary>
        public void StopCoroutine(string methodName) { }
        public void StopAllCoroutines() => Engine.StopRoutines(this);
        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);
        public void CancelInvoke() => Engine.CancelInvoke(this);

        public static void print(object message) => Debug.Log(message);
    }
}

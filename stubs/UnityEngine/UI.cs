// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events and the
// Canvas): controls hold their state and raise their events; nothing is drawn. Called members only.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Lets UI code run with nothing drawn. Controls keep their values and raise their events. The
    /// pointer reaches an object only through EventSystem.pointerTarget, and only when the current
    /// EventSystem has an input module and the object's canvas has a GraphicRaycaster.
    /// </summary>
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        internal override string State() => alpha < 1f ? "alpha " + alpha.ToString("0.##") : null;
    }

    /// <summary>Holds its viewport; nothing is rendered.</summary>
    public sealed class Camera : Behaviour
    {
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        /// <summary>An orthographic view along +z, one screen pixel a world unit.</summary>
        public Ray ScreenPointToRay(Vector3 pos) => new Ray(new Vector3(pos.x, pos.y, -1000), new Vector3(0, 0, 1));
    }

    public static class GUIUtility
    {
        /// <summary>The clipboard, kept in the process.</summary>
        public static string systemCopyBuffer { get; set; } = "";
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() { foreach (var c in calls.ToArray()) c(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        void OnEnable() => current = this;
        void OnDisable() { if (current == this) current = null; }
        public GameObject currentSelectedGameObject { get; set; }
        /// <summary>The object the host's pointer acts on (click, drag), while it acts.</summary>
        public static GameObject pointerTarget;
        /// <summary>True while the pointer acts on an object that uGUI reaches.</summary>
        public bool IsPointerOverGameObject() => pointerTarget != null && Reaches(pointerTarget);

        /// <summary>Whether uGUI delivers the pointer to the object: the current EventSystem has an input module,
        /// and the object's canvas (the nearest above it) has a GraphicRaycaster.</summary>
        internal static bool Reaches(GameObject go)
        {
            if (current == null || !current.gameObject.components.Exists(c => c is BaseInputModule)) return false;
            for (var t = go.transform; t != null; t = t.parent)
                if (t.gameObject.components.Exists(c => c is Canvas)) return t.gameObject.components.Exists(c => c is UI.GraphicRaycaster);
            return false;
        }
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // The eventData argument is ignored and at most pointerTarget is added, whereas
            // Unity's RaycastAll lists every object hit at eventData.position.
            if (IsPointerOverGameObject()) raycastResults.Add(new RaycastResult { gameObject = pointerTarget });
        }
    }

    public abstract class BaseInputModule : UIBehaviour { }
    /// <summary>The input module of a scene's EventSystem: with it the EventSystem processes the pointer.</summary>
    public class StandaloneInputModule : BaseInputModule { }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4 }

    /// <summary>Raises its entries' callbacks for the pointer events it receives.</summary>
    public class EventTrigger : MonoBehaviour, IPointerClickHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }
        public List<Entry> triggers { get; set; } = new List<Entry>();
        public void OnPointerClick(PointerEventData eventData)
        {
            // Only PointerClick entries can fire, because this stub implements no other pointer
            // handler; Unity's EventTrigger dispatches every EventTriggerType it receives.
            foreach (var e in triggers.ToArray()) if (e.eventID == EventTriggerType.PointerClick) e.callback.Invoke(eventData);
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        /// <summary>Layout is not computed here (nothing is drawn).</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
        public ScreenMatchMode screenMatchMode { get; set; }
        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        internal override string State() => uiScaleMode == ScaleMode.ScaleWithScreenSize ? $"{referenceResolution.x}x{referenceResolution.y}" : null;
    }

    public class GridLayoutGroup : UIBehaviour { }

    /// <summary>On a Canvas: lets the EventSystem's pointer reach the canvas's controls.</summary>
    public class GraphicRaycaster : UIBehaviour { }

    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        internal override string State() =>
            sprite ? (string.IsNullOrEmpty(sprite.name) ? "" : sprite.name + " ") + $"{sprite.texture.width}x{sprite.texture.height}" : null;
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
        /// <summary>The texture drawn: Unity's white texture when none is set.</summary>
        public Texture mainTexture => texture ? texture : Texture2D.whiteTexture;
        internal override string State() => texture ? $"{texture.width}x{texture.height}" : null;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        internal override string State() => "\"" + text + "\"";
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public bool IsInteractable() => interactable;
        internal override string State() => interactable ? null : "disabled";
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        public void OnPointerClick(PointerEventData eventData)
        {
            // The event data is ignored here, while Unity's Button also requires the left mouse
            // button.
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        bool on;
        /// <summary>Toggles of one group: turning one on turns the others off; the one that is on stays on.</summary>
        public ToggleGroup group { get; set; }
        public bool isOn
        {
            get => on;
            // With a group set, isOn = false is dropped, as Unity does when the group's
            // allowSwitchOff is false; this stub has no allowSwitchOff and never checks that the
            // group is active.
            set { if (value || !group) Set(value); }
        }
        void Set(bool value)
        {
            if (on == value) return;
            on = value;
            if (value && group)
                foreach (var t in Engine.behaviours.OfType<Toggle>().ToArray()) if (t != this && t.group == group) t.Set(false);
            onValueChanged.Invoke(value);
        }
        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
        internal override string State() => (isOn ? "on" : "off") + (interactable ? "" : ", disabled");
    }

    public class ToggleGroup : UIBehaviour { }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        /// <summary>
        /// Changing minValue or maxValue never re-clamps value here, unlike Unity's Slider, which
        /// clamps the value and reports the change.
        /// </summary>
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        float current;
        public float value
        {
            get => current;
            set { var v = Mathf.Clamp(value, minValue, maxValue); if (v == current) return; current = v; onValueChanged.Invoke(v); }
        }
        internal override string State() => "value " + value + (interactable ? "" : ", disabled");
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        /// <summary>True while the user types in it (the host's type command).</summary>
        public bool isFocused { get; set; }
        string current = "";
        public string text
        {
            get => current;
            set { value = value ?? ""; if (value == current) return; current = value; onValueChanged.Invoke(value); }
        }
        internal override string State() => "\"" + text + "\"" + (interactable ? "" : ", disabled");
    }

    /// <summary>A drag moves the content by the drag's delta and reports the change.</summary>
    public class ScrollRect : UIBehaviour, IDragHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        public void OnDrag(PointerEventData eventData)
        {
            content.localPosition += new Vector3(eventData.delta.x, eventData.delta.y, 0);
            // The event gets the content's local position, whereas Unity's ScrollRect reports
            // normalizedPosition, 0 to 1, and also limits the content by its movement type.
            onValueChanged.Invoke(new Vector2(content.localPosition.x, content.localPosition.y));
        }
    }

    public class Dropdown : Selectable
    {
        public class DropdownEvent : UnityEvent<int> { }
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public void ClearOptions() { options.Clear(); current = 0; }
        public void AddOptions(List<string> texts) { foreach (var t in texts) options.Add(new OptionData(t)); }
        int current;
        public int value
        {
            get => current;
            // There is no clamping, so an index past the options is kept, which State guards
            // against; Unity's Dropdown clamps the value to 0..options.Count - 1.
            set { if (value == current) return; current = value; onValueChanged.Invoke(value); }
        }
        internal override string State() =>
            "value " + value + (value < options.Count ? " \"" + options[value].text + "\"" : "") + (interactable ? "" : ", disabled");
    }
}

namespace UnityEngine.Video
{
    /// <summary>Holds its URL and play state; nothing is decoded or shown.</summary>
    public sealed class VideoPlayer : Behaviour
    {
        public string url { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        internal override string State() => (isPlaying ? "playing " : "") + url;
    }
}

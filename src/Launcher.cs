using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Launch
{
    /// <summary>
    /// The start of the program: creates what scene 0 holds.
    /// </summary>
    public class Launcher : MonoBehaviour
    {
        private void Awake()
        {
            GameObject root = new GameObject("MobileCanvas");
            root.AddComponent<Canvas>();
            CanvasScaler scaler = root.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920, 1080);
            new GameObject("EventSystem").AddComponent<EventSystem>();
        }
    }
}

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Launch
{
    /// <summary>
    /// The start of the program: creates what scene 0 holds, then checks the version; the first
    /// panel of the edition named in settings ("App": "YZAapp" designer, "ZXB" factory) follows.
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
            SceneData.ApplyHome(root.transform);
            GameObject canvas = new GameObject("Canvas");
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<CanvasScaler>();
            GameObject eventSystem = new GameObject("EventSystem");
            eventSystem.AddComponent<EventSystem>();
            DontDestroyOnLoad(eventSystem);

            GameObject managers = new GameObject("Managers");
            DontDestroyOnLoad(managers);
            managers.AddComponent<UnityToService>();
            managers.AddComponent<PCController>();
            managers.AddComponent<PCDatabase>();
            managers.AddComponent<CUserInterface>();
            managers.AddComponent<UIManger>();
            PCExampleClass.current = new PCExampleClass();

            UIManger.Instance.OpenPanel<LoadingPanel>();
            PCController.pcController.checkVersion(UIManger.Instance.myCheckVersionCallback);
        }
    }
}

/*
 * Builds every runtime object in code. Awake makes the canvases, an event system and a persistent
 * Managers object holding the service and UI managers. It then subscribes OnSceneLoaded, shows the
 * loading panel and starts the version check. Because the canvases are not kept across loads, each
 * later scene load rebuilds them. It then either assembles the design scene's components or
 * restores the home panel from the saved login.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Launch
{
    /// <summary>
    /// The start of the program: creates what scene 0 holds, then checks the version; the first
    /// panel of the edition named in settings ("App": "YZAapp" designer, "ZXB" factory) follows.
    /// When a scene loads, it creates that scene's objects: the home (0) or the design scene (1).
    /// </summary>
    public class Launcher : MonoBehaviour
    {
        private void Awake()
        {
            CreateCanvases();
            GameObject eventSystem = new GameObject("EventSystem");
            eventSystem.AddComponent<EventSystem>();
            eventSystem.AddComponent<StandaloneInputModule>();
            // Kept across scene loads, so input keeps working after the switch to the design
            // scene.
            DontDestroyOnLoad(eventSystem);

            GameObject managers = new GameObject("Managers");
            DontDestroyOnLoad(managers);
            // AddComponent runs each component's Awake at once. Managers that set a static
            // instance in Awake are therefore ready for the lines below, and UIManger must be
            // added before UIManger.Instance is read.
            managers.AddComponent<UnityToService>();
            managers.AddComponent<PCController>();
            managers.AddComponent<PCDatabase>();
            managers.AddComponent<CUserInterface>();
            managers.AddComponent<CSencesController>();
            managers.AddComponent<UIManger>();
            PCExampleClass.current = new PCExampleClass();
            // The handler is static, so it does not depend on this component surviving a scene
            // load.
            SceneManager.sceneLoaded += OnSceneLoaded;

            UIManger.Instance.OpenPanel<LoadingPanel>();
            PCController.pcController.checkVersion(UIManger.Instance.myCheckVersionCallback);
        }

        /// <summary>
        /// The canvas of the panels (MobileCanvas, in both scenes) and the overlay canvas, each
        /// with its GraphicRaycaster (the pointer reaches their controls).
        /// </summary>
        static void CreateCanvases()
        {
            GameObject root = new GameObject("MobileCanvas");
            root.AddComponent<Canvas>();
            root.AddComponent<CanvasScaler>();
            root.AddComponent<GraphicRaycaster>();
            PanelManger.GetRoot();
            SceneData.ApplyHome(root.transform);
            GameObject canvas = new GameObject("Canvas");
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<CanvasScaler>();
            canvas.AddComponent<GraphicRaycaster>();
        }

        static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // The canvases are not marked DontDestroyOnLoad, so each newly loaded scene gets its
            // own set.
            CreateCanvases();
            UIManger.Instance.OpenPanel<LoadingPanel>();
            // Build index 1 is the design scene, and all of its components go onto one DesignScene
            // object.
            if (scene.buildIndex == 1)
            {
                new GameObject("PCCanvas").AddComponent<Canvas>().gameObject.AddComponent<GraphicRaycaster>();
                GameObject design = new GameObject("DesignScene");
                // Order matters here: each component's Awake runs as it is added, before the next
                // line executes.
                design.AddComponent<ShareMethods>();
                design.AddComponent<DrawRoomScript>();
                design.AddComponent<AutoSave>();
                design.AddComponent<GlobalObject>();
                design.AddComponent<CHouse3D>();
                design.AddComponent<DrawHouseImage>();
                design.AddComponent<DrawCeilingPartition>();
                design.AddComponent<AccurateDrawCreateGObj>();
                design.AddComponent<CHouse3D_DragObject>();
                design.AddComponent<GroupController>();
                design.AddComponent<DownloadManage>();
                design.AddComponent<DownloadAndCreateAssect>();
                design.AddComponent<CHouse2D>();
                design.AddComponent<ChangeProduct>();
                design.AddComponent<CHouse2D_UndoAndRedo>();
                design.AddComponent<CHous3D_UndoAndRedo>();
                design.AddComponent<EditSculptureFurredCeiling>();
                design.AddComponent<HouseUIManger>();
                design.AddComponent<MobileController>();
                design.AddComponent<DownLoadUIManger>();
                SceneData.ApplyDesign(design.transform);
                UIBaseManger.GetWindow<TopOpratePanel>();
            }
            else if (!string.IsNullOrEmpty(ZFTools.GetLoginD3UserDataJsonStr()))
            {
                // Any other scene opens the personal home panel only when a saved login exists.
                // The stored JSON is fetched once for the check and again to parse it.
                PersonHomePanel home = UIManger.Instance.OpenPanel<PersonHomePanel>();
                home.ReceivePersonInfo(JsonConvert.DeserializeObject<MutilDeviceLoginReponseResultData>(ZFTools.GetLoginD3UserDataJsonStr()));
                home.Open();
            }
        }
    }
}

// Stand-in for UnityEngine.SceneManagement: the active scene's build index (rule 9).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene };
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        internal static void Clear() => sceneLoaded = null;

        /// <summary>Rule 9: destroys the roots not kept by DontDestroyOnLoad, sets the active scene, raises sceneLoaded.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.LoadScene(sceneBuildIndex, () => sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single));

    }
}

// Stand-in for Unity's Resources and the legacy WWW: Resources.Load gives placeholder prefabs
// (rule 4) named after the path's last part, to which the program's prefab data is applied (the
// editor's part, handed to prefabLoaded by the program's start); WWW does real HTTP like UnityWebRequest.
using System.Collections.Generic;
using UnityEngine.Networking;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>Not Unity's: set by the program's start, applies its prefab data to a prefab loaded by path.</summary>
        public static System.Action<string, GameObject> prefabLoaded;

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, System.Type type)
        {
            if (loaded.TryGetValue(type.Name + ":" + path, out var found) && found) return found;
            Object asset;
            if (type == typeof(GameObject))
            {
                var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1)) { placeholder = true, asset = true };
                Engine.roots.Remove(go);
                prefabLoaded?.Invoke(path, go);
                asset = go;
            }
            else asset = Engine.Blank(type, path);
            return loaded[type.Name + ":" + path] = asset;
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
    }

    public class WWW : System.IDisposable
    {
        readonly UnityWebRequest request;
        readonly UnityWebRequestAsyncOperation operation;

        public WWW(string url)
        {
            request = UnityWebRequest.Get(url);
            operation = request.SendWebRequest();
        }

        public bool isDone => operation.isDone;
        public string error => request.result == UnityWebRequest.Result.Success ? null : request.error;
        public string text => request.downloadHandler.text;
        public byte[] bytes => request.downloadHandler.data;
        public void Dispose() { }
    }
}

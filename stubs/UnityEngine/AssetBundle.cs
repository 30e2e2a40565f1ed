// Stand-in for Unity's AssetBundle. A bundle here is the small JSON that the server stand-in
// writes: {"name": NAME, "type": "GameObject" | "Texture2D", "size": "L_W_H"} (millimetres), with a
// model's "parts" (names). A model gives a placeholder prefab of that size (metres), holding a
// child with a renderer per part (its material named by the part); a texture bundle (a top view) gives a
// blank texture of L/10 x W/10 pixels. Nothing is rendered. Data in another format gives no bundle
// (assetBundle is null), as Unity gives for unreadable data.
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        public Object mainAsset { get; private set; }

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) =>
            new AssetBundleCreateRequest { assetBundle = Read(binary), isDone = true };

        static AssetBundle Read(byte[] binary)
        {
            try
            {
                var bundle = JObject.Parse(Encoding.UTF8.GetString(binary));
                var size = ((string)bundle["size"]).Split('_').Select(float.Parse).ToArray();
                string name = (string)bundle["name"];
                if ((string)bundle["type"] == "Texture2D")
                    return new AssetBundle { name = name, mainAsset = new Texture2D((int)(size[0] / 10), (int)(size[1] / 10)) { name = name } };
                var go = new GameObject(name) { placeholder = true, asset = true };
                Engine.roots.Remove(go);
                go.transform.localScale = new Vector3(size[0] / 1000, size[2] / 1000, size[1] / 1000);
                foreach (string part in bundle["parts"] ?? new JArray())
                {
                    var partObj = new GameObject(part);
                    partObj.transform.SetParent(go.transform, false);
                    partObj.AddComponent<MeshRenderer>().material.name = part;
                }
                return new AssetBundle { name = name, mainAsset = go };
            }
            catch (System.Exception) { return null; }
        }

        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public sealed class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }
}

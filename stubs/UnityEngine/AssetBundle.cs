// Stand-in for Unity's AssetBundle. A bundle here is the small JSON that the server stand-in
// writes: {"name": NAME, "type": "GameObject" | "Texture2D", "size": "L_W_H"} (millimetres), with a
// model's "parts" (names). A model gives a placeholder prefab shaped as an imported model: the root at
// scale one, its first child the model node "Model", under it a part per name (one named after the model
// when it has none), each with a renderer (its material named by the part) and a mesh, the box (faces of two triangles) of the
// model's size in metres (centred on x and z, from the floor up); a texture bundle (a top view) gives a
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
                var node = new GameObject("Model");
                node.transform.SetParent(go.transform, false);
                float x = size[0] / 2000, y = size[2] / 1000, z = size[1] / 2000;
                var parts = (bundle["parts"] ?? new JArray()).Select(p => (string)p).DefaultIfEmpty(name);
                foreach (string part in parts)
                {
                    var partObj = new GameObject(part);
                    partObj.transform.SetParent(node.transform, false);
                    partObj.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = part };
                    partObj.AddComponent<MeshFilter>().mesh = Mesh.Box(new Vector3(-x, 0, -z), new Vector3(x, y, z));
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

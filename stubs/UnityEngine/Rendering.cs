// Stand-in for Unity's renderer as far as the scripts use it: shaders, materials that hold their
// values, render textures that hold pixels, and Graphics.Blit, which copies the source through the
// material unchanged (nothing is rendered).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags { None = 0, DontSave = 52 }
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }

    public sealed class Shader : Object
    {
        public bool isSupported => true;
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; set; }
        public HideFlags hideFlags { get; set; }
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
        public Material(Material source)
        {
            shader = source.shader; name = source.name; mainTexture = source.mainTexture;
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
        }
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        /// <summary>The renderer whose own copy this is (Renderer.material).</summary>
        internal Renderer instanceOf;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public bool HasColor(string name) => colors.ContainsKey(name);
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.white;
        public bool HasProperty(string name) => floats.ContainsKey(name);
        public Texture mainTexture { get; set; }
    }

    public sealed class RenderTexture : Texture
    {
        internal Color32[] pixels;
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }
        public static RenderTexture active { get; set; }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default) =>
            new RenderTexture(width, height, depthBuffer);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) =>
            new RenderTexture(width, height, depthBuffer);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) => Blit(source, dest, null);
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            var from = source is RenderTexture rt ? rt.pixels : ((Texture2D)source).GetPixels32();
            if (from.Length == dest.pixels.Length) from.CopyTo(dest.pixels, 0);
        }
    }
}

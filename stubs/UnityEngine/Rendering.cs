// Stand-in for Unity's renderer as far as the scripts use it: shaders, materials that hold their
// values, render textures that hold pixels, and Graphics.Blit, which copies the source through the
// material unchanged (nothing is rendered).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags { None = 0, DontSave = 52 }
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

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
        public Texture mainTexture { get; set; }
    }

    /// <summary>Holds its material (an own instance once read, as Unity gives it); draws nothing.</summary>
    public class Renderer : Component
    {
        Material own;
        public Material material { get => own ?? (own = new Material(Shader.Find("Standard")) { name = name }); set => own = value; }
        internal override string State() => "material " + material.name;
    }

    public sealed class MeshRenderer : Renderer { }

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
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            var from = source is RenderTexture rt ? rt.pixels : ((Texture2D)source).GetPixels32();
            if (from.Length == dest.pixels.Length) from.CopyTo(dest.pixels, 0);
        }
    }
}

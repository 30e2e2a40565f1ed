// Stand-in for Unity's Time, Input, Debug, SystemInfo, QualitySettings and sprites: simulated time
// (rule 7), axes set by the host, logs to standard output, images that hold their size.
using System;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => Engine.time;
        public static float deltaTime => Engine.FrameTime;
        public static int frameCount => Engine.frame;
    }

    public static class Input
    {
        public static float GetAxis(string axisName) => Engine.axes.TryGetValue(axisName, out var v) ? v : 0f;
        /// <summary>The pointer, in screen units; the host moves it (the player's drag).</summary>
        public static Vector3 mousePosition { get; set; }
    }

    public static class SystemInfo
    {
        public static string deviceName => Environment.MachineName;
        public static string deviceUniqueIdentifier => Environment.MachineName + "-" + Environment.UserName;
        public static int graphicsMemorySize => 0;
    }

    public static class QualitySettings
    {
        public static int globalTextureMipmapLimit { get; set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, name = texture.name };
    }
}

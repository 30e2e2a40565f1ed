// Stand-in for UnityEngine.Networking and Application/PlayerPrefs: real HTTP on a worker thread
// (rule 8); the frame loop waits while a request is pending (rule 7). PlayerPrefs persist to a
// file under Application.persistentDataPath. Called members only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WebGLPlayer = 17 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        /// <summary>The network's state; the host may set NotReachable to take the offline branch.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>The program's folder (src); the host sets it.</summary>
        public static string dataPath { get; set; }
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "HomeDesign");
        /// <summary>The platform this runs on; the host may set another to take that platform's branch.</summary>
        public static RuntimePlatform platform { get; set; } =
            Environment.OSVersion.Platform == PlatformID.Win32NT ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// Only logs the address, unlike Unity, which opens it with the system's default handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                    values = System.IO.File.Exists(File)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(File))
                        : new Dictionary<string, object>();
                return values;
            }
        }

        /// <summary>Forgets the values read, so that they are read again from the current persistentDataPath.</summary>
        public static void Reload() => values = null;

        static void Set(string key, object value)
        {
            Values[key] = value;
            // Every set writes the whole file at once, unlike Unity, which writes PlayerPrefs to
            // disk on Save or on quit.
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(Values));
        }

        public static void SetString(string key, string value) => Set(key, value);
        public static void SetInt(string key, int value) => Set(key, value);
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v as string ?? defaultValue : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? Convert.ToInt32(v) : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Set("", null); Values.Remove(""); }
        public static void DeleteAll() { Values.Clear(); Set("", null); Values.Remove(""); }
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandler { internal byte[] data; }
    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler
    {
        internal byte[] bytes = new byte[0];
        public byte[] data => bytes;
        public string text => Encoding.UTF8.GetString(bytes);
        internal virtual Stream Open() => new MemoryStream();
        internal virtual void Close(Stream stream) => bytes = ((MemoryStream)stream).ToArray();
    }

    /// <summary>Streams the body to a file.</summary>
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        public DownloadHandlerFile(string path) { this.path = path; }
        internal override Stream Open()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            return File.Create(path);
        }
        internal override void Close(Stream stream) => stream.Dispose();
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    /// <summary>Hands the body to the script as it arrives (ReceiveData), then CompleteContent.</summary>
    public abstract class DownloadHandlerScript : DownloadHandler
    {
        protected virtual bool ReceiveData(byte[] data, int dataLength) => true;
        protected virtual void CompleteContent() { }
        internal override Stream Open() => new Forward(this);
        internal override void Close(Stream stream) => CompleteContent();
        public void Dispose() { }
        sealed class Forward : MemoryStream
        {
            readonly DownloadHandlerScript to;
            public Forward(DownloadHandlerScript to) { this.to = to; }
            public override void Write(byte[] buffer, int offset, int count)
            {
                var part = new byte[count];
                Array.Copy(buffer, offset, part, 0, count);
                // The return value of ReceiveData is dropped, so returning false does not stop the
                // download as it does in Unity.
                to.ReceiveData(part, count);
            }
        }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public DownloadHandlerTexture() { }
        /// <summary>
        /// The readable flag is ignored here; in Unity it decides whether the texture's pixels stay
        /// readable from script.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }
        public void Dispose() { }
        Texture2D decoded;
        bool isDecoded;
        /// <summary>The bytes decoded once, as Unity keeps the texture it made (null when they are not an image).</summary>
        public Texture2D texture
        {
            get
            {
                if (!isDecoded) { var t = new Texture2D(2, 2); decoded = t.LoadImage(bytes) ? t : null; isDecoded = true; }
                return decoded;
            }
        }
        public static Texture2D GetContent(UnityWebRequest www) => ((DownloadHandlerTexture)www.downloadHandler).texture;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal volatile bool done;
        public override bool isDone => done;
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        /// <summary>
        /// Stored but never read, so it changes nothing about the request that is sent, unlike
        /// Unity, which uses it for the Expect: 100-continue header.
        /// </summary>
        public bool useHttpContinue { get; set; } = true;
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone => result != Result.InProgress;
        public ulong downloadedBytes { get; private set; }
        long contentLength = -1;
        volatile bool aborted;
        public float downloadProgress => contentLength > 0 ? (float)downloadedBytes / contentLength : isDone ? 1f : 0f;
        /// <summary>
        /// Only Content-Length is answered and any other name gives null, whereas Unity returns
        /// every header the response carried.
        /// </summary>
        public string GetResponseHeader(string name) =>
            name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase) && contentLength >= 0 ? contentLength.ToString() : null;
        public void Abort() => aborted = true;

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            Engine.RequestStarted();
            new Thread(() =>
            {
                try { Run(); }
                catch (Exception ex) { result = Result.ConnectionError; error = ex.Message; }
                finally { op.done = true; Engine.RequestEnded(); }
            }) { IsBackground = true }.Start();
            return op;
        }

        void Run()
        {
            if (url.StartsWith("file://") || Path.IsPathRooted(url))
            {
                var path = url.StartsWith("file://") ? new Uri(url).LocalPath : url;
                if (!File.Exists(path)) { result = Result.ConnectionError; error = "Cannot connect to destination host"; return; }
                if (downloadHandler != null) downloadHandler.bytes = File.ReadAllBytes(path);
                Decoded();
                return;
            }
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Proxy = null;
            // A timeout of zero gives thirty seconds here, while in Unity zero means no timeout.
            request.Timeout = timeout > 0 ? timeout * 1000 : 30000;
            foreach (var h in headers)
                if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) request.ContentType = h.Value;
                else if (h.Key.Equals("Range", StringComparison.OrdinalIgnoreCase)) request.AddRange(long.Parse(h.Value.Split('=')[1].TrimEnd('-')));
                else request.Headers[h.Key] = Uri.EscapeDataString(h.Value ?? "");
            if (uploadHandler?.data != null)
                using (var s = request.GetRequestStream()) s.Write(uploadHandler.data, 0, uploadHandler.data.Length);
            HttpWebResponse response;
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException ex) when (ex.Response is HttpWebResponse r) { response = r; }
            using (response)
            {
                responseCode = (long)response.StatusCode;
                contentLength = response.ContentLength;
                var handler = responseCode >= 400 || downloadHandler == null ? new DownloadHandlerBuffer() : downloadHandler;
                var body = handler.Open();
                var input = response.GetResponseStream();
                var buffer = new byte[81920];
                for (int n; (n = input.Read(buffer, 0, buffer.Length)) > 0;)
                {
                    // An abort is noticed only here, once a body chunk has been read, while Unity
                    // stops the request as soon as Abort is called.
                    if (aborted) { handler.Close(body); result = Result.ConnectionError; error = "Request aborted"; return; }
                    body.Write(buffer, 0, n);
                    downloadedBytes += (ulong)n;
                }
                handler.Close(body);
                if (handler != downloadHandler && downloadHandler != null) downloadHandler.bytes = handler.bytes;
                if (responseCode >= 400) { result = Result.ProtocolError; error = "HTTP/1.1 " + responseCode + " " + response.StatusDescription; }
                else Decoded();
            }
        }

        /// <summary>Success, unless a texture handler's bytes are not an image (Unity's data-processing error).</summary>
        void Decoded()
        {
            if (downloadHandler is DownloadHandlerTexture t && t.texture == null) { result = Result.DataProcessingError; error = "Failed to decode texture"; }
            else result = Result.Success;
        }

        public void Dispose() { }
    }
}

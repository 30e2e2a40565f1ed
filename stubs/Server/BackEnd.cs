// Stand-in for the back-end server: answers POST /api/{CallName} with JSON from its data
// (loaded from data/*.json, changed in memory) and serves files under /files/. Sign-in and
// payment are plain stand-ins (shared/DESIGN.md, "The server stand-in").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public partial class BackEnd : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly object sync = new object();
        /// <summary>The data, one JSON document a file of data/ (without .json), changed in memory.</summary>
        public readonly Dictionary<string, JToken> Data = new Dictionary<string, JToken>();
        /// <summary>Uploaded files, served under /files/uploads/.</summary>
        public readonly Dictionary<string, byte[]> Uploads = new Dictionary<string, byte[]>();
        readonly string dataDir;
        public int Port { get; }
        public string Url => "http://127.0.0.1:" + Port + "/";

        public BackEnd(int port = 0, string dataDir = null)
        {
            this.dataDir = dataDir ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            foreach (var file in System.IO.Directory.GetFiles(this.dataDir, "*.json"))
                Data[Path.GetFileNameWithoutExtension(file)] = JToken.Parse(File.ReadAllText(file));
            // The seed solutions' house JSON files, by solution GUID, as if saved.
            foreach (var file in System.IO.Directory.GetFiles(Path.Combine(this.dataDir, "houses"), "*.json"))
                HouseFiles[Path.GetFileNameWithoutExtension(file)] = File.ReadAllText(file);
            WriteModelFiles();
            Port = port > 0 ? port : FreePort();
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Dispose() => listener.Close();

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                // A reply to a client or through a listener already gone (a test's server closed mid-reply) is dropped.
                ThreadPool.QueueUserWorkItem(_ => { try { Answer(context); } catch (Exception) { } });
            }
        }

        void Answer(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath;
            var response = context.Response;
            try
            {
                if (path.StartsWith("/files/"))
                {
                    var bytes = ServedFile(path.Substring("/files/".Length));
                    if (bytes == null) { response.StatusCode = 404; response.Close(); return; }
                    response.ContentType = "application/octet-stream";
                    response.Close(bytes, false);
                    return;
                }
                if (path.StartsWith("/billing/"))
                {
                    JToken orderStatus;
                    lock (sync) orderStatus = OrderStatus(path);
                    response.ContentType = "application/json; charset=utf-8";
                    response.Close(Encoding.UTF8.GetBytes(orderStatus.ToString(Formatting.None)), false);
                    return;
                }
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                var args = string.IsNullOrEmpty(body) ? new JObject() : JObject.Parse(body);
                var call = new Call(this, path.StartsWith("/api/") ? path.Substring(5) : path, args,
                    int.TryParse(context.Request.Headers["CustomerID"], out var id) ? id : 0,
                    Uri.UnescapeDataString(context.Request.Headers["DeviceID"] ?? ""));
                JToken reply;
                int status;
                lock (sync) reply = Dispatch(call, out status);
                response.StatusCode = status;
                response.ContentType = "application/json; charset=utf-8";
                response.Close(Encoding.UTF8.GetBytes(reply.ToString(Formatting.None)), false);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Server error on " + path + ": " + ex);
                response.StatusCode = 500;
                response.Close(Encoding.UTF8.GetBytes(Fail(ex.Message).ToString(Formatting.None)), false);
            }
        }

        /// <summary>A file served under /files/: an upload, or one of data/files.</summary>
        byte[] ServedFile(string name)
        {
            lock (sync)
            {
                if (Uploads.TryGetValue(name, out var uploaded)) return uploaded;
                if (ModelFiles.TryGetValue(name, out var model)) return model;
                if (name.StartsWith("solutions/") && name.EndsWith(".json")) return HouseFile(name.Substring("solutions/".Length));
            }
            var path = Path.GetFullPath(Path.Combine(dataDir, "files", name));
            return path.StartsWith(Path.GetFullPath(dataDir)) && System.IO.File.Exists(path) ? System.IO.File.ReadAllBytes(path) : null;
        }

        /// <summary>Stores an uploaded file and answers the URL it is served under.</summary>
        public string Upload(string name, byte[] bytes)
        {
            var key = "uploads/" + Guid.NewGuid().ToString("N") + "/" + Path.GetFileName(name);
            Uploads[key] = bytes;
            return Url + "files/" + key;
        }

        JToken Dispatch(Call call, out int status)
        {
            status = 200;
            var method = GetType().GetMethod(call.Name, BindingFlags.Instance | BindingFlags.NonPublic);
            if (method == null || method.ReturnType != typeof(JToken))
            {
                status = 404;
                return Fail("unknown call " + call.Name);
            }
            try { return (JToken)method.Invoke(this, new object[] { call }); }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
        }

        public static JObject Ok(object result = null)
        {
            var reply = new JObject { ["IsOperationSuccess"] = true, ["ErrorMessage"] = null };
            if (result != null) reply["Result"] = JToken.FromObject(result);
            return reply;
        }

        public static JObject Fail(string message) => new JObject { ["IsOperationSuccess"] = false, ["ErrorMessage"] = message };

        public JArray Table(string name) => (JArray)Data[name];

        public static int Main(string[] args)
        {
            using (var server = new BackEnd(args.Length > 0 ? int.Parse(args[0]) : 5080, args.Length > 1 ? args[1] : null))
            {
                Console.WriteLine("Server stand-in listening on " + server.Url);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }

    /// <summary>One request: its call name, arguments, and the caller's customer and device.</summary>
    public class Call
    {
        public Call(BackEnd server, string name, JObject args, int customerID, string deviceID)
        {
            Server = server; Name = name; Args = args; CustomerID = customerID; DeviceID = deviceID;
        }
        public BackEnd Server { get; }
        public string Name { get; }
        public JObject Args { get; }
        public int CustomerID { get; }
        public string DeviceID { get; }
        public T Arg<T>(string name) => Args[name] == null || Args[name].Type == JTokenType.Null ? default(T) : Args[name].ToObject<T>();
    }
}

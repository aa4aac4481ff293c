// Stand-in for Unity's Resources (files under the Resources folder next to the build: text -> TextAsset,
// .png/.jpg -> Texture2D, .wav -> AudioClip, .prefab.json -> prefab, .controller.json -> animator controller,
// .asset.json -> the ScriptableObject asked for), AsyncOperation/ResourceRequest, and
// WWW (a real HTTP GET through HttpClient, through Host.HttpProxy (http_proxy by default); file:// reads the file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal byte[] _bytes;
        public TextAsset() { _bytes = new byte[0]; }
        public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text); }
        public string text { get { return DecodeText(_bytes); } }
        public byte[] bytes { get { return _bytes; } }
        public override string ToString() { return text; }
        internal static string DecodeText(byte[] b)
        {
            int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(b, skip, b.Length - skip);
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int _doneFrame;
        /// <summary>
        /// isDone turns true once Time.frameCount reaches _doneFrame, and progress only ever reads
        /// 0 or 1. Unity reports progress in between.
        /// </summary>
        public bool isDone { get { return Time.frameCount >= _doneFrame; } }
        public float progress { get { return isDone ? 1f : 0f; } }
        public bool allowSceneActivation = true;
        public int priority;
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        internal Object _asset;
        public Object asset { get { return _asset; } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
        internal static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Object, string> Paths = new System.Runtime.CompilerServices.ConditionalWeakTable<Object, string>();
        static readonly string[] TextExt = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml" };
        internal static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");
        internal static void Reset() { _cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            path = path.Replace('\\', '/').TrimStart('/');
            string full = Path.Combine(Root, path);
            string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            var files = new List<string>(Directory.GetFiles(dir, stem + ".*"));
            files.Sort(StringComparer.Ordinal);
            foreach (var f in files)
            {
                string ext = Path.GetFileName(f).Substring(stem.Length).ToLowerInvariant();
                Type kind = ext == ".prefab.json" ? typeof(GameObject)
                    : ext == ".asset.json" && typeof(ScriptableObject).IsAssignableFrom(type) ? type
                    : ext == ".controller.json" ? typeof(RuntimeAnimatorController)
                    : ext == ".png" || ext == ".jpg" ? typeof(Texture2D)
                    : ext == ".wav" ? typeof(AudioClip)
                    : Array.IndexOf(TextExt, ext) >= 0 ? typeof(TextAsset) : null;
                if (kind == null || !type.IsAssignableFrom(kind)) continue;
                Object o;
                if (!_cache.TryGetValue(f, out o) || !o)
                {
                    o = LoadFile(f, kind, stem);
                    _cache[f] = o;
                    Paths.AddOrUpdate(o, path);
                }
                return o;
            }
            return null;
        }

        static Object LoadFile(string file, Type kind, string name)
        {
            byte[] data = File.ReadAllBytes(file);
            if (kind == typeof(GameObject)) return Prefab.Load(TextAsset.DecodeText(data), name);
            if (typeof(ScriptableObject).IsAssignableFrom(kind)) return Prefab.LoadAsset(TextAsset.DecodeText(data), kind, name);
            if (kind == typeof(AudioClip)) return AudioClip.FromWav(name, data);
            if (kind == typeof(RuntimeAnimatorController)) return RuntimeAnimatorController.Load(TextAsset.DecodeText(data), name);
            if (kind == typeof(Texture2D))
            {
                var t = new Texture2D(2, 2) { name = name };
                t.LoadImage(data);
                return t;
            }
            return new TextAsset { name = name, _bytes = data };
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // Unlike Unity, the load runs synchronously inside this call, and the request waits
            // one frame before reporting done.
            return new ResourceRequest { _asset = Load(path, type), _doneFrame = Time.frameCount + 1 };
        }
        /// <summary>
        /// Nothing is ever freed in this stub: UnloadUnusedAssets only returns an operation that is
        /// done on the next frame, and UnloadAsset ignores its argument. Unity releases the assets
        /// from memory.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { _doneFrame = Time.frameCount + 1 }; }
        public static void UnloadAsset(Object asset) { }
    }

    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public class WWW : IDisposable
    {
        static readonly Dictionary<string, HttpClient> _clients = new Dictionary<string, HttpClient>();
        readonly Task _task;
        byte[] _bytes;
        string _error;
        bool _reported;
        public string url { get; private set; }
        public ThreadPriority threadPriority { get; set; }

        public WWW(string url)
        {
            this.url = url;
            HttpClient client = Client();
            _task = Task.Run(() => Fetch(client, url));
        }

        // one client per proxy (Host.HttpProxy, by default the http_proxy variable)
        static HttpClient Client()
        {
            string proxy = StandIn.Host.HttpProxy ?? "";
            HttpClient c;
            if (!_clients.TryGetValue(proxy, out c))
                _clients[proxy] = c = new HttpClient(proxy == "" ? new HttpClientHandler() : new HttpClientHandler { Proxy = new System.Net.WebProxy(proxy), UseProxy = true }) { Timeout = TimeSpan.FromSeconds(30) };
            return c;
        }

        async Task Fetch(HttpClient client, string u)
        {
            try
            {
                if (u.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    _bytes = File.ReadAllBytes(new Uri(u).LocalPath);
                    return;
                }
                using (var resp = await client.GetAsync(u))
                {
                    byte[] body = await resp.Content.ReadAsByteArrayAsync();
                    if (!resp.IsSuccessStatusCode) _error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    else _bytes = body;
                }
            }
            catch (Exception e) { _error = (e.InnerException ?? e).Message; }
        }

        // the outcome is printed once, on the main thread, when the request is first seen done
        public bool isDone
        {
            get
            {
                if (!_task.IsCompleted) return false;
                if (!_reported && !url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    _reported = true;
                    Debug.Log("[WWW] " + url + ": " + (_error ?? _bytes.Length + " bytes"));
                }
                return true;
            }
        }
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get { return isDone ? _error : null; } }
        public byte[] bytes { get { return isDone && _bytes != null ? _bytes : new byte[0]; } }
        public string text { get { return TextAsset.DecodeText(bytes); } }
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }
        public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }
        public void Dispose() { }
    }
}

// Stand-in for UnityEngine.Networking / WWW / AssetBundle (headless engine): real HTTP (or file://) downloads via HttpClient.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine.Headless;

namespace UnityEngine.Networking
{
    /// <summary>One download on a worker task; the main thread polls it.</summary>
    internal sealed class Download
    {
        static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task _task;
        public byte[] data;
        public string error;
        public long responseCode;
        public bool networkError, httpError;
        public bool Done => _task.IsCompleted;

        public Download(string url)
        {
            // A local file is read at once: a worker could lag frames behind under load.
            var file = Uri.TryCreate(url, UriKind.Absolute, out var local) && local.IsFile ? local.LocalPath : null;
            if (file != null)
            {
                try { data = File.ReadAllBytes(file); responseCode = 200; }
                catch (Exception e) { networkError = true; error = e.Message; }
                _task = Task.CompletedTask;
                return;
            }
            _task = Task.Run(async () =>
            {
                try
                {
                    var uri = new Uri(url);
                    using var resp = await _http.GetAsync(uri);
                    responseCode = (long)resp.StatusCode;
                    data = await resp.Content.ReadAsByteArrayAsync();
                    if (!resp.IsSuccessStatusCode) { httpError = true; error = $"HTTP/1.1 {responseCode} {resp.ReasonPhrase}"; }
                }
                catch (Exception e) { networkError = true; error = e.InnerException?.Message ?? e.Message; }
            });
        }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] _data;
        public byte[] data => _data;
        public string text => _data == null ? null : System.Text.Encoding.UTF8.GetString(_data);
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public sealed class UnityWebRequest : IDisposable
    {
        Download _download;
        public string url { get; set; }
        public string method { get; set; } = "GET";
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone => _download != null && _download.Done && Sync();
        public bool isNetworkError => isDone && _download.networkError;
        public bool isHttpError => isDone && _download.httpError;
        public string error => isDone ? _download.error : null;
        public long responseCode => isDone ? _download.responseCode : 0;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        bool Sync()
        {
            if (downloadHandler != null && !downloadHandler.isDone) { downloadHandler._data = _download.data; downloadHandler.isDone = true; }
            return true;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            _download = new Download(url);
            return new UnityWebRequestAsyncOperation { webRequest = this, _poll = () => isDone };
        }

        public void Dispose() { }
    }
}

namespace UnityEngine
{
    /// <summary>A downloaded bundle: its assets are looked up by name in the host's asset table.</summary>
    public sealed class AssetBundle : Object
    {
        internal byte[] _bytes;

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        public Object LoadAsset(string name, Type type)
        {
            var path = Resources.Load(name, type) != null ? name : Engine.AssetPaths("").FirstOrDefault(p => p.Split('/').Last() == name);
            return path == null ? null : Resources.Load(path, type);
        }
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var req = new AssetBundleRequest { asset = LoadAsset(name, type) };
            req.Finish();
            return req;
        }
        public void Unload(bool unloadAllLoadedObjects) => Destroy(this);
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Networking.Download _download;
        AssetBundle _bundle;

        public WWW(string url) { this.url = url; _download = new Networking.Download(url); }

        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);

        public string url { get; }
        public bool isDone => _download.Done;
        public float progress => isDone ? 1f : 0f;
        public string error => isDone ? _download.error : null;
        public byte[] bytes => isDone ? _download.data : null;
        public string text => bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes);
        public AssetBundle assetBundle => isDone && error == null ? _bundle ??= new AssetBundle { name = url, _bytes = _download.data } : null;
        public override bool keepWaiting => !isDone;
        public void Dispose() { }
    }
}

// Stand-in for the Unity engine, not Unity: UnityWebRequest over local files (paths and file:// urls) and
// http(s) urls, fetched on the frame after Send, which waits for the answer. Any other url fails like an
// unreachable host. A bundle with a valid hash is cached by file name and hash and then read from the cache.
using System;
using System.IO;
using System.Net.Http;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private readonly string _url;
        private readonly bool _isBundle;
        private readonly Hash128 _hash;
        private int _sendFrame = -1;
        private bool _done;
        private string _error;
        private readonly DownloadHandler _handler;
        private static readonly HttpClient _http = new HttpClient();

        private UnityWebRequest(string url, bool isBundle, Hash128 hash)
        {
            _url = url;
            _isBundle = isBundle;
            _hash = hash;
            _handler = isBundle ? new DownloadHandlerAssetBundle() : new DownloadHandler();
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, false, default);
        /// <summary>
        /// crc is ignored in both GetAssetBundle forms; Unity checks a non-zero CRC and fails the
        /// request on a mismatch.
        /// </summary>
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) => new UnityWebRequest(uri, true, new Hash128(0, 0, 0, version));
        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc) => new UnityWebRequest(uri, true, hash);

        public DownloadHandler downloadHandler { get { Poll(); return _handler; } }

        public AsyncOperation Send()
        {
            _sendFrame = Time.frameCount;
            return new UnityWebRequestAsyncOperation(this);
        }

        public bool isDone { get { Poll(); return _done; } }

        public string error => isDone ? _error : null;
        /// <summary>
        /// Only 0 or 1 here; Unity reports the fraction received so far.
        /// </summary>
        public float downloadProgress => isDone ? 1f : 0f;

        public void Abort()
        {
            if (isDone) return;
            _done = true;
            _error = "Request aborted";
        }

        /// <summary>
        /// Does nothing, while Unity's frees the request's native resources.
        /// </summary>
        public void Dispose() { }

        private void Poll()
        {
            if (_done || _sendFrame < 0 || Time.frameCount <= _sendFrame) return;
            _done = true;
            string path = LocalPath(_url), text;
            bool http = _url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || _url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
            if (path == null && !http) { _error = "Cannot resolve destination host"; return; }
            string cached = _isBundle && _hash.isValid ? Caching.CachedFile(_url, _hash) : null;
            bool inCache = cached != null && File.Exists(cached);
            if (inCache) text = File.ReadAllText(cached);
            else if (http)
            {
                // Blocks the frame until the answer arrives; Unity downloads in the background.
                try { text = _http.GetStringAsync(_url).GetAwaiter().GetResult(); }
                catch (HttpRequestException e) { _error = e.Message; return; }
            }
            else if (!File.Exists(path)) { _error = "Cannot connect to destination host"; return; }
            else text = File.ReadAllText(path);
            if (cached != null && !inCache)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(cached));
                File.WriteAllText(cached, text);
            }
            _handler._text = text;
            _handler._source = http ? _url : Path.GetFullPath(path);
        }

        internal static string LocalPath(string url)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return new Uri(url).LocalPath;
            return url.Contains("://") ? null : Uri.UnescapeDataString(url);
        }
    }

    internal sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly UnityWebRequest _request;
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { _request = request; }
        public override bool isDone => _request.isDone;
        public override float progress => _request.downloadProgress;
    }

    public class DownloadHandler
    {
        internal string _text;
        internal string _source;

        public string text => _text;
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        private AssetBundle _bundle;
        private bool _loaded;

        public static AssetBundle GetContent(UnityWebRequest www)
        {
            var handler = (DownloadHandlerAssetBundle)www.downloadHandler;
            if (!handler._loaded && handler._text != null)
            {
                handler._loaded = true;
                handler._bundle = AssetBundle.Load(handler._source, handler._text);
            }
            return handler._bundle;
        }
    }
}

// Stand-in for Unity's UnityEngine.WWW, Caching, AssetBundle and AssetBundleRequest: real HTTP through HttpClient,
// yieldable from a coroutine; a downloaded asset bundle is kept in a per-run cache by url and version.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient Client = new HttpClient();

        readonly Task _task;
        byte[] _bytes;
        string _error;
        Dictionary<string, string> _responseHeaders;
        AssetBundle _assetBundle;
        readonly Action<WWW> _onDone;

        public string url { get; }

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, null) { }

        WWW(string url, byte[] postData, Dictionary<string, string> headers, Action<WWW> onDone)
        {
            this.url = url;
            _onDone = onDone;
            _task = Send(postData, headers);
        }

        // An answer taken from the cache.
        WWW(byte[] cached, string url)
        {
            this.url = url;
            _bytes = cached;
            _responseHeaders = new Dictionary<string, string> { { "STATUS", "HTTP/1.1 200 OK" } };
            _task = Task.CompletedTask;
        }

        async Task Send(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null) request.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (var h in headers)
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                        {
                            request.Content.Headers.Remove(h.Key);
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                using (var response = await Client.SendAsync(request).ConfigureAwait(false))
                {
                    var bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    var received = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    received["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    foreach (var h in response.Headers) received[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    foreach (var h in response.Content.Headers) received[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    _responseHeaders = received;
                    _bytes = bytes;
                    if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    else _onDone?.Invoke(this);
                }
            }
            catch (Exception e)
            {
                _error = e.GetBaseException().Message;
                _bytes = new byte[0];
            }
        }

        public bool isDone => _task.IsCompleted;

        /// <summary>0 until the answer has arrived, then 1.</summary>
        public float progress => isDone ? 1f : 0f;

        public override bool keepWaiting => !isDone;

        /// <summary>The error text, null when the request succeeded.</summary>
        public string error { get { Wait(); return _error; } }

        public byte[] bytes { get { Wait(); return _bytes ?? new byte[0]; } }

        public string text { get { Wait(); return _bytes == null ? "" : Encoding.UTF8.GetString(_bytes); } }

        public Dictionary<string, string> responseHeaders { get { Wait(); return _responseHeaders; } }

        /// <summary>The asset bundle made from the downloaded bytes.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                Wait();
                if (_assetBundle == null && _error == null && _bytes != null) _assetBundle = new AssetBundle(url, _bytes);
                return _assetBundle;
            }
        }

        /// <summary>
        /// Blocks the calling thread until the request finishes, so reading error, bytes, text,
        /// responseHeaders or assetBundle before isDone stalls the caller; Unity's WWW does not
        /// wait there.
        /// </summary>
        void Wait() { if (!_task.IsCompleted) _task.Wait(); }

        /// <summary>
        /// Empty body: an unfinished request keeps running and nothing is released, whereas Unity's
        /// Dispose aborts the download.
        /// </summary>
        public void Dispose() { }

        /// <summary>Takes the bundle from the cache when this url and version are in it, otherwise downloads and caches it.</summary>
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash)
        {
            byte[] cached;
            if (Caching.TryGet(url, hash, out cached)) return new WWW(cached, url);
            return new WWW(url, null, null, w => Caching.Put(url, hash, w._bytes));
        }
    }

    /// <summary>
    /// Keeps bundles only in memory for the life of the process, keyed by url and hash, and only
    /// after a successful download; Unity's Caching stores them on disk and keeps them across runs.
    /// </summary>
    public static class Caching
    {
        static readonly Dictionary<string, byte[]> Cache = new Dictionary<string, byte[]>();

        static string Key(string url, Hash128 hash) => url + "#" + hash;

        internal static bool TryGet(string url, Hash128 hash, out byte[] bytes) { lock (Cache) return Cache.TryGetValue(Key(url, hash), out bytes); }
        internal static void Put(string url, Hash128 hash, byte[] bytes) { lock (Cache) Cache[Key(url, hash)] = bytes; }

        public static bool IsVersionCached(string url, Hash128 hash) { lock (Cache) return Cache.ContainsKey(Key(url, hash)); }
    }
}

/*
 * Tracks named asset bundles by URL and Hash128, downloads them one at a time through Unity's WWW
 * cache, and loads assets from bundles once they are in memory. Names are registered with
 * AddAssetBundle, and the download methods append (name, null) entries to a queue. Each Update
 * starts the first pending entry only when no started request is still running, moves finished
 * results into the registry and drops finished or failed entries. Async asset loads sit in a list
 * that the same Update ticks until each reports Finished. The registry and that list are created
 * in Awake, so the manager must be awake before any other call.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using TaldeNor.DesignPatterns;

namespace TaldeNor.Instancing
{
    public class AssetBundleManager : Singleton<AssetBundleManager>
    {
        /// <summary>
        /// Registry record for one bundle name. It holds the location and version handed to the
        /// cache, and the loaded bundle, which stays null until a download finishes and returns to
        /// null after an unload.
        /// </summary>
        private class AssetBundleRef
        {
            public AssetBundle AssetBundle;
            public Hash128     Hash;
            public string      Url;

            public AssetBundleRef(string url, Hash128 hash)
            {
                Url  = url;
                Hash = hash;
            }
        }
        
        private Dictionary<string, AssetBundleRef> _assetsBundlesRef;
        /// <summary>
        /// Download queue of bundle name and request, where a null request means queued but not yet
        /// started. Every name here is also a registry key, because RemoveAssetBundle purges its
        /// entries and the download code looks names up with the throwing indexer.
        /// </summary>
        private List<KeyValuePair<string, WWW>> 		    _downloads = new List<KeyValuePair<string, WWW>>();

        private List<AssetBundleAsync> _backgroundLoads;

        /// <summary>
        /// Counts both queued entries and started ones not yet done, because GetActiveDownloads is
        /// asked to include pending entries.
        /// </summary>
        public int DownloadCount
        {
          get { return GetActiveDownloads(true); }
        }

        public float DownloadProgress // [-1.01f 1.0f]
        {
            // Returns the progress of the first started, error-free, unfinished request and stops
            // there, since entries after it are still pending. Each request that carries an error
            // subtracts 1.01. For example, one running request at 0.4 followed by one pending
            // entry gives 0.4.
            get
            {
                if (DownloadCount == 0)
                {
                    return 0;
                }

                float progress = 0f;
                // only 1 downloads at a time
                for (int i=0; i<_downloads.Count; ++i)
                {
                    if (_downloads[i].Value != null)
                    {
                        if (string.IsNullOrEmpty(_downloads[i].Value.error))
                        {
                            if( !_downloads[i].Value.isDone )
                            {
                                progress += _downloads[i].Value.progress;
                                break;
                            }
                        }
                        else
                        {
                            progress -= 1.01f; // to force round to 0
                        }
                    }
                }
                return progress;
            }
        }

        public float DownloadProgressBundles  // [0f 1.0f]
        {
            // Each registered bundle weighs 1/n. Bundles without an active queue entry count as
            // complete, and the running one adds its fraction. For example, with 4 bundles, 2
            // active entries and the running one at 0.5, the result is (4-2)*0.25 + 0.5*0.25 =
            // 0.625, which is then clamped to [0,1].
            get
            {
                float weightPerDownload = 1f / _assetsBundlesRef.Count;
                float totalProgress = (_assetsBundlesRef.Count - GetActiveDownloads(true)) * weightPerDownload;
                totalProgress += DownloadProgress * weightPerDownload;
                return Math.Max(0f, Math.Min(1f, totalProgress));
            }
        }

        protected override void Awake()
        {
            base.Awake();

            _assetsBundlesRef = new Dictionary<string, AssetBundleRef>();
            _backgroundLoads  = new List<AssetBundleAsync>();
        }

        /// <summary>
        /// Advances each background load once per frame and drops it once Finished is true, then
        /// runs one download step.
        /// </summary>
        public void Update()
        {
            int current = 0;
            // The loop runs once per load present at the start. current only moves past loads that
            // are kept, because RemoveAt shifts the next load into the same index.
            for (int i= _backgroundLoads.Count; i > 0;--i)
            {
                AssetBundleAsync bundle = _backgroundLoads[current];
                bundle.Update();

                if (bundle.Finished == true)
                {
                    _backgroundLoads.RemoveAt(current);
                }
                else
                {
                    ++current;
                }
            }

            CheckDownloadAssetBundle();
        }


        /// <summary>
        /// True only when the name is registered and its bundle is in memory, unlike
        /// CheckAssetBundleInCache, which asks Unity's disk cache.
        /// </summary>
        public bool HasAssetBundle(string assetBundleName)
        {
            AssetBundleRef bundleRef;
            if (_assetsBundlesRef.TryGetValue(assetBundleName, out bundleRef))
            {
                return bundleRef.AssetBundle != null;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Return the AssetBundle associated to the name
        /// </summary>
        public AssetBundle GetAssetBundle(string assetBundleName)
        {
            AssetBundleRef bundle;
            if (_assetsBundlesRef.TryGetValue(assetBundleName, out bundle))
            {
                return bundle.AssetBundle;
            }

            return null;
        }

        /// <summary>
        /// Registers the name only on the first call, so a later call with another url or hash
        /// keeps the first record. When download is set and the bundle is not loaded, each call
        /// appends another queue entry, even if one for the same name is already waiting.
        /// </summary>
        public void AddAssetBundle(string assetBundleName, string url, Hash128 hash, bool download)
        {
            if (!_assetsBundlesRef.ContainsKey(assetBundleName))
            {
                AssetBundleRef bundle = new AssetBundleRef(url, hash);
                _assetsBundlesRef.Add(assetBundleName, bundle);
            }

            if( download && _assetsBundlesRef[assetBundleName].AssetBundle == null )
            {
                KeyValuePair<string, WWW> item = new KeyValuePair<string, WWW>(assetBundleName, null);
                _downloads.Add( item );
            }
        }

        /// <summary>
        /// Asks Unity's Caching whether the registered Url and Hash version is stored; an unknown
        /// name gives false.
        /// </summary>
        public bool CheckAssetBundleInCache(string assetBundleName)
        {
            AssetBundleRef assetBundleRef = null;
            if(_assetsBundlesRef.TryGetValue(assetBundleName, out assetBundleRef))
			{
				return Caching.IsVersionCached(assetBundleRef.Url, assetBundleRef.Hash);
			}

            return false;
        }
			
        /// <summary>
        /// Returns true only if every registered version is cached, so an empty registry also gives
        /// true.
        /// </summary>
        public bool CheckAllAssetBundleInCache()
        {
            foreach (KeyValuePair<string, AssetBundleRef> item in _assetsBundlesRef)
            {
                if(  Caching.IsVersionCached(item.Value.Url, item.Value.Hash) == false)
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Queues a download and returns true only when the name is registered and its bundle is
        /// not loaded; otherwise it queues nothing and returns false.
        /// </summary>
        public bool DownloadAssetBundle(string assetBundleName)
        {
            AssetBundleRef bundle;

            if (_assetsBundlesRef.TryGetValue(assetBundleName, out bundle))
            {
                if (bundle.AssetBundle == null)
                {
                    KeyValuePair<string, WWW> item = new KeyValuePair<string, WWW>(assetBundleName, null);
                    _downloads.Add(item);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Queues every registered bundle that is not in memory, without checking for entries
        /// already in the queue.
        /// </summary>
        public void DownloadAllAssetBundle()
        {
            foreach (KeyValuePair<string, AssetBundleRef> item in _assetsBundlesRef)
            {
                if ( item.Value.AssetBundle == null )
                {
                    KeyValuePair<string, WWW> newItem = new KeyValuePair<string, WWW>(item.Key, null);
                    _downloads.Add(newItem);
                }
            }
        }

        /// <summary>
        /// Unloads the bundle but keeps the registration, so the same name can be downloaded again.
        /// allObjects goes to AssetBundle.Unload, which decides whether assets already loaded from
        /// the bundle are destroyed too.
        /// </summary>
        public void UnloadAssetBundle(string assetBundleName, bool allObjects)
        {
            AssetBundleRef bundle;

            if (_assetsBundlesRef.TryGetValue(assetBundleName, out bundle))
            {
                // A bundle that is not loaded is left as it is.
                if (bundle.AssetBundle != null)
                {
                    bundle.AssetBundle.Unload(allObjects);
                }
                bundle.AssetBundle = null;
            }
        }

        /// <summary>
        /// Unloads like UnloadAssetBundle, then forgets the name and removes its queue entries,
        /// disposing any request already started. This keeps CheckDownloadAssetBundle from looking
        /// up a name that is gone.
        /// </summary>
        public void RemoveAssetBundle(string assetBundleName, bool unloadAllObjects)
        {
            AssetBundleRef bundle;

            if (_assetsBundlesRef.TryGetValue(assetBundleName, out bundle))
            {
                if (bundle.AssetBundle != null)
                {
                    bundle.AssetBundle.Unload(unloadAllObjects);
                }
                bundle.AssetBundle = null;
                _assetsBundlesRef.Remove(assetBundleName);

                // Runs backwards so RemoveAt does not skip the entry that shifts into the removed
                // index.
                for (int i = _downloads.Count - 1; i >= 0; --i)
                {
                    if (_downloads[i].Key == assetBundleName)
                    {
                        if (_downloads[i].Value != null)
                        {
                            _downloads[i].Value.Dispose();
                        }
                        _downloads.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Loads synchronously from a bundle already in memory. Empty names or a bundle not yet
        /// loaded give null, and no download is started.
        /// </summary>
        public T LoadAsset<T>(string assetBundleName, string assetName) where T : UnityEngine.Object
        {
            if (string.IsNullOrEmpty(assetBundleName) || string.IsNullOrEmpty(assetName))
            {
                return null;
            }
            
            AssetBundle bundle = AssetBundleManager.Instance.GetAssetBundle(assetBundleName);
            if (bundle != null)
            {
                return bundle.LoadAsset<T>(assetName);
            }
            return null;
        }

		/// <summary>
		/// Starts an async load and adds its wrapper, together with param, to the background list,
		/// where Update ticks it each frame until Finished. Returns null under the same conditions
		/// as LoadAsset.
		/// </summary>
		public AssetBundleAsync LoadAssetAsync<T>(string assetBundleName, string assetName, object param) where T : UnityEngine.Object
        {
            if (string.IsNullOrEmpty(assetBundleName) || string.IsNullOrEmpty(assetName))
            {
                return null;
            }
            
            AssetBundle bundle = AssetBundleManager.Instance.GetAssetBundle(assetBundleName);
            if (bundle != null)
            {
                AssetBundleRequest request = bundle.LoadAssetAsync<T>(assetName);
                AssetBundleAsync      async   = new AssetBundleAsync(request, param);
                _backgroundLoads.Add(async);
                return async;
            }
            return null;
        }

        // Load All Objects At Once
        public T[] LoadAllAsset<T>( string assetBundleName, string assetName ) where T : UnityEngine.Object
        {
            if (string.IsNullOrEmpty(assetBundleName) || string.IsNullOrEmpty(assetName))
            {
                return null;
            }
            
            AssetBundle bundle = AssetBundleManager.Instance.GetAssetBundle(assetBundleName);
            if (bundle != null)
            {
                // LoadAssetWithSubAssets returns the named asset together with its sub-assets of
                // type T, such as the sprites inside one texture.
                T[] obj = bundle.LoadAssetWithSubAssets<T>(assetName);
                return obj;
            }
            return null;
        }

        /// <summary>
        /// Async counterpart of LoadAllAsset, registered with Update in the same way as
        /// LoadAssetAsync.
        /// </summary>
        public AssetBundleAsync LoadAllAssetAsync<T>(string assetBundleName, string assetName, object param)
        where T : UnityEngine.Object
        {
            if (string.IsNullOrEmpty(assetBundleName) || string.IsNullOrEmpty(assetName))
            {
                return null;
            }
            
            AssetBundle bundle = AssetBundleManager.Instance.GetAssetBundle(assetBundleName);
            if (bundle != null)
            {
                AssetBundleRequest request = bundle.LoadAssetWithSubAssetsAsync<T>(assetName);
                AssetBundleAsync      async   = new AssetBundleAsync(request, param);
                _backgroundLoads.Add(async);
                return async;
            }
            return null;
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, an entry is skipped in two cases: it is
        /// unstarted while pendingToStart is false, or its request is done. Every other entry,
        /// pending or running, is counted.
        /// </summary>
        private int GetActiveDownloads(bool pendingToStart)
        {
            int downloadsCount = 0;
            for (int i = 0; i < _downloads.Count; ++i)
            {
                if(_downloads[i].Value == null && pendingToStart == false || _downloads[i].Value != null && _downloads[i].Value.isDone == true)
                {
                    continue;
                }
                ++downloadsCount;
            }
            return downloadsCount;
        }

        /// <summary>
        /// One download step per frame: it starts the next pending entry only if no started request
        /// is still running, then collects the results.
        /// </summary>
        private void CheckDownloadAssetBundle()
        {
            int count = 0;

            if (_downloads.Count > 0)
            {
                for (int i= 0; i<_downloads.Count; ++i)
                {
                    if (_downloads[i].Value != null)
                    {
                        if (_downloads[i].Value.isDone == false)
                        {
                            ++count;
                        }
                    }
                }

                // With nothing running, the first entry whose request is null is started and the
                // loop breaks. So at most one request runs at a time, and entries start in queue
                // order. LoadFromCacheOrDownload uses the stored copy when that Url and Hash
                // version is already cached.
                if (count == 0)
                {
                    for (int i= 0; i<_downloads.Count; ++i)
                    {
                        if (_downloads[i].Value == null)
                        {
                            WWW download = WWW.LoadFromCacheOrDownload(_assetsBundlesRef[_downloads[i].Key].Url, _assetsBundlesRef[_downloads[i].Key].Hash);

                            _downloads[i] = new KeyValuePair<string, WWW>(_downloads[i].Key, download);
                            break;
                        }
                    }
                }
            }
            
            // Walks backwards so removals keep earlier indices valid. A failed request is dropped
            // and its bundle stays null, so the name can be queued again; a finished request hands
            // over its bundle.
            for(int i= _downloads.Count-1; i>=0 ; --i)
            {
                if (_downloads[i].Value != null)
                {
                    if (string.IsNullOrEmpty(_downloads[i].Value.error) == false)
                    {
                        _downloads.RemoveAt(i);
                    }
                    else if (_downloads[i].Value.isDone == true)
                    {
                        AssetBundleRef bundle = _assetsBundlesRef[_downloads[i].Key];
                        // When two queue entries for one name both finish, the bundle assigned
                        // first is kept and the later result is not stored.
                        if (bundle.AssetBundle == null)
                        {
                            bundle.AssetBundle = _downloads[i].Value.assetBundle;
                        }

                        _downloads.RemoveAt(i);
                    }
                }
            }
        }
    }
}

// Stand-in for Unity's AssetBundle and AssetBundleRequest: a downloaded bundle keeps its bytes and the assets put in
// it by name. Unity's bundle format is not read here, so a downloaded bundle holds no assets of its own.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly Dictionary<string, Object[]> _assets = new Dictionary<string, Object[]>();

        internal AssetBundle(string url, byte[] bytes)
        {
            name = url;
            this.bytes = bytes;
        }

        /// <summary>The bundle's file as downloaded.</summary>
        public byte[] bytes { get; }

        /// <summary>Puts an asset (and its sub-assets) in the bundle under a name.</summary>
        public void AddAsset(string assetName, params Object[] assets) { _assets[assetName] = assets; }

        public T LoadAsset<T>(string name) where T : Object
        {
            foreach (var a in LoadAll(name)) if (a is T t) return t;
            return null;
        }

        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object
        {
            var found = new List<T>();
            foreach (var a in LoadAll(name)) if (a is T t) found.Add(t);
            return found.ToArray();
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
            => new AssetBundleRequest(() => { var a = LoadAsset<T>(name); return a != null ? new Object[] { a } : new Object[0]; });

        public AssetBundleRequest LoadAssetWithSubAssetsAsync<T>(string name) where T : Object
            => new AssetBundleRequest(() => LoadAssetWithSubAssets<T>(name));

        Object[] LoadAll(string name)
        {
            Object[] assets;
            return name != null && _assets.TryGetValue(name, out assets) ? assets : new Object[0];
        }

        /// <summary>Frees the bundle; with true, the assets loaded from it go too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (var assets in _assets.Values) foreach (var a in assets) if (a != null) DestroyImmediate(a, true);
            _assets.Clear();
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        Object[] _all = new Object[0];

        internal AssetBundleRequest(Func<Object[]> load) : base(null) { m_OnComplete = () => _all = load(); }

        public Object asset => _all.Length > 0 ? _all[0] : null;
        public Object[] allAssets => _all;
    }
}

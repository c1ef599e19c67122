// Stand-in for Unity's UnityEngine.Resources: loads from a folder of plain asset files (Resources/ of the
// repository by default): <path>.prefab.json (a GameObject template), <path>.asset.json (a ScriptableObject or
// other asset), <path>.txt/.json/.bytes (a TextAsset). Art with no file loads as a blank placeholder named after
// its path; a missing prefab loads as null, like Unity.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static string s_Root;
        static bool s_RootSearched;
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };

        /// <summary>
        /// The folder assets load from. Default: the first "Resources" folder beside a Game.sln found walking up
        /// from the current directory, then from the program's folder.
        /// </summary>
        public static string RootPath
        {
            get
            {
                if (!s_RootSearched)
                {
                    s_RootSearched = true;
                    s_Root = Search(Directory.GetCurrentDirectory()) ?? Search(AppContext.BaseDirectory);
                }
                return s_Root;
            }
            set
            {
                s_Root = value;
                s_RootSearched = true;
                UnloadAll();
            }
        }

        static string Search(string dir)
        {
            for (var d = dir; !string.IsNullOrEmpty(d); d = Path.GetDirectoryName(d))
            {
                var r = Path.Combine(d, "Resources");
                if (Directory.Exists(r) && File.Exists(Path.Combine(d, "Game.sln"))) return r;
            }
            return null;
        }

        internal static string FileOf(string path, string extension)
        {
            var root = RootPath;
            if (root == null) return null;
            var f = Path.Combine(root, path.Replace('/', Path.DirectorySeparatorChar) + extension);
            return File.Exists(f) ? f : null;
        }

        static string Clean(string path) => (path ?? "").Replace('\\', '/').Trim('/');
        static string LastSegment(string path) { var i = path.LastIndexOf('/'); return i < 0 ? path : path.Substring(i + 1); }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance ?? typeof(Object);
            path = Clean(path);
            bool any = type == typeof(Object);

            if (any || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var go = LoadPrefab(path);
                if ((object)go != null)
                    return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
                if (!any) return null;
            }
            // An asset file gives any asset type its data (an engine clip or controller too); without one, art is a blank placeholder.
            var asset = LoadAssetFile(path);
            if ((object)asset != null) return type.IsInstanceOfType(asset) ? asset : null;
            if (any || type == typeof(TextAsset))
            {
                var text = LoadText(path);
                if ((object)text != null) return text;
            }
            if (any || type == typeof(TextAsset) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)
                || typeof(ScriptableObject).IsAssignableFrom(type))
                return null;
            return Placeholder(path, type);
        }

        static GameObject LoadPrefab(string path)
        {
            var key = "prefab|" + path;
            if (s_Cache.TryGetValue(key, out var o) && Object.IsAlive(o)) return (GameObject)o;
            var file = FileOf(path, ".prefab.json");
            if (file == null) return null;
            var go = SceneBuilder.BuildTemplate(File.ReadAllText(file), LastSegment(path));
            s_Cache[key] = go;
            return go;
        }

        static Object LoadAssetFile(string path)
        {
            var key = "asset|" + path;
            if (s_Cache.TryGetValue(key, out var o) && Object.IsAlive(o)) return o;
            var file = FileOf(path, ".asset.json");
            if (file == null) return null;
            var asset = SceneBuilder.BuildAsset(File.ReadAllText(file), LastSegment(path));
            s_Cache[key] = asset;
            return asset;
        }

        static TextAsset LoadText(string path)
        {
            var key = "text|" + path;
            if (s_Cache.TryGetValue(key, out var o) && Object.IsAlive(o)) return (TextAsset)o;
            foreach (var ext in s_TextExtensions)
            {
                var file = FileOf(path, ext);
                if (file == null) continue;
                var t = new TextAsset(File.ReadAllBytes(file)) { name = LastSegment(path) };
                s_Cache[key] = t;
                return t;
            }
            return null;
        }

        /// <summary>A blank asset of that type named after the path (the same one for each load of that path).</summary>
        static Object Placeholder(string path, Type type)
        {
            var key = "blank|" + type.FullName + "|" + path;
            if (s_Cache.TryGetValue(key, out var o) && Object.IsAlive(o)) return o;
            var concrete = Serializer.Concrete(type);
            if (concrete == null || concrete.GetConstructor(Type.EmptyTypes) == null) return null;
            var asset = (Object)Activator.CreateInstance(concrete);
            asset.name = LastSegment(path);
            s_Cache[key] = asset;
            return asset;
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest(() => Load(path, type));

        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation(null);

        /// <summary>Forgets every loaded asset (the next load reads the files again).</summary>
        internal static void UnloadAll() => s_Cache.Clear();
    }
}

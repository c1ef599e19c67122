// Stand-in for Unity's UnityEngine.SceneManagement: a plain list of loaded scenes. A scene whose name has a
// description file (Scenes/<name>.scene.json under the Resources root) gets its objects; any other name loads empty.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }

        internal int handle => m_Handle;
        SceneManager.SceneData Data => SceneManager.Get(m_Handle);

        public string name => Data?.Name;
        /// <summary>
        /// The path is always "Assets/Scenes/" plus the scene name plus ".unity" in this stub,
        /// whereas Unity gives the scene's real asset path.
        /// </summary>
        public string path => Data != null ? "Assets/Scenes/" + Data.Name + ".unity" : null;
        /// <summary>
        /// Always -1 in this stub, whereas Unity gives the scene's index in the build settings.
        /// </summary>
        public int buildIndex => -1;
        public bool isLoaded => Data != null && Data.Loaded;
        public bool IsValid() => Data != null;
        public int rootCount => GetRootGameObjects().Length;

        public GameObject[] GetRootGameObjects()
        {
            var list = new List<GameObject>();
            foreach (var r in World.Roots()) if (r.m_SceneHandle == m_Handle) list.Add(r);
            return list.ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        internal sealed class SceneData { public int Handle; public string Name; public bool Loaded; }

        internal const int DontDestroyOnLoadHandle = -1;
        static readonly List<SceneData> s_Scenes = new List<SceneData>();
        static int s_NextHandle;
        static int s_Active;
        internal static float s_LevelLoadTime;

        /// <summary>The name of the scene the world starts with (the boot scene the host builds).</summary>
        public static string initialSceneName = "Boot";

        static SceneManager() => Reset();

        internal static void Reset()
        {
            s_Scenes.Clear();
            var first = new SceneData { Handle = ++s_NextHandle, Name = initialSceneName, Loaded = true };
            s_Scenes.Add(first);
            s_Active = first.Handle;
            s_LevelLoadTime = 0f;
        }

        internal static int ActiveHandle => s_Active;
        internal static SceneData Get(int handle)
        {
            if (handle == DontDestroyOnLoadHandle) return new SceneData { Handle = handle, Name = "DontDestroyOnLoad", Loaded = true };
            return s_Scenes.Find(s => s.Handle == handle);
        }

        public static int sceneCount => s_Scenes.Count;
        public static Scene GetSceneAt(int index) => new Scene(s_Scenes[index].Handle);
        public static Scene GetActiveScene() => new Scene(s_Active);
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            s_Active = scene.handle;
            return true;
        }
        public static Scene GetSceneByName(string name)
        {
            var s = s_Scenes.Find(d => d.Name == name);
            return new Scene(s?.Handle ?? 0);
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return new AsyncOperation(() =>
            {
                if (mode == LoadSceneMode.Single)
                {
                    World.DestroyScene(go => go.m_SceneHandle != DontDestroyOnLoadHandle);
                    s_Scenes.Clear();
                    s_LevelLoadTime = Time.time;
                }
                var data = new SceneData { Handle = ++s_NextHandle, Name = sceneName, Loaded = true };
                s_Scenes.Add(data);
                if (mode == LoadSceneMode.Single) s_Active = data.Handle;
                var previous = s_Active;
                s_Active = data.Handle;
                try { SceneBuilder.LoadSceneFile(sceneName); }
                finally { if (mode == LoadSceneMode.Additive) s_Active = previous; }
            });
        }

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(string sceneName)
        {
            var s = s_Scenes.Find(d => d.Name == sceneName);
            if (s == null) return false;
            Unload(s);
            return true;
        }
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var s = s_Scenes.Find(d => d.Name == sceneName);
            if (s == null) return null;
            return new AsyncOperation(() => Unload(s));
        }

        /// <summary>
        /// Removes the scene even when it is the only one loaded; the active handle then stays on
        /// the removed scene. Unity refuses to unload the last loaded scene.
        /// </summary>
        static void Unload(SceneData s)
        {
            World.DestroyScene(go => go.m_SceneHandle == s.Handle);
            s.Loaded = false;
            s_Scenes.Remove(s);
            if (s_Active == s.Handle && s_Scenes.Count > 0) s_Active = s_Scenes[0].Handle;
        }
    }
}

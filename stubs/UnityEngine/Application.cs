// Stand-in for Unity's UnityEngine.Application: the player's settings and events. persistentDataPath is a
// folder the host (or a test) sets; Quit ends the run at the end of the frame (PlayerLoopRunner.HasQuit).
using System;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        internal static bool s_IsDebugBuild;
        static string s_PersistentDataPath;

        /// <summary>Where PlayerPrefs and the game's files are kept. The host sets it; the default is a fresh folder per
        /// process under the system's temp folder, so runs that don't set it share nothing.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                    s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent-" + Environment.ProcessId);
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
            set
            {
                s_PersistentDataPath = value;
                PlayerPrefs.Unload();
            }
        }

        public static string dataPath => Resources.RootPath ?? Directory.GetCurrentDirectory();
        public static string version { get; set; } = "1.0";
        public static string identifier { get; set; } = "com.example.game";
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isMobilePlatform => true;
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }

        public static void Quit() => PlayerLoopRunner.RequestQuit();

        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        /// <summary>Answers on the next frame with an empty id and tracking off.</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            new AsyncOperation(() => delegateMethod?.Invoke("", false, ""));
            return true;
        }
    }
}

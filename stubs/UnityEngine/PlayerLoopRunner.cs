// Stand-in for the Unity player's main loop: the public driver that the host and the tests use to run frames,
// send pause/focus/quit, and reset the whole world between tests.
using System;

namespace UnityEngine
{
    public static class PlayerLoopRunner
    {
        /// <summary>Unscaled seconds each frame lasts (Time advances by this, not by the wall clock).</summary>
        public static float FrameTime = 1f / 30f;

        /// <summary>True once the player has quit (Application.Quit at the frame's end, or Quit()).</summary>
        public static bool HasQuit { get; private set; }

        static bool s_QuitRequested, s_InFrame;

        /// <summary>Runs one frame: Start, FixedUpdate, Invoke, Update, coroutines, LateUpdate, end of frame, Destroy.</summary>
        public static void RunFrame()
        {
            if (HasQuit) return;
            s_InFrame = true;
            try { World.RunFrame(FrameTime); }
            finally { s_InFrame = false; }
            if (s_QuitRequested) Quit();
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !HasQuit; i++) RunFrame();
        }

        /// <summary>Runs frames for that many seconds of unscaled game time (at least one frame).</summary>
        public static void RunSeconds(float seconds)
        {
            RunFrames(Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4)));
        }

        /// <summary>Runs frames until the condition holds or maxSeconds of unscaled time pass; tells whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!condition())
            {
                if (Time.unscaledTime >= end || HasQuit) return false;
                RunFrame();
            }
            return true;
        }

        /// <summary>Sends OnApplicationPause(paused) to the active behaviours, as the player does when sent to the background.</summary>
        public static void Pause(bool paused) => World.SendToAll("OnApplicationPause", paused);

        /// <summary>Sends OnApplicationFocus(focused) to the active behaviours.</summary>
        public static void Focus(bool focused) => World.SendToAll("OnApplicationFocus", focused);

        internal static void RequestQuit()
        {
            s_QuitRequested = true;
            if (!s_InFrame) Quit();
        }

        /// <summary>Quits: OnApplicationQuit to every active behaviour, PlayerPrefs saved, then every object destroyed.</summary>
        public static void Quit()
        {
            if (HasQuit) return;
            s_QuitRequested = false;
            World.SendToAll("OnApplicationQuit");
            PlayerPrefs.Save();
            HasQuit = true;
            World.DestroyScene(go => true);
        }

        /// <summary>
        /// Destroys every object now (OnDisable/OnDestroy run), drops coroutines, invokes and pending loads, resets Time
        /// and the scene list, and forgets loaded Resources and in-memory PlayerPrefs (the file stays). Static fields of
        /// the game's own classes are not touched.
        /// </summary>
        public static void Reset()
        {
            World.Reset();
            Time.Reset();
            SceneManagement.SceneManager.Reset();
            Resources.UnloadAll();
            PlayerPrefs.Unload();
            Input.Reset();
            HasQuit = false;
            s_QuitRequested = false;
        }
    }
}

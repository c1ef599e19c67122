// Stand-in for Unity's UnityEngine.Time: the frame clock. It advances by PlayerLoopRunner.FrameTime per frame
// (not by the wall clock); scaled time follows timeScale.
namespace UnityEngine
{
    public static class Time
    {
        internal static float s_Time, s_UnscaledTime, s_FixedTime, s_DeltaTime, s_UnscaledDeltaTime, s_Realtime;
        internal static int s_FrameCount;
        internal static bool s_InFixedStep;
        static float s_TimeScale = 1f;

        public static float time => s_InFixedStep ? s_FixedTime : s_Time;
        public static float deltaTime => s_InFixedStep ? fixedDeltaTime : s_DeltaTime;
        public static float unscaledTime => s_UnscaledTime;
        public static float unscaledDeltaTime => s_UnscaledDeltaTime;
        public static float fixedTime => s_FixedTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Returns the raw frame delta in this stub, whereas Unity returns a smoothed deltaTime.
        /// </summary>
        public static float smoothDeltaTime => s_DeltaTime;
        public static float realtimeSinceStartup => s_Realtime;
        public static float timeSinceLevelLoad => s_Time - SceneManagement.SceneManager.s_LevelLoadTime;
        public static int frameCount => s_FrameCount;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;

        public static float timeScale
        {
            get { return s_TimeScale; }
            set
            {
                if (value < 0f) { Debug.LogError("Time.timeScale can't be negative"); return; }
                s_TimeScale = value;
            }
        }

        internal static void Reset()
        {
            s_Time = s_UnscaledTime = s_FixedTime = s_DeltaTime = s_UnscaledDeltaTime = s_Realtime = 0f;
            s_FrameCount = 0;
            s_InFixedStep = false;
            s_TimeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}

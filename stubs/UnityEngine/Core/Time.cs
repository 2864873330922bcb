// Stand-in for Unity's UnityEngine.Time (frame clock with timeScale; advanced by EngineHost frames, not by the wall clock).
namespace UnityEngine
{
    public static class Time
    {
        internal static float s_Time;
        internal static float s_DeltaTime;
        internal static float s_UnscaledTime;
        internal static float s_UnscaledDeltaTime;
        internal static float s_SmoothDeltaTime;
        internal static float s_RealtimeSinceStartup;
        internal static float s_FixedTime;
        internal static float s_TimeScale = 1f;
        internal static float s_FixedDeltaTime = 0.02f;
        internal static int s_FrameCount;
        internal static bool s_InFixedStep;

        public static float time { get { return s_InFixedStep ? s_FixedTime : s_Time; } }
        public static float deltaTime { get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; } }
        public static float unscaledTime { get { return s_UnscaledTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        public static float smoothDeltaTime { get { return s_SmoothDeltaTime; } }
        public static float realtimeSinceStartup { get { return s_RealtimeSinceStartup; } }

        public static float fixedDeltaTime
        {
            get { return s_FixedDeltaTime; }
            set { s_FixedDeltaTime = value < 0.0001f ? 0.0001f : value; }
        }

        public static float maximumDeltaTime { get; set; }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set
            {
                // Only negative values are refused here, while Unity also refuses values above
                // 100, as its own message says.
                if (value < 0f) { Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100."); return; }
                s_TimeScale = value;
            }
        }

        internal static void ResetClock()
        {
            s_Time = 0f; s_DeltaTime = 0f; s_UnscaledTime = 0f; s_UnscaledDeltaTime = 0f; s_SmoothDeltaTime = 0f;
            s_RealtimeSinceStartup = 0f; s_FixedTime = 0f; s_TimeScale = 1f; s_FixedDeltaTime = 0.02f; s_FrameCount = 0;
            s_InFixedStep = false; maximumDeltaTime = 0.3333333f;
        }

        static Time() { maximumDeltaTime = 0.3333333f; }
    }
}

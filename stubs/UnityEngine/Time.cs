// Stand-in for Unity's UnityEngine.Time: simulated time, advanced only by Engine.Step.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_time;
        internal static double s_fixedTime;
        internal static float s_deltaTime;
        internal static float s_unscaledDeltaTime;
        internal static bool s_inFixedStep;
        private static float s_fixedDeltaTime = 0.02f;
        private static float s_timeScale = 1f;

        /// <summary>The frame's seconds times timeScale; fixedDeltaTime inside FixedUpdate.</summary>
        public static float deltaTime => s_inFixedStep ? s_fixedDeltaTime : s_deltaTime;
        public static float unscaledDeltaTime => s_unscaledDeltaTime;
        public static float time => (float)(s_inFixedStep ? s_fixedTime : s_time);
        public static int frameCount { get; internal set; }

        public static float fixedDeltaTime
        {
            get => s_fixedDeltaTime;
            set => s_fixedDeltaTime = value > 0.0001f ? value : 0.0001f;
        }

        public static float timeScale
        {
            get => s_timeScale;
            set => s_timeScale = value < 0f ? 0f : value;
        }

        /// <summary>
        /// Not part of Unity's Time: it sets both clocks and frameCount back to zero, and
        /// fixedDeltaTime and timeScale back to Unity's defaults of 0.02 and 1.
        /// </summary>
        internal static void Reset()
        {
            s_time = s_fixedTime = 0;
            s_deltaTime = s_unscaledDeltaTime = 0f;
            s_inFixedStep = false;
            s_fixedDeltaTime = 0.02f;
            s_timeScale = 1f;
            frameCount = 0;
        }
    }
}

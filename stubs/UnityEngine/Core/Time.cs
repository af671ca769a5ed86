// Stand-in for UnityEngine.Time: a virtual clock stepped by the frame loop; realtime from a real stopwatch.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// The stopwatch starts when this class is first initialized, so realtimeSinceStartup
        /// counts from then; Unity counts from application start.
        /// </summary>
        private static readonly Stopwatch s_Watch = Stopwatch.StartNew();
        private static float s_TimeScale = 1f;
        private static float s_LevelLoadTime;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => (float)s_Watch.Elapsed.TotalSeconds;
        public static float timeSinceLevelLoad => time - s_LevelLoadTime;

        public static float timeScale
        {
            get => s_TimeScale;
            set => s_TimeScale = value < 0f ? 0f : value;
        }

        internal static void BeginFrame(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * s_TimeScale;
            time += deltaTime;
            unscaledTime = realtimeSinceStartup;
        }

        internal static void LevelLoaded() => s_LevelLoadTime = time;

        internal static void ResetClock()
        {
            time = 0f; deltaTime = 0f; unscaledDeltaTime = 0f; fixedTime = 0f; frameCount = 0; s_TimeScale = 1f; s_LevelLoadTime = 0f;
        }
    }
}

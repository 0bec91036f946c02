// Stand-in for UnityEngine.Time (the engine's clock): a simulated clock that the frame loop
// (EngineHost) advances by a fixed step each frame, so runs are repeatable.
namespace UnityEngine
{
    public static class Time
    {
        static float s_TimeScale = 1f;
        internal static float s_Realtime;

        // Scaled time at the start of this frame, in seconds.
        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; } = 1f / 30f;

        public static float unscaledDeltaTime { get; internal set; } = 1f / 30f;

        // Simulated too: the seconds of all frames run so far (unscaled).
        public static float realtimeSinceStartup { get { return s_Realtime; } }

        public static int frameCount { get; internal set; }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }
    }
}

// Stand-in for the engine (UnityEngine): frame time. Each frame that Engine runs advances it by a fixed step
// (1/60 s unscaled, scaled by timeScale); realtimeSinceStartup follows the same simulated clock.
namespace UnityEngine
{
    public static class Time
    {
        internal const float Step = 1f / 60f;
        const float FixedStep = 0.02f;
        static float s_TimeScale = 1f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static double realtimeSinceStartupAsDouble => realtimeSinceStartup;
        public static int frameCount { get; private set; }
        public static float fixedTime { get; private set; }
        public static float timeScale
        {
            get => s_TimeScale;
            set
            {
                if (value < 0) { Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100."); return; }
                s_TimeScale = value;
            }
        }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = Step;
            unscaledTime += Step;
            realtimeSinceStartup += Step;
            deltaTime = Step * s_TimeScale;
            time += deltaTime;
        }

        // the fixed steps due this frame; each advances fixedTime
        internal static bool NextFixedStep()
        {
            if (fixedTime + FixedStep > time + 1e-6f) return false;
            fixedTime += FixedStep;
            return true;
        }
    }
}

// Stand-in for the Unity engine (not the real engine): Time. The player's Step advances the clock by the
// host's delta time (scaled by timeScale); realtimeSinceStartup is the process's wall clock.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch s_clock = Stopwatch.StartNew();

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get { return (float)s_clock.Elapsed.TotalSeconds; } }

        internal static void BeginFrame(float unscaledDelta)
        {
            deltaTime = unscaledDelta * timeScale;
            time += deltaTime;
            frameCount++;
        }
    }
}

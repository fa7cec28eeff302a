// Stand-in for Unity's UnityEngine.Time (engine): the driven frame clock.
namespace UnityEngine
{
    public static class Time
    {
        internal static double now;
        public static float time => (float)now;
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }
}

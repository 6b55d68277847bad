// Stand-in for UnityEngine.Time: game time, set by the frame loop (Player).
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }
}

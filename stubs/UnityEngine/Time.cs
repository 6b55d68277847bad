// Stand-in for UnityEngine.Time: game time, set by the frame loop (Player).
using System;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }
}

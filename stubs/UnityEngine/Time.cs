// Stand-in for Unity's Time: the host's frames move it; time and deltaTime by at most a third of a second a frame.
using System;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }

        public static float deltaTime { get; private set; }

        public static float realtimeSinceStartup { get; private set; }

        internal static void Advance(float seconds)
        {
            realtimeSinceStartup += seconds;
            deltaTime = Math.Min(seconds, 1f / 3f);
            time += deltaTime;
        }
    }
}

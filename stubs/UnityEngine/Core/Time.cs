// Stand-in for the Unity engine (UnityEngine): Time. The frame loop sets the frame's length and
// advances game time; the real-time clock never runs slower than the frames it was given.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        private static double s_RealtimeOffset;
        private static double s_LastFrameEndRealtime;

        internal static double s_Time;

        public static float deltaTime { get; internal set; }

        public static float realtimeSinceStartup
        {
            get { return (float)Realtime; }
        }

        internal static double Realtime
        {
            get { return s_Clock.Elapsed.TotalSeconds + s_RealtimeOffset; }
        }

        /// <summary>Ends a frame: game time moves on by its length, and so, at least, does real time.</summary>
        internal static void EndFrame(float frameLength)
        {
            s_Time += frameLength;
            double now = Realtime;
            double expected = s_LastFrameEndRealtime + frameLength;
            if (now < expected)
            {
                s_RealtimeOffset += expected - now;
                now = expected;
            }
            s_LastFrameEndRealtime = now;
        }
    }
}

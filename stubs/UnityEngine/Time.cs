// Stands in for Unity: Time, simulated by the frame loop (never the wall clock).
namespace UnityEngine
{
    public static class Time
    {
        static float s_time, s_delta, s_real;
        static int s_frame;

        public static float time { get { return s_time; } }
        public static float deltaTime { get { return s_delta; } }
        public static int frameCount { get { return s_frame; } }

        internal static void Reset() { s_time = s_delta = s_real = 0f; s_frame = 0; }

        internal static void Advance(float dt)
        {
            ++s_frame;
            // Unity caps deltaTime at Time.maximumDeltaTime, but here dt is taken as given.
            s_delta = dt;
            s_time += dt;
            s_real += dt;
        }
    }
}

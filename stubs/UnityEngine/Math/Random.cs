// Stand-in for UnityEngine.Random (the engine's global random generator): xorshift128, seedable with
// InitState/seed; seeded from the clock at start like the engine. Range(int) excludes max, Range(float)
// and value include both ends. It does not reproduce the engine's sequence.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static uint s0, s1, s2, s3;
        static int s_Seed;
        static bool s_Ready;

        static void Ready()
        {
            if (!s_Ready) InitState(Environment.TickCount);
        }

        public static void InitState(int seed)
        {
            s_Seed = seed;
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
            if ((s0 | s1 | s2 | s3) == 0u) s3 = 1u;
            s_Ready = true;
        }

        [Obsolete("Use Random.InitState instead.")]
        public static int seed
        {
            get { Ready(); return s_Seed; }
            set { InitState(value); }
        }

        static uint Next()
        {
            Ready();
            uint t = s0 ^ (s0 << 11);
            s0 = s1; s1 = s2; s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        // 0..1 inclusive
        public static float value { get { return (Next() & 0x7FFFFFu) / (float)0x7FFFFF; } }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max) return (int)(min + (long)(Next() % (uint)((long)max - min)));
            return (int)(min - (long)(Next() % (uint)((long)min - max)));
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    Vector2 v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = insideUnitSphere;
                    float sqr = v.sqrMagnitude;
                    if (sqr > 1e-4f) return v / (float)Math.Sqrt(sqr);
                }
            }
        }
    }
}

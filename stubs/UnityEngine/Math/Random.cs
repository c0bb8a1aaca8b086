// Stand-in for Unity's Random (engine not available here): xorshift128 with a fixed default seed, so runs repeat.
namespace UnityEngine
{
    public static class Random
    {
        private static uint s_x, s_y, s_z, s_w;

        static Random()
        {
            InitState(12345);
        }

        public static void InitState(int seed)
        {
            s_x = (uint)seed;
            s_y = s_x * 1812433253u + 1u;
            s_z = s_y * 1812433253u + 1u;
            s_w = s_z * 1812433253u + 1u;
        }

        private static uint Next()
        {
            uint t = s_x ^ (s_x << 11);
            s_x = s_y; s_y = s_z; s_z = s_w;
            s_w = s_w ^ (s_w >> 19) ^ t ^ (t >> 8);
            return s_w;
        }

        // In [0, 1], both ends included.
        public static float value { get { return (Next() & 0x7FFFFFu) / (float)0x7FFFFF; } }

        // Both ends included.
        public static float Range(float min, float max) { return min + (max - min) * value; }

        // max excluded; min == max gives min; min > max gives a value in (max, min].
        public static int Range(int min, int max)
        {
            if (min == max)
            {
                return min;
            }
            return min < max ? min + (int)(Next() % (uint)(max - min)) : min - (int)(Next() % (uint)(min - max));
        }
    }
}

// Stand-in for the Unity engine (not the real engine): Random, a seedable generator (xorshift128), done for real.
namespace UnityEngine
{
    public static class Random
    {
        static uint s_x, s_y, s_z, s_w;
        static int s_seed;

        static Random() { InitState(System.Environment.TickCount); }

        public static int seed
        {
            get { return s_seed; }
            set { InitState(value); }
        }

        static void InitState(int seed)
        {
            s_seed = seed;
            s_x = (uint)seed;
            s_y = s_x * 1812433253u + 1u;
            s_z = s_y * 1812433253u + 1u;
            s_w = s_z * 1812433253u + 1u;
        }

        static uint Next()
        {
            uint t = s_x ^ (s_x << 11);
            s_x = s_y; s_y = s_z; s_z = s_w;
            s_w = s_w ^ (s_w >> 19) ^ t ^ (t >> 8);
            return s_w;
        }

        // In [0, 1] inclusive.
        public static float value { get { return (Next() & 0x7FFFFF) / (float)0x7FFFFF; } }

        // Float range: [min, max] inclusive.
        public static float Range(float min, float max) { return min + (max - min) * value; }

        // Int range: [min, max) exclusive of max; min when the range is empty.
        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            return min + (int)(Next() % (uint)(max - min));
        }
    }
}

// Stand-in for Unity's UnityEngine.Random: a seedable xorshift128 generator with Unity's range rules
// (int max exclusive, float max inclusive).
namespace UnityEngine
{
    public static class Random
    {
        private static uint s0, s1, s2, s3;

        static Random()
        {
            InitState(System.Environment.TickCount);
        }

        public static void InitState(int seed)
        {
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
        }

        private static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value => (Next() & 0x7FFFFFu) / 8388607f;

        public static float Range(float min, float max) => min + (max - min) * value;

        /// <summary>Max excluded; with min greater than max the result lies in (max, min].</summary>
        public static int Range(int min, int max)
        {
            if (min < max) return (int)(min + (long)(Next() % (uint)((long)max - min)));
            if (min > max) return (int)(min - (long)(Next() % (uint)((long)min - max)));
            return min;
        }
    }
}

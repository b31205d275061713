// Stand-in for the Unity engine (UnityEngine.Random): a seedable xorshift128 generator; Range(int) excludes max, Range(float) and value include it.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private struct State
        {
            private uint s0;
            private uint s1;
            private uint s2;
            private uint s3;

            internal State(uint s0, uint s1, uint s2, uint s3) { this.s0 = s0; this.s1 = s1; this.s2 = s2; this.s3 = s3; }

            internal uint Next()
            {
                uint t = s0 ^ (s0 << 11);
                s0 = s1; s1 = s2; s2 = s3;
                s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
                return s3;
            }
        }

        private static State current = Seeded(Environment.TickCount);

        private static State Seeded(int seed)
        {
            // Same seeding rule as the Mersenne Twister initialisation.
            uint s0 = (uint)seed;
            uint s1 = s0 * 1812433253u + 1u;
            uint s2 = s1 * 1812433253u + 1u;
            uint s3 = s2 * 1812433253u + 1u;
            return new State(s0, s1, s2, s3);
        }

        public static void InitState(int seed) => current = Seeded(seed);

        /// <summary>Between 0 and 1, both included.</summary>
        public static float value => (current.Next() & 0x7FFFFFu) / 8388607f;

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive)
                return (int)(minInclusive + current.Next() % (uint)((long)maxExclusive - minInclusive));
            return (int)(minInclusive - current.Next() % (uint)((long)minInclusive - maxExclusive));
        }
    }
}

using System;

namespace Craftworld.Peldeza.utilities
{
    /// <summary>
    /// Xorshift random numbers: quick, and the same sequence for the same seed.
    /// </summary>
    public class FastRandom
    {
        /// <summary>
        /// Shared generator behind GetQuickFloat, seeded from the tick count until SetQuickSeed
        /// replaces it.
        /// </summary>
        private static FastRandom Quick = new FastRandom();

        private long Seed;

        public FastRandom()
            : this(Environment.TickCount)
        {
        }

        public FastRandom(int in_Seed)
        {
            // Spread the seed's bits (a small seed would give small first numbers); xorshift never leaves 0
            Seed = (long)(((ulong)(uint)in_Seed + 1UL) * 0x9E3779B97F4A7C15UL);
        }

        public long randomLong()
        {
            // The casts make this right shift logical. An arithmetic shift on long would copy the
            // sign bit into the top bits and change the sequence.
            Seed ^= Seed << 21;
            Seed ^= (long)((ulong)Seed >> 35);
            Seed ^= Seed << 4;
            return Seed;
        }

        /// <summary>
        /// Any int, negative ones included.
        /// </summary>
        public int randomInt()
        {
            return (int)randomLong();
        }

        /// <summary>
        /// 0 (inclusive) .. 1 (exclusive).
        /// </summary>
        public double NextDouble()
        {
            // Top 53 bits over 2^53, so every result is an exact double below 1; all bits set
            // gives 1 - 2^-53.
            return (double)((ulong)randomLong() >> 11) / (double)(1UL << 53);
        }

        /// <summary>
        /// A random float between in_Min and in_Max, from a shared generator.
        /// </summary>
        public static float GetQuickFloat(float in_Min, float in_Max)
        {
            return in_Min + (float)Quick.NextDouble() * (in_Max - in_Min);
        }

        /// <summary>
        /// Restarts the shared generator, so what follows repeats for the same seed.
        /// </summary>
        public static void SetQuickSeed(int in_Seed)
        {
            Quick = new FastRandom(in_Seed);
        }
    }
}

// ChunkGeneratorTerrain imports both NORTALOR.MATH and Craftworld.Peldeza.utilities and names FastRandom bare:
// the bare name means this one.
global using FastRandom = NORTALOR.MATH.FastRandom;

namespace NORTALOR.MATH
{
    /// <summary>
    /// Craftworld.Peldeza.utilities.FastRandom's engine name.
    /// </summary>
    public class FastRandom : Craftworld.Peldeza.utilities.FastRandom
    {
        /// <summary>
        /// Both constructors only forward to the base class. This type adds nothing but the name.
        /// </summary>
        public FastRandom()
        {
        }

        public FastRandom(int in_Seed)
            : base(in_Seed)
        {
        }
    }
}

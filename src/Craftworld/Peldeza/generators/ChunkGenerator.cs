using Craftworld.Peldeza.noise;
using Craftworld.Peldeza.world.chunk;

namespace Craftworld.Peldeza.generators
{
    /// <summary>
    /// Base of the chunk generators. Holds the world's six noise functions; GameManager.LoadWorldSummary
    /// re-seeds them from the world's seed (seed .. seed + 5). Until then they use the default seed 1337.
    /// </summary>
    public class ChunkGenerator
    {
        /// <summary>
        /// The six seeds are consecutive, so each noise function differs even though all derive
        /// from one world seed.
        /// </summary>
        public static PerlinNoise _pGen1 = new PerlinNoise(1337);
        public static PerlinNoise _pGen2 = new PerlinNoise(1338);
        public static PerlinNoise _pGen3 = new PerlinNoise(1339);
        public static PerlinNoise _pGen4 = new PerlinNoise(1340);
        public static PerlinNoise _pGen5 = new PerlinNoise(1341);
        public static PerlinNoise _pGen6 = new PerlinNoise(1342);

        /// <summary>
        /// Does nothing here, so a generator that does not override it leaves the chunk's blocks as
        /// they were.
        /// </summary>
        public virtual void generate(Chunk c)
        {
        }
    }
}

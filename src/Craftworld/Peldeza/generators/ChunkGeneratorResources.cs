/*
 * Terrain generator subclass whose generate override is empty, so a chunk passed to it stays
 * unchanged.
 */
using Craftworld.Peldeza.world.chunk;

namespace Craftworld.Peldeza.generators
{
    public class ChunkGeneratorResources : ChunkGeneratorTerrain
    {
        public ChunkGeneratorResources()
            : base()
        {
        }

        public override void generate(Chunk c)
        {
        }
    }
}

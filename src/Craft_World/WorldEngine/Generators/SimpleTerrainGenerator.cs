using Craftworld.Peldeza.generators;

namespace Craft_World.WorldEngine.Generators
{
    /// <summary>
    /// The world's generator (MapGeneratorManager.SimpleGen) under its other name: the terrain of ChunkGeneratorTerrain.
    /// </summary>
    public class SimpleTerrainGenerator : ChunkGeneratorTerrain
    {
    }
}

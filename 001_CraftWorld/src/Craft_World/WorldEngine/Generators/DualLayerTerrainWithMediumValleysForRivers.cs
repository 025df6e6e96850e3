using System;
using Craftworld.Peldeza.generators;

namespace Craft_World.WorldEngine.Generators
{
    /// <summary>
    /// Two layers of terrain: low rolling ground plus mountains where the upper layer rises above it,
    /// cut by medium-wide river valleys that dip below the water level.
    /// </summary>
    public class DualLayerTerrainWithMediumValleysForRivers : SimpleTerrainGenerator
    {
        private const double RiverWidth = 0.06;

        protected override int GetGroundHeight(int worldX, int worldZ)
        {
            double lower = ChunkGenerator._pGen2.fBm(worldX * 0.006, 0.5, worldZ * 0.006, 3, 2.0, 0.7);
            double upper = ChunkGenerator._pGen3.fBm(worldX * 0.012, 0.5, worldZ * 0.012, 4, 2.0, 0.6);
            double height = GroundLevel + lower * 8 + Math.Max(0.0, upper) * 40;

            double river = Math.Abs(ChunkGenerator._pGen4.noise(worldX * 0.004, 0.5, worldZ * 0.004));
            if (river < RiverWidth)
            {
                // valley floor sinks to a few blocks under the water in the river's middle
                double depth = 1.0 - river / RiverWidth;
                height = height * (1.0 - depth) + (WaterLevel - 3) * depth;
            }

            return (int)height;
        }
    }
}

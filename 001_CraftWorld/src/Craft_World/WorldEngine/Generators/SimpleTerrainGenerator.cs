using System;
using Craftworld.Peldeza.generators;
using NortaLor.Source.Types;

namespace Craft_World.WorldEngine.Generators
{
    /// <summary>
    /// Rolling hills from the world's seeded noise: bedrock, rock, dirt, grass on top, sand at the shore,
    /// water up to WaterLevel and a few plants on the grass. Every cell of the region is written.
    /// </summary>
    public class SimpleTerrainGenerator : IRegionGenerator
    {
        public const int GroundLevel = 48;
        public const int HillHeight = 12;
        public const int WaterLevel = 44;
        private const int DirtDepth = 3;

        public void GenerateRegionDirectly(int xWidth, int yHeight, int zLength, RegionPoint RegionPosition, Region in_Region)
        {
            for (int x = 0; x < xWidth; x++)
            {
                for (int z = 0; z < zLength; z++)
                {
                    int worldX = RegionPosition.X + x;
                    int worldZ = RegionPosition.Z + z;
                    int column = x * zLength * yHeight + z * yHeight;
                    int groundHeight = Math.Min(GetGroundHeight(worldX, worldZ), yHeight - 3);

                    for (int y = 0; y < yHeight; y++)
                    {
                        in_Region.BlockData[column + y] = GetBlock(worldX, y, worldZ, groundHeight);
                    }
                }
            }
        }

        protected virtual int GetGroundHeight(int worldX, int worldZ)
        {
            double hills = ChunkGenerator._pGen1.fBm(worldX * 0.01, 0.5, worldZ * 0.01, 3, 2.0, 0.7);
            return GroundLevel + (int)(hills * HillHeight);
        }

        protected virtual BlockType GetBlock(int worldX, int y, int worldZ, int in_GroundHeight)
        {
            bool shore = in_GroundHeight <= WaterLevel + 1;

            if (y == 0)
                return BlockType.BedRock;
            if (y < in_GroundHeight - DirtDepth)
                return BlockType.Rock;
            if (y < in_GroundHeight)
                return shore ? BlockType.Sand : BlockType.Dirt;
            if (y == in_GroundHeight)
                return shore ? BlockType.Sand : BlockType.Grass;
            if (y <= WaterLevel)
                return BlockType.Water;
            if (y == in_GroundHeight + 1 && !shore)
                return GetPlant(worldX, worldZ);
            return BlockType.None;
        }

        /// <summary>
        /// About one grass column in twelve carries a plant (grass tufts, flowers, a mushroom).
        /// </summary>
        protected static BlockType GetPlant(int worldX, int worldZ)
        {
            int hash = (worldX * 73856093) ^ (worldZ * 19349663);
            hash = (hash ^ (hash >> 13)) & 0x7fffffff;

            if (hash % 12 != 0)
                return BlockType.None;

            // plants are the even ids 10 (Grass1) .. 30 (Mushroom)
            return (BlockType)(10 + 2 * ((hash / 12) % 11));
        }
    }
}

namespace Craft_World.WorldEngine.Generators
{
    /// <summary>
    /// A flat grass plain at GroundLevel, no plants.
    /// </summary>
    public class FlatGenerator : SimpleTerrainGenerator
    {
        protected override int GetGroundHeight(int worldX, int worldZ)
        {
            return GroundLevel;
        }

        protected override BlockType GetBlock(int worldX, int y, int worldZ, int in_GroundHeight)
        {
            if (y > in_GroundHeight)
                return BlockType.None;
            return base.GetBlock(worldX, y, worldZ, in_GroundHeight);
        }
    }
}

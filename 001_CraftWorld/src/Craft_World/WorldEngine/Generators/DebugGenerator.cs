namespace Craft_World.WorldEngine.Generators
{
    /// <summary>
    /// A flat floor whose region borders are drawn in brick, to see region seams and streaming.
    /// </summary>
    public class DebugGenerator : FlatGenerator
    {
        protected override BlockType GetBlock(int worldX, int y, int worldZ, int in_GroundHeight)
        {
            if (y == in_GroundHeight && (worldX % Settings.RegionSizeXZ == 0 || worldZ % Settings.RegionSizeXZ == 0))
                return BlockType.Brick;
            return base.GetBlock(worldX, y, worldZ, in_GroundHeight);
        }
    }
}

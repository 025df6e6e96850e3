namespace Craft_World.WorldEngine.Generators
{
    /// <summary>
    /// An ant farm: the hills of SimpleTerrainGenerator, but solid dirt all the way down to the bedrock, to dig tunnels in.
    /// </summary>
    public class AntModeGenerator : SimpleTerrainGenerator
    {
        protected override BlockType GetBlock(int worldX, int y, int worldZ, int in_GroundHeight)
        {
            BlockType block = base.GetBlock(worldX, y, worldZ, in_GroundHeight);
            if (block == BlockType.Rock)
                return BlockType.Dirt;
            return block;
        }
    }
}

namespace Craft_World.WorldEngine.Generators
{
    using NortaLor.Source.Types;

    /// <summary>
    /// Implementations write straight into in_Region, whose size the three dimensions describe.
    /// RegionPosition turns relative XZ loop offsets into absolute ones, so one generator serves
    /// every region.
    /// </summary>
    public interface IRegionGenerator
    {
        /// <summary>
        /// Generates the Blocks of a Region by each blocktype on each individual XZ coordinate directly into the passed region.
        /// Due to this being a multi-use method we cannot directly generate the coordinates based off of relative offsets.
        /// This is why we use a RegionPosition to absolute offset the normal relative offset of XZ iterators.
        /// 
        /// The in_Region is the Region which the blocktypes are generated directly into.
        /// xWidth, yHeight, and zLength define the size of the in_Region in Width * Height * Length.  XYZ
        /// 
        /// </summary>
        void GenerateRegionDirectly(int xWidth, int yHeight, int zLength, RegionPoint RegionPosition, Region in_Region);
    }
}

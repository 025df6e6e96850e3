/*
 * What a region's data is currently being used for; None is last.
 */
namespace Craft_World.WorldEngine
{
    public enum RegionDataUsage : byte
    {
        Loading,

        Saving,

        Generation,
        
        None,
    }

}

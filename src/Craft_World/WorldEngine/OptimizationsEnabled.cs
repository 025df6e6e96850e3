/*
 * Flag set; HighestBlock and the z-named members are separate bits that can be combined.
 */
namespace Craft_World.WorldEngine
{
    [System.Flags]
    internal enum OptimizationsEnabled
    {
        LowestBlock = 0,
        HighestBlock = 1,
        zzzzzz = 2,
        zzzzz = 4,
        zzzz = 8,
        zzz = 16,
        zz = 32,
    }
}

/*
 * Block faces as single bits, one per axis direction, combinable in one byte.
 */
namespace Craft_World.WorldEngine
{
    public enum BlockFaceDirection : byte
    {
        XIncreasing = 1,
        XDecreasing = 2,
        YIncreasing = 4,
        YDecreasing = 8,
        ZIncreasing = 16,
        ZDecreasing = 32,
        MAXIMUM = 33,
    }
}

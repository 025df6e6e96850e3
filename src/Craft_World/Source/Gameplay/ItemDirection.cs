/*
 * Byte compass facings; WO_Torch turns each into a rotation.
 */
namespace Craft_World.Source.Gameplay
{
    public enum ItemDirection : byte
    {
        N = 0,
        S = 1,
        E = 2,
        W = 3,
        INVALID = 4,
    }
}

/*
 * Byte health per material: wood 4, stone 9.
 */
namespace Craft_World.Source.Gameplay
{
    public enum MaterialHealth : byte
    {
        Wood = 4,
        Stone = 9,
    }
}

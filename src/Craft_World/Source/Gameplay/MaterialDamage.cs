/*
 * Byte damage per material; stone deals twice wood's.
 */
namespace Craft_World.Source.Gameplay
{
    public enum MaterialDamage : byte
    {
        Wood = 2,
        Stone = 4,
    }
}

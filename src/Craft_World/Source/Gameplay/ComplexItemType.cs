/*
 * Byte kinds of item representation; zero means unset.
 */
namespace Craft_World.Source.Gameplay
{
    public enum ComplexItemType : byte
    {
        NULL_NON_SET = 0,
        SimpleEnum = 1,
        ComplexObject = 2,
        MAX_TYPES = 3
    }
}

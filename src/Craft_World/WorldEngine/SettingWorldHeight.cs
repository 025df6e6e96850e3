/*
 * World height choices whose values are the height itself, 64 to 256; MAX_HEIGHTS is one above the
 * largest.
 */
namespace Craft_World.WorldEngine
{
    public enum SettingWorldHeight
    {
        Eight = 128,
        SixtyFour = 64,
        NinetySix = 96,
        OneTwentyEight = 128,
        OneSixty = 160,
        OneNinetyTwo = 192,
        TwoTwentyFour = 224,
        TwoFiftySix = 256,
        MAX_HEIGHTS = 257,
    }
}

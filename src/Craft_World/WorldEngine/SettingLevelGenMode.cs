/*
 * World generation styles; MAX_TYPES equals four, the number of modes before it.
 */
namespace Craft_World.WorldEngine
{
    public enum SettingLevelGenMode
    {
        Hills,
        Flat,
        Cliffs,
        Debug,
        MAX_TYPES
    }
}

/*
 * Internal choice between Standard rendering and NoAO.
 */
namespace Craft_World.WorldEngine
{
    internal enum RenderMode
    {
        Standard,
        NoAO
    }
}

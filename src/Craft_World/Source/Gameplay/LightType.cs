/*
 * Light sources by kind, torch or lantern, and facing.
 */
namespace Craft_World.Source.Gameplay
{
    public enum LightType : byte
    {
        TorchN,
        TorchS,
        TorchE,
        TorchW,
        LanternN,
        LanternS,
        LanternE,
        LanternW,
    }
}

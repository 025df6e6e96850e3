using Craft_World.Inventory;
using Craft_World.WorldEngine;

namespace Craft_World.Source.Gameplay
{
    /// <summary>
    /// This class is the controller for the wooden shovel.
    /// </summary>
    public class WO_WoodShovel : WO_Shovel
    {
        public WO_WoodShovel()
        {
        }

        public WO_WoodShovel( long in_ID ) : base( in_ID )
        {
            // starter values
            TypeOfItem = ItemType.WoodShovel;

            MaxDegradationHP = BaseHealth * 4f;
            // Written to the backing field: the DegradationHP setter would ignore this first
            // write, because the field still holds NonDegradingHP.
            internalDegradationHP = MaxDegradationHP;

            BonusDamageMulti = 2f;
            PenaltyDamageMulti = 0.6f;
        }
    }
}

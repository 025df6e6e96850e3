using Craft_World.Inventory;
using Craft_World.WorldEngine;

namespace Craft_World.Source.Gameplay
{
    /// <summary>
    /// This class is the controller for the stone shovel.
    /// </summary>
    public class WO_StoneShovel : WO_Shovel
    {
        public WO_StoneShovel()
        {
        }

        public WO_StoneShovel( long in_ID ) : base( in_ID )
        {
            // starter values
            TypeOfItem = ItemType.StoneShovel;

            // 10 x 9 = 90 HP, starting full. Dig applies 4x on D/S materials and 1.2x elsewhere.
            MaxDegradationHP = BaseHealth * 9f;
            internalDegradationHP = MaxDegradationHP;

            BonusDamageMulti = 4f;
            PenaltyDamageMulti = 1.2f;
        }
    }
}

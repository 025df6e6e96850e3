/*
 * A pick with 10 × 9 = 90 health that starts undamaged and deals 4.0 times damage on its matching
 * material and 1.2 times on others.
 */
using Craft_World.Inventory;
using Microsoft.Xna.Framework;

namespace Craft_World.Source.Gameplay
{
    public class WO_StonePick : WO_Pick
    {
        public WO_StonePick() : base() { }

        public WO_StonePick(long in_ID) : base(in_ID)
        {
            TypeOfItem = Inventory.ItemType.StonePick;
            MaxDegradationHP = (BaseHealth * 9);
            internalDegradationHP = MaxDegradationHP;

            BonusDamageMulti = 4.0f;
            PenaltyDamageMulti = 1.2f;
        }
    }
}

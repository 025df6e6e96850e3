/*
 * Sets up the wooden pick from the ID constructor: item type, durability at four times the base
 * health starting full, and damage multipliers of 2 and 0.6.
 */
using Craft_World.Inventory;
using Microsoft.Xna.Framework;

namespace Craft_World.Source.Gameplay
{
    public class WO_WoodPick : WO_Pick
    {
        public WO_WoodPick() : base() { }

        public WO_WoodPick(long in_ID) : base(in_ID)
        {
            TypeOfItem = Inventory.ItemType.WoodPick;
            MaxDegradationHP = (BaseHealth * 4);
            internalDegradationHP = MaxDegradationHP;

            BonusDamageMulti = 2.0f;
            PenaltyDamageMulti = 0.6f;
        }
    }
}

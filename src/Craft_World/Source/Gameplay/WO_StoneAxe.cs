/*
 * Stone tier of the axe: sets its item type, a degradation pool of nine times BaseHealth starting
 * full, and damage multipliers.
 */
using Craft_World.Inventory;
using Craft_World.WorldEngine;

namespace Craft_World.Source.Gameplay
{
	public class WO_StoneAxe : WO_Axe
	{
		public WO_StoneAxe() { }

        public WO_StoneAxe(long in_ID)
            : base(in_ID)
		{
			this.TypeOfItem = ItemType.StoneAxe;
			this.MaxDegradationHP = this.BaseHealth * 9;
			this.internalDegradationHP = this.MaxDegradationHP;

			this.BonusDamageMulti = 4;
			this.PenaltyDamageMulti = 1.2f;
		}
	}
}

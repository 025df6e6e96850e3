/*
 * Base for digging tools. Each primary or secondary action on a pick that is not broken digs the
 * block the player looks at and wears the tool down. Subclasses set the item type, health and
 * damage multipliers. Only the remaining wear value is saved.
 */
using System;
using Craft_World.WorldEngine;
using LanraVan;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using Craft_World.Inventory;
using static Craft_World.Network.LightingManager;
using Craft_World.Network;
using NORTALOR.MATH;

namespace Craft_World.Source.Gameplay
{
    public class WO_Pick : WorldObjectBase
    {
        /// <summary>
        /// Health unit that subclasses multiply to set MaxDegradationHP.
        /// </summary>
        protected float BaseHealth = 10;

        public WO_Pick() : base() { }

        public WO_Pick(long in_ID) : base(in_ID)
        {
            ComplexType = ComplexItemType.ComplexObject;
            // Subclass constructors run after this one and replace TypeOfItem with their own type.
            TypeOfItem = ItemType.ERROR;
            TypeOfBlock = BlockType.None;
        }

        public override void LoadContent()
        {
            if (HasBeenLoaded == true) { return; }
            HasBeenLoaded = true;
        }

        public override void Render(Region in_Region)
        {
            throw new NotImplementedException();
        }

        public override void PrimaryAction(GameTime in_GameTime)
        {
            // A broken pick does nothing on either action.
            if (GetIsBroken == true) { return; }

            Dig(in_GameTime);
        }

        public override void SecondaryAction(GameTime in_GameTime)
        {
            if (GetIsBroken == true) { return; }

            Dig(in_GameTime);
        }

        private void Dig(GameTime in_GameTime)
        {
            BlockType TempLookAt = Player.GET.BlockAtLook();

            if (TempLookAt == BlockType.None) { return; }

            // Blocks of material R take DiggingDamage times BonusDamageMulti, and all others take
            // DiggingDamage times PenaltyDamageMulti. For a stone pick that is 4.0 or 1.2 times.
            if (CraftingManager.ConvertItemToMaterial(TempLookAt) == MaterialType.R)
            {
                Player.GET.DigBlock(DiggingDamage * BonusDamageMulti, in_GameTime);
            }
            else
            {
                Player.GET.DigBlock(DiggingDamage * PenaltyDamageMulti, in_GameTime);
            }

            if (TempLookAt != BlockType.None)
            {
                // Wear per dig is BaseDegradationPerUse scaled by the block's tool damage factor.
                DegradationHP -= BaseDegradationPerUse * BlockHelper.MaterialToToolDamageFactor(TempLookAt);
            }
        }

        public override void Poke()
        {
            throw new NotImplementedException("Action not implemented.");
        }

        public override void AddToWorld(Point3D in_InPos)
        {
            throw new NotImplementedException();
        }

        public override void RemoveFromWorld(Point3D in_InPos)
        {
            LightingManager.LM_PipeLine.AddRegionToAsyncProcessViaBlockPosition(in_InPos);
        }

        protected override void SaveItem(StreamWriter sw)
        {
            // Only the remaining health is written. Type and multipliers come back from the
            // subclass constructor.
            MyExtensions.WriteLine(internalDegradationHP, sw);
        }

        protected override void LoadItem(StreamReader sr)
        {
            internalDegradationHP = MyExtensions.Read(DegradationHP, sr);
            HasLoadedFromFile = true;
        }
    }
}

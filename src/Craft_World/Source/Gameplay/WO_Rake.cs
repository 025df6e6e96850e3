/*
 * A rake tool whose primary and secondary actions both dig the block the player is looking at. It
 * digs only dirt, grass, gravel and sand, and each such dig wears the tool down. WO_WoodRake
 * supplies the real item type, durability and damage multipliers. Saving and loading store only
 * the current degradation value.
 */
using System;
using System.IO;
using NORTALOR;
using NORTALOR.MATH;
using NORTALOR.CONTROLLERS;
using NORTALOR.RENDERING_3D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Craft_World.WorldEngine;
using Craft_World.Inventory;
using Craft_World.Network;

namespace Craft_World.Source.Gameplay
{
    public class WO_Rake : WorldObjectBase
    {
        /// <summary>
        /// Base durability that subclasses multiply to get their maximum.
        /// </summary>
        protected float BaseHealth = 10.0f;

        public WO_Rake()
        {

        }
        public WO_Rake( long in_ID )
            : base( in_ID )
        {
            // The base rake sets no real item type; subclasses set TypeOfItem.
            ComplexType = ComplexItemType.ComplexObject;
            TypeOfItem = ItemType.ERROR ;
            TypeOfBlock = BlockType.None;
        }


        public override void LoadContent()
        {
            if ( HasBeenLoaded == true )
            {
                return;
            }

            HasBeenLoaded = true;

        }



        public override void Render( Region in_Region )
        {
            throw new NotImplementedException();
        }


        public override void PrimaryAction( GameTime in_GameTime )
        {
            // A broken rake ignores the action.
            if ( GetIsBroken == true )
            {
                return;
            }

            Dig( in_GameTime );
        }

        public override void SecondaryAction( GameTime in_GameTime )
        {
            if ( GetIsBroken == true )
            {
                return;
            }

            Dig( in_GameTime );
        }

        void Dig( GameTime in_GameTime )
        {
            BlockType blockLook = LanraVan.Player.GET.BlockAtLook();
            if ( blockLook == BlockType.None )
            {
                return;
            }

            switch ( blockLook )
            {
                case BlockType.Dirt:
                case BlockType.Grass:
                case BlockType.Gravel:
                case BlockType.Sand:
                    // Damage is passed as a negative amount and scaled by BonusDamageMulti. Other
                    // block types fall through the switch without digging or wear.
                    LanraVan.Player.GET.DigBlock( -DiggingDamage * BonusDamageMulti, in_GameTime );
                    // The rake wears only on a dig it performs.
                    DegradationHP -= BaseDegradationPerUse;
                    break;
            }

        }

        public override void Poke()
        {
            throw new NotImplementedException( "Action not implemented." );
        }

        public override void AddToWorld( Point3D in_InPos )
        {
            throw new NotImplementedException();
        }

        public override void RemoveFromWorld( Point3D in_InPos )
        {
            // Removing the rake queues a lighting update for the region that holds the given block
            // position.
            LightingManager.LM_PipeLine.AddRegionToAsyncProcessViaBlockPosition( in_InPos );
        }

        protected override void SaveItem( StreamWriter sw )
        {
            // Writes the one value that LoadItem reads back, so the two must stay in step.
            internalDegradationHP.WriteLine( sw );
        }

        protected override void LoadItem( StreamReader sr )
        {
            internalDegradationHP = DegradationHP.Read( sr );

            HasLoadedFromFile = true;
        }
    }


    public class WO_WoodRake : WO_Rake
    {
        public WO_WoodRake()
        {

        }
        public WO_WoodRake( long in_ID )
            : base( in_ID )
        {
            TypeOfItem = ItemType.WoodRake;

            // The wood rake gets 10 × 4 = 40 durability and starts at full.
            MaxDegradationHP = BaseHealth * 4.0f;

            internalDegradationHP = MaxDegradationHP;

            // BonusDamageMulti 2.0 doubles the dig damage applied in Dig; PenaltyDamageMulti is
            // not read by the shown rake code.
            BonusDamageMulti = 2.0f;
            PenaltyDamageMulti = 0.6f;
        }
    }
}

#region File Description
//-----------------------------------------------------------------------------
// WO_Shovel.cs
//
//-----------------------------------------------------------------------------
#endregion

#region Using Directives
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using com.mtiks.winmobile;

using Craft_World.WorldEngine;
using Craft_World.Inventory;
using NORTALOR.RENDERING_2D;
using static Craft_World.Network.LightingManager;
#endregion

namespace Craft_World.Source.Gameplay
{
    /// <summary>
    /// This class is the controller for the shovel tool.
    /// </summary>
    public class WO_Shovel : WorldObjectBase
    {
        // starter values
        protected float BaseHealth = 10f;

        /// <summary>
        /// Unlike the ID constructor, this one sets none of the type fields.
        /// </summary>
        public WO_Shovel()
        {
        }

        /// <summary>
        /// Marks the shovel as a complex object with ItemType.ERROR and no block type.
        /// </summary>
        public WO_Shovel( long in_ID ) : base( in_ID )
        {
            this.ComplexType = ComplexItemType.ComplexObject;
            this.TypeOfItem = ItemType.ERROR;
            this.TypeOfBlock = BlockType.None;
        }

        #region Implementation

        /// <summary>
        /// HasBeenLoaded makes repeat calls return at once; the shovel loads no content of its own.
        /// </summary>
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

        /// <summary>
        /// A broken shovel ignores both actions; otherwise each one digs.
        /// </summary>
        public override void PrimaryAction( GameTime in_GameTime )
        {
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

        private void Dig( GameTime in_GameTime )
        {
            // A None result means nothing is being looked at, so no damage or wear is applied.
            BlockType lookedAt = LanraVan.Player.GET.BlockAtLook();

            if (lookedAt == BlockType.None)
            {
                return;
            }

            // Blocks of material D or S get BonusDamageMulti; every other material gets
            // PenaltyDamageMulti.
            if (CraftingManager.ConvertItemToMaterial( lookedAt ) == Inventory.MaterialType.D ||
                CraftingManager.ConvertItemToMaterial( lookedAt ) == Inventory.MaterialType.S)
            {
                LanraVan.Player.GET.DigBlock( DiggingDamage * BonusDamageMulti, in_GameTime );
            }
            else
            {
                LanraVan.Player.GET.DigBlock( DiggingDamage * PenaltyDamageMulti, in_GameTime );
            }

            if ( lookedAt != BlockType.None )
            {
                // Durability loss is BaseDegradationPerUse scaled by the looked-at block's tool
                // damage factor.
                DegradationHP -= BaseDegradationPerUse * BlockHelper.MaterialToToolDamageFactor(lookedAt);
            }
        }


        /// <summary>
        /// This can be used as a debug function.
        /// </summary>
        public override void Poke()
        {
            throw new NotImplementedException( "Action not implemented." );
        }

        public override void AddToWorld( NORTALOR.MATH.Point3D in_InPos )
        {
            throw new NotImplementedException();
        }

        public override void RemoveFromWorld( NORTALOR.MATH.Point3D in_InPos )
        {
            // Queues the region that holds in_InPos on LM_PipeLine for asynchronous processing.
            LM_PipeLine.AddRegionToAsyncProcessViaBlockPosition( in_InPos );
        }

        protected override void SaveItem( StreamWriter sw )
        {
            // Writes the degradation HP as the only saved line; LoadItem has to read it back the
            // same way.
            this.internalDegradationHP.WriteLine( sw );
        }

        protected override void LoadItem( StreamReader sr )
        {
            // Restores the HP from the reader, then flags the item as loaded from file.
            this.internalDegradationHP = this.DegradationHP.Read( sr );

            HasLoadedFromFile = true;
        }

        #endregion
    }
}

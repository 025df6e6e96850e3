#region File Description
//-----------------------------------------------------------------------------
// WO_WoodAxe.cs
//
//-----------------------------------------------------------------------------
#endregion

#region Using Directives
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
    /// This class is the controller for the wooden axe.
    /// </summary>
    public class WO_WoodAxe : WO_Axe
    {
        /// <summary>
        /// Leaves the item type and stats that the ID constructor sets untouched.
        /// </summary>
        public WO_WoodAxe()
        {
        }

        /// <summary>
        /// Runs after WO_Axe(in_ID) and replaces its ERROR type with WoodAxe.
        /// </summary>
        public WO_WoodAxe( long in_ID ) : base( in_ID )
        {
            // starter values
            TypeOfItem = ItemType.WoodAxe;

            // Durability is four times BaseHealth (10 × 4 = 40), and current HP starts full.
            MaxDegradationHP = BaseHealth * 4f;
            internalDegradationHP = MaxDegradationHP;

            // Wood is hit at double damage and every other material at 0.6 times damage.
            BonusDamageMulti = 2f;
            PenaltyDamageMulti = 0.6f;
        }
    }
}

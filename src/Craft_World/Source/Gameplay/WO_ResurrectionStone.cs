/*
 * Defines a placeable world object of the resurrection stone type that draws nothing itself and is
 * tied to the player's spawn state. Every constructor runs the same setup, which cuts digging
 * damage to a fifth and fixes the item and block types. The positioned constructor also builds a
 * one-unit bounding box and posts an event with the location. The primary action places a block of
 * this type from the held stack, the secondary action digs, and removal from the world resets the
 * player's spawn. Saving writes only the position, and loading rebuilds the bounding box from it.
 */
using System.Collections.Generic;
using LanraVan;
using Craft_World.WorldEngine;
using NORTALOR.RENDERING_2D;
using Craft_World.Inventory;
using Microsoft.Xna.Framework;
using NORTALOR.CONTENT;
using System.Windows;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using NORTALOR.MATH;
using NORTALOR.CONTROLLERS;

namespace Craft_World.Source.Gameplay
{
    public class WO_ResurrectionStone : WorldObjectBase
    {
        public WO_ResurrectionStone() : base() { SetupResurrectionStone(); }
        public WO_ResurrectionStone(long in_ID) : base(in_ID) { SetupResurrectionStone(); }
        public WO_ResurrectionStone(Vector3 in_Pos, ItemDirection in_Direction)
            : base(in_Pos, ItemType.ResurrectionStone, in_Direction)
        {
            SetupResurrectionStone();
            Bounds = new BoundingBox(in_Pos, in_Pos + Vector3.One);
            com.mtiks.winmobile.mtiks.Instance.postEventAttributes("Has placed a " + TypeOfBlock, new Dictionary<string, string> { { "Location :", in_Pos.ToString() } });
        }

        void SetupResurrectionStone()
        {
            // Scales whatever damage the base constructor set, so a base value of 1.0 becomes 0.2,
            // which SecondaryAction later passes to DigBlock.
            DiggingDamage *= 0.2f;
            ComplexType = ComplexItemType.ComplexObject;
            TypeOfItem = ItemType.ResurrectionStone;
            TypeOfBlock = BlockType.ResurrectionStone;
        }

        public override void LoadContent()
        {
            if (HasBeenLoaded) return;

            HasBeenLoaded = true;
        }
        public override void Render(Craft_World.WorldEngine.Region in_Region)
        { }
        public override void PrimaryAction(Microsoft.Xna.Framework.GameTime in_GameTime)
        {
            // Nothing is placed on a frame where the left button is reported as held.
            if (g_Controller.GET.IsButtonHeld(MouseButton.Left))
                return;
           
            if(EquipmentManager.GET.HeldItemStack != null)  
                if(Player.GET.PlaceBlock(TypeOfBlock))
                {
                    // One item is spent, and the held object cleared, only when PlaceBlock reports
                    // success.
                    EquipmentManager.GET.HeldItemStack.DestroyStackItems(1);
                    EquipmentManager.GET.SetHeldObjectInstance = null;
                }
        }
        public override void SecondaryAction( GameTime in_GameTime) 
        {
            Player.GET.DigBlock(DiggingDamage, in_GameTime);
        }
        public override void Poke() { }
        public override void AddToWorld(Point3D in_InPos) { }
        public override void RemoveFromWorld(Point3D in_InPos)
        {
            // Removing the stone clears the placed flag and puts the spawn point back to the
            // player's default.
            Player.GET.HasPlacedResurrectionStone = false;
            Player.GET.SpawnPosition = Player.GET.GetDefaultSpawnPosition;
        }
        protected override void SaveItem(StreamWriter sw) { System.MyExtensions.WriteLine(Position, sw); }
        protected override void LoadItem(StreamReader sr)
        {
            Position = System.MyExtensions.Read(Vector3.Zero, sr);
            // The bounding box is not saved, so it is rebuilt as a unit cube at the loaded
            // position, the same shape the positioned constructor makes.
            Bounds = new BoundingBox(Position, Position + Vector3.One);
        }
    }
}

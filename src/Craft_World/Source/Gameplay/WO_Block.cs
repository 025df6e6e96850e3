/*
 * Acts as the held object for a stack of blocks. The primary action places the held stack's block
 * type through the player and uses up one block for each successful placement. The secondary
 * action digs. The object draws nothing, saves nothing and takes no world actions.
 */
using System.IO;
using LanraVan;
using Craft_World.Inventory;
using Craft_World.WorldEngine;
using Microsoft.Xna.Framework;
using NORTALOR.MATH;

namespace Craft_World.Source.Gameplay
{
    /// <summary>
    /// The held object for a stack of blocks: places the held block type.
    /// </summary>
    public class WO_Block : WorldObjectBase
    {
        public WO_Block() : base() { SetupBlock(); }

        public WO_Block(long in_ID) : base(in_ID) { SetupBlock(); }

        void SetupBlock()
        {
            ComplexType = ComplexItemType.SimpleEnum;
            TypeOfItem = ItemType.Block;
            // The block placed comes from the held stack, not from this object, so the object
            // itself carries no block type.
            TypeOfBlock = BlockType.None;
        }

        public override void LoadContent()
        {
            if (HasBeenLoaded) return;

            HasBeenLoaded = true;
        }

        public override void Render(Region in_Region) { }

        public override void PrimaryAction(GameTime in_GameTime)
        {
            InventoryStack HeldStack = EquipmentManager.GET.HeldItemStack;
            // Nothing happens without a held stack that holds a real block type.
            if (HeldStack == null || HeldStack.IsStackEmpty() || HeldStack.MyBlockType == BlockType.None)
                return;

            // A block is consumed only when the placement succeeds.
            if (Player.GET.PlaceBlock(HeldStack.MyBlockType))
            {
                HeldStack.DestroyStackItems(1);
                // Once the last block is used, the held object is cleared, so the empty stack
                // stops acting as a block.
                if (HeldStack.IsStackEmpty())
                    EquipmentManager.GET.SetHeldObjectInstance = null;
            }
        }

        public override void SecondaryAction(GameTime in_GameTime)
        {
            Player.GET.DigBlock(DiggingDamage, in_GameTime);
        }

        public override void Poke() { }
        public override void AddToWorld(Point3D in_InPos) { }
        public override void RemoveFromWorld(Point3D in_InPos) { }
        protected override void SaveItem(StreamWriter sw) { }
        protected override void LoadItem(StreamReader sr) { }
    }
}

/*
 * Turns a chest into a workbench whose Items grid doubles as the crafting grid. Building it moves
 * the chest's slots up, adds a result button from CraftingManager and hooks the menu's left-button
 * release to recompute the result. Poking it records it as CraftingManager's recent workbench
 * before the chest opens.
 */
using Craft_World.Inventory;
using Craft_World.WorldEngine;
using DorteRen.Buttons;
using Microsoft.Xna.Framework;

namespace Craft_World.Source.Gameplay
{
    /// <summary>
    /// A placed workbench: a chest whose 3x3 grid crafts, with a result button; poking it opens the grid.
    /// </summary>
    public class WO_WorkBench : WO_Chest
    {
        private MenuButton WorkBenchResultButton;

        /// <summary>
        /// This returns the chest's Items array itself, so crafting reads and changes the chest's
        /// real stacks.
        /// </summary>
        public InventoryStack[,] WorkBenchCraftingStacks
        {
            get { return Items; }
        }

        public WO_WorkBench()
            : base()
        {
            BuildWorkBench();
        }

        public WO_WorkBench(Vector3 in_Pos, ItemDirection in_Direction)
            : base(in_Pos, in_Direction)
        {
            BuildWorkBench();
        }

        private void BuildWorkBench()
        {
            TypeOfBlock = BlockType.WorkBench;
            TypeOfItem = ItemType.WorkBench;
            ChestMenu.Title = "Workbench";

            // The chest's slots sit 20 lower; the crafting grid sits higher, above its result button
            foreach (MenuButton Slot in ChestMenu.ButtonArray)
            {
                Slot.Position += new Vector2(0, -45);
                Slot.ResetDestRect();
            }

            // The result button is sized from the grid's two dimensions.
            CraftingManager.GET.SetupResultButton(out WorkBenchResultButton, ChestMenu, Items, Items.GetLength(0), Items.GetLength(1));
            ChestMenu.ButtonList.Add(WorkBenchResultButton);
            // The result is recomputed after each left-button release on the chest menu.
            ChestMenu.OnMouseLeftRelease += CheckWorkBenchCrafting;
        }

        /// <summary>
        /// Fills the crafting result stack from this workbench's grid.
        /// </summary>
        private void CheckWorkBenchCrafting()
        {
            // Releases that arrive while the menu is closed are ignored.
            if (!ChestMenu.GetIsOpen)
                return;

            ItemType CraftingResultItem;
            BlockType CraftingResultBlock;
            int CraftingResultQuantity;

            // The recent workbench is recorded before CheckCraft runs.
            CraftingManager.GET.RecentWorkBench = this;
            CraftingManager.GET.CheckCraft(out CraftingResultItem, out CraftingResultBlock, Items, out CraftingResultQuantity,
                Items.GetLength(0), Items.GetLength(1), CraftingAreas.Workbench);
            // The result stack is cleared and then filled from CheckCraft's output. A reported
            // block type of None means the result is an item, and any other block type means the
            // result is that block.
            CraftingManager.GET.ResultStack.EmptyThisStack();
            if (CraftingResultBlock == BlockType.None)
                CraftingManager.GET.ResultStack.SetStack(CraftingResultItem, CraftingResultQuantity);
            else
                CraftingManager.GET.ResultStack.SetStack(CraftingResultBlock, CraftingResultQuantity);
        }

        public override void Poke()
        {
            // The workbench is recorded before the base Poke opens the chest.
            CraftingManager.GET.RecentWorkBench = this;
            base.Poke();
        }
    }
}

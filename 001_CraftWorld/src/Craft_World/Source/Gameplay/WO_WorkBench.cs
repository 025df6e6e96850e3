using System.IO;
using Craft_World.Inventory;
using Craft_World.WorldEngine;
using DorteRen;
using DorteRen.Buttons;
using DorteRen.Windows;
using Microsoft.Xna.Framework;
using NORTALOR.MATH;
using MyExtensions = System.MyExtensions;

namespace Craft_World.Source.Gameplay
{
    /// <summary>
    /// A placed workbench, poking it opens its 3x3 crafting window.
    /// </summary>
    public class WO_WorkBench : WorldObjectBase
    {
        private const int WorkBenchSpaceX = 3;
        private const int WorkBenchSpaceY = 3;

        public InventoryStack[,] WorkBenchCraftingStacks;
        public MenuWindow WorkBenchMenu;
        private MenuButton WorkBenchResultButton;

        public WO_WorkBench()
            : base()
        {
            BuildWorkBench();
        }

        public WO_WorkBench(Vector3 in_Pos, ItemDirection in_Direction)
            : base(in_Pos, ItemType.WorkBench, in_Direction)
        {
            BuildWorkBench();
        }

        private void BuildWorkBench()
        {
            ComplexType = ComplexItemType.ComplexObject;
            TypeOfBlock = BlockType.WorkBench;
            TypeOfItem = ItemType.WorkBench;

            WorkBenchCraftingStacks = new InventoryStack[WorkBenchSpaceX, WorkBenchSpaceY];
            WorkBenchMenu = new MenuWindow("Workbench", MenuManager.GET.LeftSideWindowPosition, MenuManager.GET.LeftWindowSize, WorkBenchSpaceX, WorkBenchSpaceY, WindowFocusType.MODAL);
            WorkBenchMenu.AttatchRendering(MenuRenderer.GET.RenderWindowStoneBackground, null, RenderingLayer.BELOW_PARENT);
            WorkBenchMenu.AttatchRendering(MenuRenderer.GET.RenderWindowStoneForeground, null, RenderingLayer.PARENT);

            Craft_World.Inventory.Inventory.GET.SetupInventoryWindow(WorkBenchMenu, WorkBenchCraftingStacks, WorkBenchSpaceX, WorkBenchSpaceY);

            CraftingManager.GET.SetupResultButton(out WorkBenchResultButton, WorkBenchMenu, WorkBenchCraftingStacks, WorkBenchSpaceX, WorkBenchSpaceY);
            WorkBenchMenu.ButtonList.Add(WorkBenchResultButton);
            WorkBenchMenu.OnMouseLeftRelease += CheckWorkBenchCrafting;
        }

        /// <summary>
        /// Fills the crafting result stack from this workbench's grid.
        /// </summary>
        private void CheckWorkBenchCrafting()
        {
            if (!WorkBenchMenu.GetIsOpen)
                return;

            ItemType CraftingResultItem;
            BlockType CraftingResultBlock;
            int CraftingResultQuantity;

            CraftingManager.GET.RecentWorkBench = this;
            CraftingManager.GET.CheckCraft(out CraftingResultItem, out CraftingResultBlock, WorkBenchCraftingStacks, out CraftingResultQuantity,
                WorkBenchSpaceX, WorkBenchSpaceY, CraftingAreas.Workbench);
            CraftingManager.GET.ResultStack.EmptyThisStack();
            if (CraftingResultBlock == BlockType.None)
                CraftingManager.GET.ResultStack.SetStack(CraftingResultItem, CraftingResultQuantity);
            else
                CraftingManager.GET.ResultStack.SetStack(CraftingResultBlock, CraftingResultQuantity);
        }

        public override void LoadContent()
        {
            if (HasBeenLoaded == true) { return; }
            HasBeenLoaded = true;
        }

        public override void Render(Region in_Region)
        {
            return;
        }

        public override void PrimaryAction(GameTime in_GameTime)
        {
            return;
        }

        public override void SecondaryAction(GameTime in_GameTime)
        {
            return;
        }

        public override void Poke()
        {
            CraftingManager.GET.RecentWorkBench = this;
            WorkBenchMenu.OpenControl();
            Craft_World.Inventory.Inventory.GET.InventoryWindow.OpenControl();
        }

        public override void AddToWorld(Point3D in_InPos)
        {
            return;
        }

        public override void RemoveFromWorld(Point3D in_InPos)
        {
            MenuManager.GET.GameWindows.Remove(WorkBenchMenu);

            for (int X = 0; X < WorkBenchSpaceX; X++)
            {
                for (int Y = 0; Y < WorkBenchSpaceY; Y++)
                {
                    if (WorkBenchCraftingStacks[X, Y].IsStackEmpty() == false)
                    {
                        if (WorkBenchCraftingStacks[X, Y].BlockOrItem == SyleMex.WorldEngine.BLOCKORITEM.Block)
                        {
                            SyleMex.WorldEngine.DroppedBlockOrItemManager.GET.AddDroppedBlockOrItem
                                (WorkBenchCraftingStacks[X, Y].MyBlockType, in_InPos.ToVector3(), 1, false, WorkBenchCraftingStacks[X, Y].StackQuantity);
                        }
                        else
                        {
                            SyleMex.WorldEngine.DroppedBlockOrItemManager.GET.AddDroppedBlockOrItem
                                (WorkBenchCraftingStacks[X, Y].MyItemType, in_InPos.ToVector3(), 1, false, WorkBenchCraftingStacks[X, Y].StackQuantity);
                        }
                    }
                }
            }
        }

        protected override void SaveItem(StreamWriter sw)
        {
            sw.WriteLine(Craft_World.Inventory.Inventory.SaveFileVersion);
            MyExtensions.WriteLine(Position, sw);

            for (int X = 0; X < WorkBenchSpaceX; X++)
            {
                for (int Y = 0; Y < WorkBenchSpaceY; Y++)
                {
                    WorkBenchCraftingStacks[X, Y].Save(sw);
                }
            }
        }

        protected override void LoadItem(StreamReader sr)
        {
            byte LoadedFileVersion = byte.Parse(sr.ReadLine());

            Position = MyExtensions.Read(Vector3.Zero, sr);

            for (int X = 0; X < WorkBenchSpaceX; X++)
            {
                for (int Y = 0; Y < WorkBenchSpaceY; Y++)
                {
                    WorkBenchCraftingStacks[X, Y].Load(sr);
                }
            }
            HasLoadedFromFile = true;
        }
    }
}

/*
 * A chest placed in the world that holds a 3 by 3 grid of inventory stacks and shows them in its
 * own modal menu window. Both constructors run BuildChest, which creates the grid and the window
 * and links them through the shared inventory. Poke opens that window beside the player's
 * inventory. SaveItem and LoadItem write and read a version line, the position and the nine stacks
 * in one fixed order. Removing the chest from the world drops every non-empty stack at its block.
 */
using System.Collections.Generic;
using Craft_World.WorldEngine;
using Craft_World.Inventory;
using DorteRen.Windows;
using Microsoft.Xna.Framework;
using DorteRen;
using com.mtiks.winmobile;
using System.IO;
using NORTALOR.MATH;
using MyExtensions = System.MyExtensions;

namespace Craft_World.Source.Gameplay
{
    public class WO_Chest : WorldObjectBase
    {
        /// <summary>
        /// Grid width and height. The loops below, the menu's button array and the save format all
        /// use them, so the file holds 3 × 3 = 9 stacks.
        /// </summary>
        private const int ChestSpaceX = 3;
        private const int ChestSpaceY = 3;

        /// <summary>
        /// Indexed [X, Y]. SetupInventoryWindow binds it to ChestMenu's buttons, and SaveItem and
        /// LoadItem persist it.
        /// </summary>
        public InventoryStack[,] Items;
        public MenuWindow ChestMenu;

        public WO_Chest()
            : base()
        {
            BuildChest();
        }

        public WO_Chest(Vector3 in_Pos, ItemDirection in_Direction)
            : base(in_Pos, ItemType.Chest, in_Direction)
        {
            BuildChest();

            // Only this placing constructor records an analytics event. Its name is built from the
            // block type and its only attribute is the placement position.
            Dictionary<string, string> SendFlurryParams = new Dictionary<string, string>();
            SendFlurryParams.Add("Location :", in_Pos.ToString());
            mtiks.Instance.postEventAttributes("Has placed a " + TypeOfBlock, SendFlurryParams);
        }

        private void BuildChest()
        {
            ComplexType = ComplexItemType.ComplexObject;
            TypeOfBlock = BlockType.Chest;
            TypeOfItem = ItemType.Chest;
            // One-block box from the current position. LoadItem builds it again once the saved
            // position is read.
            Bounds = new BoundingBox(Position, Position + Vector3.One);

            Items = new InventoryStack[ChestSpaceX, ChestSpaceY];
            ChestMenu = new MenuWindow("Chest", MenuManager.GET.LeftSideWindowPosition, MenuManager.GET.LeftWindowSize, ChestSpaceX, ChestSpaceY, WindowFocusType.Modal);
            ChestMenu.AttachRendering(MenuRenderer.GET.RenderWindowStoneBackground, null, RenderingLayer.Background);
            ChestMenu.AttachRendering(MenuRenderer.GET.RenderWindowStoneForeground, null, RenderingLayer.Middleground);

            // Links the window's buttons to Items so the shared inventory code can show and move
            // these stacks. Both must exist first, so this comes after they are created.
            Craft_World.Inventory.Inventory.GET.SetupInventoryWindow(ChestMenu, Items, ChestSpaceX, ChestSpaceY);

            for (int X = 0; X < ChestSpaceX; X++)
            {
                for (int Y = 0; Y < ChestSpaceY; Y++)
                {
                    // Moves every slot button 20 pixels down in the window. ResetDestRect then
                    // recomputes its drawing rectangle from the new Position.
                    ChestMenu.ButtonArray[X, Y].Position += new Vector2(0, 20);
                    ChestMenu.ButtonArray[X, Y].ResetDestRect();
                }
            }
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
            // Opens the chest window and the player's inventory window together, so stacks can be
            // moved between them.
            ChestMenu.OpenControl();
            Craft_World.Inventory.Inventory.GET.InventoryWindow.OpenControl();
        }

        public override void AddToWorld(Point3D in_InPos)
        {
            return;
        }

        public override void RemoveFromWorld(Point3D in_InPos)
        {
            // Takes the chest window out of the menu manager's window list before the contents are
            // dropped.
            MenuManager.GET.GameWindows.Remove(ChestMenu);

            for (int X = 0; X < ChestSpaceX; X++)
            {
                for (int Y = 0; Y < ChestSpaceY; Y++)
                {
                    if (Items[X, Y].IsStackEmpty() == false)
                    {
                        // A stack holds either a block or an item, so the matching type field is
                        // passed. The whole StackQuantity goes into one drop at the removed
                        // block's position.
                        if (Items[X, Y].BlockOrItem == SyleMex.WorldEngine.BLOCKORITEM.Block)
                        {
                            SyleMex.WorldEngine.DroppedBlockOrItemManager.GET.AddDroppedBlockOrItem
                                (Items[X, Y].MyBlockType, in_InPos.ToVector3(), 1, false, Items[X, Y].StackQuantity);
                        }
                        else
                        {
                            SyleMex.WorldEngine.DroppedBlockOrItemManager.GET.AddDroppedBlockOrItem
                                (Items[X, Y].MyItemType, in_InPos.ToVector3(), 1, false, Items[X, Y].StackQuantity);
                        }
                    }
                }
            }
        }

        protected override void SaveItem(StreamWriter sw)
        {
            // Format: version line, position, then the nine stacks with X as the outer loop,
            // giving (0,0), (0,1), (0,2), (1,0) and so on. LoadItem must read them in this same
            // order.
            sw.WriteLine(Craft_World.Inventory.Inventory.SaveFileVersion);
            MyExtensions.WriteLine(Position, sw);

            for (int X = 0; X < ChestSpaceX; X++)
            {
                for (int Y = 0; Y < ChestSpaceY; Y++)
                {
                    Items[X, Y].Save(sw);
                }
            }
        }

        protected override void LoadItem(StreamReader sr)
        {
            // Consumes the version line that SaveItem writes first. byte.Parse throws if the line
            // is missing or is not a number from 0 to 255.
            byte LoadedFileVersion = byte.Parse(sr.ReadLine());

            Position = MyExtensions.Read(Vector3.Zero, sr);
            Bounds = new BoundingBox(Position, Position + Vector3.One);

            for (int X = 0; X < ChestSpaceX; X++)
            {
                for (int Y = 0; Y < ChestSpaceY; Y++)
                {
                    Items[X, Y].Load(sr);
                }
            }

            for (int X = 0; X < ChestSpaceX; X++)
            {
                for (int Y = 0; Y < ChestSpaceY; Y++)
                {
                    if (Items[X, Y].IsStackEmpty() == false)
                    {
                        // Second pass: a world object is rebuilt from each stored stack so its
                        // saved wear can be read back. Stacks with no matching object keep their
                        // state as loaded.
                        WorldObjectBase TempItem = EquipmentManager.ConvertStackToObject(Items[X, Y]);

                        if (TempItem != null)
                        {
                            TempItem.LoadFromFile();
                            // Wear is stored on the stack as a fraction of full health. For
                            // example, 45 of a stone pick's 90 gives 0.5.
                            Items[X, Y].SetDegradation = TempItem.DegradationHP / TempItem.MaxDegradationHP;
                        }
                    }
                }
            }
        }
    }
}

/*
 * Loads crafting templates from text files named after each item and block type, and runs a
 * two-by-two personal crafting window whose result slot shows what the grid currently makes. On a
 * mouse release the grid is read into a material grid, trimmed to its filled rows and columns by
 * BuildPlayerTemplate, and matched against the loaded templates in CompareCreationToTemplate; the
 * first match fills ResultStack. Clicking the result slot moves the result onto the mouse and
 * calls DestroyCraftingMaterials on the grid. Releasing merges the mouse stack back and copies
 * BackupOfDestroyedStacks into the grid through RestoreCraftingMaterials.
 * LastSuccessfulCraftingTemplate, BackupOfDestroyedStacks and BackupStackArea are shared by these
 * steps. LoadContent must run before anything else, because it allocates the grid, the result
 * stack and the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using static Craft_World.WorldEngine.Settings;

using NORTALOR;
using NORTALOR.CONTROLLERS;
using NORTALOR.MANAGERS;
using NORTALOR.RENDERING_2D;

using Microsoft.Xna.Framework.Input;
using System.Collections.Concurrent;
using Craft_World.Source.Gameplay;
using Craft_World.Source;

using NORTALOR.GENERAL;
using Craft_World.WorldEngine;
using Microsoft.Xna.Framework.GamerServices;

using System.IO.IsolatedStorage;
using Craft_World.Inventory;
using DorteRen;
using DorteRen.Windows;
using DorteRen.Buttons;
using NORTALOR.CONTENT;

namespace Craft_World.Inventory
{
    public partial class CraftingManager
    {
        /// <summary>
        /// The personal grid is two by two; these sizes shape the stack array, the window's button
        /// grid and the area passed to CheckCraft.
        /// </summary>
        public const int PlayerCraftingSpaceX = 2;
        public const int PlayerCraftingSpaceY = 2;

        /// <summary>
        /// Single shared instance, created when the type is first used and reached by other code
        /// through GET.
        /// </summary>
        public static CraftingManager GET = new CraftingManager();
        public List<CraftingTemplate> CraftingTemplates;

        /// <summary>
        /// Set by CheckCraft only when a template matches, and never cleared there when a later
        /// check finds nothing; RestoreCraftingMaterials and AcceptCraftedStack read it, and
        /// restore does nothing while it is still null.
        /// </summary>
        public CraftingTemplate LastSuccessfulCraftingTemplate;
        private MenuButton PlayerCraftResultButton;
        public InventoryStack[,] PlayerCraftingStacks;
        public MenuWindow PlayerCraftingWindow;

        /// <summary>
        /// Holds the result quantity at the moment the result slot is clicked, and is set back to
        /// zero by RestoreCraftingMaterials.
        /// </summary>
        public int QuantTaken = 0;

        //For handling crafting setup

        public InventoryStack ResultStack;

        //Supply Crafting Area
        public InventoryStack[,] BackupOfDestroyedStacks; //This is for fumbled crafting repair
        /// <summary>
        /// Sets the loop bounds in AcceptCraftedStack and RestoreCraftingMaterials, so
        /// BackupOfDestroyedStacks and the grid being restored must be at least this large.
        /// </summary>
        public Point BackupStackArea;
        /// <summary>
        /// Used by RestoreCraftingMaterials when the last matched template needs a workbench, so it
        /// must be set before a workbench restore.
        /// </summary>
        public WO_WorkBench RecentWorkBench;


        public CraftingManager()
        {
        }

        /// <summary>
        /// Allocates the grid and result stacks, loads every template and builds the window, and
        /// must come before any other call on this class.
        /// </summary>
        public void LoadContent()
        {
            //General Setup
            PlayerCraftingStacks = new InventoryStack[PlayerCraftingSpaceX, PlayerCraftingSpaceY];

            // Every cell gets its own stack, so none is null; CountCraftingQuantity and CheckCraft
            // index every cell without a null check.
            for (int i = 0; i < PlayerCraftingSpaceX; i++)
            for (int j = 0; j < PlayerCraftingSpaceY; j++)
                PlayerCraftingStacks[i, j] = new InventoryStack();

            ResultStack = new InventoryStack();

            //Parse All items and blocks from templates
            var allItems = EnumHelper.GetValuesXbox360<ItemType>();
            // The list is rebuilt from scratch, so calling LoadContent again replaces any
            // templates loaded before.
            CraftingTemplates = new List<CraftingTemplate>();
            foreach (ItemType value in allItems)
            {
                // Any exception from the template constructor is swallowed, so an enum value that
                // has no usable template file is skipped. For example, ItemType.Stick would be
                // read as Stick.txt from the Items folder.
                try
                {
                    string fileName = value + ".txt";
                    CraftingTemplates.Add(new CraftingTemplate(fileName, "CraftingTemplates\\Items\\"));
                }
                catch (Exception)
                {

                }
            }


            // Block templates are added after the item templates, and CheckCraft takes the first
            // match, so an item template wins when both fit the same grid.
            var allBlocks = EnumHelper.GetValuesXbox360<BlockType>();
            foreach (BlockType value in allBlocks)
            {
                try
                {
                    string fileName = value + ".txt";
                    CraftingTemplates.Add(new CraftingTemplate(fileName, "CraftingTemplates\\Blocks\\"));
                }
                catch (Exception)
                {

                }
            }

            // PlayerCraftResultButton is created inside BuildPlayerCraftingWindow, so it can only
            // be added to the window's button list after that call.
            BuildPlayerCraftingWindow();
            PlayerCraftingWindow.ButtonList.Add(PlayerCraftResultButton);
        }

        public void HandleInput()
        {
        }

        public void Update(GameTime in_GameTime)
        {
        }

        public void Render(GameTime in_GameTime)
        {
        }
        #region Setup

        /// <summary>
        /// Creates the closed crafting window, lets Inventory bind its buttons to
        /// PlayerCraftingStacks, registers the release handlers, creates the result button and
        /// moves the grid buttons up.
        /// </summary>
        private void BuildPlayerCraftingWindow()
        {
            //Start Up window for controlling crafting of items on and off screen
            PlayerCraftingWindow = new MenuWindow("Craft", MenuManager.GET.LeftSideWindowPosition,
                MenuManager.GET.LeftWindowSize,
                PlayerCraftingSpaceX, PlayerCraftingSpaceY, WindowFocusType.Both);
            PlayerCraftingWindow.AttachRendering(MenuRenderer.GET.RenderWindowStoneBackground, null,
                RenderingLayer.Background);
            PlayerCraftingWindow.AttachRendering(MenuRenderer.GET.RenderWindowStoneForeground, null,
                RenderingLayer.Foreground);

            // The window starts closed, and CheckPersonalCrafting returns at once while it stays
            // closed.
            PlayerCraftingWindow.SetIsOpen = false;

            Inventory.GET.SetupInventoryWindow(PlayerCraftingWindow, PlayerCraftingStacks, PlayerCraftingSpaceX,
                PlayerCraftingSpaceY);

            //Setup conditional input

            OnDoIfInput checkCraftingOnRelease = () =>
            {
                // A release that lands on no button of any window returns the backed-up materials
                // to the grid before the recipe is checked again.
                if (!MenuManager.GET.IsMouseWithinAnyButtonOnAnyWindow())
                {
                    RestoreCraftingMaterials();
                }
                CheckPersonalCrafting();
            };
            // The controller fires this on a left release only while the crafting window is open,
            // wherever the mouse is.
            g_Controller.GET.AddInputEvent(
                () => g_Controller.GET.IsButtonReleased(MouseButton.Left) && PlayerCraftingWindow.GetIsOpen, checkCraftingOnRelease);
            // CheckPersonalCrafting rebuilds ResultStack from scratch, so running it from this
            // handler and from the global one above leaves the same result.
            PlayerCraftingWindow.OnMouseLeftRelease += CheckPersonalCrafting;

            //Set both buttons up
            SetupResultButton(out PlayerCraftResultButton, PlayerCraftingWindow, PlayerCraftingStacks,
                PlayerCraftingSpaceX, PlayerCraftingSpaceY);

            // Indexes ButtonArray[i, j] with i running up to PlayerCraftingSpaceY; this reaches
            // every cell because the grid is square. Each button moves up 20 units scaled to the
            // screen, and ResetDestRect recomputes its rectangle from the new position.
            for (int j = 0; j < PlayerCraftingSpaceX; j++)
            for (int i = 0; i < PlayerCraftingSpaceY; i++)
            {
                PlayerCraftingWindow.ButtonArray[i, j].Position += new Vector2(0f, -20f) *
                                                                   MenuEntryBase.GetScreenScaleVS800by480();
                PlayerCraftingWindow.ButtonArray[i, j].ResetDestRect();
            }
        }

        public void SetupResultButton(out MenuButton in_ResultButton, MenuWindow in_ParentWindow,
            InventoryStack[,] in_CraftingStacks, int in_AreaX, int in_AreaY)
        {
            // X comes from the parent window's position, while Y is replaced on the next line.
            var pos = in_ParentWindow.Position; //For this we need to use the craftinginventory position information
            // Y is the window height plus a tenth of a button height plus 10; a window 300 high
            // with 80-high buttons gives 300 + 8 + 10 = 318.
            pos.Y = in_ParentWindow.Size.Y + MenuManager.ButtonSize.Y * 0.1f + 10f;
            //10f as constant to make it higher up the window for these tasks

            in_ResultButton = new MenuButton(pos, MenuManager.ButtonSize);
            // Does nothing while the mouse already holds items or the result is empty. Otherwise
            // it records the quantity, moves up to MaxStackSize items onto the mouse, makes
            // ResultStack the origin for a later release, and calls DestroyCraftingMaterials on
            // the grid.
            OnClick onMouseLeftClick = () =>
            {
                //Early out!
                if (!Inventory.GET.MouseInventoryStack.IsStackEmpty())
                    return;
                if (ResultStack.IsStackEmpty())
                    return;

                QuantTaken = ResultStack.StackQuantity;
                //Take Item/s from result stack
                Inventory.GET.MouseInventoryStack.AddToStack(ref ResultStack, InventoryStack.MaxStackSize);
                Inventory.GET.OriginInventoryStack = ResultStack;
                DestroyCraftingMaterials(in_CraftingStacks, in_AreaX, in_AreaY);
            };

            // Merges whatever the mouse holds back into OriginInventoryStack, which the click
            // handler set to ResultStack, then restores the backed-up grid and checks the recipe
            // again.
            OnClick onReleaseLeft = () =>
            {
                if (Inventory.GET.MouseInventoryStack.IsStackEmpty())
                    return;
                Inventory.GET.OriginInventoryStack.MergeStacks(ref Inventory.GET.MouseInventoryStack);
                RestoreCraftingMaterials();
                CheckPersonalCrafting();
            };

            //Setup Visual aspects
            in_ResultButton.AttachRendering(ResultStack.RenderButtonBackplate, RenderingLayer.Background);
            // The result button draws straight from ResultStack, so any change to that stack shows
            // without touching the button.
            in_ResultButton.AttachRendering(ResultStack.RenderInventoryButton, RenderingLayer.Middleground);
            in_ResultButton.AttachRendering(ResultStack.RenderStackQuant, RenderingLayer.Foreground);
            in_ResultButton.OnMouseLeftClick = onMouseLeftClick;
            in_ResultButton.OnMouseLeftRelease += onReleaseLeft;
        }

        /// <summary>
        /// Divides the accepted item count by the template's yield to get the number of crafts,
        /// then removes that many items from each backed-up stack. With a yield of 4, accepting 8
        /// removes 2 from each, and integer division makes 6 remove 1.
        /// LastSuccessfulCraftingTemplate must be set and its Yield must not be zero.
        /// </summary>
        public void AcceptCraftedStack(int in_AcceptedQuantity)
        {
            in_AcceptedQuantity /= LastSuccessfulCraftingTemplate.Yield;

            //Destroy Recorded items
            for (int i = 0; i < BackupStackArea.X; i++)
            for (int j = 0; j < BackupStackArea.Y; j++)
                if (BackupOfDestroyedStacks[i, j] != null)
                    BackupOfDestroyedStacks[i, j].DestroyStackItems(in_AcceptedQuantity);
        }

        /// <summary>
        /// Puts the backed-up materials back into the grid that the last matched template needs:
        /// the personal grid, or RecentWorkBench's grid for a workbench. Each backup cell is
        /// emptied once copied, so a second call changes nothing.
        /// </summary>
        public void RestoreCraftingMaterials()
        {
            if (LastSuccessfulCraftingTemplate == null)
            {
                return;
            }
            InventoryStack[,] stacks = null;
            switch (LastSuccessfulCraftingTemplate.RequiredArea)
            {
                case CraftingAreas.Personal:
                    stacks = PlayerCraftingStacks;
                    break;
                case CraftingAreas.Workbench:
                    stacks = RecentWorkBench.WorkBenchCraftingStacks;
                    break;
                default:
                    // Any area other than Personal or Workbench throws.
                    throw new Exception("Unknown crafting area. Please update code to support\n");

            }
            for (int y = 0; y < BackupStackArea.Y; y++)
                for (int x = 0; x < BackupStackArea.X; x++)
                {
                    if (BackupOfDestroyedStacks[x, y] != null && !BackupOfDestroyedStacks[x, y].IsStackEmpty())
                    {
                        // The grid cell is emptied first so the backup replaces its contents
                        // instead of adding to them.
                        stacks[x, y].EmptyThisStack();
                        stacks[x, y].AddToStack(BackupOfDestroyedStacks[x, y]);
                        BackupOfDestroyedStacks[x, y].EmptyThisStack();
                    }
                }

            QuantTaken = 0;
        }

        /// <summary>
        /// Returns the smallest quantity among non-empty cells, capped at MaxStackSize, which is
        /// how many times the recipe can run. Cells of 5, 3, empty and 7 give 3, and an all-empty
        /// grid gives MaxStackSize.
        /// </summary>
        public int CountCraftingQuantity(InventoryStack[,] in_CraftingStacks, int in_AreaX, int in_AreaY)
        {
            int ret = InventoryStack.MaxStackSize;
            for (int j = 0; j < in_AreaY; j++)
            for (int i = 0; i < in_AreaX; i++)
                if (in_CraftingStacks[i, j].MyItemType != ItemType.Empty &&
                    in_CraftingStacks[i, j].StackQuantity < ret)
                    ret = in_CraftingStacks[i, j].StackQuantity;
            return ret;
        }

        /// <summary>
        /// Recomputes ResultStack from the personal grid; while the window is closed the result is
        /// left as it was.
        /// </summary>
        public void CheckPersonalCrafting()
        {
            if (!PlayerCraftingWindow.GetIsOpen)
            {
                return;
            }
            ItemType craftingResultItem;
            BlockType craftingResultBlock;
            int craftingResultQuantity;

            CheckCraft(out craftingResultItem, out craftingResultBlock, PlayerCraftingStacks, out craftingResultQuantity,
                PlayerCraftingSpaceX, PlayerCraftingSpaceY, CraftingAreas.Personal);
            ResultStack.EmptyThisStack();
            // When nothing matched, CheckCraft returns ItemType.Empty, BlockType.None and 0, so
            // this branch sets an Empty stack of 0.
            if (craftingResultBlock == BlockType.None)
            {
                ResultStack.SetStack(craftingResultItem, craftingResultQuantity);
            }
            else
                ResultStack.SetStack(craftingResultBlock, craftingResultQuantity);
        }

        /// <summary>
        /// Reads each cell as a material, taking the block type for block items and the item type
        /// otherwise. It trims the grid and tries the templates in list order, and the first match
        /// sets LastSuccessfulCraftingTemplate and the outputs.
        /// </summary>
        public void CheckCraft(out ItemType in_CraftType, out BlockType in_BlockType,
            InventoryStack[,] in_InventoryStacks, out int in_Quantity, int in_AreaX, int in_AreaY,
            CraftingAreas in_AreaType)
        {
            MaterialType[,] creationAttempt = new MaterialType[in_AreaX, in_AreaY];
            for (int j = 0; j < in_AreaY; j++)
            for (int i = 0; i < in_AreaX; i++)
                if (in_InventoryStacks[i, j].MyItemType == ItemType.Block)
                {
                    creationAttempt[i, j] = ConvertItemToMaterial(in_InventoryStacks[i, j].MyBlockType);
                }
                else
                    creationAttempt[i, j] = ConvertItemToMaterial(in_InventoryStacks[i, j].MyItemType);

            var construct = BuildPlayerTemplate(creationAttempt, in_AreaX, in_AreaY, in_AreaType);
            // A grid with no material trims to a size of zero, so it skips the template search.
            if (construct.Size == Point.Zero)
            {
                in_Quantity = 0;
                in_CraftType = ItemType.Empty;
                in_BlockType = BlockType.None;
                return;
            }
            for (int i = 0; i < CraftingTemplates.Count; i++)
            {
                ItemType resultItem;
                BlockType resultBlock;

                CompareCreationToTemplate(construct, CraftingTemplates[i], out resultItem, out resultBlock);
                if (resultItem != ItemType.Empty)
                {
                    LastSuccessfulCraftingTemplate = CraftingTemplates[i];
                    // Quantity is the smallest stack times the template's yield; stacks of 3 and 5
                    // with a yield of 4 give 12.
                    in_Quantity = CountCraftingQuantity(in_InventoryStacks, in_AreaX, in_AreaY);
                    in_Quantity *= CraftingTemplates[i].Yield;
                    in_CraftType = resultItem;
                    in_BlockType = resultBlock;
                    return;
                }
            }

            in_Quantity = 0;
            in_CraftType = ItemType.Empty;
            in_BlockType = BlockType.None;
        }
        /// <summary>
        /// Trims the grid to its filled rows and columns. It first finds the furthest filled column
        /// and row, then counts the wholly empty leading rows and columns. With only cell [1,1]
        /// filled in a 2x2 grid, the size is 2x2 and the borders are 1 and 1, giving a 1x1 template
        /// holding that material. With no filled cell, the size becomes 1x1 and the borders 1 and
        /// 1, so the result has size zero.
        /// </summary>
        public CraftingTemplate BuildPlayerTemplate(MaterialType[,] in_Materials, int in_AreaX, int in_AreaY, CraftingAreas in_Area)
        {
            Point constructSize = Point.Zero;
            for (int j = 0; j < in_AreaY; j++)
            for (int i = 0; i < in_AreaX; i++)
                if (in_Materials[i, j] != MaterialType.X)
                {
                    if (i > constructSize.X)
                        constructSize.X = i;
                    if (j > constructSize.Y)
                        constructSize.Y = j;
                }

            constructSize.X = constructSize.X + 1;
            constructSize.Y = constructSize.Y + 1;


            Point borderSize = Point.Zero;
            //Work out fake gap
            bool foundMaterial = false;
            // The row scan stops at the first row holding a material; each empty row before it
            // adds one to the top border.
            for (int j = 0; j < constructSize.Y && !foundMaterial; j++)
            {
                for (int i = 0; i < constructSize.X; i++)
                    if (in_Materials[i, j] != MaterialType.X)
                    {
                        foundMaterial = true;
                        break;
                    }
                if (!foundMaterial)
                    borderSize.Y = borderSize.Y + 1;
            }
            foundMaterial = false;
            // The same scan over columns gives the left border.
            for (int i = 0; i < constructSize.X && !foundMaterial; i++)
            {
                for (int j = 0; j < constructSize.Y; j++)
                    if (in_Materials[i, j] != MaterialType.X)
                    {
                        foundMaterial = true;
                        break;
                    }
                if (!foundMaterial)
                    borderSize.X = borderSize.X + 1;
            }

            //Now Work out Template

            Point templateSize = new Point(constructSize.X - borderSize.X, constructSize.Y - borderSize.Y);
            MaterialType[,] templateMaterials = new MaterialType[templateSize.X, templateSize.Y];
            for (int j = borderSize.Y; j < constructSize.Y; j++)
                for (int i = borderSize.X; i < constructSize.X; i++)
                {
                    templateMaterials[i - borderSize.X, j - borderSize.Y] = in_Materials[i, j];
                }

            constructSize.X = constructSize.X - borderSize.X;
            constructSize.Y = constructSize.Y - borderSize.Y;
            return new CraftingTemplate(templateMaterials, constructSize, in_Area);
        }

        /// <summary>
        /// The area test rejects only a workbench creation against a template that needs neither a
        /// workbench nor the personal grid; a personal creation is not filtered by area here.
        /// </summary>
        public void CompareCreationToTemplate(CraftingTemplate in_Creation, CraftingTemplate in_Template,
            out ItemType in_ResultItem, out BlockType in_ResultBlock)
        {
            //Make sure the crafting area is correct!
            if (in_Creation.RequiredArea != in_Template.RequiredArea &&
                in_Template.RequiredArea != CraftingAreas.Personal &&
                in_Creation.RequiredArea == CraftingAreas.Workbench)
            {
                in_ResultItem = ItemType.Empty;
                in_ResultBlock = BlockType.None;
                return;
            }


            //Construct cannot be bigger than the template...
            if (in_Creation.Size.X > in_Template.Size.X || in_Creation.Size.Y > in_Template.Size.Y)
            {
                in_ResultItem = ItemType.Empty;
                in_ResultBlock = BlockType.None;
                return;
            }

            //Early out for perfect size match :D

            if (in_Creation.Size == in_Template.Size && AreInventoryArraysIdentical(in_Creation.Size.X, in_Creation.Size.Y,
                    in_Creation.MaterialTemplate, in_Template.MaterialTemplate))
            {
                in_ResultItem = in_Template.ResultItem;
                in_ResultBlock = in_Template.ResultBlock;
                return;
            }

            Point startingOffset = Point.Zero;
            for (int j = 0; j < in_Creation.Size.Y; j++)
            for (int i = 0; i < in_Creation.Size.X; i++)
            {
                //Reduce number of loops if outside the template area

                Point maxDistance = new Point(in_Creation.Size.X - i, in_Creation.Size.Y - j);

                // The creation is already no larger than the template, so at offset (0,0)
                // maxDistance equals the creation size. Any creation smaller than the template in
                // either direction therefore returns no match on the first pass; a 1x2 creation
                // against a 2x2 template gives maxDistance (1,2) and fails here.
                if (maxDistance.X < in_Template.Size.X || maxDistance.Y < in_Template.Size.Y)
                {
                    in_ResultItem = ItemType.Empty;
                    in_ResultBlock = BlockType.None;
                    return;
                }
                else
                {
                    // Only reached when the sizes are equal, so the template is compared again at
                    // offset (0,0); at any later offset maxDistance is too small and the method
                    // returns.
                    startingOffset = new Point(i, j);
                    bool matches = true;
                    for (int y = 0; y < in_Template.Size.Y && matches; y++)
                    for (int x = 0; x < in_Template.Size.X; x++)
                    {
                        Point position = new Point(x + startingOffset.X, y + startingOffset.Y);
                        if (in_Template.MaterialTemplate[x, y] != in_Creation.MaterialTemplate[position.X, position.Y])
                        {
                            matches = false;
                            break;
                        }
                    }
                    if (matches)
                    {
                        in_ResultItem = in_Template.ResultItem;
                        in_ResultBlock = in_Template.ResultBlock;
                        return;
                    }
                }
            }


            in_ResultItem = ItemType.Empty;
            in_ResultBlock = BlockType.None;
        }

        /// <summary>
        /// Compares only the first in_AreaX by in_AreaY cells, so both arrays must be at least that
        /// large.
        /// </summary>
        public bool AreInventoryArraysIdentical(int in_AreaX, int in_AreaY, MaterialType[,] in_One,
            MaterialType[,] in_Two)
        {
            for (int i = 0; i < in_AreaX; i++)
            for (int j = 0; j < in_AreaY; j++)
                if (in_One[i, j] != in_Two[i, j])
                    return false;
            return true;
        }

        /// <summary>
        /// Several blocks share one material, so Rock and Ore, Iron and Gold, and Dirt and Grass
        /// can stand in for each other in a recipe. None becomes X, which the trimming treats as an
        /// empty cell.
        /// </summary>
        public static MaterialType ConvertItemToMaterial(BlockType in_Type)
        {
            switch (in_Type)
            {
                case BlockType.None:
                    return MaterialType.X;
                case BlockType.Rock:
                case BlockType.Ore:
                    return MaterialType.R;
                case BlockType.Iron:
                case BlockType.Gold:
                    return MaterialType.M;
                case BlockType.Coal:
                    return MaterialType.C;
                case BlockType.Wood:
                    return MaterialType.W;
                case BlockType.Glass:
                    return MaterialType.G;
                case BlockType.Sand:
                    return MaterialType.S;
                case BlockType.Dirt:
                case BlockType.Grass:
                    return MaterialType.D;
                case BlockType.Leaves:
                    return MaterialType.L;
            }
            // Any block type not listed is logged to the console and becomes U.
            Console.WriteLine("\nUnknown block of " + in_Type + " type being crafted with.");
            return MaterialType.U;
        }

        /// <summary>
        /// ItemType.Empty becomes X, like an empty cell; any item not listed is logged and becomes
        /// U.
        /// </summary>
        public static MaterialType ConvertItemToMaterial(ItemType in_Type)
        {
            switch (in_Type)
            {
                case ItemType.Empty:
                    return MaterialType.X;
                case ItemType.Plank:
                    return MaterialType.T;
                case ItemType.Stick:
                    return MaterialType.I;
                case ItemType.Paper:
                    return MaterialType.P;
            }
            Console.WriteLine("\nUnknown block of " + in_Type + " type being crafted with.");
            return MaterialType.U;
        }

        #endregion

        /// <summary>
        /// Drops the templates, the grid and the window, and takes the window out of MenuManager's
        /// list; LoadContent must run again before the manager is used.
        /// </summary>
        public void UnloadContent()
        {
            if (CraftingTemplates != null)
                CraftingTemplates.Clear();
            CraftingTemplates = null;

            RecentWorkBench = null;

            PlayerCraftingStacks = null;
            MenuManager.GET.GameWindows.Remove(PlayerCraftingWindow);
            PlayerCraftingWindow = null;
            PlayerCraftResultButton = null;
            LastSuccessfulCraftingTemplate = null;

            // Forces a full garbage collection once the references are released.
            GC.Collect();
        }
    }
}

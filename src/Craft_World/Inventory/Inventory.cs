/*
 * Holds the player's backpack grid, a belt row and the stack carried by the mouse cursor, and
 * wires them to two menu windows. LoadContent has to run first: it creates every stack and builds
 * both windows, whose button callbacks move items between the clicked slot, the mouse stack and
 * the slot a drag began in (OriginInventoryStack). When that origin is the crafting result stack,
 * extra CraftingManager calls settle the take. Update picks the held belt slot from shoulder
 * buttons, the scroll wheel and number keys, and Render draws the carried stack at the cursor.
 * Save and load methods write a version line and then each stack in a fixed order, and the Add
 * methods place single blocks or items into matching or empty slots.
 */
using System;
using System.IO;
using Craft_World.BookSystem;
using Craft_World.Cameras;
using Craft_World.Source.Gameplay;
using Craft_World.WorldEngine;
using static Craft_World.WorldEngine.Settings;
using NORTALOR.CONTROLLERS;
using NORTALOR.MATH;
using NORTALOR.RENDERING_2D;
using SyleMex.WorldEngine;
using NortaLor.Source;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using DorteRen;
using DorteRen.Windows;
namespace Craft_World.Inventory
{
    public class Inventory
    {
        /// <summary>
        /// The backpack grid is InventoryAreaX columns by InventoryAreaY rows; these bounds size
        /// PlayerInventory, the backpack button grid and the save and load loops, so all of them
        /// change together.
        /// </summary>
        public const int InventoryAreaX = 4;
        public const int InventoryAreaY = 4;
        /// <summary>
        /// Shared instance built during type initialization; its constructor reseeds the static
        /// Rand.
        /// </summary>
        public static Inventory GET = new Inventory();

        /// <summary>
        /// Indexed [x, y]; null until LoadContent and again after UnloadContent, so every method
        /// that touches it assumes LoadContent has run.
        /// </summary>
        public InventoryStack[,] PlayerInventory;
        /// <summary>
        /// Read when LoadContent allocates PlayerBelt and when the belt window is built; the number
        /// keys in Update address columns 0 to 5 directly, so it must stay at least 6.
        /// </summary>
        public int InventoryBeltSize = 6;
        /// <summary>
        /// Only column 0 exists; the second dimension lets SetupInventoryWindow treat the belt like
        /// any other grid.
        /// </summary>
        public InventoryStack[,] PlayerBelt;
        /// <summary>
        /// Stack carried by the cursor: dragging a slot swaps its contents in here, and releases
        /// place, merge or drop it.
        /// </summary>
        public InventoryStack MouseInventoryStack;
        /// <summary>
        /// The carried stack is drawn as a square of MouseRenderSize pixels whose top-left corner
        /// sits MouseRenderSizeH pixels up and left of the cursor.
        /// </summary>
        private int MouseRenderSize = 160;
        private int MouseRenderSizeH = 70;        
        public MenuWindow InventoryWindow;
        public MenuWindow BeltWindow;
        /// <summary>
        /// Selected belt column; kept in 0..InventoryBeltSize-1 by CycleHeldItemInInventory, set
        /// directly by the number keys, and saved after the belt stacks.
        /// </summary>
        private int HeldIndex = 0;
        /// <summary>
        /// Slot stack the current drag started from. Leftovers on the mouse merge back into it, and
        /// a reference match with CraftingManager.GET.ResultStack marks the drag as a take from
        /// crafted output. The release handlers reset it to null once the carried stack is settled.
        /// </summary>
        public InventoryStack OriginInventoryStack = null;

        /// <summary>
        /// Written as the first line of each inventory and belt save; the loaders parse it with
        /// byte.Parse, so it must stay within 0 to 255.
        /// </summary>
        public static int SaveFileVersion = 1;
        /// <summary>
        /// Static and reseeded by every constructor call, so all instances share one sequence.
        /// </summary>
        public static FastRandom Rand;
        /// <summary>
        /// Multiplier that turns NextDouble's [0, 1) value into a non-negative long in GetNewID.
        /// </summary>
        const long MaxLongMin1 = 99999999999999999L;

        public Inventory()
        {
            // The seed is only the millisecond part of the current time of day, a value from 0 to
            // 999.
            Rand = new FastRandom(DateTime.Now.TimeOfDay.Milliseconds);
        }

        /// <summary>
        /// Must run before Update, Render, saving, loading or the Add methods, all of which index
        /// these arrays. The arrays are filled before the windows are built because the builders
        /// attach each slot's stack object to its button by reference.
        /// </summary>
        public void LoadContent()
        {
            MouseInventoryStack = new InventoryStack();
            PlayerInventory = new InventoryStack[InventoryAreaX, InventoryAreaY];
            PlayerBelt = new InventoryStack[InventoryBeltSize, 1];
            for (int x = 0; x < InventoryAreaX; x++)
            {
                for (int y = 0; y < InventoryAreaY; y++)
                {
                    PlayerInventory[x, y] = new InventoryStack();

                }
            }
            for (int x = 0; x < InventoryBeltSize; x++)
            {

                PlayerBelt[x, 0] = new InventoryStack();

            }

            BuildInventoryMenu();
            BuildBeltMenu();
        }
        /// <summary>
        /// Places a passive window centred horizontally, with its position half a button height
        /// above the bottom screen edge, and keeps it open. Belt slots get the same drag and drop
        /// handlers as the backpack, plus a release handler that selects the slot.
        /// </summary>
        private void BuildBeltMenu()
        {          
            Vector2 WindowPosition = new Vector2(NORTALOR.RENDERING_2D.g_Camera2D.ScreenWidthDiv2, g_Camera2D.ScreenHeight - MenuManager.ButtonSize.Y / 2);
            BeltWindow = new MenuWindow("", WindowPosition, InventoryBeltSize, 1, WindowFocusType.Passive);                                           
            BeltWindow.SetIsOpen = true;
            SetupInventoryWindow(BeltWindow, PlayerBelt, InventoryBeltSize, 1);
            for (int i = 0; i < InventoryBeltSize; i++)
            {
                // Copy of the loop variable so each handler captures its own column; capturing i
                // would leave every handler reading InventoryBeltSize after the loop and indexing
                // out of range.
                int currentIndex = i;
                // Uses += so this runs after the OnLeftRelease handler that SetupInventoryWindow
                // assigned: a release first settles the mouse stack, then makes this slot the held
                // stack.
                BeltWindow.ButtonArray[i, 0].OnMouseLeftRelease += () =>
                    {
                        PlayerBelt[currentIndex, 0].SetAsHeldStack();
                    };
                // These belt renderers are attached in addition to the three that
                // SetupInventoryWindow already attached to the same button.
                BeltWindow.ButtonArray[i, 0].AttachRendering(PlayerBelt[currentIndex, 0].RenderButtonBackplate, RenderingLayer.Background);
                BeltWindow.ButtonArray[i, 0].AttachRendering(PlayerBelt[currentIndex, 0].RenderBeltButton, RenderingLayer.Middleground);
                BeltWindow.ButtonArray[i, 0].AttachRendering(PlayerBelt[currentIndex, 0].RenderStackQuant, RenderingLayer.Foreground);
            }

        }
        private void BuildInventoryMenu()
        {
            InventoryWindow = new MenuWindow("Backpack", MenuManager.GET.RightSideWindowPosition, MenuManager.GET.RightWindowSize, InventoryAreaX, InventoryAreaY, WindowFocusType.TakeMouse);
            InventoryWindow.AttachRendering(MenuRenderer.GET.RenderWindowStoneBackground, null, RenderingLayer.Background);
            InventoryWindow.AttachRendering(MenuRenderer.GET.RenderWindowStoneForeground, null, RenderingLayer.Foreground);

            g_Controller.GET.AddInputEvent(() => { return g_Controller.GET.IsKeyDown(Keys.I)
                                                                                && (PeldezaGame.GameDebug == null
                                                                                  || PeldezaGame.GameDebug.DebugCommandUI.Focused == false); }, () =>
                    {
                        InventoryWindow.ToggleOpenOrClosed();
                        // The personal crafting window takes the backpack's new open state rather
                        // than toggling on its own, so the two stay in step.
                        CraftingManager.GET.PlayerCraftingWindow.SetIsOpen = InventoryWindow.GetIsOpen;
                    });
            SetupInventoryWindow(InventoryWindow, PlayerInventory, InventoryAreaX, InventoryAreaY);

            for (int x = 0; x < InventoryAreaX; x++)
            {
                for (int y = 0; y < InventoryAreaY; y++)
                {
                    // The offset is applied after SetupInventoryWindow; ResetDestRect rebuilds the
                    // button rectangle from the moved Position so the new place takes effect.
                    InventoryWindow.ButtonArray[x, y].Position += new Vector2(0, 20);
                    InventoryWindow.ButtonArray[x, y].ResetDestRect();
                }
            }

        }

        /// <summary>
        /// Wires every slot of a button grid to the matching stack in in_Inventory. It then gives
        /// the window a handler for releases outside any button and registers a global input event
        /// that drops the carried stack into the world. in_Window.ButtonArray and in_Inventory must
        /// both be at least in_ButtonsX by in_ButtonsY. Each call registers one more drop event;
        /// with two calls, whichever event runs second finds the mouse stack already empty and
        /// returns.
        /// </summary>
        public void SetupInventoryWindow(MenuWindow in_Window, InventoryStack[,] in_Inventory, int in_ButtonsX, int in_ButtonsY)
        {
			for(int x = 0; x < in_ButtonsX; x++)
			{
				for(int y = 0; y < in_ButtonsY; y++)
				{
					// Per-iteration copies so every closure keeps its own slot coordinates.
					int tempX = x;
					int tempY = y;
				
                    // Existing stacks are kept, so buttons, renderers and OriginInventoryStack
                    // comparisons all refer to the same stack objects that LoadContent created.
                    if (in_Inventory[tempX, tempY] == null)
					{
						in_Inventory[tempX, tempY] = new InventoryStack();
					}
					
					// Tapping a slot that holds a tutorial or update book opens that book by name;
					// empty slots and other item types do nothing.
					OnClick OnTap = () =>
					{

                        if (!in_Inventory[tempX, tempY].IsStackEmpty())
                        {
                            switch (in_Inventory[tempX, tempY].MyItemType)
                            {
                                case ItemType.TutorialBook:
                                    BookManagerBase.GET.CurrentOpenBook = new Book("TutorialBook");

                                    break;
                                case ItemType.UpdateBook:
                                    BookManagerBase.GET.CurrentOpenBook = new Book("UpdateBook");
                                    break;
                            }
                        }
					};				

					// Lifts the whole slot onto the mouse by swapping, which leaves the slot with
					// the mouse's empty stack. The slot is remembered so leftovers can go back
					// there.
					OnClick OnDrag = () =>
					{
						//disables dragging if a stack is held
						if(MouseInventoryStack.IsStackEmpty() == false)
						{
							return;
						}
						//transfers inventory stack contents with mouse                        
						in_Inventory[tempX, tempY].SwapStacks(ref MouseInventoryStack);
						OriginInventoryStack = in_Inventory[tempX, tempY];
					};

					OnClick OnLeftHold = () =>
					{

					};

					// Does nothing unless something is carried. An empty slot takes the carried
					// stack by swap; otherwise the two stacks are merged. Leftovers merge back
					// into the origin, and a take from the crafting result is settled with
					// CraftingManager. Example: 5 crafted items are carried and MergeStacks
					// returns true leaving 2 on the mouse, so QuantTaken drops by 2 and
					// AcceptCraftedStack receives 3.
					OnClick OnLeftRelease = () =>
					{
						if (MouseInventoryStack.MyItemType == ItemType.Empty)
						{
							return;
						}
                        // Quantity before placing; it is later reduced to the count actually
                        // placed and passed to AcceptCraftedStack.
                        int preStackQuant = MouseInventoryStack.StackQuantity;						
						if (in_Inventory[tempX, tempY].IsStackEmpty())
						{
							//places the mouse stack in the empty inventory slot
							in_Inventory[tempX, tempY].SwapStacks(ref MouseInventoryStack);
						}
						else if (in_Inventory[tempX, tempY].MergeStacks(ref MouseInventoryStack))
						{
                            // The leftovers will return to the result slot, so they no longer
                            // count as taken.
                            if (OriginInventoryStack == CraftingManager.GET.ResultStack)
                            {
                                //removes the stack from quant that taken 
                                CraftingManager.GET.QuantTaken -= MouseInventoryStack.StackQuantity;
                                preStackQuant -= MouseInventoryStack.StackQuantity;
                            }
						}
                        else if (OriginInventoryStack == CraftingManager.GET.ResultStack)
                        {
                            CraftingManager.GET.RestoreCraftingMaterials();
                            MouseInventoryStack.EmptyThisStack();
                            OriginInventoryStack = null;
                            CraftingManager.GET.CheckPersonalCrafting();
                            return;
                        }
						//returns the mouse stack if there are items in it still
						if (MouseInventoryStack.IsStackEmpty() == false && 
                            OriginInventoryStack != null)
						{
							OriginInventoryStack.MergeStacks(ref MouseInventoryStack);
						}

						// The carried stack came from the crafting result, so the placed count is
						// accepted before materials are restored and recipes rechecked.
						if(CraftingManager.GET.ResultStack == OriginInventoryStack)
						{
                            CraftingManager.GET.AcceptCraftedStack(preStackQuant);
                            CraftingManager.GET.RestoreCraftingMaterials();
							CraftingManager.GET.CheckPersonalCrafting();
						}
                        // Cleared so the next release does not settle against a stale origin.
                        OriginInventoryStack = null;
					};

					OnClick OnRightHold = () =>
					{
                        if (MouseInventoryStack.MyItemType == ItemType.Empty)
						{
							return;
						}
                        if (MouseInventoryStack.MyItemType != ItemType.Empty &&
                            in_Inventory[tempX, tempY].AddToStack(ref MouseInventoryStack, 1))
                        {
                            if (OriginInventoryStack == CraftingManager.GET.ResultStack)
                            {
                                if (CraftingManager.GET.QuantTaken > 0)
                                {
                                    CraftingManager.GET.QuantTaken--;
                                }
                            }
                        }
						if(MouseInventoryStack.StackQuantity == 0)
						{
							MouseInventoryStack.EmptyThisStack();
						}
						
					};
					
					// Assigning with = replaces any handlers already on these buttons, which is
					// why the belt adds its selection handler with += afterwards.
					in_Window.ButtonArray[tempX, tempY].OnTap = OnTap;
					in_Window.ButtonArray[tempX, tempY].OnDrag = OnDrag;
					in_Window.ButtonArray[tempX, tempY].OnMouseLeftRelease = OnLeftRelease;
					in_Window.ButtonArray[tempX, tempY].OnMouseLeftHold = OnLeftHold;

                    // Each slot draws in three layers: backplate, item and quantity.
                    in_Window.ButtonArray[tempX, tempY].AttachRendering(in_Inventory[tempX, tempY].RenderButtonBackplate, RenderingLayer.Background);
					in_Window.ButtonArray[tempX, tempY].AttachRendering(in_Inventory[tempX, tempY].RenderInventoryButton, RenderingLayer.Middleground);
					in_Window.ButtonArray[tempX, tempY].AttachRendering(in_Inventory[tempX, tempY].RenderStackQuant, RenderingLayer.Foreground);
				}
			}
			// Runs when the left button is released on the window but outside every button on
			// every window. With no recorded origin the stack stays on the mouse. A stack from the
			// crafting result is discarded and its materials restored. Any other stack is merged
			// back into its origin slot.
			OnClick TopWindowClicked = () =>
			{
				//puts the held stack back if it was released outside of any button
				if (MouseInventoryStack.IsStackEmpty() == false && MenuManager.GET.IsMouseWithinAnyButtonOnAnyWindow() == false)
				{
					
					if(OriginInventoryStack == null)
					{
						return;
					}
					//returns the mouse inventory stack to the crafting result stack
                    if (OriginInventoryStack == CraftingManager.GET.ResultStack)
                    {
                        MouseInventoryStack.EmptyThisStack();
                        OriginInventoryStack = null;
                        CraftingManager.GET.CheckPersonalCrafting();
                        CraftingManager.GET.RestoreCraftingMaterials();
                        return;
                    }
					//returns the mouse inventory stack to the inventory in which it came from
					OriginInventoryStack.MergeStacks(ref MouseInventoryStack);
					OriginInventoryStack = null;
				}
			};
			// Replaces the window's release handler, so only the last SetupInventoryWindow call on
			// a window keeps one.
			in_Window.OnMouseLeftRelease = TopWindowClicked;

            // Condition polled through the controller: the left mouse button was released.
            OnTryInput leftReleased =
             new OnTryInput(
                 delegate() { return g_Controller.GET.IsButtonReleased(MouseButton.Left); });

            // When the release happens outside every window and something is carried, the whole
            // quantity becomes one dropped entry in the world, and then the mouse stack is
            // emptied.
            OnDoIfInput dropMouseStack =
                new OnDoIfInput(() =>
                                                    {
                        if (MenuManager.GET.IsMouseWithinAnyWindow())
                        {
                            return;
                        }
                        if (MouseInventoryStack.IsStackEmpty())
                        {
                            return;
                        }
                        //Drops block as dropped stack
                        if (MouseInventoryStack.MyBlockType != BlockType.Item && MouseInventoryStack.MyBlockType != BlockType.None)
                        {
                            // Position is the camera position plus its forward vector with the X
                            // component negated.
                            DroppedBlockOrItemManager.GET.AddDroppedBlockOrItem(MouseInventoryStack.MyBlockType,
                                PeldezaGame.GameCamera.Position + new Vector3(-PeldezaGame.GameCamera.View.Forward.X,
                                PeldezaGame.GameCamera.View.Forward.Y, PeldezaGame.GameCamera.View.Forward.Z)
                                , -2, false, MouseInventoryStack.StackQuantity);
                        }
                        //Drops item as dropped stack
                        if (MouseInventoryStack.MyItemType != ItemType.Block)
                        {
                            DroppedBlockOrItemManager.GET.AddDroppedBlockOrItem(MouseInventoryStack.MyItemType,
                                PeldezaGame.GameCamera.Position + new Vector3(-PeldezaGame.GameCamera.View.Forward.X,
                                PeldezaGame.GameCamera.View.Forward.Y, PeldezaGame.GameCamera.View.Forward.Z)
                                , -2, false, MouseInventoryStack.StackQuantity);
                        }
                        // Emptied after dropping so the dropped quantity is not also kept on the
                        // mouse.
                        MouseInventoryStack.EmptyThisStack();
                    });
            g_Controller.GET.AddInputEvent(leftReleased, dropMouseStack
                );
        }


        public void HandleInput(GameTime in_GameTime)
        {            
        }
        /// <summary>
        /// Per-frame belt selection, skipped entirely while the debug command box has focus.
        /// Shoulder buttons and the scroll wheel step HeldIndex by one and wrap it through
        /// CycleHeldItemInInventory. Keys 1 to 6 select a column directly and, being checked last,
        /// win over a step taken in the same frame.
        /// </summary>
        public void Update(GameTime in_GameTime)
        {
            if(PeldezaGame.GameDebug != null && PeldezaGame.GameDebug.DebugCommandUI.Focused)
            {                
                return;
            }            

            if (g_Controller.GET.IsButtonDown(Button.LeftShoulder))
            {
                HeldIndex -= 1;
                CycleHeldItemInInventory();
            }
            if (g_Controller.GET.IsButtonDown(Button.RightShoulder))
            {
                HeldIndex += 1;
                CycleHeldItemInInventory();
            }

            // Index 1 is read as the previous frame and 0 as the current one; any wheel change
            // between them counts as a single step, so a jump from 120 to 360 still moves one
            // slot.
            MouseState PrevState = g_Controller.GET.MouseStates[1];
            MouseState CurrentState = g_Controller.GET.MouseStates[0];

            if (CurrentState.ScrollWheelValue > PrevState.ScrollWheelValue)
            {
                // By default scrolling up moves the selection left (index - 1);
                // ScrollWheelBackwards reverses both directions.
                if (GameSettings.ScrollWheelBackwards)
                {
                    HeldIndex += 1;
                }
                else
                {
                    HeldIndex -= 1;
                }
                CycleHeldItemInInventory();
            }
            if (CurrentState.ScrollWheelValue < PrevState.ScrollWheelValue)
            {
                if (GameSettings.ScrollWheelBackwards)
                {
                    HeldIndex -= 1;
                }
                else
                {
                    HeldIndex += 1;
                }
                CycleHeldItemInInventory();
            }

            // Direct selection does not pass through CycleHeldItemInInventory, so these indexes
            // rely on the belt having at least six columns.
            if (g_Controller.GET.IsKeyDown(Keys.D1))
            {
                HeldIndex = 0;
                PlayerBelt[0, 0].SetAsHeldStack();
            }
            if (g_Controller.GET.IsKeyDown(Keys.D2))
            {
                HeldIndex = 1;
                PlayerBelt[1, 0].SetAsHeldStack();
            }
            if (g_Controller.GET.IsKeyDown(Keys.D3))
            {
                HeldIndex = 2;
                PlayerBelt[2, 0].SetAsHeldStack();
            }
            if (g_Controller.GET.IsKeyDown(Keys.D4))
            {
                HeldIndex = 3;
                PlayerBelt[3, 0].SetAsHeldStack();
            }
            if (g_Controller.GET.IsKeyDown(Keys.D5))
            {
                HeldIndex = 4;
                PlayerBelt[4, 0].SetAsHeldStack();
            }
            if (g_Controller.GET.IsKeyDown(Keys.D6))
            {
                HeldIndex = 5;
                PlayerBelt[5, 0].SetAsHeldStack();
            }
        }
        /// <summary>
        /// Draws only the stack carried by the cursor, and is skipped before LoadContent and after
        /// UnloadContent, when that stack is null. Example: a cursor at (500, 300) gives the
        /// rectangle (430, 230, 160, 160).
        /// </summary>
        public void Render(GameTime in_GameTime)
        {
            if (MouseInventoryStack == null)
            {
                return;
            }
            if (MouseInventoryStack.MyItemType != ItemType.Empty)
            {
                MouseInventoryStack.RenderMouseStack(string.Empty, new Rectangle((int)g_Controller.GET.GetCursorPosition().X - MouseRenderSizeH,
                        (int)g_Controller.GET.GetCursorPosition().Y - MouseRenderSizeH, MouseRenderSize, MouseRenderSize), true, 1f, in_GameTime);
            }
        }


        /// <summary>
        /// Writes the version line, then every backpack stack row by row (Y outer, X inner);
        /// LoadInventory reads in the same order, so the two loops must change together.
        /// </summary>
        public void SaveInventory(StreamWriter sw)
        {
            sw.WriteLine(Inventory.SaveFileVersion);
            for (int Y = 0; Y < InventoryAreaY; Y++)
            {
                for (int X = 0; X < InventoryAreaX; X++)
                {
                    PlayerInventory[X, Y].Save(sw);
                }
            }
        }
        /// <summary>
        /// Writes the version line, the belt stacks left to right, then HeldIndex; LoadBelt reads
        /// them back in this order.
        /// </summary>
        public void SaveBelt(StreamWriter sw)
        {
            sw.WriteLine(Inventory.SaveFileVersion);

            for (int X = 0; X < InventoryBeltSize; X++)
            {
                PlayerBelt[X, 0].Save(sw);
            }
            HeldIndex.WriteLine(sw);
        }


        /// <summary>
        /// Reads the version line, which byte.Parse rejects unless it is a number from 0 to 255,
        /// then loads the 16 backpack stacks in save order. Each non-empty stack that maps to a
        /// world object has that object's state loaded, and DegradationHP divided by
        /// MaxDegradationHP is stored on the stack. Needs LoadContent to have created the stacks.
        /// </summary>
        public void LoadInventory(StreamReader sr)
        {
             
            int FileVersion = byte.Parse(sr.ReadLine());

            for (int Y = 0; Y < InventoryAreaY; Y++)
            {
                for (int X = 0; X < InventoryAreaX; X++)
                {

                    PlayerInventory[X, Y].Load(sr);
                }
            }

            for (int y = 0; y < InventoryAreaY; y++)
            {
                for (int x = 0; x < InventoryAreaX; x++)
                {

                    if (PlayerInventory[x, y].IsStackEmpty() == false)
                    {
                        WorldObjectBase tempObj = EquipmentManager.ConvertStackToObject(PlayerInventory[x, y]);

                        if (tempObj != null)
                        {
                            tempObj.LoadFromFile();
                            PlayerInventory[x, y].SetDegradation = (tempObj.DegradationHP / tempObj.MaxDegradationHP);
                        }
                    }
                }
            }
                       

        }

        /// <summary>
        /// Mirrors LoadInventory for the belt, then empties worn-out stacks and restores the
        /// selected column. The saved held index must lie within 0..InventoryBeltSize-1, otherwise
        /// selecting it throws IndexOutOfRangeException.
        /// </summary>
        public void LoadBelt(StreamReader sr)
        {
            int FileVersion = byte.Parse(sr.ReadLine());

            for (int X = 0; X < InventoryBeltSize; X++)
            {

                PlayerBelt[X, 0].Load(sr);
            }

            for (int X = 0; X < InventoryBeltSize; X++)
            {
                if (PlayerBelt[X, 0].IsStackEmpty() == false)
                {
                    WorldObjectBase tempObj = EquipmentManager.ConvertStackToObject(PlayerBelt[X, 0]);

                    if (tempObj != null)
                    {
                        tempObj.LoadFromFile();
                        PlayerBelt[X, 0].SetDegradation = tempObj.DegradationHP / tempObj.MaxDegradationHP;
                    }
                }
            }

            for (int x = 0; x < InventoryBeltSize; x++)
            {
                // A non-empty stack is emptied when its degradation is at or below zero, unless it
                // matches WorldObjectBase.NonDegradingHP within 0.000001; a tolerance is used
                // rather than == because the values are floating point.
                if (PlayerBelt[x, 0].IsStackEmpty() == false && PlayerBelt[x, 0].GetDegradation <= 0
                    && Math.Abs(PlayerBelt[x, 0].GetDegradation - WorldObjectBase.NonDegradingHP) > 0.000001                    )
                {
                    PlayerBelt[x, 0].EmptyThisStack();
                }
            }

            // Reads the index written by HeldIndex.WriteLine in SaveBelt and makes that belt stack
            // the held one.
            HeldIndex = 0.Read(sr);
            PlayerBelt[HeldIndex, 0].SetAsHeldStack();
        }

        /// <summary>
        /// Wraps HeldIndex into the belt: any value at or past InventoryBeltSize becomes 0 and any
        /// negative value becomes InventoryBeltSize - 1. With 6 columns, stepping up from 5 gives 0
        /// and stepping down from 0 gives 5. Before LoadContent or after UnloadContent only the
        /// index changes.
        /// </summary>
        private void CycleHeldItemInInventory()
        {
            if (HeldIndex >= InventoryBeltSize)
            {
                HeldIndex = 0;
            }

            if (HeldIndex < 0)
            {
                HeldIndex = InventoryBeltSize - 1;
            }
            if (PlayerBelt != null)
            {
                PlayerBelt[HeldIndex, 0].SetAsHeldStack();
            }
        }

        /// <summary>
        /// Adds one block. With both flags set, the search order is a matching belt stack below
        /// MaxStackSize, then an empty belt slot, then a matching backpack stack below
        /// MaxStackSize, then an empty slot in the belt or backpack. Returns false when every
        /// allowed place is full.
        /// </summary>
        public bool AddBlockToInventoryStack(bool in_AttemptBelt, bool in_AttemptInventory, BlockType in_MyBlockType)
        {
            if (in_AttemptBelt)
            {
                for (int x = 0; x < InventoryBeltSize; x++)
                {
                    if (PlayerBelt[x, 0].MyBlockType == in_MyBlockType && PlayerBelt[x, 0].StackQuantity < InventoryStack.MaxStackSize)
                    {
                        PlayerBelt[x, 0].AddToStack(1);
                        return true;
                    }
                }
                if (AddBlockToNewInventoryStack(true, false, in_MyBlockType) == true)
                {
                    return true;
                }
            }
            if (in_AttemptInventory)
            {
                for (int x = 0; x < InventoryAreaX; x++)
                {
                    for (int y = 0; y < InventoryAreaY; y++)
                    {
                        if (PlayerInventory[x, y].MyBlockType == in_MyBlockType && PlayerInventory[x, y].StackQuantity < InventoryStack.MaxStackSize)
                        {
                            PlayerInventory[x, y].AddToStack(1);
                            return true;
                        }
                    }
                }
            }
            if (AddBlockToNewInventoryStack(in_AttemptBelt, in_AttemptInventory, in_MyBlockType) == true)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Puts one block into the first empty slot, belt before backpack. A belt slot becomes the
        /// held stack when nothing is held or the held stack is empty. If it already is the held
        /// stack, the held object is rebuilt from it so the equipment matches the new block.
        /// Backpack slots never change the held stack.
        /// </summary>
        public bool AddBlockToNewInventoryStack(bool in_AttemptBelt, bool in_AttemptInventory, BlockType in_BlockType)
        {
            if (in_AttemptBelt)
            {
                for (int x = 0; x < InventoryBeltSize; x++)
                {
                    if (PlayerBelt[x, 0].MyItemType == ItemType.Empty)
                    {
                        PlayerBelt[x, 0].SetStack(in_BlockType, 1);

                        if (EquipmentManager.GET.HeldItemStack == null)
                        {
                            PlayerBelt[x, 0].SetAsHeldStack();
                        }
                        else if (EquipmentManager.GET.HeldItemStack.IsStackEmpty())
                        {
                            PlayerBelt[x, 0].SetAsHeldStack();
                        }
                        else if (PlayerBelt[x, 0] == EquipmentManager.GET.HeldItemStack)
                        {
                            EquipmentManager.GET.SetHeldObjectInstance =
                                EquipmentManager.ConvertStackToObject(EquipmentManager.GET.HeldItemStack);
                        }
                        return true;
                    }
                }
            }
            if (in_AttemptInventory)
            {
                // x outer, y inner: the backpack fills column by column, (0,0), (0,1) and so on.
                for (int x = 0; x < InventoryAreaX; x++)
                {
                    for (int y = 0; y < InventoryAreaY; y++)
                    {
                        if (PlayerInventory[x, y].MyItemType == ItemType.Empty)
                        {
                            PlayerInventory[x, y].SetStack(in_BlockType, 1);
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Same search as AddBlockToNewInventoryStack for one item, without touching the held
        /// stack.
        /// </summary>
        public bool AddItemToNewInventoryStack(bool in_AttemptBelt, bool in_AttemptInventory, ItemType in_ItemType)
        {
            if (in_AttemptBelt)
            {
                for (int x = 0; x < InventoryBeltSize; x++)
                {
                    if (PlayerBelt[x, 0].MyItemType == ItemType.Empty)
                    {
                        PlayerBelt[x, 0].SetStack(in_ItemType, 1);
                        return true;
                    }
                }
            }
            if (in_AttemptInventory)
            {
                for (int x = 0; x < InventoryAreaX; x++)
                {
                    for (int y = 0; y < InventoryAreaY; y++)
                    {
                        if (PlayerInventory[x, y].MyItemType == ItemType.Empty)
                        {
                            PlayerInventory[x, y].SetStack(in_ItemType, 1);
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Adds one item to a matching stack below MaxStackSize, belt first, counting it only when
        /// AddToStack(1) returns 0; any other return keeps the search going. Falls back to a new
        /// stack in an empty slot, and returns false when none is found.
        /// </summary>
        public bool AddItemToInventoryStack(bool in_AttemptBelt, bool in_AttemptInventory, ItemType in_ItemType)
        {
            if (in_AttemptBelt)
            {
                for (int x = 0; x < InventoryBeltSize; x++)
                {
                    if (PlayerBelt[x, 0].MyItemType == in_ItemType && PlayerBelt[x, 0].StackQuantity < InventoryStack.MaxStackSize)
                    {
                        if (PlayerBelt[x, 0].AddToStack(1) == 0)
                        {
                            return true;
                        }
                    }
                }
            }
            if (in_AttemptInventory)
            {
                for (int x = 0; x < InventoryAreaX; x++)
                {
                    for (int y = 0; y < InventoryAreaY; y++)
                    {
                        if (PlayerInventory[x, y].MyItemType == in_ItemType && PlayerInventory[x, y].StackQuantity < InventoryStack.MaxStackSize)
                        {
                            if (PlayerInventory[x, y].AddToStack(1) == 0)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            if (AddItemToNewInventoryStack(in_AttemptBelt, in_AttemptInventory, in_ItemType))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Random non-negative ID drawn from the shared static Rand.
        /// </summary>
        public long GetNewID()
        {
            return (long)(Rand.NextDouble() * MaxLongMin1);
        }

        /// <summary>
        /// Detaches both windows from MenuManager, drops every reference this object holds, then
        /// forces a garbage collection. LoadContent must run again before any other method here is
        /// used.
        /// </summary>
        public void UnloadContent()
        {
            MenuManager.GET.GameWindows.Remove(InventoryWindow);
            MenuManager.GET.GameWindows.Remove(BeltWindow);

            InventoryWindow = null;            
            BeltWindow = null;

            PlayerInventory = null;
            PlayerBelt = null;
            MouseInventoryStack = null;
            OriginInventoryStack = null;

            System.GC.Collect();
        }
    }
}

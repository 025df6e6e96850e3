// This class handles values for the separate stack pieces of the
// block and item inventory
#region

using System;
using System.IO;
using Craft_World.Source.Gameplay;
using Microsoft.Xna.Framework;
using Craft_World.WorldEngine;
using NORTALOR;
using SyleMex.WorldEngine;
using RENDERING_2D = NORTALOR.RENDERING_2D;
using CONTROLLERS = NORTALOR.CONTROLLERS;

#endregion

namespace Craft_World.Inventory
{
    /// <summary>
    /// Holds one inventory slot, which can be a stack of one block type, a stack of one item type,
    /// or nothing. Quantity, degradation and a numeric ID travel with the stack, and the ID is how
    /// the transfer methods tell two stacks apart. Besides the add, merge, swap and empty
    /// operations, the class draws its own slot, belt, mouse-cursor and quantity visuals and saves
    /// and loads its five persisted values.
    /// </summary>
    public class InventoryStack
    {
        /// <summary>
        /// Upper bound for StackQuantity in every add and merge path. For example, adding 20 to a
        /// stack of 90 leaves 99 here and 11 left over.
        /// </summary>
        public const int MaxStackSize = 99;

        /// <summary>
        /// Assigned in this class only by Load, and only for tutorial books, from
        /// EquipmentManager.ConvertStackToObject.
        /// </summary>
        public WorldObjectBase WOStackObject = null;
        /// <summary>
        /// Read together with MyBlockType. A block stack uses ItemType.Block plus a specific
        /// BlockType, an item stack uses BlockType.None, and an empty stack is Empty plus None.
        /// </summary>
        public ItemType MyItemType = ItemType.Empty;
        public BlockType MyBlockType = BlockType.None;
        public int StackQuantity = 0;

        /// <summary>
        /// MergeStacks refuses to act when this stack's ID equals this value. ItemID also starts at
        /// -1 until a constructor assigns it.
        /// </summary>
        public int DefaultID = -1;

        /// <summary>
        /// Stored for any type, but GetDegradation returns it only for the seven tool types listed
        /// there.
        /// </summary>
        private float Degradation = WorldObjectBase.NonDegradingHP;
        /// <summary>
        /// Identity of the stack's current contents. Every transfer method refuses when both sides
        /// carry the same ID. EmptyThisStack replaces it with a fresh ID, and OverwriteStack copies
        /// it onto the target.
        /// </summary>
        private long ItemID = -1;
        
        /// <summary>
        /// Classifies the type pair. Empty + None gives ErrorOrUnused, and Block + any BlockType
        /// except Item gives Block. Any non-Block item type with None or Item gives Item. Mixed
        /// pairs such as Block + Item, or WoodPick + a real block type, fall through to
        /// ErrorOrUnused.
        /// </summary>
        public BLOCKORITEM BlockOrItem
        {
            get
            {
                if ((MyItemType == ItemType.Empty) && (MyBlockType == BlockType.None))
                {
                    return BLOCKORITEM.ErrorOrUnused;
                }
                if ((MyItemType == ItemType.Block) && (MyBlockType != BlockType.Item))
                {
                    return BLOCKORITEM.Block;
                }
                if ( (MyBlockType == BlockType.Item || MyBlockType == BlockType.None) 
                    && MyItemType != ItemType.Block)
                {
                    return BLOCKORITEM.Item;
                }
                return BLOCKORITEM.ErrorOrUnused;
            }
        }

        /// <summary>
        /// Starts empty and takes a fresh ID from Inventory.GET, so the Inventory singleton must
        /// exist before this constructor runs.
        /// </summary>
        public InventoryStack()
        {
            SetID = Inventory.GET.GetNewID();
        }

        /// <summary>
        /// Uses the caller's ID without drawing a new one. Degradation stays at NonDegradingHP.
        /// </summary>
        public InventoryStack(BlockType in_BlockType, ItemType in_ItemType, int in_Quantity, int in_ID)
        {
            MyBlockType = in_BlockType;
            MyItemType = in_ItemType;
            StackQuantity = in_Quantity;

            SetID = in_ID;
        }

        /// <summary>
        /// Any non-tool, including blocks, reports NonDegradingHP whatever Degradation holds. The
        /// render methods rely on this to hide the health bar.
        /// </summary>
        public float GetDegradation 
        { 
            get
            {
                if (MyItemType == ItemType.StonePick ||
                    MyItemType == ItemType.StoneAxe ||
                    MyItemType == ItemType.StoneShovel ||
                    MyItemType == ItemType.WoodPick ||
                    MyItemType == ItemType.WoodAxe ||
                    MyItemType == ItemType.WoodShovel ||
                    MyItemType == ItemType.WoodRake)
                {
                    return Degradation;
                }
                return WorldObjectBase.NonDegradingHP; 
            }
        }

        /// <summary>
        /// Write-only half of a split pair; GetDegradation is the read side.
        /// </summary>
        public float SetDegradation
        {
            set
            {
                Degradation = value;
            }
        }

        public long GetID
        {
            get
            {
                return ItemID;
            }
        }

        /// <summary>
        /// Write-only half of the ID pair; GetID reads the same field.
        /// </summary>
        public long SetID
        {
            set
            {
                ItemID = value;
            }
        }

        /// <summary>
        /// Item types other than Empty and Block print the item type. Otherwise a stack with a
        /// BlockType prints the block type, and only Empty + None prints as empty.
        /// </summary>
        public override string ToString()
        {
            if (MyItemType != ItemType.Empty && MyItemType != ItemType.Block)
            {
                return "Stack of: " + StackQuantity + " " + MyItemType + " with ID: " + GetID;
            }
            if (MyBlockType != BlockType.None)
            {
                return "Stack of: " + StackQuantity + " " + MyBlockType + " with ID: " + GetID;
            }
            return "Empty stack with ID: " + GetID;
        }

        /// <summary>
        /// Anything not classified as Block, including ErrorOrUnused, is judged by CanItemStack.
        /// Because CanItemStack(Empty) falls to its default, an empty stack counts as stackable.
        /// </summary>
        public bool IsStackable()
        {
            if (BlockOrItem == BLOCKORITEM.Block)
            {
                return CanBlockStack(MyBlockType);
            }
            else
            {
                return CanItemStack(MyItemType);
            }
        }

        /// <summary>
        /// Resets all contents. Degradation goes back to NonDegradingHP so a later tool in this
        /// slot does not inherit the old value.
        /// </summary>
        public void EmptyThisStack()
        {
            MyItemType = ItemType.Empty;
            MyBlockType = BlockType.None;
            StackQuantity = 0;
            SetDegradation = WorldObjectBase.NonDegradingHP;
            // The fresh ID means any other stack still holding the old ID no longer matches this
            // one.
            SetID = Inventory.GET.GetNewID();

            // Reference comparison. If this slot is the held one, the held object is rebuilt from
            // the now-empty stack.
            if (EquipmentManager.GET.HeldItemStack == this)
            {
                EquipmentManager.GET.SetHeldObjectInstance = EquipmentManager.ConvertStackToObject(this);
            }
        }

        /// <summary>
        /// Pulls in_InventoryItem into this stack. Returns true when contents moved; the source is
        /// then either emptied or left holding the overflow. Returns false when nothing merged,
        /// including the full-stack case, which swaps the two instead.
        /// </summary>
        public bool MergeStacks(ref InventoryStack in_InventoryItem)
        {
            if (GetID == DefaultID)
            {
                return false;
            }

            // The source's stackability is checked only when this stack already holds an item
            // type. An empty target accepts even a non-stackable source.
            if ((!in_InventoryItem.IsStackable() && MyItemType != ItemType.Empty)
                || !IsStackable())
            {
                return false;
            }

            // Stops a stack from merging with itself or with a copy that shares its ID.
            if (in_InventoryItem.GetID == GetID)
            {
                return false;
            }

            // Emptiness here is judged by MyItemType alone, and a non-empty target needs matching
            // item types.
            if (MyItemType != ItemType.Empty)
            {
                if (in_InventoryItem.MyItemType != MyItemType)
                {
                    return false;
                }
                // The block type is compared only when this stack has one, so two item stacks
                // match on item type alone.
                if (MyBlockType != BlockType.None)
                {
                    if (MyBlockType != in_InventoryItem.MyBlockType)
                    {
                        return false;
                    }
                }

                // If either side is already at 99, the contents trade places and the method
                // reports false.
                if ((in_InventoryItem.StackQuantity == MaxStackSize) || (StackQuantity == MaxStackSize))
                {
                    SwapStacks(ref in_InventoryItem);
                    return false;
                }
                else
                {
                    // The sum may pass 99 here; the overflow check below trims it.
                    StackQuantity += in_InventoryItem.StackQuantity;
                }
            }
            else
            {
                // An empty target takes the source's type, quantity and degradation but keeps its
                // own ID.
                MyItemType = in_InventoryItem.MyItemType;
                MyBlockType = in_InventoryItem.MyBlockType;
                StackQuantity = in_InventoryItem.StackQuantity;
                SetDegradation = in_InventoryItem.GetDegradation;
            }

            // Example: 60 + 50 = 110, so this stack keeps 99 and the source keeps the overflow of
            // 11.
            if (StackQuantity > MaxStackSize)
            {
                int overflow = StackQuantity - MaxStackSize;
                in_InventoryItem.StackQuantity = overflow;
                StackQuantity = MaxStackSize;
            }
            else
            {
                // Everything fitted, so the source is emptied and gets a fresh ID.
                in_InventoryItem.EmptyThisStack();
            }
            return true;
        }

        /// <summary>
        /// Moves all of in_Stack into this stack. An empty source does nothing.
        /// </summary>
        public void AddToStack(InventoryStack in_Stack)
        {
            if (in_Stack.IsStackEmpty())
            {
                return;
            }

            // An unclassified target is overwritten with a copy of in_Stack, including its ID and
            // degradation. in_Stack itself is left unchanged.
            if (BlockOrItem == BLOCKORITEM.ErrorOrUnused)
            {
                InventoryStack placeHolder = this;
                in_Stack.OverwriteStack(ref placeHolder);
                return;
            }
            // Otherwise delegates with the source's full quantity, which handles the type match
            // and the 99 cap.
            AddToStack(ref in_Stack, in_Stack.StackQuantity);
        }

        //Returns Left over quant
        public int AddToStack(int in_Quantity)
        {
            if (StackQuantity != 0)
            {
                if (!IsStackable())
                {
                    return in_Quantity;
                }
            }

            if (in_Quantity + StackQuantity <= MaxStackSize)
            {
                StackQuantity += in_Quantity;
                return 0;
            }
            else
            {
                in_Quantity = ((StackQuantity + in_Quantity) - MaxStackSize);
                StackQuantity = MaxStackSize;
                return in_Quantity;
            }
        }

        //Return if block added to stack
        public bool AddToStack(BlockType in_BlockType)
        {
            if (BlockOrItem == BLOCKORITEM.ErrorOrUnused)
            {
                // MyItemType must be Block with a real BlockType for BlockOrItem to report Block.
                MyItemType = ItemType.Block;
                MyBlockType = in_BlockType;
                StackQuantity = 1;
                return true;
            }
            else
            {
                if (StackQuantity != 0)
                {
                    if (!IsStackable())
                    {
                        return false;
                    }
                }

                if (MyBlockType != in_BlockType)
                {
                    return false;
                }
                else
                {
                    if (StackQuantity != MaxStackSize)
                    {
                        StackQuantity += 1;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as the BlockType overload. An unclassified stack becomes one item with
        /// BlockType.None, and a matching stack below 99 grows by one.
        /// </summary>
        public bool AddToStack(ItemType in_InventoryType)
        {
            if (BlockOrItem == BLOCKORITEM.ErrorOrUnused)
            {
                MyBlockType = BlockType.None;
                MyItemType = in_InventoryType;
                StackQuantity = 1;
                return true;
            }
            else
            {
                if (StackQuantity != 0)
                {
                    if (!IsStackable())
                    {
                        return false;
                    }
                }

                if (MyItemType != in_InventoryType)
                {
                    return false;
                }
                else
                {
                    if (StackQuantity != MaxStackSize)
                    {
                        StackQuantity += 1;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Moves up to in_Quantity from in_InventoryItem into this stack. Returns false for a
        /// shared ID, for a non-empty non-stackable target, or when the type pair differs.
        /// </summary>
        public bool AddToStack(ref InventoryStack in_InventoryItem, int in_Quantity)
        {
            if (GetID == in_InventoryItem.GetID)
            {
                return false;
            }

            if (StackQuantity != 0)
            {
                if (!IsStackable())
                {
                    return false;
                }
            }
            // Caps the request at what the source holds. Asking for 10 from a stack of 4 moves 4.
            if (in_Quantity > in_InventoryItem.StackQuantity)
            {
                in_Quantity = in_InventoryItem.StackQuantity;
            }
            // An empty target adopts the source's types and degradation, keeps its own ID, and
            // takes the clamped amount.
            if (BlockOrItem == BLOCKORITEM.ErrorOrUnused)
            {
                MyItemType = in_InventoryItem.MyItemType;
                MyBlockType = in_InventoryItem.MyBlockType;
                StackQuantity = in_Quantity;
                SetDegradation = in_InventoryItem.GetDegradation;
                in_InventoryItem.StackQuantity -= in_Quantity;
                // A source drained to zero is emptied, so its types reset and it gets a fresh ID.
                if (in_InventoryItem.StackQuantity == 0)
                {
                    in_InventoryItem.EmptyThisStack();
                }
                return true;
            }
            else
            {
                // Both type fields must match, so a block stack never absorbs an item stack even
                // when counts allow it.
                if (in_InventoryItem.MyItemType == MyItemType && in_InventoryItem.MyBlockType == MyBlockType)
                {
                    int testFullness = StackQuantity + in_Quantity;

                    // Example: target 90, move 20. testFullness is 110, so in_Quantity drops to 9,
                    // the target becomes 99 and the source loses 9. At exactly 99 the excess is 0
                    // and the full amount moves.
                    if (testFullness >= MaxStackSize)
                    {
                        in_Quantity -= (testFullness - MaxStackSize);

                        StackQuantity = MaxStackSize;
                        in_InventoryItem.StackQuantity -= in_Quantity;
                    }
                    else
                    {
                        // Here all of in_Quantity fits, so the source loses the whole amount.
                        StackQuantity = testFullness;
                        in_InventoryItem.StackQuantity -= in_Quantity;

                        in_InventoryItem.CheckIf0QuantityAndEmptyStack();
                    }
                    // Covers the capped branch, where the source can also reach zero when the cap
                    // takes its last items.
                    if (in_InventoryItem.StackQuantity == 0)
                    {
                        in_InventoryItem.EmptyThisStack();
                    }
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// EmptyThisStack runs first, so the stack gets a fresh ID and default degradation. Any
        /// held-object refresh it triggers sees the emptied stack, not the new contents.
        /// </summary>
        public void SetStack(ItemType in_InventoryType, int in_Quantity)
        {
            EmptyThisStack();
            MyItemType = in_InventoryType;
            MyBlockType = BlockType.None;
            StackQuantity = in_Quantity;
        }

        /// <summary>
        /// Same reset as the item overload, then sets a block stack of the given BlockType.
        /// </summary>
        public void SetStack(BlockType in_InventoryType, int in_Quantity)
        {
            EmptyThisStack();
            MyItemType = ItemType.Block;
            MyBlockType = in_InventoryType;
            StackQuantity = in_Quantity;
        }
        
        /// <summary>
        /// Returns how many could not be removed. A stack of 5 asked to lose 8 is emptied and
        /// returns 3. Asked to lose exactly 5, it is also emptied and returns 0, because the first
        /// test needs strictly fewer.
        /// </summary>
        public int DestroyStackItems(int in_Quantity)
        {
            if (in_Quantity < StackQuantity)
            {
                StackQuantity -= in_Quantity;
                return 0;
            }
            in_Quantity -= StackQuantity;
            EmptyThisStack();
            return in_Quantity;
        }

        /// <summary>
        /// Copies this stack's contents and ID onto in_Stack and leaves this stack unchanged.
        /// Degradation is copied through GetDegradation, so a non-tool always writes
        /// NonDegradingHP.
        /// </summary>
        public bool OverwriteStack(ref InventoryStack in_Stack)
        {
            if (in_Stack.GetID == GetID)
                return false;

            in_Stack.MyBlockType = MyBlockType;
            in_Stack.MyItemType = MyItemType;
            in_Stack.StackQuantity = StackQuantity;
            in_Stack.SetDegradation = GetDegradation;
            in_Stack.SetID = GetID;
            return true;
        }

        /// <summary>
        /// After the copy this stack is emptied and gets a fresh ID, so only in_Stack keeps the old
        /// identity.
        /// </summary>
        public bool TransferToStack(ref InventoryStack in_Stack)
        {
            if (in_Stack.GetID == GetID)
                return false;

            OverwriteStack(ref in_Stack);
            EmptyThisStack();
            return true;
        }

        /// <summary>
        /// in_Stack's values are cached first because OverwriteStack replaces them. The IDs are
        /// swapped too, so each identity follows its contents.
        /// </summary>
        public void SwapStacks(ref InventoryStack in_Stack)
        {
            int overwriteQuant = in_Stack.StackQuantity;
            float overwriteDegradation = in_Stack.GetDegradation;
            BlockType overwriteBlock = in_Stack.MyBlockType;
            ItemType overwriteType = in_Stack.MyItemType;
            long overwriteID = in_Stack.GetID;

            OverwriteStack(ref in_Stack);

            StackQuantity = overwriteQuant;
            SetDegradation = overwriteDegradation;
            MyBlockType = overwriteBlock;
            MyItemType = overwriteType;
            SetID = overwriteID;
        }

        /// <summary>
        /// Draws only the empty-slot sprite over in_Bounds. Like the other render callbacks it
        /// takes the same parameter list, but only in_Bounds is read.
        /// </summary>
        public void RenderButtonBackplate(string in_ButtonName, Rectangle in_Bounds,
            bool in_HasFocus, float in_FocusTime, GameTime in_GameTime)
        {
            RENDERING_2D.g_Camera2D.RenderSpriteRect(MenuRenderer.GET.InventoryEmptySlotSprite,
                in_Bounds, Color.White, 0f);
        }

        /// <summary>
        /// Draws the count near the lower right. For 64x64 bounds at (0,0) the text goes to (48,
        /// 44.8). An empty stack draws nothing.
        /// </summary>
        public void RenderStackQuant(string in_ButtonName, Rectangle in_Bounds,
            bool in_HasFocus, float in_FocusTime, GameTime in_GameTime)
        {
            if (StackQuantity != 0)
            {
                RENDERING_2D.g_Camera2D.RenderText(StackQuantity.ToString(),
                    new Vector2(in_Bounds.X + (in_Bounds.Width * 0.75f), in_Bounds.Y + (in_Bounds.Height * 0.7f)), 0.5f, Color.White);
            }
        }

        /// <summary>
        /// The icon is inset 8 pixels per side, so 64x64 bounds give a 48x48 sprite. The colour
        /// stays white whether or not the slot has focus.
        /// </summary>
        public void RenderInventoryButton(string in_ButtonName, Rectangle in_Bounds,
            bool in_HasFocus, float in_FocusTime, GameTime in_GameTime)
        {
            Rectangle spriteRect = in_Bounds;
            spriteRect.Inflate(-8, -8);

            Color spriteColour = Color.White;

            if (in_HasFocus)
            {
                spriteColour = Color.White;
            }

            // An empty stack returns before the degradation bar as well as the icon.
            if (MyItemType == ItemType.Empty)
            {
                return;
            }

            try
            {
                // The sprite arrays are indexed by the enum value cast to byte, so each array
                // needs an entry at every value in use.
                if (MyItemType == ItemType.Block)
                {
                    RENDERING_2D.g_Camera2D.RenderSpriteRect(MenuRenderer.GET.InventoryBlockSprites[(byte)MyBlockType],
                        spriteRect, spriteColour, 0f);
                }
                else
                {
                    RENDERING_2D.g_Camera2D.RenderSpriteRect(MenuRenderer.GET.InventoryTypeSprites[(byte)MyItemType],
                        spriteRect, spriteColour, 0f);
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }

            RenderDegradationBar(in_Bounds);
        }

        /// <summary>
        /// Draws a health bar only for non-block stacks whose degradation differs from
        /// NonDegradingHP by more than 0.001. In practice that means tools, since GetDegradation
        /// hides it for everything else.
        /// </summary>
        void RenderDegradationBar(Rectangle in_Bounds)
        {
            if (MyItemType != ItemType.Block)
            {
                if (System.Math.Abs(GetDegradation - WorldObjectBase.NonDegradingHP) > 0.001f)
                {
                    // The bar takes the bottom eighth of the slot. For 64-high bounds it starts 56
                    // down and is 8 high.
                    Rectangle healthBar = new Rectangle(
                        in_Bounds.X,
                        in_Bounds.Y + 7 * (in_Bounds.Height / 8),
                        in_Bounds.Width,
                        in_Bounds.Height / 8);

                    RENDERING_2D.g_Camera2D.RenderSpriteRect(MenuRenderer.GET.HealthBarSprite, healthBar,
                        Color.DarkRed, 0f);

                    if (GetDegradation > 0)
                    {
                        // Degradation is used as a fraction of the width: 0.5 on a 64-wide slot
                        // draws 32 pixels of green over the dark red background.
                        healthBar.Width = (int)(in_Bounds.Width * GetDegradation);

                        RENDERING_2D.g_Camera2D.RenderSpriteRect(MenuRenderer.GET.HealthBarSprite, healthBar,
                            new Color(0,255,0,255), 0f);
                    }
                    else
                    {
                        // At zero or below there is no green part; a warning icon a quarter of the
                        // slot's size sits in the top-left corner instead.
                        Rectangle warningIconRect = new Rectangle(in_Bounds.X, in_Bounds.Y, in_Bounds.Width / 4, in_Bounds.Height / 4);
                        RENDERING_2D.g_Camera2D.RenderSpriteRect(MenuRenderer.GET.IconWarning,
                            warningIconRect, Color.White, 0f);
                    }
                }
            }
        }

        /// <summary>
        /// Belt slots inset the icon by 6 pixels and tint it light blue on focus. They draw the
        /// empty-slot backplate, plus a highlight when this is the held stack, before the icon.
        /// </summary>
        public void RenderBeltButton(string in_ButtonName, Rectangle in_Bounds,
            bool in_HasFocus, float in_FocusTime, GameTime in_GameTime)
        {
            Rectangle spriteRect = in_Bounds;
            spriteRect.Inflate(-6, -6);

            byte greyVal = 255;
            Color spriteColour = new Color(greyVal, 
                                            greyVal,
                                            greyVal);

            if (in_HasFocus)
            {
                spriteColour = Color.LightBlue;
            }

            RENDERING_2D.g_Camera2D.RenderSpriteRect(MenuRenderer.GET.InventoryEmptySlotSprite,
                    in_Bounds, Color.White, 0f);

            // Reference comparison with EquipmentManager's held stack, as in EmptyThisStack.
            if (EquipmentManager.GET.HeldItemStack == this)
            {
                RENDERING_2D.g_Camera2D.RenderSpriteRect(MenuRenderer.GET.HighlightSlotSprite,
                    in_Bounds, Color.White, 0f);
            }

            if (MyItemType == ItemType.Empty)
            {
                return;
            }

            try
            {
                if (MyItemType == ItemType.Block)
                {
                    RENDERING_2D.g_Camera2D.RenderSpriteRect(MenuRenderer.GET.InventoryBlockSprites[(byte)MyBlockType],
                        spriteRect, spriteColour, 0f);
                }
                else
                {
                    RENDERING_2D.g_Camera2D.RenderSpriteRect(MenuRenderer.GET.InventoryTypeSprites[(byte)MyItemType],
                        spriteRect, spriteColour, 0f);
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }

            // Same bar layout as RenderDegradationBar, drawn inline with red and green and a
            // tighter 0.00001 tolerance.
            if (MyItemType != ItemType.Block)
            {
                if (System.Math.Abs(GetDegradation - WorldObjectBase.NonDegradingHP) > 0.00001f)
                {
                    Rectangle healthBar = new Rectangle(
                        in_Bounds.X,
                        in_Bounds.Y + 7 * (in_Bounds.Height / 8),
                        in_Bounds.Width,
                        in_Bounds.Height / 8);

                    RENDERING_2D.g_Camera2D.RenderSpriteRect(MenuRenderer.GET.HealthBarSprite, healthBar,
                        Color.Red, 0f);

                    if (GetDegradation > 0)
                    {
                        healthBar.Width = (int)(in_Bounds.Width * GetDegradation);

                        RENDERING_2D.g_Camera2D.RenderSpriteRect(MenuRenderer.GET.HealthBarSprite, healthBar,
                            Color.Green, 0f);
                    }
                    else
                    {
                        Rectangle warningIconRect = new Rectangle(in_Bounds.X, in_Bounds.Y, in_Bounds.Width / 4, in_Bounds.Height / 4);
                        RENDERING_2D.g_Camera2D.RenderSpriteRect(MenuRenderer.GET.IconWarning,
                            warningIconRect, Color.White, 0f);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the stack being carried by the cursor at the full bounds, with no inset, plus a
        /// name label above the cursor.
        /// </summary>
        public void RenderMouseStack(string in_ButtonName, Rectangle in_Bounds,
            bool in_HasFocus, float in_FocusTime, GameTime in_GameTime)
        {
            if (MyItemType == ItemType.Empty)
            {
                return;
            }

            try
            {
                if (MyItemType == ItemType.Block)
                {
                    RENDERING_2D.g_Camera2D.RenderSpriteRect(MenuRenderer.GET.InventoryBlockSprites[(byte)MyBlockType],
                        in_Bounds, Color.White, 0f);
                }
                else
                {
                    RENDERING_2D.g_Camera2D.RenderSpriteRect(MenuRenderer.GET.InventoryTypeSprites[(byte)MyItemType],
                        in_Bounds, Color.White, 0f);
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }

            if (MyItemType != ItemType.Block)
            {
                if (System.Math.Abs(GetDegradation - WorldObjectBase.NonDegradingHP) > 0.00001f)
                {
                    Rectangle healthBar = new Rectangle(
                        in_Bounds.X,
                        in_Bounds.Y + 7 * (in_Bounds.Height / 8),
                        in_Bounds.Width,
                        in_Bounds.Height / 8);

                    RENDERING_2D.g_Camera2D.RenderSpriteRect(MenuRenderer.GET.HealthBarSprite, healthBar,
                        Color.Red, 0f);

                    if (GetDegradation > 0)
                    {
                        healthBar.Width = (int)(in_Bounds.Width * GetDegradation );

                        RENDERING_2D.g_Camera2D.RenderSpriteRect(MenuRenderer.GET.HealthBarSprite, healthBar,
                            Color.Green, 0f);
                    }
                    else
                    {
                        Rectangle warningIconRect = new Rectangle(in_Bounds.X, in_Bounds.Y, in_Bounds.Width / 4, in_Bounds.Height / 4);
                        RENDERING_2D.g_Camera2D.RenderSpriteRect(MenuRenderer.GET.IconWarning,
                            warningIconRect, Color.White, 0f);
                    }
                }
            }


            // RenderDegradationBar then draws the same bar again over the inline one, in its dark
            // red and bright green.
            RenderDegradationBar(in_Bounds);

            string stackText = "";

            // Blocks show their BlockType name. Listed items get spaced names, ERROR gets a blank
            // label, and any other item shows its enum name.
            if (MyItemType == ItemType.Block)
            {
                stackText = MyBlockType.ToString();
            }
            else
            {
                switch (MyItemType)
                {
                    case ItemType.ERROR:
                        stackText = "";
                        break;
                    case ItemType.WoodPick:
                        stackText = "Wood Pick";
                        break;
                    case ItemType.StonePick:
                        stackText = "Stone Pick";
                        break;
                    case ItemType.WoodAxe:
                        stackText = "Wood Axe";
                        break;
                    case ItemType.StoneAxe:
                        stackText = "Stone Axe";
                        break;
                    case ItemType.WoodShovel:
                        stackText = "Wood Shovel";
                        break;
                    case ItemType.StoneShovel:
                        stackText = "Stone Shovel";
                        break;
                    case ItemType.WorkBench:
                        stackText = "Work Bench";
                        break;
                    case ItemType.ResurrectionStone:
                        stackText = "Resurrection Stone";
                        break;
                    case ItemType.TutorialBook:
                        stackText = "Tutorial Book";
                        break;
                    case ItemType.UpdateBook:
                        stackText = "Game Updates Book";
                        break;
                    default:
                        stackText = MyItemType.ToString();
                        break;
                }
            }
            // The count is appended only above one. A single Wood Pick reads "Wood Pick", while
            // twelve of a block read its BlockType name plus " x12".
            if (StackQuantity > 1)
            {
                stackText += " x" + StackQuantity.ToString();
            }

                // Centred 100 units above the cursor position, which is read twice from the
                // controller.
                RENDERING_2D.g_Camera2D.RenderTextCentered(stackText,
                    new Vector2(CONTROLLERS.g_Controller.GET.GetCursorPosition().X, CONTROLLERS.g_Controller.GET.GetCursorPosition().Y - 100f),
                    1f,
                    Color.LightGreen);

        }

        /// <summary>
        /// Called by the ref overload of AddToStack after removing items from a source stack.
        /// </summary>
        public void CheckIf0QuantityAndEmptyStack()
        {
            if (StackQuantity == 0)
            {
                EmptyThisStack();
            }
        }

        /// <summary>
        /// For an empty stack, SetStackAsHeldObject is called first with null. Then, as for every
        /// stack, it is called with this.
        /// </summary>
        public void SetAsHeldStack()
        {
            if (MyItemType == ItemType.Empty && MyBlockType == BlockType.None)
            {
                EquipmentManager.GET.SetStackAsHeldObject(null);
            }
            EquipmentManager.GET.SetStackAsHeldObject(this);
        }

        #region Save/Load Interaction
        /// <summary>
        /// Writes five values in a fixed order: item type byte, block type byte, degradation,
        /// quantity and ID. Load must read them back in the same order. Degradation comes from
        /// GetDegradation, so non-tools save NonDegradingHP.
        /// </summary>
        public void Save(StreamWriter sw)
        {
            MyExtensions.WriteLine((byte)MyItemType, sw);
            MyExtensions.WriteLine((byte)MyBlockType, sw);
            MyExtensions.WriteLine(GetDegradation, sw);
            MyExtensions.WriteLine(StackQuantity, sw);
            MyExtensions.WriteLine(GetID, sw);
        }

        /// <summary>
        /// Reads the five values in Save's order. Both enums go through a byte cast, matching how
        /// Save wrote them.
        /// </summary>
        public void Load(StreamReader sr)
        {
            MyItemType = (ItemType)(byte)MyExtensions.Read(int.MaxValue, sr);
            MyBlockType = (BlockType)(byte)MyExtensions.Read(int.MaxValue, sr);
            SetDegradation = MyExtensions.Read(float.MaxValue, sr);
            StackQuantity = MyExtensions.Read(int.MaxValue, sr);
            SetID = MyExtensions.Read(long.MaxValue, sr);

            // Only tutorial books rebuild their world object after loading.
            if (MyItemType == ItemType.TutorialBook)
            {
                this.WOStackObject = EquipmentManager.ConvertStackToObject(this);
            }
        }
        #endregion

        /// <summary>
        /// Same test as BlockOrItem's first case. Mixed pairs that BlockOrItem calls ErrorOrUnused
        /// still count as non-empty here.
        /// </summary>
        public bool IsStackEmpty()
        {
            if (MyBlockType == BlockType.None && MyItemType == ItemType.Empty)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tools, the camera, the resurrection stone and both books do not stack. Every other
        /// value, including Empty and Block, does.
        /// </summary>
        public static bool CanItemStack(ItemType in_Type)
        {
            switch (in_Type)
            {
                case ItemType.WoodPick:
                case ItemType.StonePick:
                case ItemType.WoodAxe:
                case ItemType.StoneAxe:
                case ItemType.WoodShovel:
                case ItemType.StoneShovel:
                case ItemType.WoodRake:
                case ItemType.Camera:
                case ItemType.ResurrectionStone:
                case ItemType.TutorialBook:
                case ItemType.UpdateBook:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Chests and workbenches placed as blocks do not stack. Every other block type does.
        /// </summary>
        public static bool CanBlockStack(BlockType in_Type)
        {
            switch (in_Type)
            {
                case BlockType.Chest:
                case BlockType.WorkBench:
                    return false;
                default:
                    return true;                      
            }
        }
    }
}

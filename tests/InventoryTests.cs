/*
 * xUnit tests that drive the real game through GameHost.Run, so every body runs on the game thread
 * against the shared singletons (Inventory.GET, CraftingManager.GET, World.GET). The long test
 * enters a freshly wiped World 1, empties the backpack, and then exercises keys, drags, belt
 * selection and both crafting grids. Before leaving through GameHost.LeaveWorld it puts back any
 * block, drop and belt stack it changed, so the next test starts at the main menu. The other tests
 * check template files, the stack cap and pattern matching. The helpers Stack, Drag and Fill build
 * the stacks and grids they need.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Craft_World;
using Craft_World.Inventory;
using Craft_World.Source.Gameplay;
using Craft_World.WorldEngine;
using DorteRen;
using DorteRen.Buttons;
using DorteRen.Windows;
using LanraVan;
using LanraVan.States;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NortaLor.Source;
using NORTALOR.CONTROLLERS;
using Xunit;

namespace CraftWorld.Tests
{
    public class InventoryTests
    {
        /// <summary>
        /// One 60 Hz frame (zero total time, a sixtieth of a second elapsed), passed to HandleInput
        /// and UpdateHUD when they are called directly rather than through RunOneFrame.
        /// </summary>
        static readonly GameTime Step = new GameTime(System.TimeSpan.Zero, System.TimeSpan.FromSeconds(1 / 60.0));

        /// <summary>
        /// Builds a loose stack that belongs to no grid. It serves as a swap placeholder, as merge
        /// operands, and as the quantity source for Fill.
        /// </summary>
        static InventoryStack Stack(BlockType in_Block, int in_Count)
        {
            InventoryStack s = new InventoryStack();
            s.SetStack(in_Block, in_Count);
            return s;
        }

        static InventoryStack Stack(ItemType in_Item, int in_Count)
        {
            InventoryStack s = new InventoryStack();
            s.SetStack(in_Item, in_Count);
            return s;
        }

        // What a player's drag does: lift from one slot, let go over another
        static void Drag(MenuWindow in_From, int in_FromX, int in_FromY, MenuWindow in_To, int in_ToX, int in_ToY)
        {
            // The lift and the release run back to back with no frame between them, so no mouse
            // movement is involved.
            in_From.ButtonArray[in_FromX, in_FromY].OnDrag();
            in_To.ButtonArray[in_ToX, in_ToY].OnMouseLeftRelease();
        }

        /// <summary>
        /// Rows are split on '/', with the row index as y and the character index as x. 'T' places
        /// planks, any other character except '.' places sticks, and only in_Material's quantity is
        /// read, never its type. Every cell is emptied first, so short or missing rows leave empty
        /// cells. An empty string clears the grid without touching in_Material, which is why null
        /// is accepted there.
        /// </summary>
        static void Fill(InventoryStack[,] in_Grid, string in_Rows, InventoryStack in_Material)
        {
            string[] rows = in_Rows.Split('/');
            for (int y = 0; y < in_Grid.GetLength(1); y++)
                for (int x = 0; x < in_Grid.GetLength(0); x++)
                {
                    in_Grid[x, y].EmptyThisStack();
                    if (y < rows.Length && x < rows[y].Length && rows[y][x] != '.')
                        in_Grid[x, y].SetStack(rows[y][x] == 'T' ? ItemType.Plank : ItemType.Stick, in_Material.StackQuantity);
                }
        }

        // One world for all five jobs: a second entry into a world in one session stays on the loading screen (not this issue's)
        [Fact]
        public void InAWorldTheBackpackBeltAndBothCraftingGridsWorkAsAPlayerUsesThem()
        {
            // A throw inside here is rethrown by Run after it has tried to leave the world.
            GameHost.Run(game =>
            {
                // Without in_Resume this deletes World 1's save first, so the world is new.
                GameHost.EnterWorld(game);
                Inventory inv = Inventory.GET;
                CraftingManager cm = CraftingManager.GET;
                MenuWindow bag = inv.InventoryWindow;
                InventoryStack[,] slots = inv.PlayerInventory;
                // Start from an empty backpack so the counts asserted below are exact.
                foreach (InventoryStack s in slots)
                    s.EmptyThisStack();

                // 1. I opens and closes the backpack and the craft grid, but not while the console takes typing
                GameHost.Press(game, Keys.I);
                Assert.True(bag.GetIsOpen && cm.PlayerCraftingWindow.GetIsOpen);
                GameHost.Press(game, Keys.I);
                Assert.False(bag.GetIsOpen || cm.PlayerCraftingWindow.GetIsOpen);
                GameHost.Press(game, Keys.OemTilde);
                Assert.True(PeldezaGame.GameDebug.DebugCommandUI.Focused);
                GameHost.Press(game, Keys.I);
                Assert.False(bag.GetIsOpen);
                GameHost.Press(game, Keys.OemTilde);
                bag.OpenControl();   // the backpack alone, as a poked workbench leaves it: I closes both
                GameHost.Press(game, Keys.I);
                Assert.False(bag.GetIsOpen || cm.PlayerCraftingWindow.GetIsOpen);

                // 2. drags: onto an empty slot, onto the same kind (up to 99, the rest back), onto another kind (back)
                bag.OpenControl();
                // Worked case: 60 dirt moves whole to the empty slot (3,3). Then 50 + 60 = 110 on
                // (1,0) caps at 99, sending 11 back to (3,3). Sand onto dirt is refused, so its 5
                // stay and the mouse stack ends empty.
                slots[0, 0].SetStack(BlockType.Dirt, 60);
                slots[1, 0].SetStack(BlockType.Dirt, 50);
                slots[2, 0].SetStack(BlockType.Sand, 5);
                Drag(bag, 0, 0, bag, 3, 3);
                Assert.True(slots[0, 0].IsStackEmpty());
                Assert.Equal(60, slots[3, 3].StackQuantity);
                Drag(bag, 3, 3, bag, 1, 0);
                Assert.Equal(99, slots[1, 0].StackQuantity);
                Assert.Equal(11, slots[3, 3].StackQuantity);
                Drag(bag, 2, 0, bag, 1, 0);
                Assert.Equal(5, slots[2, 0].StackQuantity);
                Assert.True(inv.MouseInventoryStack.IsStackEmpty());
                foreach (InventoryStack s in slots)
                    s.EmptyThisStack();

                // let go in the backpack off its slots, over a button of the closed pause window: back to its slot
                MenuWindow pause = MenuManager.GET.GameWindows.First(w => w.Title == "Paused");
                // The part of the pause window's first button that lies under the backpack.
                Rectangle overlap = Rectangle.Intersect(pause.ButtonArray[0, 0].GetDestRect, bag.GetDestRect);
                // Scans the middle row of that overlap for the first pixel not on any backpack
                // slot. First throws if there is none, which fails the test.
                Point off = Enumerable.Range(overlap.Left, overlap.Width).Select(px => new Point(px, overlap.Center.Y))
                    .First(q => !bag.ButtonArray.Cast<MenuButton>().Any(b => b.GetDestRect.Contains(q)));
                slots[0, 0].SetStack(BlockType.Sand, 5);
                bag.ButtonArray[0, 0].OnDrag();
                OptionsTests.SetMouse(off.ToVector2(), ButtonState.Pressed, ButtonState.Released);
                bag.HandleInput(Step);
                Assert.Equal(5, slots[0, 0].StackQuantity);
                Assert.True(inv.MouseInventoryStack.IsStackEmpty());
                slots[0, 0].EmptyThisStack();
                // Clears both stored mouse states so later frames don't see the pointer or its
                // button from this step.
                g_Controller.GET.MouseStates[1] = g_Controller.GET.MouseStates[0] = new MouseState();

                // the HUD's bag button pointed at is part of the menu: a click on it touches nothing in the world behind
                MenuButton hudBag = (MenuButton)typeof(GameplayScreen).GetField("HUDOpenInventory", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(GameplayScreen.GET);
                g_Controller.GET.MousePositionOnScreen = hudBag.GetDestRect.Center.ToVector2();
                GameplayScreen.GET.UpdateHUD(Step);
                Assert.Contains(g_Controller.GET.MenuRects, r => r.Contains(hudBag.GetDestRect.Center));
                // A second HUD update with the pointer at the origin, so it no longer rests over
                // the button.
                g_Controller.GET.MousePositionOnScreen = Vector2.Zero;
                GameplayScreen.GET.UpdateHUD(Step);

                // 3. number keys and shoulders choose the held stack and its object, wrapping round the belt
                InventoryStack[,] belt = inv.PlayerBelt;
                // Slot 1's own stack is swapped out into kept and swapped back at the end, which
                // leaves the world's belt as it was found.
                InventoryStack kept = Stack(ItemType.Empty, 0);
                belt[1, 0].SwapStacks(ref kept);
                belt[1, 0].SetStack(ItemType.WoodPick, 1);
                GameHost.Press(game, Keys.D2);
                Assert.Same(belt[1, 0], EquipmentManager.GET.HeldItemStack);
                Assert.IsType<WO_WoodPick>(EquipmentManager.GET.GetHeldObjectInstance);
                // Q from slot 0 wraps to slot 5, and E from 5 wraps back to 0.
                GameHost.Press(game, Keys.D1);
                GameHost.Press(game, Keys.Q);
                Assert.Same(belt[5, 0], EquipmentManager.GET.HeldItemStack);
                GameHost.Press(game, Keys.E);
                Assert.Same(belt[0, 0], EquipmentManager.GET.HeldItemStack);
                belt[1, 0].SwapStacks(ref kept);

                // 4. wood in the 2x2 grid: 4 planks a wood; let go off every slot gives the wood back, on a slot uses it
                cm.PlayerCraftingWindow.OpenControl();
                InventoryStack[,] grid = cm.PlayerCraftingStacks;
                // Worked case: 3 wood gives 3 × 4 = 12 planks.
                grid[1, 1].SetStack(BlockType.Wood, 3);
                cm.CheckPersonalCrafting();
                Assert.Equal(ItemType.Plank, cm.ResultStack.MyItemType);
                Assert.Equal(12, cm.ResultStack.StackQuantity);
                // Clicking the result button lifts it and uses up the wood.
                cm.PlayerCraftingWindow.ButtonList[0].OnMouseLeftClick();
                Assert.True(grid[1, 1].IsStackEmpty());
                NORTALOR.CONTROLLERS.g_Controller.GET.MousePositionOnScreen = new Vector2(100, 100);   // in the craft window, off its slots
                // Released off every slot, the craft is undone and the 3 wood return.
                cm.PlayerCraftingWindow.OnMouseLeftRelease();
                Assert.Equal(3, grid[1, 1].StackQuantity);
                cm.PlayerCraftingWindow.ButtonList[0].OnMouseLeftClick();
                // Released on a backpack slot, the 12 planks land there, and the grid and result
                // both end empty.
                bag.ButtonArray[2, 2].OnMouseLeftRelease();
                Assert.Equal(12, slots[2, 2].StackQuantity);
                Assert.True(grid[1, 1].IsStackEmpty() && cm.ResultStack.IsStackEmpty());
                slots[2, 2].EmptyThisStack();

                // 5. a poked workbench opens its 3x3 grid, which makes a pick the 2x2 grid cannot
                Vector3 p = Player.GET.Position + new Vector3(2, 0, 0);
                int x = (int)p.X, y = (int)p.Y, z = (int)p.Z;
                // The block already there, kept so it can be put back afterwards.
                BlockType was = World.GET.BlockAtSafe(x, y, z);
                Region r = World.GET.AddBlock(x, y, z, BlockType.WorkBench);
                World.GET.PokeBlock(x, y, z);
                WO_WorkBench bench = cm.RecentWorkBench;
                // The bench object is the last one added to the region its block went into.
                Assert.Same(r.RegionObjects.Last(), bench);
                Assert.True(bench.ChestMenu.GetIsOpen);
                // A pick pattern with 2 planks or sticks a slot; the asserted result is 2 picks.
                Fill(bench.WorkBenchCraftingStacks, "TTT/.I./.I.", Stack(ItemType.Plank, 2));
                bench.ChestMenu.OnMouseLeftRelease();
                Assert.Equal(ItemType.WoodPick, cm.ResultStack.MyItemType);
                Assert.Equal(2, cm.ResultStack.StackQuantity);
                // The three-wide top row doesn't fit in the 2x2 grid, so this partial pattern
                // yields nothing.
                Fill(grid, "TT/.I", Stack(ItemType.Plank, 1));
                cm.CheckPersonalCrafting();
                Assert.True(cm.ResultStack.IsStackEmpty());
                GameHost.Press(game, Keys.Escape);   // Esc closes the bench's window, as it does the help window
                Assert.False(bench.ChestMenu.GetIsOpen);

                Fill(grid, "", null);
                Fill(bench.WorkBenchCraftingStacks, "", null);
                var drops = SyleMex.WorldEngine.DroppedBlockOrItemManager.GET.DroppedListRendering;
                // The drop count taken before the bench is removed, so only drops added by its
                // removal are cut.
                int dropCount = drops.Count;
                World.GET.AddBlock(x, y, z, BlockType.None);
                drops.RemoveRange(dropCount, drops.Count - dropCount);   // the bench's own drop: World 1 stays as it was
                if (was != BlockType.None)
                    World.GET.AddBlock(x, y, z, was);
                // The bench object is removed by hand because taking away its block leaves it in
                // the region.
                r.RegionObjects.Remove(bench);   // digging leaves the object behind (its Bounds are never set): placed objects' issue
                MenuManager.GET.CloseAllWindows(WindowFocusType.TakeMouse, WindowFocusType.Both, WindowFocusType.Modal);
                // Saves the world, waits for the main menu and clears the last selected world.
                GameHost.LeaveWorld(game);
            });
        }

        [Fact]
        public void EveryShippedTemplateLoadsAndNamesItsResult()
        {
            GameHost.Run(game =>
            {
                // Each file under CraftingTemplates/Items and CraftingTemplates/Blocks in the
                // output folder.
                foreach (string dir in new[] { "Items", "Blocks" })
                    foreach (string file in Directory.GetFiles(Path.Combine(System.AppContext.BaseDirectory, "CraftingTemplates", dir)))
                    {
                        CraftingTemplate t = new CraftingTemplate(Path.GetFileName(file), "CraftingTemplates\\" + dir + "\\");
                        string name = Path.GetFileNameWithoutExtension(file);
                        // The file name without its extension must be the name of the template's
                        // result, an item or a block depending on the folder.
                        Assert.Equal(name, dir == "Items" ? t.ResultItem.ToString() : t.ResultBlock.ToString());
                        Assert.True(t.Yield > 0 && t.Size.X * t.Size.Y > 0);
                    }
            });
        }

        [Fact]
        public void MergingCapsAt99AndReturnsTheRest()
        {
            GameHost.Run(game =>
            {
                // Worked case: 80 + 30 = 110, so into holds 99 and from keeps the other 11.
                InventoryStack into = Stack(BlockType.Rock, 80), from = Stack(BlockType.Rock, 30);
                Assert.True(into.MergeStacks(ref from));
                Assert.Equal(99, into.StackQuantity);
                Assert.Equal(11, from.StackQuantity);

                InventoryStack pick = Stack(ItemType.WoodPick, 1), other = Stack(ItemType.WoodPick, 1);
                Assert.False(pick.MergeStacks(ref other));   // tools don't stack
            });
        }

        [Fact]
        public void ANearMissOrAnAreaTooSmallYieldsNothing()
        {
            GameHost.Run(game =>
            {
                CraftingManager cm = CraftingManager.GET;
                // Only these two templates are matched, so any other result would mean a wrong
                // match. They are cleared again at the end.
                cm.CraftingTemplates = new[] { "Stick", "WoodPick" }.Select(n => new CraftingTemplate(n + ".txt", "CraftingTemplates\\Items\\")).ToList();
                InventoryStack[,] grid = new InventoryStack[2, 2];
                // i % 2 and i / 2 map 0 to 3 onto (0,0), (1,0), (0,1) and (1,1).
                for (int i = 0; i < 4; i++)
                    grid[i % 2, i / 2] = new InventoryStack();
                ItemType item;
                BlockType block;
                int count;

                // Two planks stacked in the right column, five each, give 20 sticks.
                Fill(grid, ".T/.T", Stack(ItemType.Plank, 5));
                cm.CheckCraft(out item, out block, grid, out count, 2, 2, CraftingAreas.Personal);
                Assert.Equal(ItemType.Stick, item);
                Assert.Equal(20, count);

                // The same two planks set on a diagonal match no template, giving Empty and 0.
                Fill(grid, "T./.T", Stack(ItemType.Plank, 5));
                cm.CheckCraft(out item, out block, grid, out count, 2, 2, CraftingAreas.Personal);
                Assert.Equal(ItemType.Empty, item);
                Assert.Equal(0, count);
                cm.CraftingTemplates = null;
            });
        }
    }
}

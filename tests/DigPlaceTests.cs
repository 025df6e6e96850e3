/*
 * Tests of digging, placing, tools and block rules in World 1. InWorld waits for the menu and
 * enters the world. It finds solid ground three blocks east of the player, hands the spot above it
 * to the test, and always undoes the gold, tools, damage and position the test changed. Aim sets a
 * block, puts the 3D camera above it looking at its centre, and aims from the screen centre so the
 * player's target is that block. Mouse writes fake mouse states newest first and runs one
 * EquipmentManager update, so press, hold and tap are told apart by the order of states. Hold puts
 * a block stack or tool in one belt slot and makes it the held object. Together they check
 * targeting, damage, drops and pickup, crack faces, button layouts, tool speed and wear, pokes,
 * and the static block rules.
 */
using System;
using System.Linq;
using System.Reflection;
using Craft_World;
using Craft_World.Cameras;
using Craft_World.Inventory;
using Craft_World.Source.Gameplay;
using Craft_World.WorldEngine;
using GameStateManagement;
using LanraVan;
using LanraVan.States;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NortaLor.Source;
using NORTALOR.CONTROLLERS;
using NORTALOR.MATH;
using NORTALOR.RENDERING_2D;
using SyleMex.WorldEngine;
using Xunit;

namespace CraftWorld.Tests
{
    public class DigPlaceTests
    {
        /// <summary>
        /// Time is one 1/60 second frame at 100 seconds; Frame is a 0.3 second frame at the same
        /// total time.
        /// </summary>
        static readonly GameTime Time = new GameTime(TimeSpan.FromSeconds(100), TimeSpan.FromSeconds(1 / 60.0));
        static readonly GameTime Frame = new GameTime(TimeSpan.FromSeconds(100), TimeSpan.FromSeconds(0.3));

        /// <summary>In World 1 with the intro over, a block of in_Type set on the ground beside the player; cleans up after.</summary>
        static void InWorld(Action<MainGame, Vector3> in_Test)
        {
            GameHost.Run(game =>
            {
                // a fresh game first hands its splash over to the main menu
                Assert.True(GameHost.RunFramesUntil(game, () => g_ScreenManager.GET.GetScreens().Any(s => s is MainMenuScreen && s.ScreenState == ScreenState.Active), 60));
                GameHost.EnterWorld(game);
                Vector3 start = Player.GET.Position;
                try
                {
                    int x = (int)start.X + 3, z = (int)start.Z;
                    int y = Settings.RegionSizeY - 4;
                    // Block types up to Mushroom are the ones not solid, so this scans down from
                    // near the top to the first solid block; y + 1 is the empty spot above it.
                    while (World.GET.BlockAtSafe(x, y, z) <= BlockType.Mushroom)
                        y--;
                    in_Test(game, new Vector3(x, y + 1, z));
                }
                finally
                {
                    // The types from WoodPick to WoodRake are the tools the tests hand out; they
                    // and all gold are emptied whatever the test left.
                    foreach (InventoryStack s in Inventory.GET.PlayerBelt.Cast<InventoryStack>().Concat(Inventory.GET.PlayerInventory.Cast<InventoryStack>()))
                        if (s.MyBlockType == BlockType.Gold || s.MyItemType >= ItemType.WoodPick && s.MyItemType <= ItemType.WoodRake)
                            s.EmptyThisStack();
                    EquipmentManager.GET.BlockDamages.Clear();
                    Player.GET.Position = start;
                    GameHost.LeaveWorld(game);
                }
            });
        }

        /// <summary>Puts in_Type at in_Block and looks down at it from above, touching the screen's centre.</summary>
        static void Aim(Vector3 in_Block, BlockType in_Type)
        {
            World.GET.AddBlock((int)in_Block.X, (int)in_Block.Y, (int)in_Block.Z, in_Type);
            Camera3D camera = (Camera3D)PeldezaGame.GameCamera;
            // The camera sits 2.3 above the block, 0.9 off in Z and centred in X, so the centre
            // ray hits the block's top.
            camera.Position = in_Block + new Vector3(0.5f, 2.3f, 0.9f);
            camera.LookAt(in_Block + new Vector3(0.5f));
            Viewport vp = g_Camera2D.Device.Viewport;
            g_Controller.GET.WorldTouchScreen = new Vector2(vp.Width / 2f, vp.Height / 2f);
            // The target is worked out from the touch point at the screen centre set just above.
            Player.GET.UpdateTargetPoint(Time);
            // Clears any dig in progress so each aim starts fresh.
            BlockHelper.DiggingBlockData.Kill();
        }

        static int Count(BlockType in_Type)
        {
            return Inventory.GET.PlayerBelt.Cast<InventoryStack>().Concat(Inventory.GET.PlayerInventory.Cast<InventoryStack>())
                .Where(s => s.MyBlockType == in_Type).Sum(s => s.StackQuantity);
        }

        /// <summary>The newest mouse states, newest first, as g_Controller keeps them; the game's own update then runs on them.</summary>
        static void Mouse(params (bool Left, bool Right)[] in_States)
        {
            for (int i = 0; i < in_States.Length; i++)
                g_Controller.GET.MouseStates[i] = new MouseState(0, 0, 0, in_States[i].Left ? ButtonState.Pressed : ButtonState.Released,
                    ButtonState.Released, in_States[i].Right ? ButtonState.Pressed : ButtonState.Released, ButtonState.Released, ButtonState.Released);
            // Matches the 100 second total of Frame, so the update sees one clock.
            GameplayScreen.GET.TimeInSecondsSinceStart = 100;
            EquipmentManager.GET.Update(Frame);
        }

        static InventoryStack Hold(ItemType in_Item, BlockType in_Block, int in_Quantity)
        {
            // Belt slot (5, 0) is reused by every Hold, replacing what it held.
            InventoryStack slot = Inventory.GET.PlayerBelt[5, 0];
            if (in_Block != BlockType.None)
                slot.SetStack(in_Block, in_Quantity);
            else
                slot.SetStack(in_Item, in_Quantity);
            // Clearing the held object first makes SetAsHeldStack build a new held instance for
            // the slot.
            EquipmentManager.GET.SetStackAsHeldObject(null);
            slot.SetAsHeldStack();
            return slot;
        }

        [Fact]
        public void EverySolidKindIsTargetedAndOneDugToNoHealthDropsAndDropsInReachArePickedUp()
        {
            InWorld((game, block) =>
            {
                foreach (BlockType kind in new[] { BlockType.Dirt, BlockType.Grass, BlockType.Rock, BlockType.Wood, BlockType.Sand, BlockType.Leaves, BlockType.Gold })
                {
                    Aim(block, kind);
                    Assert.True(Player.GET.isTouchingABlock, kind.ToString());
                    // Every solid kind listed, Gold included, is hit at the aimed block.
                    Assert.Equal(block, Player.GET.targetPointInt);
                }

                int held = Count(BlockType.Gold), drops = DroppedBlockOrItemManager.GET.DroppedListRendering.Count;
                Player.GET.DigBlock(2f, Time);
                // One hit of 2 leaves Damage at 1 - 2 / health; gold with health 10 would give
                // 0.8.
                Assert.Equal(1f - 2f / BlockHelper.GetHealth(BlockType.Gold), EquipmentManager.GET.BlockDamages[block].Damage, 3);
                // Up to 30 more hits of 2 until the block is gone.
                for (int i = 0; i < 30 && World.GET.BlockAtSafe((int)block.X, (int)block.Y, (int)block.Z) != BlockType.None; i++)
                    Player.GET.DigBlock(2f, Time);

                Assert.Equal(BlockType.None, World.GET.BlockAtSafe((int)block.X, (int)block.Y, (int)block.Z));
                // The damage entry goes with the dug block.
                Assert.Empty(EquipmentManager.GET.BlockDamages);
                DroppedBlockOrItem drop = DroppedBlockOrItemManager.GET.DroppedListRendering.Last();
                Assert.Equal(drops + 1, DroppedBlockOrItemManager.GET.DroppedListRendering.Count);
                Assert.Equal(BlockType.Gold, drop.MyBlockType);

                // Standing 0.6 above the drop puts it in reach for the next update.
                Player.GET.Position = drop.Position + drop.PositionOffset + new Vector3(0, 0.6f, 0);
                DroppedBlockOrItemManager.GET.Update(Time);
                Assert.Equal(held + 1, Count(BlockType.Gold));
                Assert.DoesNotContain(drop, DroppedBlockOrItemManager.GET.DroppedListRendering);

                // every drop in reach is taken in the same pass
                DroppedBlockOrItem[] near = Enumerable.Range(0, 3).Select(i =>
                    DroppedBlockOrItemManager.GET.AddDroppedBlockOrItem(BlockType.Gold, drop.Position - new Vector3(0.5f), 0f, true, 1)).ToArray();
                DroppedBlockOrItemManager.GET.Update(Time);
                // One update collects all three, bringing the count to held + 4.
                Assert.Equal(held + 4, Count(BlockType.Gold));
                Assert.Empty(DroppedBlockOrItemManager.GET.DroppedListRendering.Intersect(near));

                // eight blocks high in the air partly dug: the cracks over all their six sides are built
                Vector3[] high = Enumerable.Range(0, 8).Select(i => new Vector3(block.X + 2 * i, Settings.RegionSizeY - 6, block.Z)).ToArray();
                foreach (Vector3 b in high)
                {
                    Aim(b, BlockType.Rock);
                    Player.GET.DigBlock(1f, Time);
                }
                EquipmentManager.GET.Draw(Time);
                // Draw builds a crack face on all six sides of each damaged block: 8 × 6 = 48.
                Assert.Equal(8 * 6, typeof(EquipmentManager).GetField("Faces", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(EquipmentManager.GET));
                foreach (Vector3 b in high)
                    World.GET.AddBlock((int)b.X, (int)b.Y, (int)b.Z, BlockType.None);
            });
        }

        [Fact]
        public void ABlockStackHeldPlacesOneOnTheTargetNotInsideThePlayerByEitherButtonLayout()
        {
            InWorld((game, block) =>
            {
                InventoryStack stack = Hold(ItemType.Block, BlockType.Gold, 3);
                Assert.IsType<WO_Block>(EquipmentManager.GET.GetHeldObjectInstance);

                // the slot was just chosen (by key): a right click places at once
                Aim(block, BlockType.Rock);
                // Right pressed now with nothing before is a fresh press, which places gold on top
                // at y + 1, leaving 2.
                Mouse((false, true), (false, false));
                Assert.Equal(BlockType.Gold, World.GET.BlockAtSafe((int)block.X, (int)block.Y + 1, (int)block.Z));
                Assert.Equal(2, stack.StackQuantity);

                Aim(block + Vector3.Up, BlockType.Gold);
                // Marking the spot above as inside the player makes PlaceBlock refuse it.
                Player.GET.PlayerInsideBlocks.Add(new Point3D((int)block.X, (int)block.Y + 2, (int)block.Z));
                Assert.False(Player.GET.PlaceBlock(BlockType.Gold));
                Player.GET.PlayerInsideBlocks.Clear();
                Assert.Equal(BlockType.None, World.GET.BlockAtSafe((int)block.X, (int)block.Y + 2, (int)block.Z));

                // left held is the secondary action, a dig; not swapped, right is, and left places
                Aim(block + Vector3.Up, BlockType.Rock);
                // Left pressed in both states is a hold; with the default swapped layout that is
                // the dig.
                Mouse((true, false), (true, false));
                Assert.True(EquipmentManager.GET.BlockDamages.ContainsKey(block + Vector3.Up));
                Settings.GameSettings.PrimaryActionSwapped = false;
                try
                {
                    EquipmentManager.GET.BlockDamages.Clear();
                    Aim(block + Vector3.Up, BlockType.Rock);
                    // Not swapped, a fresh right press digs instead.
                    Mouse((false, true), (false, false));
                    Assert.True(EquipmentManager.GET.BlockDamages.ContainsKey(block + Vector3.Up));
                    // Not swapped, a fresh left press places the gold at y + 2.
                    Mouse((true, false), (false, false), (false, false));
                    Assert.Equal(BlockType.Gold, World.GET.BlockAtSafe((int)block.X, (int)block.Y + 2, (int)block.Z));
                }
                finally
                {
                    // The swapped layout is put back even if an assert failed.
                    Settings.GameSettings.PrimaryActionSwapped = true;
                }
            });
        }

        [Fact]
        public void EachToolDigsItsMaterialFasterAndWearsAndAWornOutToolLeavesHandAndSlot()
        {
            InWorld((game, block) =>
            {
                // Each entry pairs a tool with a material and the damage of one use: 4 for wood
                // tools on their own material, 8 for stone ones, 1.2 on the wrong one.
                var tools = new (ItemType Tool, BlockType Block, float Damage)[]
                {
                    (ItemType.WoodAxe, BlockType.Wood, 4f), (ItemType.WoodAxe, BlockType.Rock, 1.2f),
                    (ItemType.StoneAxe, BlockType.Wood, 8f), (ItemType.WoodPick, BlockType.Rock, 4f),
                    (ItemType.WoodPick, BlockType.Dirt, 1.2f), (ItemType.StonePick, BlockType.Ore, 8f),
                    (ItemType.WoodShovel, BlockType.Grass, 4f), (ItemType.WoodShovel, BlockType.Rock, 1.2f),
                    (ItemType.StoneShovel, BlockType.Sand, 8f),
                };
                foreach (var t in tools)
                {
                    Hold(t.Tool, BlockType.None, 1);
                    WorldObjectBase tool = EquipmentManager.GET.GetHeldObjectInstance;
                    Aim(block, t.Block);
                    tool.PrimaryAction(Time);
                    // The damage is the block's full health minus what is left after the use.
                    Assert.Equal(t.Damage, BlockHelper.GetHealth(t.Block) - EquipmentManager.GET.BlockDamages[block].Health, 3);
                    // Each use wears the tool by the material's factor from full health.
                    Assert.Equal(tool.MaxDegradationHP - BlockHelper.MaterialToToolDamageFactor(t.Block), tool.DegradationHP, 3);
                    EquipmentManager.GET.BlockDamages.Clear();
                }

                // the rake mends a dug dirt block
                Hold(ItemType.WoodRake, BlockType.None, 1);
                Aim(block, BlockType.Dirt);
                Player.GET.DigBlock(2f, Time);
                // The rake's secondary action mends the dug dirt and removes its damage entry.
                EquipmentManager.GET.GetHeldObjectInstance.SecondaryAction(Time);
                Assert.Empty(EquipmentManager.GET.BlockDamages);
                // After that one use the rake's health reads 39.
                Assert.Equal(39f, EquipmentManager.GET.GetHeldObjectInstance.DegradationHP);

                // worn out: gone from the hand and the slot, and the hand digs again
                InventoryStack slot = Hold(ItemType.WoodPick, BlockType.None, 1);
                // The private health is set to 1 so the next use wears the pick out.
                typeof(WorldObjectBase).GetField("internalDegradationHP", BindingFlags.Instance | BindingFlags.NonPublic)
                    .SetValue(EquipmentManager.GET.GetHeldObjectInstance, 1f);
                Aim(block, BlockType.Rock);
                EquipmentManager.GET.GetHeldObjectInstance.PrimaryAction(Time);
                Assert.True(slot.IsStackEmpty());
                // A worn-out tool leaves both the slot and the hand.
                Assert.Null(EquipmentManager.GET.GetHeldObjectInstance);
                EquipmentManager.GET.BlockDamages.Clear();
                Aim(block, BlockType.Rock);
                EquipmentManager.GET.DoSecondaryAction(Time);
                // With nothing held, the secondary action digs with the hand for 2.
                Assert.Equal(BlockHelper.GetHealth(BlockType.Rock) - 2f, EquipmentManager.GET.BlockDamages[block].Health);
            });
        }

        [Fact]
        public void AShortTapOnAPokeableBlockPokesItsObject()
        {
            InWorld((game, block) =>
            {
                Aim(block, BlockType.Explosive);
                PokeCounter counter = new PokeCounter(block);
                // Regions are keyed by X and Z floored to a multiple of 16: x 37 gives 32.
                Region r = World.GET.RegionsInMemory[(int)block.X / 16 * 16, (int)block.Z / 16 * 16];
                r.RegionObjects.Add(counter);
                try
                {
                    // Released now, pressed before, released before that is a short tap, which
                    // pokes the targeted block's object once.
                    Mouse((false, false), (true, false), (false, false));
                    Assert.Equal(1, counter.Pokes);
                }
                finally
                {
                    // The counter is taken out so the region is left as it was.
                    r.RegionObjects.Remove(counter);
                }
            });
        }

        class PokeCounter : WO_Block
        {
            public int Pokes;
            public PokeCounter(Vector3 in_Pos) : base(0) { TypeOfBlock = BlockType.Explosive; Position = in_Pos; }
            /// <summary>
            /// Counts pokes in place of the block's own reaction.
            /// </summary>
            public override void Poke() { Pokes++; }
        }

        [Fact]
        public void BlockRulesForDiggingAttachingAndSolidity()
        {
            // Every type between Mushroom and ERROR is solid, and all but BedRock can be dug.
            foreach (BlockType kind in Enum.GetValues<BlockType>().Where(k => k > BlockType.Mushroom && k < BlockType.ERROR))
            {
                Assert.True(kind.IsPhysicsSolidBlock(), kind.ToString());
                Assert.Equal(kind != BlockType.BedRock, kind.IsDiggable());
            }
            foreach (BlockType kind in new[] { BlockType.None, BlockType.Water, BlockType.Grass1, BlockType.Flower2, BlockType.Mushroom })
            {
                Assert.False(kind.IsPhysicsSolidBlock());
                Assert.False(kind.IsDiggable());
            }
            // None of these can be attached to, while the next five, BedRock included, can.
            Assert.All(new[] { BlockType.None, BlockType.Water, BlockType.Torch, BlockType.Lantern, BlockType.Painting, BlockType.Ladder, BlockType.WoodDoor },
                k => Assert.False(k.IsCanAttachTo()));
            Assert.All(new[] { BlockType.Dirt, BlockType.Rock, BlockType.Wood, BlockType.Chest, BlockType.BedRock }, k => Assert.True(k.IsCanAttachTo()));
            // BedRock's health is -1, which goes with it being the one solid type that cannot be
            // dug.
            Assert.Equal(-1, BlockHelper.GetHealth(BlockType.BedRock));
            Assert.True(BlockHelper.IsPokeable(BlockType.Chest) && !BlockHelper.IsPokeable(BlockType.Dirt));
        }
    }
}

/*
 * Tests that placing and digging a torch, chest, resurrection stone, wood door, lantern and
 * painting changes the live world, player and particles the way playing does, and that particles
 * age out. Each world test enters the world inside GameHost.Run, places blocks near the player
 * through Put, checks region objects, light, solidity or player state, digs the blocks out again
 * and leaves. Put waits for the placement thread before returning, so the checks after it see
 * finished work. The tests share the World.GET, Player.GET and manager singletons, which is why
 * each removes what it placed.
 */
using System;
using System.Linq;
using Craft_World;
using Craft_World.Inventory;
using Craft_World.Source.Gameplay;
using Craft_World.WorldEngine;
using LanraVan;
using Microsoft.Xna.Framework;
using NORTALOR.MANAGERS;
using NORTALOR.MATH;
using SyleMex.WorldEngine;
using Xunit;

namespace CraftWorld.Tests
{
    public class ObjectTests
    {
        // A cell two steps from the player in x and z; y is given.
        static Point3D Cell(int in_Y)
        {
            // The casts truncate, so a player at x = 10.7 gives x = 12.
            return new Point3D((int)Player.GET.Position.X + 2, in_Y, (int)Player.GET.Position.Z + 2);
        }

        // Places or digs as the player's actions do: World.AddBlock, then wake the placement thread and wait for it.
        static Region Put(MainGame in_Game, Point3D in_Cell, BlockType in_Type)
        {
            Region r = World.GET.AddBlock(in_Cell.x, in_Cell.y, in_Cell.z, in_Type);
            // IsMicroPipeAsleep is cleared before the signal so the wait below cannot be satisfied
            // by a sleep left over from an earlier placement; the assert fails the test if the
            // thread does not report asleep again within the limit of 10.
            World.GET.IsMicroPipeAsleep = false;
            World.GET.PlacementSignaler.Set();
            Assert.True(GameHost.RunFramesUntil(in_Game, () => World.GET.IsMicroPipeAsleep, 10));
            // The region AddBlock returns is handed back so callers can search its RegionObjects.
            return r;
        }

        // The highest cell of in_Cell's column that stands on a block things can be placed on.
        static Point3D Surface(Point3D in_Cell)
        {
            // The scan walks down one cell at a time until the cell below is attachable: with
            // ground at y = 40 and air above it, the loop stops at y = 41.
            int y = Settings.RegionSizeY - 3;
            while (!World.GET.BlockAtSafe(in_Cell.x, y - 1, in_Cell.z).IsCanAttachTo())
                y--;
            return new Point3D(in_Cell.x, y, in_Cell.z);
        }

        [Fact]
        public void ATorchLightsTheCaveAroundItAndDiggingItOutDarkensItAgain()
        {
            GameHost.Run(game =>
            {
                GameHost.EnterWorld(game);
                Point3D torch = Cell(5), beside = torch + new Point3D(1, 0, 0);
                // Regions are indexed by the world x and z of their corner, rounded down to a
                // multiple of 16: x = 37 gives 37 / 16 * 16 = 32, and 37 % 16 = 5 is the cell
                // inside it.
                Region r = World.GET.RegionsInMemory[torch.x / 16 * 16, torch.z / 16 * 16];
                Region rb = World.GET.RegionsInMemory[beside.x / 16 * 16, beside.z / 16 * 16];
                // Both cells at y = 5 are emptied directly in their regions, so the torch stands
                // in an air pocket and the cell beside it is air whose light can be read.
                r.AddBlock(torch.x % 16, 5, torch.z % 16, BlockType.None);
                rb.AddBlock(beside.x % 16, 5, beside.z % 16, BlockType.None);
                byte dark = World.GET.LightAtSafe(beside.x, beside.y, beside.z);

                Put(game, torch, BlockType.Torch);
                Assert.Contains(r.RegionObjects, o => o is WO_Torch && o.Position == torch.ToVector3());
                Assert.Equal(BlockType.Torch, World.GET.BlockAtSafe(torch.x, torch.y, torch.z));
                // The light spreads over later frames, so the test waits for the neighbour to get
                // brighter instead of reading it at once.
                Assert.True(GameHost.RunFramesUntil(game, () => World.GET.LightAtSafe(beside.x, beside.y, beside.z) > dark, 10));
                World.GET.PokeBlock(torch.x, torch.y, torch.z);

                Put(game, torch, BlockType.None);
                Assert.DoesNotContain(r.RegionObjects, o => o is WO_Torch && o.Position == torch.ToVector3());
                // Digging the torch out must bring the neighbour's light back to exactly the value
                // read before the torch was placed.
                Assert.Equal(dark, World.GET.LightAtSafe(beside.x, beside.y, beside.z));
                GameHost.LeaveWorld(game);
            });
        }

        [Fact]
        public void AChestOpensWithTheBackpackKeepsItsStacksInItsSaveAndDropsThemWhenDug()
        {
            GameHost.Run(game =>
            {
                GameHost.EnterWorld(game);
                Point3D at = Surface(Cell(0));
                Region r = Put(game, at, BlockType.Chest);
                // Single fails on zero or several matches, so placing must create exactly one
                // chest object at that position.
                WO_Chest chest = r.RegionObjects.OfType<WO_Chest>().Single(o => o.Position == at.ToVector3());
                chest.Poke();
                // One poke must open both the chest menu and the backpack window; both are then
                // closed so later steps start with no window open.
                Assert.True(chest.ChestMenu.GetIsOpen && Craft_World.Inventory.Inventory.GET.InventoryWindow.GetIsOpen);
                chest.ChestMenu.CloseControl();
                Craft_World.Inventory.Inventory.GET.InventoryWindow.CloseControl();

                // A save and a load into a fresh WO_Chest by the same ID must bring back slot [1,
                // 2] with its type, its count and the chest's position.
                chest.Items[1, 2].SetStack(BlockType.Sand, 7);
                chest.SaveToFile();
                WO_Chest loaded = new WO_Chest();
                loaded.LoadFromFile(chest.GetID);
                Assert.Equal(BlockType.Sand, loaded.Items[1, 2].MyBlockType);
                Assert.Equal(7, loaded.Items[1, 2].StackQuantity);
                Assert.Equal(at.ToVector3(), loaded.Position);

                Put(game, at, BlockType.None);
                // Digging removes the chest object, and its sand stack must turn up among the
                // dropped items.
                Assert.DoesNotContain(chest, r.RegionObjects);
                Assert.Contains(DroppedBlockOrItemManager.GET.DroppedListRendering, d => d.MyBlockType == BlockType.Sand);
                GameHost.LeaveWorld(game);
            });
        }

        [Fact]
        public void TheResurrectionStoneSetsTheSpawnAndDiggingItResetsIt()
        {
            GameHost.Run(game =>
            {
                GameHost.EnterWorld(game);
                Point3D at = Surface(Cell(0));
                Put(game, at, BlockType.ResurrectionStone);
                Assert.True(Player.GET.HasPlacedResurrectionStone);
                // The spawn is set two cells above the stone.
                Assert.Equal(at.ToVector3() + Vector3.Up * 2, Player.GET.SpawnPosition);

                // Digging the stone clears the flag, puts the spawn back to the default and
                // removes the object.
                Region r = Put(game, at, BlockType.None);
                Assert.False(Player.GET.HasPlacedResurrectionStone);
                Assert.Equal(Player.GET.GetDefaultSpawnPosition, Player.GET.SpawnPosition);
                Assert.DoesNotContain(r.RegionObjects, o => o is WO_ResurrectionStone);
                GameHost.LeaveWorld(game);
            });
        }

        [Fact]
        public void AWoodDoorStandsTwoHighAndBlocksTheWay()
        {
            GameHost.Run(game =>
            {
                GameHost.EnterWorld(game);
                Point3D at = Surface(Cell(0));
                Put(game, at, BlockType.WoodDoor);
                // The door fills the cell it was placed in and the one above, but not the one
                // above that.
                Assert.True(World.GET.SolidAt(at.x, at.y, at.z));
                Assert.True(World.GET.SolidAt(at.x, at.y + 1, at.z));
                Assert.False(World.GET.SolidAt(at.x, at.y + 2, at.z));

                // Both door cells are dug, the upper one first, before the lower cell must stop
                // being solid.
                Put(game, at + new Point3D(0, 1, 0), BlockType.None);
                Put(game, at, BlockType.None);
                Assert.False(World.GET.SolidAt(at.x, at.y, at.z));
                GameHost.LeaveWorld(game);
            });
        }

        [Fact]
        public void PlacedObjectsAreDrawnAndComeBackWithTheirKindsAndPlacesAfterAResume()
        {
            GameHost.Run(game =>
            {
                GameHost.EnterWorld(game);
                BlockType[] kinds = { BlockType.Torch, BlockType.Lantern, BlockType.Painting };
                Point3D start = Surface(Cell(0));
                // The three cells are at x offsets -1, 0 and +1 and 3 further in z from start,
                // each dropped to its own column's surface: start (10, 41, 20) gives columns 9, 10
                // and 11 at z = 23.
                Point3D[] at = kinds.Select((k, i) => Surface(start + new Point3D(i - 1, 0, 3))).ToArray();
                for (int i = 0; i < kinds.Length; i++)
                    Put(game, at[i], kinds[i]);
                // With the particle list cleared, a single frame must emit a particle above the
                // torch's cell.
                UniversalParticleManager.GET.Particles.Clear();
                game.RunOneFrame();
                Assert.Contains(UniversalParticleManager.GET.Particles, p => p.Position.Y > at[0].y);
                Assert.NotEmpty(WO_Painting.PaintingTextures);

                GameHost.LeaveWorld(game);
                // Re-entering with true is the resume; each object must come back with its kind
                // and position and is then dug, leaving the world as it was found.
                GameHost.EnterWorld(game, true);
                // All three objects are looked up in the region holding at[0].
                Region r = World.GET.RegionsInMemory[at[0].x / 16 * 16, at[0].z / 16 * 16];
                for (int i = 0; i < kinds.Length; i++)
                {
                    Assert.Contains(r.RegionObjects, o => o.TypeOfBlock == kinds[i] && o.Position == at[i].ToVector3());
                    Put(game, at[i], BlockType.None);
                }
                GameHost.LeaveWorld(game);
            });
        }

        [Fact]
        public void ParticlesOfAKnownKindLiveTheirLifeTimeAndThenDie()
        {
            GameHost.Run(game =>
            {
                UniversalParticleManager upm = UniversalParticleManager.GET;
                upm.Particles.Clear();
                // Four particles of a known kind are added; the unknown kind must add none, so the
                // count stays 4.
                upm.AddParticles("PsDirt", Vector3.Zero, 4);
                upm.AddParticle("NoSuchKind", Vector3.Zero);
                Assert.Equal(4, upm.Particles.Count);
                Vector3 before = upm.Particles[0].Position;

                // After 0.5 s of elapsed time the particles are still alive and have moved; after
                // another 0.6 s (1.1 s in all) every one is gone, so their lifetime falls after
                // 0.5 s and by 1.1 s.
                upm.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.5)));
                Assert.Equal(4, upm.Particles.Count);
                Assert.NotEqual(before, upm.Particles[0].Position);
                upm.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.6)));
                Assert.Empty(upm.Particles);
            });
        }
    }
}

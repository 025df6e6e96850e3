/*
 * Tests world generation, streaming and the data structures behind them. Generate seeds six static
 * Perlin noise sources from one seed and fills a single region, and the save tests use it too. The
 * other tests select a slot and follow regions loading around a moving player, regenerate on X,
 * and check determinism by seed, downlighting, the buffer pool, lookups across a region border,
 * the reset of a pooled region, RegionPoint equality, and adds to a SafeDictionary while it is
 * enumerated.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Craft_World.Network;
using Craft_World.WorldEngine;
using Craft_World.WorldEngine.Generators;
using Craftworld.Peldeza.generators;
using Craftworld.Peldeza.noise;
using GameStateManagement;
using LanraVan;
using LanraVan.States;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NortaLor.Source.Types;
using Xunit;

namespace CraftWorld.Tests
{
    public class WorldTests
    {
        /// <summary>
        /// Writes the static _pGen1 to _pGen6 with seeds in_Seed to in_Seed + 5 (seed 7 gives 7 to
        /// 12), so every call replaces shared generator state. It then resets a new region to the
        /// point and fills 16 by RegionSizeY by 16 cells.
        /// </summary>
        internal static Region Generate(int in_Seed, int in_X, int in_Z)
        {
            ChunkGenerator._pGen1 = new PerlinNoise(in_Seed);
            ChunkGenerator._pGen2 = new PerlinNoise(in_Seed + 1);
            ChunkGenerator._pGen3 = new PerlinNoise(in_Seed + 2);
            ChunkGenerator._pGen4 = new PerlinNoise(in_Seed + 3);
            ChunkGenerator._pGen5 = new PerlinNoise(in_Seed + 4);
            ChunkGenerator._pGen6 = new PerlinNoise(in_Seed + 5);
            Region r = new Region();
            r.ResetAndReadyForPipeline(new RegionPoint(in_X, in_Z));
            new SimpleTerrainGenerator().GenerateRegionDirectly(16, Settings.RegionSizeY, 16, r.RegionPosition, r);
            return r;
        }

        [Fact]
        public void ASlotChosenLoadsItsWorldWhichStreamsAroundThePlayerAndRegeneratesOnX()
        {
            GameHost.Run(game =>
            {
                GameHost.ForgetWorld1(); // a new world, as each test's (another test may have left World 1 anywhere)
                GameHost.OpenWorldSelect(game);
                GameHost.Press(game, Keys.Enter);
                // Enter picked the first slot, which records 1 and names the world World 1.
                Assert.Equal(1, Settings.GameSettings.LastSelectedWorld);
                Assert.Equal("World 1", GameManager.GET.CurrentWorldSummary.GetCurrentWorldName);

                // the loading screen hands over once half the regions are in; the regions get drawn
                int all = (2 * Settings.GameSettings.RegionViewDistance + 1) * (2 * Settings.GameSettings.RegionViewDistance + 1);
                Assert.True(GameHost.RunFramesUntil(game, () => g_ScreenManager.GET.GetScreens().Any(s => s is GameplayScreen)
                    && !g_ScreenManager.GET.GetScreens().Any(s => s is LoadingScreenCraftWorld) && World.GET.RegionsToRender.Count > 0, 90));
                // At least half of MemoryMapRegionCount must have loaded by the time gameplay
                // shows.
                Assert.True(WorldSelectScreen.RegionsLoadedThisGame >= Settings.MemoryMapRegionCount * 0.5f);

                // streaming follows the player: the regions around the new position, and only those
                Player.GET.Position += new Vector3(16 * 6, 0, 0);
                // The origin of the player's region after the move, with the same rounding as the
                // save test.
                RegionPoint centre = new RegionPoint((int)Player.GET.Position.X / 16 * 16, (int)Player.GET.Position.Z / 16 * 16);
                // Exactly all regions, each within view distance times 16 of the centre on both
                // axes, so no old region may stay loaded.
                bool ok = GameHost.RunFramesUntil(game, () => World.GET.RegionsInMemory.Count == all && World.GET.RegionsInMemory.Keys.All(k =>
                    Math.Abs(k.X - centre.X) <= 16 * Settings.GameSettings.RegionViewDistance && Math.Abs(k.Z - centre.Z) <= 16 * Settings.GameSettings.RegionViewDistance), 120);
                Assert.True(ok, string.Join(",", g_ScreenManager.GET.GetScreens().Select(s => s.GetType().Name)) + " at " + Player.GET.Position + ": " + World.GET.RegionsInMemory.Count + " regions");

                // X regenerates what is loaded
                Region r = World.GET.RegionsInMemory[centre];
                // Generation must finish before the snapshot, or the clone would hold partial
                // data.
                Assert.True(GameHost.RunFramesUntil(game, () => r.AsyncGeneratingDone, 30));
                BlockType[] generated = (BlockType[])r.BlockData.Clone();
                // Fills every cell with brick, so only a regeneration can bring the snapshot back.
                Array.Fill(r.BlockData, BlockType.Brick);
                GameHost.Press(game, Keys.X);
                Assert.Equal(generated, r.BlockData);

                GameHost.LeaveWorld(game);
            });
        }

        [Fact]
        public void ARegionIsGeneratedFromItsSeed()
        {
            GameHost.Run(game =>
            {
                Region a = Generate(100, 3840, 3856);
                // By the z * RegionSizeY + y layout seen in the border test, the first 40 entries
                // are the lowest 40 cells of column (0, 0).
                Assert.Equal(BlockType.BedRock, a.BlockAt(5, 0, 5));
                Assert.Equal(BlockType.None, a.BlockAt(5, 126, 5));
                Assert.Contains(BlockType.Rock, a.BlockData.Take(40));
                // The same seed gives identical data, and another seed changes it.
                Assert.Equal(a.BlockData, Generate(100, 3840, 3856).BlockData);
                Assert.NotEqual(a.BlockData, Generate(200, 3840, 3856).BlockData);
            });
        }

        [Fact]
        public void DownlightingDarkensBelowTheFirstSolidBlock()
        {
            GameHost.Run(game =>
            {
                Region r = new Region();
                // In column (0, 0) by that layout, index 60 is y = 60, so 61 lies above the rock
                // and 59 below it.
                r.BlockData[60] = BlockType.Rock;
                // Startup runs before LM_PipeLine is used.
                LightingManager.Startup();
                LightingManager.LM_PipeLine.GenerateBaseDownlighting(r);
                Assert.True(r.LightingData[61] > r.LightingData[59]);
                Assert.True(r.LightingData[100] > r.LightingData[30]);
            });
        }

        [Fact]
        public void AnEmptyBufferPoolMakesIndicesForTheWholeRequest()
        {
            GameHost.Run(game =>
            {
                RegionBufferManager.GET.Startup();
                RegionBufferManager.GET.WorldVertexBuffers.Clear();
                // Emptying the pool forces a new group; asking for 50000 requires at least 75000
                // indices.
                DynamicBufferGroup made = RegionBufferManager.GET.GetEmptyBufferGroup(50000);
                Assert.True(made.BufferIndices.IndexCount >= 50000 * 1.5);
            });
        }

        [Fact]
        public void BlockAtLooksAcrossTheBorderIntoTheNeighbour()
        {
            GameHost.Run(game =>
            {
                Region r = new Region(), east = new Region();
                // Only the east neighbour is set; x = 16 is one past the last local x of 15, so
                // the lookup reads the east region at x = 0.
                r._E = east;
                // East local (0, 7, 5) is index 5 * RegionSizeY + 7.
                east.BlockData[5 * Settings.RegionSizeY + 7] = BlockType.Gold;
                Assert.Equal(BlockType.Gold, r.BlockAt(16, 7, 5));
                // A height equal to RegionSizeY is past the top and reads as None.
                Assert.Equal(BlockType.None, r.BlockAt(3, Settings.RegionSizeY, 3));
            });
        }

        [Fact]
        public void APooledRegionStartsAgainUngenerated()
        {
            GameHost.Run(game =>
            {
                Region r = new Region();
                r.AsyncGeneratingDone = true;
                r.CurrentUnsavedEditCount = 3;
                // Resetting for reuse clears the generated flag and the unsaved edit count set
                // just above.
                r.ResetAndReadyForPipeline(new RegionPoint(16, 32));
                Assert.False(r.AsyncGeneratingDone);
                Assert.Equal(0, r.CurrentUnsavedEditCount);
            });
        }

        [Fact]
        public void RegionPointsAreEqualByValue()
        {
            Assert.Equal(new RegionPoint(16, -32), new RegionPoint(16, -32));
            Assert.Equal(new RegionPoint(16, -32).GetHashCode(), new RegionPoint(16, -32).GetHashCode());
            // Swapping the two coordinates makes a different point.
            Assert.NotEqual(new RegionPoint(16, -32), new RegionPoint(-32, 16));
        }

        [Fact]
        public void SafeDictionaryTakesAddsWhileAnotherThreadEnumerates()
        {
            SafeDictionary<RegionPoint, int> d = new SafeDictionary<RegionPoint, int>();
            // The reader enumerates 200 times while the main thread adds 5000 entries; an
            // exception in the reader comes out at Wait and fails the test.
            Task reader = Task.Run(() => { for (int i = 0; i < 200; i++) foreach (var kvp in d) { } });
            for (int i = 0; i < 5000; i++)
                d.Add(new RegionPoint(i, i), i);
            reader.Wait();
            Assert.Equal(5000, d.Count);
        }
    }
}

/*
 * Exercises the save path of a world from several sides: a pause-menu Exit followed by Resume
 * Game, a region saved when the player moves away, the world select text built from a save cache
 * and summary, a region written to a memory stream and read back, and the fallbacks for a missing
 * summary or an unreadable cache. The helpers find the top solid block of a column, change one
 * block the way play does, and turn the first belt row into one string that can be compared after
 * a reload. The tests share the static World, Inventory and GameManager singletons and the
 * isolated store, so several of them delete their files or restore trial mode afterwards.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using Craft_World.Inventory;
using Craft_World.Network;
using Craft_World.WorldEngine;
using DorteRen;
using GameStateManagement;
using LanraVan;
using LanraVan.States;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using NortaLor.Source;
using NortaLor.Source.Types;
using NORTALOR.CONTROLLERS;
using SyleMex.WorldEngine;
using Xunit;

namespace CraftWorld.Tests
{
    public class SaveTests
    {
        /// <summary>
        /// Scans down from two below Settings.RegionSizeY until BlockAtSafe returns something other
        /// than None, and returns that height. If the top solid block of a column is at 64, it
        /// returns 64, and callers add one to get the air cell above it.
        /// </summary>
        static int Top(int in_X, int in_Z)
        {
            int y = Settings.RegionSizeY - 2;
            while (World.GET.BlockAtSafe(in_X, y, in_Z) == BlockType.None)
                y--;
            return y;
        }

        /// <summary>
        /// Changes one world block and then starts the world's processing again, so the change is
        /// handled as an edit made in play rather than sitting unnoticed in the block data.
        /// </summary>
        static void Edit(int in_X, int in_Y, int in_Z, BlockType in_Type)
        {
            World.GET.AddBlock(in_X, in_Y, in_Z, in_Type); // then wakes the placement thread, as the player's dig and place do
            World.GET.IsMicroPipeAsleep = false;
            World.GET.PlacementSignaler.Set();
        }

        /// <summary>
        /// Joins the six slots of belt row 0 as item type/block type/quantity, separated by commas,
        /// so one Assert.Equal catches a change to any slot after the reload.
        /// </summary>
        static string Belt()
        {
            return string.Join(",", Enumerable.Range(0, 6).Select(i => Inventory.GET.PlayerBelt[i, 0]).Select(s => s.MyItemType + "/" + s.MyBlockType + "/" + s.StackQuantity));
        }

        /// <summary>
        /// Changes blocks, the belt, the position and the camera yaw, exits through the pause
        /// window, resumes from the main menu and checks that each change came back.
        /// </summary>
        [Fact]
        public void PausedExitSavesWhatChangedAndResumeGameBringsItBack()
        {
            GameHost.Run(game =>
            {
                Guide.IsTrialMode = false; // the trial's five minutes are not what is tried here
                try
                {
                    GameHost.EnterWorld(game);
                    GameplayScreen g = GameplayScreen.GET;
                    g.IsNewGame = false; // the new world's intro turns the camera itself
                    // x and z are the player's truncated position, dug is the top solid block
                    // under the player, and placed is the air cell above the column two blocks
                    // east; a column top of 64 gives placed = 65.
                    int x = (int)Player.GET.Position.X, z = (int)Player.GET.Position.Z, dug = Top(x, z), placed = Top(x + 2, z) + 1;
                    Edit(x, dug, z, BlockType.None);
                    Edit(x + 2, placed, z, BlockType.Brick);
                    // Seven bricks in slot 1 make the belt differ from its starting contents, so
                    // the round trip has something to show.
                    Inventory.GET.PlayerBelt[1, 0].SetStack(BlockType.Brick, 7);
                    // Puts the player three above the dug cell and centred in the column; the
                    // later check compares only X and Z.
                    Player.GET.Position = new Vector3(x + 0.5f, dug + 3, z + 0.5f);
                    // A yaw away from its starting value, checked again after the resume.
                    PeldezaGame.GameCamera.LeftRightRotation = 1.25f;
                    DroppedBlockOrItemManager.GET.DroppedListRendering.Clear(); // the dug block's drop, picked up or not before the exit, would change the belt

                    // Escape pauses (the window holds the game's input), Escape again closes it
                    GameHost.Press(game, Keys.Escape);
                    // The pause window must hold both game focus and mouse focus at this point.
                    Assert.True(g.PauseWindow.GetIsOpen && MenuManager.GET.GetWindowGameFocus && MenuManager.GET.GetWindowMouseFocus);
                    GameHost.Press(game, Keys.Escape);
                    Assert.False(g.PauseWindow.GetIsOpen);
                    // A third Escape opens the window again, so its Exit button is there to take
                    // the click below.
                    GameHost.Press(game, Keys.Escape);
                    // Position and belt are read after the frames have run, just before the exit,
                    // so the checks compare what was there when saving started, not what was set
                    // above.
                    Vector3 left = Player.GET.Position;
                    string belt = Belt();
                    Point exit = g.PauseWindow.ButtonArray[0, 1].GetDestRect.Center; // a click on Exit, as the frame's input pass hands it over
                    g_Controller.GET.MousePositionOnScreen = exit.ToVector2();
                    // A left-button press at Exit's centre, inserted at index 0 of MouseStates,
                    // with every other button released.
                    g_Controller.GET.MouseStates.Insert(0, new MouseState(exit.X, exit.Y, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
                    // HandleInput runs once with a 1/60 s elapsed time, so the click is handled
                    // without waiting for a frame.
                    MenuManager.GET.HandleInput(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0)));
                    // The main menu must be present with no quitting or gameplay screen left,
                    // which means the exit and its save have finished.
                    Assert.True(GameHost.RunFramesUntil(game, () => g_ScreenManager.GET.GetScreens().Any(s => s is MainMenuScreen)
                        && !g_ScreenManager.GET.GetScreens().Any(s => s is QuittingScreen || s is GameplayScreen), 180));
                    // With a saved world the first entry reads Resume Game.
                    Assert.Equal("Resume Game", MainMenuScreen.GET.MenuEntries[0].Text);

                    // Enter is pressed only once the menu is Active and no loading screen is left.
                    Assert.True(GameHost.RunFramesUntil(game, () => MainMenuScreen.GET.ScreenState == ScreenState.Active
                        && !g_ScreenManager.GET.GetScreens().Any(s => s is LoadingScreenCraftWorld), 60));
                    MainMenuScreen.GET.selectedEntry = 0; // Resume Game, chosen as a player does: an earlier test may have left another entry selected
                    Assert.True(GameHost.PressUntil(game, Keys.Enter, () => g_ScreenManager.GET.GetScreens().Any(s => s is LoadingScreenCraftWorld || s is GameplayScreen), 30));
                    // Gameplay with regions to render is the point at which the reloaded blocks
                    // can be read.
                    Assert.True(GameHost.RunFramesUntil(game, () => g_ScreenManager.GET.GetScreens().Any(s => s is GameplayScreen)
                        && !g_ScreenManager.GET.GetScreens().Any(s => s is LoadingScreenCraftWorld) && World.GET.RegionsToRender.Count > 0, 180));
                    Assert.Equal(BlockType.None, World.GET.BlockAtSafe(x, dug, z));
                    Assert.Equal(BlockType.Brick, World.GET.BlockAtSafe(x + 2, placed, z));
                    Assert.Equal(new Vector2(left.X, left.Z), new Vector2(Player.GET.Position.X, Player.GET.Position.Z));
                    Assert.Equal(1.25f, PeldezaGame.GameCamera.LeftRightRotation);
                    Assert.Equal(belt, Belt());
                    Assert.False(QuittingScreen.ISQUITING); // or the periodic save cache stays off
                    GameHost.LeaveWorld(game);
                }
                finally
                {
                    // Runs even when an assertion throws, because Guide.IsTrialMode is static and
                    // the trial tests expect it to be true.
                    Guide.IsTrialMode = true;
                }
            });
        }

        /// <summary>
        /// Places a gold block, moves the player away until its region leaves memory, then reads
        /// the region file from the isolated store to find the block.
        /// </summary>
        [Fact]
        public void AnEditedRegionIsSavedWhenThePlayerWalksAwayFromIt()
        {
            GameHost.Run(game =>
            {
                GameHost.EnterWorld(game);
                // y is the air cell just above the top solid block under the player.
                int x = (int)Player.GET.Position.X, z = (int)Player.GET.Position.Z, y = Top(x, z) + 1;
                // Integer division rounds down to the region origin: x = 37 gives 37 / 16 * 16 =
                // 32.
                RegionPoint at = new RegionPoint(x / 16 * 16, z / 16 * 16);
                Edit(x, y, z, BlockType.Gold);
                // Moves 96 units east (six regions of 16), and the test then waits until the
                // edited region has left memory.
                Player.GET.Position += new Vector3(16 * 6, 0, 0);
                Assert.True(GameHost.RunFramesUntil(game, () => !World.GET.RegionsInMemory.ContainsKey(at) && World.GET.GetCurrentSaveQueueCount == 0, 120)); // once the new regions are in

                // The save cache is keyed by the region origin as a Point.
                Assert.True(World.SaveCache.ContainsKey(new Point(at.X, at.Z)));
                Region r = new Region();
                // The file name is the world save directory, then a slash, then X and Z separated
                // by a space, for example ".../32 48".
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                using (BinaryReader br = new BinaryReader(store.OpenFile(Region.CurrentWorldSaveDirectory + "/" + at.X + " " + at.Z, FileMode.Open)))
                    Region.LoadRegionDirectly(br, r);
                // BlockAt takes coordinates inside the region, so the origin is subtracted: x = 37
                // with at.X = 32 gives 5.
                Assert.Equal(BlockType.Gold, r.BlockAt(x - at.X, y, z - at.Z));
                GameHost.LeaveWorld(game);
            });
        }

        /// <summary>
        /// Writes a cache and a summary for World 3 only, and checks the slot texts and the list of
        /// world names found on disk.
        /// </summary>
        [Fact]
        public void WorldSelectShowsASavedSlotWithItsSizeAndTheOthersEmpty()
        {
            GameHost.Run(game =>
            {
                // Creates the manager if no earlier test did; the code after this relies on GET
                // being set.
                if (GameManager.GET == null)
                    new GameManager();
                GameManager.GET.SetCurrentWorldName("World 3");
                // Loading with null starts this world's cache afresh, before one region of 300 *
                // 1024 = 307200 bytes is added.
                World.LoadSaveCache(null);
                World.AddToSaveCache(new Point(16, 32), 300 * 1024);
                World.SaveSaveCache();
                GameManager.GET.SaveWorldSummary();

                WorldSelectScreen select = new WorldSelectScreen();
                // The entries count from World 1 at index 0, so index 2 is World 3, and its 307200
                // bytes show as 0.3 MB.
                Assert.Equal("World 3: 0.3 MB", select.MenuEntries[2].Text);
                Assert.Equal("World 4: EMPTY", select.MenuEntries[3].Text);
                GameManager.GET.LoadWorldNamesOnDisk(); // read again, each world is named once
                // Assert.Single with a value requires exactly one entry equal to "World 3".
                Assert.Single(GameManager.GET.WorldNamesOnDisk, "World 3");

                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // IsolatedStorageFile.DeleteDirectory needs an empty directory, so both files
                    // go first.
                    store.DeleteFile("World 3/SaveCache.cache");
                    store.DeleteFile("World 3/WorldSummary.dat");
                    store.DeleteDirectory("World 3");
                }
            });
        }

        /// <summary>
        /// Generates a region, digs one block and places one, saves the region through RegionData
        /// into memory, and loads it into a new Region.
        /// </summary>
        [Fact]
        public void ARegionWithADugAndAPlacedBlockIsReadBackTheSame()
        {
            GameHost.Run(game =>
            {
                // Uses the shared generator, which also resets the static noise sources to seeds 7
                // to 12.
                Region r = WorldTests.Generate(7, 160, 320);
                r.RemoveBlock(3, 40, 4);
                r.AddBlock(9, 90, 2, BlockType.Brick);
                RegionData data = new RegionData(RegionDataUsage.Saving);
                // The block data and position are copied into a RegionData meant for saving, with
                // empty arrays for the last two arguments.
                data.CopyInData(ref r.BlockData, ref r.RegionPosition, new long[0], new int[0]);
                MemoryStream file = new MemoryStream();
                Region.SaveRegion(new BinaryWriter(file), data);

                Region back = new Region();
                // Rewinds the stream so that loading starts at the first byte written.
                file.Position = 0;
                Region.LoadRegionDirectly(new BinaryReader(file), back);
                // The whole block array is compared, so a difference in any cell fails the test.
                Assert.Equal(r.BlockData, back.BlockData);
            });
        }

        /// <summary>
        /// Checks two fallbacks for World 5: loading a summary that has no file, and loading a
        /// cache file whose bytes cannot be read as a cache.
        /// </summary>
        [Fact]
        public void AMissingSummaryStartsTodayAndAnUnreadableSaveCacheListsNothing()
        {
            GameHost.Run(game =>
            {
                if (GameManager.GET == null)
                    new GameManager();
                GameManager.GET.SetCurrentWorldName("World 5");
                int seed = GameManager.GET.CurrentWorldSummary.Seed;
                // With no summary on disk, loading leaves the seed unchanged and the creation date
                // within one minute of now.
                GameManager.GET.LoadWorldSummary();
                Assert.Equal(seed, GameManager.GET.CurrentWorldSummary.Seed);
                Assert.True(DateTime.Now - GameManager.GET.CurrentWorldSummary.CreationDate < TimeSpan.FromMinutes(1));

                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // The directory has to exist before OpenFile can create the cache file inside
                    // it.
                    store.CreateDirectory("World 5");
                    using (StreamWriter w = new StreamWriter(store.OpenFile(World.WorldSaveCache + ".cache", FileMode.Create)))
                        w.Write("\0\u0001garbage");
                    World.LoadSaveCache(null);
                    // The unreadable file leaves the cache empty and its size reported as 0.
                    Assert.Empty(World.SaveCache);
                    Assert.Equal(0, World.GetSizeOfDataInSaveCache(World.WorldSaveCache + ".cache"));
                    store.DeleteFile(World.WorldSaveCache + ".cache");
                    store.DeleteDirectory("World 5");
                }
            });
        }
    }
}

using System;
using Microsoft.Xna.Framework;
using Craft_World.Network;
using NORTALOR.MATH;

namespace GameStateManagement
{
    /// <summary>
    /// Lists the five world slots; choosing one loads (or creates) that world.
    /// </summary>
    public class WorldSelectScreen : MenuScreen
    {
        /// <summary>
        /// GameManager.GET.WorldSummaries must hold at least this many entries, because the
        /// constructor indexes it from 0 up to WorldSlotCount - 1.
        /// </summary>
        public const int WorldSlotCount = 5;

        // The world being played (1 to 5)
        public static int WorldLoaded = -1;

        // Counted up by the world as its regions load, for the loading screen's bar
        public static int RegionsLoadedThisGame = 0;

        // Whether the loading screen waits for the regions and shows their bar
        public static bool ShowRegionLoading = false;

        public WorldSelectScreen()
            : base("---", typeof(MainMenuScreen))
        {
            // This has to run before the next line, which reads GameManager.GET.
            new GameManager(); //to create Singleton
            GameManager.GET.LoadWorldNamesOnDisk();

            for (int i = 0; i < WorldSlotCount; i++)
            {
                WorldSummaryData Summary = GameManager.GET.WorldSummaries[i];

                string SlotText = "World " + (i + 1) + ": ";
                // A slot whose name reads "EMPTY" shows no size. Any other slot shows its size on
                // disk.
                if (Summary.GetCurrentWorldName == "EMPTY")
                    SlotText += "EMPTY";
                else
                    SlotText += Summary.WorldSizeMBDouble + " MB";

                MenuEntryBase WorldEntry = new MenuEntryBase(SlotText);
                WorldEntry.Selected += SelectWorld;
                MenuEntries.Add(WorldEntry);
            }

            MenuEntryBase BackEntry = new MenuEntryBase("Back");
            BackEntry.Selected += delegate { ExitScreen(); };
            MenuEntries.Add(BackEntry);
        }

        private void SelectWorld(object sender, PlayerIndexEventArgs e)
        {
            // Entries 0 to 4 are the world slots, so they map to worlds 1 to 5. The Back entry
            // comes after them and has its own handler.
            int WorldNumber = e.EntryIndex + 1;

            Craft_World.WorldEngine.Settings.GameSettings.LastSelectedWorld = WorldNumber;
            Craft_World.WorldEngine.Settings.GET.Save();

            GameManager.GET.SetCurrentWorldName("World " + WorldNumber);
            WorldLoaded = WorldNumber;
            // Reset here so the region bar of the loading screen starts from zero for the chosen
            // world.
            RegionsLoadedThisGame = 0;

            //exits the world select screen, into the game rather than back to the menu
            ScreenToQuitTo = null;
            g_ScreenManager.GET.RemoveScreen(this);
            LoadingScreenCraftWorld.LoadScreen(typeof(LanraVan.States.GameplayScreen), true);
            ShowRegionLoading = true;
        }

        public override void Draw(GameTime in_GameTime)
        {
            //Centre the entries on the screen
            MenuItemPositions = PeldezaMath.GetScreenCoord(0.0f, 0.5f);
            // This shifts the list up by half its height. For example, 6 entries of height 40 move
            // it up by 5 * 40 / 2 = 100. MenuEntries[0] always exists because the constructor adds
            // six entries.
            MenuItemPositions.Y -= (MenuEntries.Count - 1) * MenuEntries[0].GetHeight() / 2.0f;

            base.Draw(in_GameTime);
        }
    }
}

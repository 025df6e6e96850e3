/*
 * Runs the game in trial mode and in paid mode around UserSettings.TrialTime. In trial, a world
 * whose TotalPlayTime passes the limit opens Buy Me, the play clock stops, Buy leaves the game a
 * trial, and Escape goes to a main menu offering Buy. In paid mode the clock keeps counting past
 * the limit. A Player update adds the elapsed time to the summary, and the summary is read back
 * after leaving the world.
 */
using System;
using System.Linq;
using Craft_World.Network;
using Craft_World.WorldEngine;
using GameStateManagement;
using LanraVan;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace CraftWorld.Tests
{
    /// <summary>Trial mode: the store stand-in left unpaid, the trial time per world, the Buy Me screen.</summary>
    public class TrialTests
    {
        /// <summary>
        /// Checks only that a BuyMeScreen is in the list, whatever its state.
        /// </summary>
        static bool BuyMeIsUp()
        {
            return g_ScreenManager.GET.GetScreens().Any(s => s is BuyMeScreen);
        }

        [Fact]
        public void UnpaidWorldPastItsTrialTimeOpensBuyMeWhichStopsTheGameAndLeavesToAMenuWithBuy()
        {
            GameHost.Run(game =>
            {
                GameHost.EnterWorld(game);
                Assert.True(Settings.IsTrialMode);
                // Kept so the world can be given back its real play time before it is left and
                // saved.
                TimeSpan played = GameManager.GET.CurrentWorldSummary.TotalPlayTime;
                LoadingScreenCraftWorld.LoadScreen(typeof(OptionsScreen), false); // the pause window's Options, open as the time runs out
                // One second past the trial limit, with an Options screen loaded on top.
                GameManager.GET.CurrentWorldSummary.TotalPlayTime = UserSettings.TrialTime + TimeSpan.FromSeconds(1);

                Assert.True(GameHost.RunFramesUntil(game, () => BuyMeIsUp() && BuyMeScreen.IsOpen, 10));
                // The play time is read as Buy Me opens and must be unchanged after half a unit
                // more of frames, which shows the clock is stopped.
                TimeSpan stopped = GameManager.GET.CurrentWorldSummary.TotalPlayTime;
                GameHost.RunFramesUntil(game, () => false, 0.5);
                Assert.Equal(stopped, GameManager.GET.CurrentWorldSummary.TotalPlayTime);

                // Buy: no store here, the game stays a trial
                GameHost.Press(game, Keys.Enter);
                // With nothing to buy from, Enter leaves trial mode on and Buy Me stays open.
                Assert.True(Guide.IsTrialMode);
                Assert.True(BuyMeIsUp());

                // Back leaves the world as the pause window's Exit does, to the main menu with Buy on it
                GameManager.GET.CurrentWorldSummary.TotalPlayTime = played;
                GameHost.Press(game, Keys.Escape);
                Assert.True(GameHost.RunFramesUntil(game, () => !BuyMeScreen.IsOpen && !g_ScreenManager.GET.GetScreens().Any(s => s is QuittingScreen || s is LanraVan.States.GameplayScreen)
                    && g_ScreenManager.GET.GetScreens().Any(s => s is MainMenuScreen), 60));
                Assert.Contains(MainMenuScreen.GET.MenuEntries, e => e.Text == "Buy");
                // The last selected world is reset to -1 and saved, so the next start does not go
                // back to this world.
                Settings.GameSettings.LastSelectedWorld = -1;
                Settings.GET.Save();
            });
        }

        [Fact]
        public void PaidGameRunsPastTheTrialTime()
        {
            GameHost.Run(game =>
            {
                // Turned off for this test only and set back in finally.
                Guide.IsTrialMode = false;
                try
                {
                    GameHost.EnterWorld(game);
                    TimeSpan played = GameManager.GET.CurrentWorldSummary.TotalPlayTime;
                    GameManager.GET.CurrentWorldSummary.TotalPlayTime = UserSettings.TrialTime + TimeSpan.FromSeconds(1);
                    GameHost.RunFramesUntil(game, () => false, 1);
                    Assert.False(BuyMeIsUp());
                    // The clock counted on from the value set above instead of stopping.
                    Assert.True(GameManager.GET.CurrentWorldSummary.TotalPlayTime > UserSettings.TrialTime + TimeSpan.FromSeconds(1));
                    GameManager.GET.CurrentWorldSummary.TotalPlayTime = played;
                    GameHost.LeaveWorld(game);
                }
                finally
                {
                    Guide.IsTrialMode = true;
                }
            });
        }

        [Fact]
        public void PlayTimeCountsTheWholeElapsedTimeAndIsSavedWithTheWorld()
        {
            GameHost.Run(game =>
            {
                GameHost.EnterWorld(game);
                TimeSpan played = GameManager.GET.CurrentWorldSummary.TotalPlayTime;
                // One Player update with 2 s elapsed must add exactly 2 s.
                Player.GET.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(2)));
                Assert.Equal(played + TimeSpan.FromSeconds(2), GameManager.GET.CurrentWorldSummary.TotalPlayTime);

                GameHost.LeaveWorld(game);
                WorldSummaryData saved = new WorldSummaryData("World 1");
                GameManager.GET.LoadWorldSummary(saved);
                // The summary read from disk for World 1 must hold at least the starting time plus
                // one second.
                Assert.True(saved.TotalPlayTime >= played + TimeSpan.FromSeconds(2) - TimeSpan.FromSeconds(1));
            });
        }
    }
}

/*
 * Covers start-up and the screen manager: the splash giving way to an active main menu, Escape on
 * the menu asking the game to end, a screen being removed only when its transition-off time is
 * over, and user settings surviving a save and a load. Screens are found by type in the list
 * g_ScreenManager returns.
 */
using System;
using System.Linq;
using Craft_World.WorldEngine;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace CraftWorld.Tests
{
    public class StartTests
    {
        /// <summary>
        /// The menu counts only when its state is Active, so a menu still moving in does not count.
        /// </summary>
        static bool MainMenuIsUp()
        {
            return g_ScreenManager.GET.GetScreens().Any(s => s is MainMenuScreen && s.ScreenState == ScreenState.Active);
        }

        [Fact]
        public void SplashHandsOverToTheMainMenuAsGameTimePasses()
        {
            GameHost.Run(game =>
            {
                Assert.True(GameHost.RunFramesUntil(game, MainMenuIsUp, 30), "the main menu did not follow the splash");
                Assert.DoesNotContain(g_ScreenManager.GET.GetScreens(), s => s is SplashScreen);
            });
        }

        [Fact]
        public void BackOnTheMainMenuEndsTheGame()
        {
            GameHost.Run(game =>
            {
                Assert.True(GameHost.RunFramesUntil(game, MainMenuIsUp, 30));
                // Clears any exit request left from before; the return value is ignored, so the
                // later check sees only the request made by Escape.
                GameHost.TakeExitRequest(game);

                // Escape is held for one frame and released for the next before the check.
                GameHost.HoldKeys(Keys.Escape);
                game.RunOneFrame();
                GameHost.HoldKeys();
                game.RunOneFrame();

                Assert.True(GameHost.TakeExitRequest(game));
            });
        }

        /// <summary>
        /// A bare screen whose only setting is a half-second transition off, so the test can time
        /// its removal.
        /// </summary>
        class TimedScreen : GameScreen
        {
            public TimedScreen()
            {
                TransitionOffTime = TimeSpan.FromSeconds(0.5);
            }
        }

        /// <summary>
        /// Traced with 0.2 s steps: after ExitScreen two updates make 0.4 s, which is below 0.5, so
        /// the screen is still there; the third makes 0.6 s and the screen is gone.
        /// </summary>
        [Fact]
        public void AnExitingScreenIsRemovedWhenItsTransitionEnds()
        {
            GameHost.Run(game =>
            {
                TimedScreen screen = new TimedScreen();
                g_ScreenManager.GET.AddScreen(screen);
                TimeSpan step = TimeSpan.FromSeconds(0.2);
                g_ScreenManager.GET.Update(new GameTime(step, step));
                // One update is enough for the new screen to be Active.
                Assert.Equal(ScreenState.Active, screen.ScreenState);

                screen.ExitScreen();
                g_ScreenManager.GET.Update(new GameTime(step, step));
                g_ScreenManager.GET.Update(new GameTime(step, step));
                Assert.True(g_ScreenManager.GET.ContainsScreen(screen));

                g_ScreenManager.GET.Update(new GameTime(step, step));
                Assert.False(g_ScreenManager.GET.ContainsScreen(screen));
            });
        }

        [Fact]
        public void SettingsSavedAreReadBackTheSame()
        {
            GameHost.Run(game =>
            {
                UserSettings saved = Settings.GameSettings;
                saved.FXVolume = 0.25f;
                saved.LookXSensitivity = 0.75f;
                saved.InvertY = true;
                saved.PhoneQuality = PhoneQualitySettings.Low;
                saved.LastSelectedWorld = 3;
                Settings.GET.Save();

                // Resets the values, so only a real load can bring back the ones asserted below.
                saved.SetDefaults();
                Settings.GET.Load();

                UserSettings loaded = Settings.GameSettings;
                Assert.Equal(0.25f, loaded.FXVolume);
                Assert.Equal(0.75f, loaded.LookXSensitivity);
                Assert.True(loaded.InvertY);
                Assert.Equal(PhoneQualitySettings.Low, loaded.PhoneQuality);
                Assert.Equal(3, loaded.LastSelectedWorld);

                // Defaults are saved again so later tests start from them.
                loaded.SetDefaults();
                Settings.GET.Save();
            });
        }
    }
}

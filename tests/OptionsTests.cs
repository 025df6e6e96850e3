/*
 * Tests of the Options and Coming Soon screens, the message box, the input box and the settings
 * file, all driven in the running game. Mouse clicks are synthesized by SetMouse, which writes a
 * previous and a current state into g_Controller before the screen's Draw is called; keys go
 * through GameHost.HoldKeys and real frames. OptionsControl and BoxButton recompute where the
 * screens draw their controls, so a change to those layouts must be matched here. Tests that
 * change settings set the defaults again, and save them when they have written the file.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using Craft_World;
using Craft_World.WorldEngine;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NORTALOR;
using NORTALOR.CONTROLLERS;
using NORTALOR.MATH;
using NortaLor.Source;
using Xunit;

namespace CraftWorld.Tests
{
    /// <summary>
    /// The Options and Coming Soon screens and the message and input boxes. Their clicks are read in Draw,
    /// so a click is the mouse state a player would make, put into g_Controller, and the screen's Draw.
    /// </summary>
    public class OptionsTests
    {
        /// <summary>
        /// A nonzero elapsed time for Draw calls, so the timers and transitions that Draw reads
        /// move forward.
        /// </summary>
        static readonly GameTime HalfSecond = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.5));

        static bool IsUp(GameScreen in_Screen)
        {
            // A screen counts as up only while it is on the manager's stack and fully Active, not
            // while it is transitioning on or off.
            return in_Screen != null && g_ScreenManager.GET.ContainsScreen(in_Screen) && in_Screen.ScreenState == ScreenState.Active;
        }

        static void Press(Keys in_Key, MainGame in_Game)
        {
            // The key is held for one frame and then released for a second frame, so the game sees
            // one press followed by a release.
            GameHost.HoldKeys(in_Key);
            in_Game.RunOneFrame();
            GameHost.HoldKeys();
            in_Game.RunOneFrame();
        }

        internal static void SetMouse(Vector2 in_At, ButtonState in_Before, ButtonState in_Now)
        {
            Point At = in_At.ToPoint();
            // Slot 1 takes the previous state and slot 0 the current one, which is how in_Before
            // and in_Now are paired.
            g_Controller.GET.MouseStates[1] = new MouseState(At.X, At.Y, 0, in_Before, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            g_Controller.GET.MouseStates[0] = new MouseState(At.X, At.Y, 0, in_Now, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            g_Controller.GET.MousePositionOnScreen = in_At;
        }

        static void Click(GameScreen in_Screen, Vector2 in_At, GameTime in_Time)
        {
            // The first Draw sees the button go from released to pressed; the second sees it
            // released in both states, so no button is still held for the next click.
            SetMouse(in_At, ButtonState.Released, ButtonState.Pressed);
            in_Screen.Draw(in_Time);
            SetMouse(in_At, ButtonState.Released, ButtonState.Released);
            in_Screen.Draw(in_Time);
        }

        /// <summary>Chooses a main menu entry as a keyboard player does: selected, then Enter.</summary>
        static void ChooseOnMainMenu(MainGame in_Game, string in_Entry)
        {
            Assert.True(GameHost.RunFramesUntil(in_Game, () => IsUp(MainMenuScreen.GET), 30), "no main menu");
            // The entry is selected by its text, and Enter then activates whichever entry is
            // selected.
            MainMenuScreen.GET.selectedEntry = MainMenuScreen.GET.MenuEntries.FindIndex(e => e.Text == in_Entry);
            Press(Keys.Enter, in_Game);
        }

        static OptionsScreen OpenOptions(MainGame in_Game)
        {
            ChooseOnMainMenu(in_Game, "Options");
            Assert.True(GameHost.RunFramesUntil(in_Game, () => IsUp(OptionsScreen.GET), 30), "Options did not open");
            return OptionsScreen.GET;
        }

        static void BackToMainMenu(MainGame in_Game)
        {
            Press(Keys.Escape, in_Game);
            Assert.True(GameHost.RunFramesUntil(in_Game, () => IsUp(MainMenuScreen.GET), 30), "no main menu after Back");
        }

        /// <summary>Where OptionsScreen.Draw puts the control of row in_Row (at in_Fraction across it) once the screen is still.</summary>
        static Vector2 OptionsControl(OptionsScreen in_Options, int in_Row, float in_Fraction)
        {
            // Y starts at GetScreenCoord(0, 1).Y less the height of all rows, and each earlier row
            // adds 0.9 of its height: with three 100-high rows and 480 there, Y starts at 180 and
            // row 2 sits at 180 + 180 = 360. X starts 53% across the screen plus in_Fraction of
            // the control's width.
            float Y = PeldezaMath.GetScreenCoord(0, 1).Y - in_Options.MenuEntries.Sum(e => e.GetHeight());
            Y += in_Options.MenuEntries.Take(in_Row).Sum(e => e.GetHeight() * 0.9f);
            Rectangle Control = in_Options.MenuEntries[in_Row].GetButtonMainRect();
            return new Vector2(PeldezaMath.GetScreenCoord(0.53f, 0).X + Control.Width * in_Fraction, Y);
        }

        [Fact]
        public void OptionsRowsChangeTheSettingsWithTheMouse()
        {
            GameHost.Run(game =>
            {
                OptionsScreen Options = OpenOptions(game);
                UserSettings Set = Settings.GameSettings;

                // One click on the quality row sets Low and flags the device settings for the next
                // frame; a second click moves it to Medium.
                Click(Options, OptionsControl(Options, 3, 0.5f), HalfSecond);
                Assert.Equal(PhoneQualitySettings.Low, Set.PhoneQuality);
                Assert.True(Set.SetDeviceSettingsOnNextFrame);
                Click(Options, OptionsControl(Options, 3, 0.5f), HalfSecond);
                Assert.Equal(PhoneQualitySettings.Medium, Set.PhoneQuality);

                // Rows 4 and 5 are toggles: one click each turns Invert Y on and vibration off.
                Click(Options, OptionsControl(Options, 4, 0.5f), HalfSecond);
                Click(Options, OptionsControl(Options, 5, 0.5f), HalfSecond);
                Assert.True(Set.InvertY);
                Assert.False(Set.EnableVibration);

                // Drag the Audio Volume knob from 1 to a quarter, then past the left end: it stops at 0
                for (float At = 1f; At >= -0.2f; At -= 0.05f)
                {
                    SetMouse(OptionsControl(Options, 0, At), ButtonState.Pressed, ButtonState.Pressed);
                    Options.Draw(HalfSecond);
                    if (Math.Abs(At - 0.25f) < 0.01f)
                    {
                        Assert.InRange(Set.FXVolume, 0.24f, 0.26f);
                        // One more Draw must copy FXVolume into the audio manager's SoundVolume.
                        Options.Draw(HalfSecond);
                        Assert.Equal(Set.FXVolume, PeldezaGame.GameAudioManager.SoundVolume);
                    }
                }
                Assert.Equal(0f, Set.FXVolume);
                // The mouse is moved to the corner and released so no held button carries into the
                // next click.
                SetMouse(Vector2.Zero, ButtonState.Released, ButtonState.Released);

                // A click at 95% of the screen height must write the contact text to the console;
                // Console.Out is swapped for a StringWriter around the click and put back before
                // the assert.
                StringWriter Log = new StringWriter();
                TextWriter Out = Console.Out;
                Console.SetOut(Log);
                Click(Options, new Vector2(g_EngineConstants.BBWidthDiv2, g_EngineConstants.BBHeight * 0.95f), HalfSecond);
                Console.SetOut(Out);
                Assert.Contains("support@studio.example", Log.ToString());

                // The defaults are set in memory only, so the next test starts from them.
                Set.SetDefaults();
                BackToMainMenu(game);
            });
        }

        [Fact]
        public void BackOnOptionsSavesTheSettingsAndReturnsToTheMainMenu()
        {
            GameHost.Run(game =>
            {
                OptionsScreen Options = OpenOptions(game);
                Click(Options, OptionsControl(Options, 4, 0.5f), HalfSecond);

                // Back must save: after the defaults replace the settings in memory, loading the
                // file has to bring InvertY back as true.
                BackToMainMenu(game);
                Assert.False(g_ScreenManager.GET.ContainsScreen(Options));
                Settings.GameSettings.SetDefaults();
                Settings.GET.Load();
                Assert.True(Settings.GameSettings.InvertY);

                // The defaults are saved to the file as well, so the changed setting does not leak
                // into other tests.
                Settings.GameSettings.SetDefaults();
                Settings.GET.Save();
            });
        }

        [Fact]
        public void OptionsOverGameplayLockQualityAndBackOnlyRemovesThem()
        {
            GameHost.Run(game =>
            {
                Assert.True(GameHost.RunFramesUntil(game, () => IsUp(MainMenuScreen.GET), 30));
                // Here Options is opened through the loading screen instead of the main menu; a
                // click on the quality row must then leave PhoneQuality at High rather than
                // cycling it.
                LoadingScreenCraftWorld.LoadScreen(typeof(OptionsScreen), false);
                OptionsScreen Options = OptionsScreen.GET;
                Assert.True(GameHost.RunFramesUntil(game, () => IsUp(Options), 30));

                Click(Options, OptionsControl(Options, 3, 0.5f), HalfSecond);
                Assert.Equal(PhoneQualitySettings.High, Settings.GameSettings.PhoneQuality);

                // Escape must remove only Options: FromGameplay is cleared, the main menu is still
                // there, and no exit request is raised.
                Press(Keys.Escape, game);
                Assert.False(g_ScreenManager.GET.ContainsScreen(Options));
                Assert.False(OptionsScreen.FromGameplay);
                Assert.True(g_ScreenManager.GET.ContainsScreen(MainMenuScreen.GET));
                Assert.False(GameHost.TakeExitRequest(game));
            });
        }

        [Fact]
        public void ComingSoonOpensFromTheMainMenuAndBackReturns()
        {
            GameHost.Run(game =>
            {
                ChooseOnMainMenu(game, "Coming Soon");
                // Coming Soon has no GET accessor, so it is found by its type among the manager's
                // screens.
                Assert.True(GameHost.RunFramesUntil(game, () => g_ScreenManager.GET.GetScreens().Any(s => s is ComingSoonScreen && IsUp(s)), 30));

                BackToMainMenu(game);
                Assert.DoesNotContain(g_ScreenManager.GET.GetScreens(), s => s is ComingSoonScreen);
            });
        }

        /// <summary>Clicks down the middle of the screen, top to bottom, on in_Screen's Draw; true if one of its entries was chosen.</summary>
        static bool AnyEntryTakesAClick(MenuScreen in_Screen)
        {
            // A handler goes on every entry's Selected, then a click lands every 10 pixels down
            // the centre column, 48 clicks for a height of 480. The handlers stay attached after
            // this returns.
            bool Chosen = false;
            foreach (MenuEntryBase Entry in in_Screen.MenuEntries)
                Entry.Selected += delegate { Chosen = true; };
            for (int Y = 0; Y < g_EngineConstants.BBHeight; Y += 10)
                Click(in_Screen, new Vector2(g_EngineConstants.BBWidthDiv2, Y), HalfSecond);
            return Chosen;
        }

        [Fact]
        public void AMenuThatIsLeavingTakesNoMoreClicks()
        {
            GameHost.Run(game =>
            {
                ChooseOnMainMenu(game, "Coming Soon");
                // Right after Enter the main menu is transitioning off, and none of its entries
                // may accept a click.
                Assert.Equal(ScreenState.TransitionOff, MainMenuScreen.GET.ScreenState);
                Assert.False(AnyEntryTakesAClick(MainMenuScreen.GET));

                Assert.True(GameHost.RunFramesUntil(game, () => g_ScreenManager.GET.GetScreens().Any(s => s is ComingSoonScreen && IsUp(s)), 30));
                MenuScreen ComingSoon = (MenuScreen)g_ScreenManager.GET.GetScreens().First(s => s is ComingSoonScreen);
                Press(Keys.Enter, game);   // its Back
                Assert.Equal(ScreenState.TransitionOff, ComingSoon.ScreenState);
                Assert.False(AnyEntryTakesAClick(ComingSoon));
                Assert.True(GameHost.RunFramesUntil(game, () => IsUp(MainMenuScreen.GET), 30));
            });
        }

        /// <summary>Where MessageBoxScreen.Draw puts its Yes (0.2) or No (0.35) button.</summary>
        static Vector2 BoxButton(MessageBoxScreen in_Box, float in_FractionY)
        {
            float Scale = MenuEntryBase.GetScreenScaleVS800by480().Y;
            // The button's y is the screen coordinate at in_FractionY plus (140 +
            // CurrentTransitionOffset * 512) scaled to the 800x480 layout; for a still box (offset
            // 0) at scale 1, with 96 at fraction 0.2, Yes sits at y = 236.
            return new Vector2(g_EngineConstants.BBWidthDiv2, PeldezaMath.GetScreenCoord(0f, in_FractionY).Y + (140 + in_Box.CurrentTransitionOffset * 512) * Scale);
        }

        [Fact]
        public void MessageBoxYesRaisesAcceptedAndTheBoxLeaves()
        {
            GameHost.Run(game =>
            {
                MessageBoxScreen Box = new MessageBoxScreen("Sure?");
                // Appending to a string means a second Accepted or any Cancelled would show up in
                // the final value.
                string Raised = "";
                Box.Accepted += delegate { Raised += "Accepted"; };
                Box.Cancelled += delegate { Raised += "Cancelled"; };
                g_ScreenManager.GET.AddScreen(Box);
                Assert.True(GameHost.RunFramesUntil(game, () => IsUp(Box), 10));

                Click(Box, BoxButton(Box, 0.2f), HalfSecond);
                Click(Box, BoxButton(Box, 0.2f), HalfSecond);   // a second click while it leaves
                Assert.Equal("Accepted", Raised);
                Assert.True(GameHost.RunFramesUntil(game, () => !g_ScreenManager.GET.ContainsScreen(Box), 10));
            });
        }

        [Fact]
        public void MessageBoxIgnoresClicksInItsFirstMoments()
        {
            GameHost.Run(game =>
            {
                MessageBoxScreen Box = new MessageBoxScreen("Sure?");
                bool Raised = false;
                Box.Cancelled += delegate { Raised = true; };
                g_ScreenManager.GET.AddScreen(Box);
                // A click with zero elapsed time, made before the box has finished appearing, must
                // raise nothing.
                Click(Box, BoxButton(Box, 0.35f), new GameTime());
                Assert.False(Raised);

                Assert.True(GameHost.RunFramesUntil(game, () => IsUp(Box), 10));
                Click(Box, BoxButton(Box, 0.35f), HalfSecond);
                Assert.True(Raised);
                Assert.True(GameHost.RunFramesUntil(game, () => !g_ScreenManager.GET.ContainsScreen(Box), 10));
            });
        }

        static void Type(MainGame in_Game, string in_Text)
        {
            // Each character goes through GameWindow's non-public OnTextInput by reflection, the
            // path real text input takes, and a frame is then run so the box handles it.
            MethodInfo OnTextInput = typeof(GameWindow).GetMethod("OnTextInput", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (char Typed in in_Text)
                OnTextInput.Invoke(in_Game.Window, new object[] { new TextInputEventArgs(Typed) });
            in_Game.RunOneFrame();
        }

        [Fact]
        public void InputBoxHandsTheTypedTextOverOnEnter()
        {
            GameHost.Run(game =>
            {
                string Got = null;
                InputMenuBoxScreen Box = new InputMenuBoxScreen("Name?", in_Text => Got = in_Text);
                g_ScreenManager.GET.AddScreen(Box);
                // The trailing \b is a backspace, so the box must end up holding "Steve".
                Type(game, "Stevee\b");

                Press(Keys.Enter, game);
                Assert.Equal("Steve", Got);
                Assert.True(GameHost.RunFramesUntil(game, () => !g_ScreenManager.GET.ContainsScreen(Box), 10));
            });
        }

        [Fact]
        public void EscapeCancelsTheInputBoxAndNothingElse()
        {
            GameHost.Run(game =>
            {
                Assert.True(GameHost.RunFramesUntil(game, () => IsUp(MainMenuScreen.GET), 30));
                bool Got = false, Cancelled = false;
                InputMenuBoxScreen Box = new InputMenuBoxScreen("Name?", in_Text => Got = true);
                Box.On_Cancelled += delegate { Cancelled = true; };
                g_ScreenManager.GET.AddScreen(Box);
                Type(game, "abc");

                // Escape must cancel the box without calling its text callback, and must not reach
                // the main menu under it to request an exit.
                Press(Keys.Escape, game);
                Assert.True(Cancelled);
                Assert.False(Got);
                Assert.True(GameHost.RunFramesUntil(game, () => !g_ScreenManager.GET.ContainsScreen(Box), 10));
                Assert.False(GameHost.TakeExitRequest(game));
            });
        }

        [Fact]
        public void MissingOrShortSettingsFilesGiveTheDefaults()
        {
            GameHost.Run(game =>
            {
                using (IsolatedStorageFile Store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // With no settings file present, Load must give the defaults, replacing the
                    // 0.1 set just before.
                    if (Store.FileExists("User_Settings.config"))
                        Store.DeleteFile("User_Settings.config");
                    Settings.GameSettings.FXVolume = 0.1f;
                    Settings.GET.Load();
                    Assert.Equal(1.0f, Settings.GameSettings.FXVolume);

                    using (StreamWriter Old = new StreamWriter(Store.CreateFile("User_Settings.config")))
                        Old.Write("1\n0.3\n");
                    Settings.GET.Load();
                    Assert.Equal(0.3f, Settings.GameSettings.MusicVolume);
                    Assert.Equal(1.0f, Settings.GameSettings.FXVolume);
                    Assert.Equal(-1, Settings.GameSettings.LastSelectedWorld);

                    // Saving the defaults writes a complete file for the tests that follow.
                    Settings.GameSettings.SetDefaults();
                    Settings.GET.Save();
                }
            });
        }
    }
}

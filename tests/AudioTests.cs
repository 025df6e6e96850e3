/*
 * Two xUnit tests drive a live game through GameHost and check its sound paths. The first waits
 * for the main menu and checks that every SoundEffects value starts exactly one new MonoGame
 * instance. It then sets the FX volume through an options screen, fires a menu click, and reads
 * the newest instance's volume, pitch and pan. The second checks that songs rotate without
 * repeating, that hundreds of stop and start cycles keep working, and that turning music off stops
 * playback.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Craft_World.WorldEngine;
using GameStateManagement;
using LanraVan.States;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using NORTALOR.CONTROLLERS;
using NortaLor.Source;
using Xunit;

namespace CraftWorld.Tests
{
    public class AudioTests
    {
        // The effects MonoGame is playing now, newest last.
        static IList PlayingEffects()
        {
            // Reflection on MonoGame's internal pool of playing instances; the list grows by one
            // each time a sound starts.
            return (IList)typeof(SoundEffect).Assembly.GetType("Microsoft.Xna.Framework.Audio.SoundEffectInstancePool")
                .GetField("_playingInstances", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        }

        class ClickedMenu : MenuScreen
        {
            /// <summary>
            /// A bare menu whose selection handler is the path that plays the click sound.
            /// </summary>
            public ClickedMenu() : base("Clicked") { }

            public void Click()
            {
                OnSelectEntry(0, PlayerIndex.One);
            }
        }

        [Fact]
        public void AMenuClickPlaysAtItsVolumeTimesTheOptionsAudioVolume()
        {
            GameHost.Run(game =>
            {
                // The splash loads the sounds, so the checks wait up to 30 frames for the main
                // menu to appear.
                Assert.True(GameHost.RunFramesUntil(game, () => g_ScreenManager.GET.GetScreens().Any(s => s is MainMenuScreen), 30));
                foreach (SoundEffects sound in Enum.GetValues(typeof(SoundEffects)))
                {
                    int playing = PlayingEffects().Count;
                    PeldezaGame.GameAudioManager.PlaySound(sound);
                    // Exactly one new playing instance per enum value shows each sound was loaded
                    // and plays.
                    Assert.True(PlayingEffects().Count == playing + 1, sound + " was not loaded by the splash");
                }

                Settings.GameSettings.FXVolume = 0.5f;
                OptionsScreen options = new OptionsScreen();
                // Adding the options screen and running one frame is what pushes FXVolume into the
                // audio manager; setting FXVolume back to 1 afterwards shows the manager kept 0.5
                // and does not read the setting live.
                g_ScreenManager.GET.AddScreen(options);
                game.RunOneFrame();
                g_ScreenManager.GET.RemoveScreen(options);
                Settings.GameSettings.FXVolume = 1.0f;
                Assert.Equal(0.5f, PeldezaGame.GameAudioManager.SoundVolume);

                new ClickedMenu().Click();
                // The pool keeps the newest last, so the last entry is the click just played.
                SoundEffectInstance click = (SoundEffectInstance)PlayingEffects()[PlayingEffects().Count - 1];
                // The volume is restored before the asserts, so a failure does not leave later
                // tests at half volume.
                PeldezaGame.GameAudioManager.SoundVolume = 1.0f;
                // 0.2 is the click's own volume times the 0.5 setting, so the click itself plays
                // at 0.4.
                Assert.Equal(0.2f, click.Volume, 0.001f);
                Assert.InRange(click.Pitch, -0.5f, 0.5f);
                Assert.Equal(0f, click.Pan);
            });
        }

        [Fact]
        public void ANewSongIsNeverTheLastOneAndMusicOffStopsIt()
        {
            GameHost.Run(game =>
            {
                GameAudioManager audio = PeldezaGame.GameAudioManager;
                // Constructing a GameplayScreen replaces GameplayScreen.GET, so the previous one
                // is put back for the running game.
                GameplayScreen before = GameplayScreen.GET;
                GameplayScreen world = new GameplayScreen();
                GameplayScreen.GET = before;
                audio.StopSong(); // a world played before this test may have left its song on

                world.TryPlayNewSong();
                Song playing = audio.CurrentSong;
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                Assert.True(audio.SongTimeLeft() > TimeSpan.Zero);
                // A second call while a song still plays keeps the same song.
                world.TryPlayNewSong();
                Assert.Same(playing, audio.CurrentSong);

                // More songs than OpenAL has voices: each one stopped must let its voice go.
                for (int i = 0; i < 300; i++)
                {
                    string last = audio.CurrentSong.Name;
                    audio.StopSong();
                    world.TryPlayNewSong();
                    // Each new pick differs from the song just stopped, which is the no-repeat
                    // rule.
                    Assert.NotEqual(last, audio.CurrentSong.Name);
                }

                Settings.GameSettings.MusicEnabled = false;
                world.TryPlayNewSong();
                Settings.GameSettings.MusicEnabled = true;
                // With music off, the call stops the song and leaves none current; the setting is
                // restored first so later tests have music.
                Assert.Null(audio.CurrentSong);
                Assert.Equal(MediaState.Stopped, MediaPlayer.State);
            });
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework.Input;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Linq;
using Craft_World;
using Craft_World.WorldEngine;
using GameStateManagement;
using LanraVan.States;
using Xunit;

namespace CraftWorld.Tests
{
    /// <summary>
    /// One game for the whole test run, made and driven on one thread (its window and GL context live there).
    /// Saves go to a fresh folder, not the user's own store.
    /// </summary>
    public static class GameHost
    {
        /// <summary>
        /// Only the one background thread started in UseTemporaryStore takes from this queue, so
        /// every action runs on the game's thread in order.
        /// </summary>
        static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();
        static MainGame Game;

        // What the desktop platform's own loop does after each frame: the graphics work other threads
        // (the loading screen's) queued for this one. RunOneFrame alone leaves it waiting.
        static readonly MethodInfo RunQueuedDeviceWork = typeof(Microsoft.Xna.Framework.Game).Assembly
            .GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

        /// <summary>
        /// ModuleInitializer runs before any test in this assembly, so the store is redirected
        /// before the game is first made.
        /// </summary>
        [ModuleInitializer]
        internal static void UseTemporaryStore()
        {
            // One folder per process, so runs side by side do not share saves.
            string home = Path.Combine(Path.GetTempPath(), "CraftWorldTests-" + Environment.ProcessId);
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            // OpenAL Soft's null driver, so sound needs no audio device.
            Environment.SetEnvironmentVariable("ALSOFT_DRIVERS", "null");
            // A background thread does not keep the process alive once the tests end.
            new Thread(() => { foreach (Action a in Work.GetConsumingEnumerable()) a(); }) { IsBackground = true }.Start();
        }

        /// <summary>Runs in_Action on the game thread, with the game started (splash screen added).</summary>
        public static void Run(Action<MainGame> in_Action)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                Work.Add(() =>
                {
                    try
                    {
                        // The game is made once and shared by every test. Its first frame adds the
                        // splash screen.
                        if (Game == null)
                        {
                            Game = new MainGame();
                            Game.RunOneFrame();
                        }
                        in_Action(Game);
                    }
                    catch (Exception ex)
                    {
                        // The error is kept here and rethrown on the calling thread, where xUnit
                        // sees it.
                        error = ex;
                        try
                        {
                            // the next test starts from the main menu, not inside this one's world
                            if (g_ScreenManager.GET.GetScreens().Any(s => s is GameplayScreen))
                                LeaveWorld(Game);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // Reached on success and on failure alike, so the waiting caller always wakes.
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
                ExceptionDispatchInfoThrow(error);
        }

        /// <summary>Runs whole frames of the real game loop until in_Until holds; false after in_Seconds.</summary>
        public static bool RunFramesUntil(MainGame in_Game, Func<bool> in_Until, double in_Seconds)
        {
            // The deadline uses the wall clock, not game time.
            DateTime end = DateTime.Now.AddSeconds(in_Seconds);
            // The condition is checked before each frame, so one that already holds runs no
            // frames.
            while (!in_Until())
            {
                if (DateTime.Now > end)
                    return false;
                in_Game.RunOneFrame();
                RunQueuedDeviceWork.Invoke(null, null);
            }
            return true;
        }

        /// <summary>Holds exactly these keys down, as the desktop platform reports them to Keyboard.GetState.</summary>
        public static void HoldKeys(params Keys[] in_Keys)
        {
            // Keyboard.SetKeys is private and replaces the whole set of held keys; an empty list
            // releases them all.
            typeof(Keyboard).GetMethod("SetKeys", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { new List<Keys>(in_Keys) });
        }

        /// <summary>Presses and releases a key over two frames.</summary>
        public static void Press(MainGame in_Game, Keys in_Key)
        {
            HoldKeys(in_Key);
            // The key is down for one frame and up for the next, so a screen sees both the press
            // and the release.
            in_Game.RunOneFrame();
            HoldKeys();
            in_Game.RunOneFrame();
        }

        /// <summary>Presses in_Key again until in_Until holds (a press can fall on a frame the screen takes no input).</summary>
        public static bool PressUntil(MainGame in_Game, Keys in_Key, Func<bool> in_Until, double in_Seconds)
        {
            // Five tries, each waiting a fifth of in_Seconds: 30 seconds gives 6 per try.
            for (int i = 0; i < 5; i++)
            {
                Press(in_Game, in_Key);
                if (RunFramesUntil(in_Game, in_Until, in_Seconds / 5))
                    return true;
            }
            return false;
        }

        /// <summary>Opens world select from the main menu as its Single Player does (a menu left below would hold the loading screen).</summary>
        public static void OpenWorldSelect(MainGame in_Game)
        {
            Assert.True(RunFramesUntil(in_Game, () => g_ScreenManager.GET.GetScreens().Any(s => s is MainMenuScreen && s.ScreenState == ScreenState.Active), 60));
            // World select is queued before the menu exits.
            LoadingScreenCraftWorld.LoadScreen(typeof(WorldSelectScreen), true);
            MainMenuScreen.GET.ExitScreen();
            Assert.True(RunFramesUntil(in_Game, () => g_ScreenManager.GET.GetScreens().Any(s => s is WorldSelectScreen && s.ScreenState == ScreenState.Active), 30));
        }

        /// <summary>Plays World 1 as a player reaches it: world select, its first slot, the loading screen, the game.
        /// A fresh World 1 unless in_Resume: each test starts as a new player would (with a new world's trial time).</summary>
        public static void EnterWorld(MainGame in_Game, bool in_Resume = false)
        {
            if (!in_Resume)
                ForgetWorld1();
            OpenWorldSelect(in_Game);
            Assert.True(PressUntil(in_Game, Keys.Enter, () => g_ScreenManager.GET.GetScreens().Any(s => s is LoadingScreenCraftWorld || s is GameplayScreen), 30));
            // The world counts as entered only once the loading screen is gone and some region is
            // ready to render.
            Assert.True(RunFramesUntil(in_Game, () => g_ScreenManager.GET.GetScreens().Any(s => s is GameplayScreen)
                && !g_ScreenManager.GET.GetScreens().Any(s => s is LoadingScreenCraftWorld) && World.GET.RegionsToRender.Count > 0, 180));
            GameplayScreen.GET.IsNewGame = false; // play as after a new world's intro, which holds the hands and turns the camera
        }

        /// <summary>Removes World 1's save, so that it is made new when next chosen.</summary>
        public static void ForgetWorld1()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                DeleteFolder(store, "World 1");
        }

        static void DeleteFolder(IsolatedStorageFile in_Store, string in_Folder)
        {
            if (!in_Store.DirectoryExists(in_Folder))
                return;
            // Files and subfolders go first, since IsolatedStorageFile.DeleteDirectory removes
            // only an empty folder.
            foreach (string file in in_Store.GetFileNames(in_Folder + "/*"))
                in_Store.DeleteFile(in_Folder + "/" + file);
            foreach (string folder in in_Store.GetDirectoryNames(in_Folder + "/*"))
                DeleteFolder(in_Store, in_Folder + "/" + folder);
            in_Store.DeleteDirectory(in_Folder);
        }

        /// <summary>Leaves the world as the pause window's Exit does (saving it) and waits for the main menu.</summary>
        public static void LeaveWorld(MainGame in_Game)
        {
            // The quitting screen is added before the gameplay screen exits; the wait below is for
            // both to be gone.
            g_ScreenManager.GET.AddScreen(new QuittingScreen(false));
            g_ScreenManager.GET.GetScreens().First(s => s is GameplayScreen).ExitScreen();
            Assert.True(RunFramesUntil(in_Game, () => !g_ScreenManager.GET.GetScreens().Any(s => s is QuittingScreen || s is GameplayScreen)
                && g_ScreenManager.GET.GetScreens().Any(s => s is MainMenuScreen), 180));
            Settings.GameSettings.LastSelectedWorld = -1;
            Settings.GET.Save();
        }

        /// <summary>True once the game has asked its platform to end (Game.Exit), which then clears the request.</summary>
        public static bool TakeExitRequest(MainGame in_Game)
        {
            // Platform and _isExiting are private. _isExiting is an int, and any value above 0
            // counts as a request.
            object platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(in_Game);
            FieldInfo exiting = platform.GetType().GetField("_isExiting", BindingFlags.Instance | BindingFlags.NonPublic);
            bool requested = (int)exiting.GetValue(platform) > 0;
            // The request is cleared so the shared game keeps running for the tests after this
            // one.
            exiting.SetValue(platform, 0);
            return requested;
        }

        static void ExceptionDispatchInfoThrow(Exception in_Error)
        {
            // Rethrown through ExceptionDispatchInfo so the game thread's stack trace is kept.
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(in_Error).Throw();
        }
    }
}

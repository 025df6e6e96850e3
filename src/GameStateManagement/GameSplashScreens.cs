/*
 * Two screens run at game start and between menus. SplashScreen shows an intro image for about
 * four seconds and fades it to black over the next second. Along the way it loads the SoundEffects
 * values 0 to 9, then removes itself; a click or A press speeds its clock. LoadingScreenCraftWorld
 * either swaps straight to a requested screen or, in slow mode, builds that screen and runs its
 * LoadContent on a background thread while it draws a rotating tip and, for world loads, a region
 * progress bar. It hands over only after the thread has finished and it is the only screen in the
 * manager, and, when the region bar is shown, only after enough regions have loaded.
 */
using System;
using System.Collections.Generic;
using NORTALOR;
using Microsoft.Xna.Framework.Graphics;
using GameStateManagement;
using Microsoft.Xna.Framework.Input;
using Craft_World.WorldEngine;
using Microsoft.Xna.Framework;
using System.Threading;
using NORTALOR.MATH;
using NORTALOR.CONTENT;
using NORTALOR.RENDERING_2D;
using DorteRen;
using NORTALOR.CONTROLLERS;
using LanraVan.States;
using Craft_World;
using NortaLor.Source;

namespace GameStateManagement
{
    /// <summary>
    /// Timed intro screen; all of its timing runs off TimeTillScreenRemove, counted in seconds.
    /// </summary>
    public class SplashScreen : MenuScreen
    {
        /// <summary>
        /// Input box whose result EvaluateGamerTag handles; EvaluateGamerTag closes it, so it must
        /// be set before that call.
        /// </summary>
        InputMenuBoxScreen GetGamertagBox;
        MessageBoxScreen MessageBox;
        /// <summary>
        /// Starts as the empty-tag failure until EvaluateGamerTag stores a real result.
        /// </summary>
        AuthenticationState PlayerAuthenticationState = AuthenticationState.FAIL_EmptyGamerTag;
        bool SaveDeviceReady = false;
        /// <summary>
        /// Counts updates, jumping from 5 to 10 so it holds the value 5 for only one update.
        /// </summary>
        int firstUpdate = 0;
        /// <summary>
        /// Set when the timer check in Update loads the sounds, so that check loads them only once.
        /// </summary>
        bool HasHit4 = false;
        /// <summary>
        /// Seconds since the splash began: below 4 the image is drawn at full brightness, 4 to 5 is
        /// the fade, and above 5 the screen exits.
        /// </summary>
        float TimeTillScreenRemove = 0.0f;
        /// <summary>
        /// Once set, the timer runs at double speed for the rest of the screen's life.
        /// </summary>
        bool FadeFast = false;

        public SplashScreen()
            : base("---", typeof(MainMenuScreen))
        {
            // The image is loaded in the constructor, which LoadingScreenCraftWorld runs on its
            // background thread when it loads the splash.
            BackgroundImage = g_ContentLoader.GameContent.Load<Texture2D>("Screen Content/IntroScreen");

            if( MainGame.GET.DebugSystemOn == true ) 
            {
                CellNameSpace.CommandManager.LoadContent();
            }
        }

        public override void LoadContent()
        {
        }

        public override void HandleInput(GameTime in_GameTime)
        {
        
        }

        public override void Update(GameTime in_GameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            firstUpdate ++;
            if( firstUpdate == 5 )
            {
                firstUpdate = 10;
            }

            base.Update(in_GameTime, otherScreenHasFocus, coveredByOtherScreen);

            MenuManager.GET.Update(in_GameTime);

            // Either a left click or the A button switches on the fast fade; nothing clears the
            // flag.
            if (g_Controller.GET.IsButtonDown(MouseButton.Left)
                || g_Controller.GET.IsButtonDown(Button.A))
            {
                FadeFast = true;
            }

            // A left click also jumps the timer straight to the start of the fade; the A button
            // does not.
            if (g_Controller.GET.IsButtonDown(MouseButton.Left) == true
                && TimeTillScreenRemove < 4)
            {
                TimeTillScreenRemove = 4;
            }

            // This check runs before this frame's time is added, so a click that sets exactly 4
            // loads the sounds one update later, once time has passed 4.
            if (HasHit4 == false && TimeTillScreenRemove > 4)
            {
                HasHit4 = true;
                for (int i = 0; i < 10; i++)
                {
                    HazzahGame.GameAudioManager.LoadSound(((SoundEffects)i).ToString(), "Effects/");
                }
            }

            if (FadeFast == true)
            {
                // With FadeFast the elapsed time is added twice, so the fade runs at double speed:
                // from 4 s the screen exits after about half a second.
                TimeTillScreenRemove += in_GameTime.GetElapsedSeconds();
            }

            TimeTillScreenRemove += in_GameTime.GetElapsedSeconds();

            if (TimeTillScreenRemove > 5)
            {
                // Covers a frame that carries the timer from at most 4 to past 5 in one update.
                // For example, 3.9 plus a 1.2 s frame gives 5.1, and the earlier check never saw a
                // value above 4.
                if (HasHit4 == false)
                {
                    for (int i = 0; i < 10; i++)
                    {
                        HazzahGame.GameAudioManager.LoadSound(((SoundEffects)i).ToString(), "Effects/");
                    }
                }

                ExitScreen();
            }

            SaveDeviceReady = true;
        }

        public override void Draw(GameTime in_GameTime)
        {
            base.Draw(in_GameTime);
            g_Camera2D.BeginHudRender();
            if (TimeTillScreenRemove < 4)
            {
                g_Camera2D.RenderSpriteRect(BackgroundImage, g_EngineConstants.FullScreen, Color.White, 0);
            }
            else
            {
                // Fade example: at 4.25 s this gives 0.25, and after CapValue 1 − 0.25 = 0.75, so
                // each colour channel is drawn at 75%; at 5 s the tint reaches 0, which is black.
                float clamp = TimeTillScreenRemove - 4;
                HazzahMath.CapValue(ref clamp);
                clamp = 1 - clamp;
                g_Camera2D.RenderSpriteRect(BackgroundImage, g_EngineConstants.FullScreen, new Color(clamp, clamp, clamp, 1.0f), 0);
            }
            g_Camera2D.EndRender();
        }

        public void EvaluateGamerTag(string in_GamerTag)
        {
            // Authenticate returns a state that also keys AuthenticationMessages, so every state
            // it can return needs a message entry there.
            PlayerAuthenticationState = TestingAuthentication.Authenticate(in_GamerTag);
            GetGamertagBox.ExitScreen();
            MessageBox = new MessageBoxScreen(TestingAuthentication.AuthenticationMessages[PlayerAuthenticationState], false);
           g_ScreenManager.GET.AddScreen(MessageBox);
           // Only a found user gets handlers, and then both accepting and cancelling the message
           // close the splash. For other states the message box is shown with no handler attached
           // here.
           switch (PlayerAuthenticationState)
           {
               case AuthenticationState.PASS_UserFound:
                   MessageBox.Accepted += new EventHandler<PlayerIndexEventArgs>(SuccesfulAuthentication);
                   MessageBox.Cancelled += new EventHandler<PlayerIndexEventArgs>(SuccesfulAuthentication);
                   break;
           }
        }

        /// <summary>
        /// Handler for both Accepted and Cancelled on the success message box.
        /// </summary>
        public void SuccesfulAuthentication(object sender, PlayerIndexEventArgs e)
        {
            ExitScreen();
        }
    }

    /// <summary>
    /// Transition screen that switches to another screen, either at once or after loading it on a
    /// worker thread.
    /// </summary>
    public class LoadingScreenCraftWorld : GameScreen
    {
        /// <summary>
        /// Type of the screen to switch to. It must derive from GameScreen, and the reflection
        /// paths need it to have a public parameterless constructor.
        /// </summary>
        readonly Type ScreenTypeToLoad;
        /// <summary>
        /// Written by the loader thread and read by Update on the game thread once that thread has
        /// finished.
        /// </summary>
        GameScreen ScreenToStartAfterLoading;
        /// <summary>
        /// Chooses between the threaded path with tips and the immediate swap, and stays fixed for
        /// the screen's life.
        /// </summary>
        readonly bool IsLoadingSlow;

        /// <summary>
        /// Static, so it refers to the most recently started loader; Update waits for it to be null
        /// or finished before switching.
        /// </summary>
        public static Thread LoadingContentThread;

        /// <summary>
        /// Set as the last step of the loader thread, after LoadContent returns. If no thread was
        /// started it stays false and Update never switches.
        /// </summary>
        bool ThreadLoadingCompleted;

        int Alive;
        /// <summary>
        /// Time of the previous Draw, used for the frame pacing at the start of Draw.
        /// </summary>
        DateTime LastDrawTime = DateTime.Now;

        public LoadingScreenCraftWorld(Type in_ScreenTypeToLoad, bool in_IsLoadingSlow)
        {
            g_ScreenManager.GET.TraceScreens();

            // Removes earlier loading screens from the manager's list before this one is used.
            for (int i = 0; i < g_ScreenManager.GET.screens.Count; i++)
            {
                GameScreen Screen = g_ScreenManager.GET.screens[i];

                if (Screen is LoadingScreenCraftWorld)
                {
                    g_ScreenManager.GET.screens.Remove(Screen);
                }
            }

            BackgroundImage = g_ContentLoader.GET.LoadingBackgroundImage;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);

            ScreenTypeToLoad = in_ScreenTypeToLoad;

            ScreenToStartAfterLoading = null;

            TimeSpentLoadingOrSaving = 0;

            IsLoadingSlow = in_IsLoadingSlow;

            Alive = 0;

            otherScreensAreGone = false;

            ScreenSleeping = true;

            if (IsLoadingSlow == true)
            {
                StartLoadingContent();

                SetupHelpStrings();
            }
            else
            {
                // Immediate mode for options and buy screens: each is constructed, then the
                // instance held by its static GET is added. For options,
                // OptionsScreen.FromGameplay is set first.
                if (ScreenTypeToLoad == typeof(OptionsScreen))
                {
                    OptionsScreen.FromGameplay = true;
                    OptionsScreen Options = new OptionsScreen();
                    g_ScreenManager.GET.AddScreen(OptionsScreen.GET);
                }
                else if (ScreenTypeToLoad == typeof(BuyMeScreen))
                {
                    BuyMeScreen buyme = new BuyMeScreen();
                    g_ScreenManager.GET.AddScreen(BuyMeScreen.GET);
                }
                else
                {
                    // Any other type: this screen ends itself, and a fresh instance of the target,
                    // built through reflection, is added straight away.
                    ExitScreen();

                    ScreenToStartAfterLoading = (GameScreen)Activator.CreateInstance(ScreenTypeToLoad);

                    g_ScreenManager.GET.AddScreen(ScreenToStartAfterLoading);
                }
            }
        }

        /// <summary>
        /// Entry point. Slow mode adds the loading screen so it can update and draw; immediate mode
        /// only constructs it, because its constructor already adds the target screen.
        /// </summary>
        public static void LoadScreen(Type in_ScreenTypeToLoad, bool IsLoadingSlow)
        {
            if (IsLoadingSlow == true)
            {
                g_ScreenManager.GET.AddScreen(new LoadingScreenCraftWorld(in_ScreenTypeToLoad, IsLoadingSlow));
            }
            else
            {
                new LoadingScreenCraftWorld(in_ScreenTypeToLoad, IsLoadingSlow);
            }
        }

        void StartLoadingContent()
        {
            if (ScreenTypeToLoad != null)
            {
                // The worker builds the target screen and runs its LoadContent off the game
                // thread; known types are built directly and others through reflection.
                LoadingContentThread = new Thread(delegate()
                {
                    if (ScreenTypeToLoad == typeof(SplashScreen))
                    {
                        ScreenToStartAfterLoading = new SplashScreen();
                    }
                    else if (ScreenTypeToLoad == typeof(MainMenuScreen))
                    {
                        // The main menu is built only when MainMenuScreen.GET is null; otherwise
                        // the existing GET instance is reused.
                        if (MainMenuScreen.GET == null)
                        {
                            MainMenuScreen g_MainMenu = new MainMenuScreen();
                        }
                        ScreenToStartAfterLoading = MainMenuScreen.GET;
                    }
                    else if (ScreenTypeToLoad == typeof(OptionsScreen))
                    {
                        ScreenToStartAfterLoading = new OptionsScreen();
                    }
                    else if (ScreenTypeToLoad == typeof(WorldSelectScreen))
                    {
                        ScreenToStartAfterLoading = new WorldSelectScreen();
                    }
                    else if (ScreenTypeToLoad == typeof(GameplayScreen))
                    {
                        ScreenToStartAfterLoading = new GameplayScreen();
                    }
                    else
                    {
                        ScreenToStartAfterLoading = (GameScreen)Activator.CreateInstance(ScreenTypeToLoad);
                    }

                    if( ScreenToStartAfterLoading != null )
                    {
                        ScreenToStartAfterLoading.LoadContent();
                    }

                    ThreadLoadingCompleted = true;
                });

                LoadingContentThread.Start();
            }
        }

        /// <summary>
        /// Splits a tip into display lines at newline characters and at a slash or backslash
        /// followed by 'n'. For example, "a/nb" gives "a" and "b". Break characters are dropped. An
        /// empty input adds no lines, and a break at the very start gives an empty first line.
        /// </summary>
        void SplitLines(List<string> Lines, string in_StringToSplit)
        {
            string WrappedText = in_StringToSplit;

            int SplitPoint = 0;
            int i = 0;
            while (i < WrappedText.Length)
            {
                SplitPoint = i;

                List<char> Line = new List<char>();
                // The break below also ends the line when the end of the text is reached.
                while (WrappedText[SplitPoint] != '\n' && IsEndOfLine(ref WrappedText, SplitPoint) == false)
                {
                    Line.Add(WrappedText[SplitPoint]);
                    SplitPoint++;

                    if (SplitPoint >= WrappedText.Length)
                    {
                        break;
                    }
                }

                Lines.Add(new string(Line.ToArray()));

                // Skips the break character. For the slash form the 'n' was already removed from
                // WrappedText, so the next line starts right after the slash.
                i = SplitPoint + 1;
            }
        }

        /// <summary>
        /// Returns true when position j holds a slash or backslash followed by 'n', and then
        /// removes that 'n' from the caller's string through the ref parameter. It returns false
        /// when j + 1 is past the end, so a slash in the last position stays as text.
        /// </summary>
        bool IsEndOfLine(ref string in_WrappedText, int j)
        {
            if (in_WrappedText.Length < j + 2)
            {
                return false;
            }

            if (     in_WrappedText[j] == '/'
                  || in_WrappedText[j] == '\\' )
            {
                if (in_WrappedText[j + 1] == 'n')
                {
                    in_WrappedText = in_WrappedText.Remove(j + 1, 1);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Tip texts, built only in slow mode; when this is null, RenderHelpText falls back to the
        /// dotted loading text.
        /// </summary>
        List<string> SmallTutorials;
        /// <summary>
        /// Static and reseeded each time SetupHelpStrings runs.
        /// </summary>
        static Random Rand;
        int TutorialToRender;

        void SetupHelpStrings()
        {
            SmallTutorials = new List<string>();
            SmallTutorials.Add("Have fun");
            SmallTutorials.Add("Tap the screen to see a different tip.");
            SmallTutorials.Add("Have you read the survival guide?\nJut tap it to open it.");
            SmallTutorials.Add("Worlds take longer to generate the first time.");
            SmallTutorials.Add("Book crafting coming soon.");
            SmallTutorials.Add("forums.lanterngames.example\nJoin the community!");
            SmallTutorials.Add("blog.lanterngames.example\nGeneral Lantern Games news!");
            SmallTutorials.Add("game.lanterngames.example\nGeneral Lantern Games news!");
            SmallTutorials.Add("Amazing things coming soon");
            SmallTutorials.Add("Cooking food coming soon");
            SmallTutorials.Add("The Quality setting 'High' is \n intended for 2nd Gen handsets.");
            SmallTutorials.Add("Smithing weapons coming soon");
            SmallTutorials.Add("Armour coming soon");
            SmallTutorials.Add("Magic coming very soon");
            SmallTutorials.Add("RPG coming soon");
            SmallTutorials.Add("We welcome feedback.\nWhat do you have to say?");
            SmallTutorials.Add("Metal seams and smelting coming soon");
            SmallTutorials.Add("www.lanterngames.example\nTo see what is coming soon");
            SmallTutorials.Add("Tap to select items in your belt");
            SmallTutorials.Add("This is not our only game.\nwww.lanterngames.example \n");
            SmallTutorials.Add("Ideas, complaints and questions?\ngames@lanterngames.example");
            SmallTutorials.Add("Did a save file screw up? \ngames@lanterngames.example\n");
            SmallTutorials.Add("Found a glitch?\ngames@lanterngames.example\n");
            SmallTutorials.Add("Found a crash?\ngames@lanterngames.example\n");
            SmallTutorials.Add("Found a hang?\ngames@lanterngames.example\n");
            SmallTutorials.Add("Multiplayer coming soon");
            SmallTutorials.Add("HD Mode coming soon");
            SmallTutorials.Add("Check out Cell, another\nof our games on WP7");
            SmallTutorials.Add("Find us on Twitter!\n@LanternGamesHQ");
            SmallTutorials.Add("See what's coming soon on the main menu");
            SmallTutorials.Add("The camera will save photos to your phone\nAvailible next update");
            // Trial builds add more entries, several of them repeated, so those tips come up more
            // often in the random pick.
            if (Craft_World.WorldEngine.Settings.IsTrialMode == true)
            {
                SmallTutorials.Add("The trial goes for 5 minutes per world\nbuy for unlimited time and features");
                SmallTutorials.Add("Purchase CraftWorld to support\nfurther development on the game");
                SmallTutorials.Add("Buy CraftWorld to help support\nfurther development on the game");
                SmallTutorials.Add("To support further features\nplease buy the game to help development");
                SmallTutorials.Add("Buy CraftWorld to play without\na time limit and more!");
                SmallTutorials.Add("Buy me!");
                SmallTutorials.Add("Buy while the price is low!");
                SmallTutorials.Add("This game will get price rises as\ndevelopment goes on");
                SmallTutorials.Add("The price will go up in the future\nBuy this as soon as you can and get all updates for free!");
                SmallTutorials.Add("Every few updates will come with\na price rise to help development");
                SmallTutorials.Add("CraftWorld is being worked on heavily\nplease buy to help development");
                SmallTutorials.Add("All future versions and updates are\nfree if you buy now!");
                SmallTutorials.Add("All future versions and updates are\nfree if you buy now!");
                SmallTutorials.Add("You can buy the game from the buy\nbutton on the main menu");
                SmallTutorials.Add("Buy the game to remove these nag screens");

                // Again intentionally.
                SmallTutorials.Add("The trial goes for 5 minutes per world\n, buy for unlimited time and features");
                SmallTutorials.Add("Purchase CraftWorld to support\nfurther development on the game");
                SmallTutorials.Add("Buy CraftWorld to play without\na time limit and more!");
                SmallTutorials.Add("Buy me!");
                SmallTutorials.Add("Buy while the price is low!");
                SmallTutorials.Add("This game will get price rises as\ndevelopment goes on");
                SmallTutorials.Add("All future versions and updates are\nfree if you buy now!");
                SmallTutorials.Add("All future versions and updates are\nfree if you buy now!");
                SmallTutorials.Add("You can buy the game from the buy\nbutton on the main menu");
            }

            // Seeded from the current millisecond (0 to 999). The first tip index is drawn from 0
            // to Count − 1, since the upper bound of Next is exclusive.
            Rand = new Random(DateTime.Now.Millisecond);
            TutorialToRender = Rand.Next(0, SmallTutorials.Count);
        }

        public override void Update(GameTime in_GameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Only slow mode does anything here; in immediate mode the swap already happened in
            // the constructor.
            if( IsLoadingSlow == true )
            {
                // Adds only the milliseconds part of the frame's elapsed time, in seconds.
                // TimeSpentLoadingOrSaving drives the dots and the tip timer and is reset by
                // RenderHelpText, while TotalTimeSpentLoadingOrSaving keeps growing.
                TimeSpentLoadingOrSaving += in_GameTime.ElapsedGameTime.Milliseconds / 1000.0f;
                TotalTimeSpentLoadingOrSaving += in_GameTime.ElapsedGameTime.Milliseconds / 1000.0f;
                base.Update(in_GameTime, otherScreenHasFocus, coveredByOtherScreen);

                // The switch needs three things: the loader thread absent or finished, its
                // completion flag set, and this screen active as the only screen, which Draw
                // records.
                if (LoadingContentThread == null || LoadingContentThread.IsAlive == false)
                {
                    if( ThreadLoadingCompleted == true && otherScreensAreGone == true )
                    {
                        // With the region bar shown, it also waits until at least half of
                        // MemoryMapRegionCount regions have loaded, e.g. 32 of 64.
                        if (WorldSelectScreen.ShowRegionLoading == true && WorldSelectScreen.RegionsLoadedThisGame >= Craft_World.WorldEngine.Settings.MemoryMapRegionCount * 0.5f)
                        {
                            GC.Collect();

                            // Reset here in case the player has been waiting at the loading screen a long time. We never want this to go over 
                            // 30 seconds because they will assume that we have a bug and close the game. 
                            LanraVan.States.GameplayScreen.TimeGameHasBeenActivelyRunningFor = DateTime.Now;

                            WorldSelectScreen.ShowRegionLoading = false;
                            ExitScreen();
                            g_ScreenManager.GET.AddScreen(ScreenToStartAfterLoading);

                            World.GET.ShowAveragePerlinTime(false);
                            World.GET.ShowAverageVertBuild(false);
                        }
                        else if( WorldSelectScreen.ShowRegionLoading == false )
                        {
                            GC.Collect();
                            ExitScreen();
                            g_ScreenManager.GET.AddScreen(ScreenToStartAfterLoading);
                        }
                    }
                }
            }
        }

        float TimeSpentLoadingOrSaving;
        float TotalTimeSpentLoadingOrSaving;

        public override void PreDraw(GameTime in_GameTime)
        {
            base.PreDraw(in_GameTime);
        }
        
        /// <summary>
        /// Set by Draw once this screen is active and alone in the manager; Update waits for it
        /// before switching.
        /// </summary>
        private bool otherScreensAreGone;

        public byte LastRenderedColor = 0;

        public override void Draw(GameTime in_GameTime)
        {
            // Frame pacing: sleeps so that draws are at least 100 ms apart once any region has
            // loaded this game, or 30 ms apart otherwise. Example: 40 ms after the last draw, with
            // regions loaded, it sleeps 60 ms.
            double TotalMS = (DateTime.Now - LastDrawTime).TotalMilliseconds;
            if (WorldSelectScreen.RegionsLoadedThisGame > 0)
            {
                if (TotalMS < 100)
                {
                    Thread.Sleep((int)(100 - TotalMS));
                }
            }
            else
            {
                if (TotalMS < 30)
                {
                    Thread.Sleep((int)(30 - TotalMS));
                }
            }

            LastDrawTime = DateTime.Now;

            if (ScreenState == ScreenState.Active
                && g_ScreenManager.GET.GetScreens().Length == 1)
            {
                otherScreensAreGone = true;
                ScreenSleeping = false;
            }

            // Only a gameplay target draws anything here: the tips and base drawing in slow mode,
            // and the region bar while ShowRegionLoading is set.
            if (ScreenToStartAfterLoading is GameplayScreen)
            {
                if (IsLoadingSlow == true)
                {
                    Alive++;
                    // The help text fades with the screen's transition alpha and is drawn with
                    // non-premultiplied blending.
                    Color myWhite = new Color(255, 255, 255, (int)TransitionAlpha);

                    g_Camera2D.BeginHudRender(BlendState.NonPremultiplied);

                    RenderHelpText(myWhite);

                    g_Camera2D.EndRender();

                    base.Draw(in_GameTime);
                }
                if (WorldSelectScreen.ShowRegionLoading == true)
                {
                    g_Camera2D.BeginHudRender(BlendState.NonPremultiplied);
                    RenderRegionOverlay(TransitionAlpha);
                    g_Camera2D.EndRender();
                }
            }
        }

        /// <summary>
        /// Draws a horizontal progress bar centred across the screen, starting at its vertical
        /// middle, on a black border. It has one 4 by 50 cell per region, up to half of
        /// MemoryMapRegionCount; loaded regions are bright green and the rest dark green.
        /// </summary>
        protected static void RenderRegionOverlay(byte in_Alpha)
        {
            int InnerCellWidth = 4;
            int InnerCellHeight = 50;

            int InnerCellWidthLoadingScreen = 4;
            int InnerCellHeightLoadingScreen = 50;

            // The width covers (count + 1) / 2 cells: with 64 regions it is 65 * 0.5 * 4 = 130 px,
            // while the loop draws 32 cells, or 128 px. Inflate(2, 2) adds 2 px of border on each
            // side.
            int Width = (int)((Craft_World.WorldEngine.Settings.MemoryMapRegionCount + 1) * 0.5f * InnerCellWidth);
            int HeightScreen = Width / 2;

            Vector2 HighLeftPosition = new Vector2(g_Camera2D.ScreenWidthDiv2 - Width / 2.0f, g_Camera2D.ScreenHeightDiv2);

            Rectangle BorderRectHorizontal = new Rectangle((int)HighLeftPosition.X, (int)HighLeftPosition.Y, Width, InnerCellHeight);
            BorderRectHorizontal.Inflate(2, 2);
            g_Camera2D.RenderFilledRect(ref BorderRectHorizontal, Color.Black);

            for (int i = 0; i < Craft_World.WorldEngine.Settings.MemoryMapRegionCount * 0.5f; i++)
            {
                if (i < WorldSelectScreen.RegionsLoadedThisGame)
                {
                    RenderFilledRegionRect(HighLeftPosition + new Vector2(i * InnerCellWidth, 0), new Point(InnerCellWidthLoadingScreen, InnerCellHeightLoadingScreen), new Color(25, 200, 25, (int)in_Alpha));
                }
                else
                {
                    RenderFilledRegionRect(HighLeftPosition + new Vector2(i * InnerCellWidth, 0), new Point(InnerCellWidthLoadingScreen, InnerCellHeightLoadingScreen), new Color(25, 50, 25, (int)in_Alpha));
                }
            }
        }

        private static void RenderFilledRegionRect(Vector2 Location, Point innerCellSize, Color in_Color)
        {
            Rectangle ColourRect = new Rectangle((int)Location.X, (int)Location.Y, innerCellSize.X, innerCellSize.Y);
            g_Camera2D.RenderFilledRect(ref ColourRect, in_Color);
        }

        /// <summary>
        /// Draws the title text, then the current tip split into lines, or the animated dotted
        /// Loading text when there are no tips.
        /// </summary>
        void RenderHelpText(Color myWhite)
        {
            Vector2 HelpLocation = new Vector2(g_Camera2D.ScreenWidthDiv2, g_Camera2D.ScreenHeight * 0.8f);

            string Loading = "Loading";

            int MaxDots = 20;

            // Three dots per second, wrapped past 20: at 7.5 s Count is 22, reduced to 2 dots.
            // Exactly 20 dots remain possible because the loop tests for greater than.
            int Count = (int)(TimeSpentLoadingOrSaving * 3);

            while (Count > MaxDots)
            {
                Count -= MaxDots;
            }

            for (int i = 0; i < Count; i++)
            {
                Loading += ".";
            }

            
            g_Camera2D.RenderTextCentered("Loading your world.", new Vector2(g_Camera2D.ScreenWidthDiv2, g_Camera2D.ScreenHeight * 0.2f), 1.0f, myWhite);
            

            if (SmallTutorials != null)
            {
                List<string> Lines = new List<string>();

                SplitLines(Lines, SmallTutorials[TutorialToRender]);

                for (int i = 0; i < Lines.Count; i++)
                {
                    // Lines are 40 px apart, scaled by the vertical factor from
                    // GetScreenScaleVS800by480.
                    g_Camera2D.RenderTextCentered(Lines[i], (HelpLocation + new Vector2(0, i * 40 * MenuEntryBase.GetScreenScaleVS800by480().Y)), 0.75f, myWhite);
                }

                // A new random tip is chosen after 10 s, or on every frame the left button is
                // held; resetting TimeSpentLoadingOrSaving also restarts the 10 s timer and the
                // dots.
                if (TimeSpentLoadingOrSaving > 10 || g_Controller.GET.IsButtonDown(MouseButton.Left) == true )
                {
                    TutorialToRender = Rand.Next(0, SmallTutorials.Count);
                    TimeSpentLoadingOrSaving = 0;
                }
            }
            else
            {
                g_Camera2D.RenderTextCentered(Loading, HelpLocation, 0.75f, myWhite);
            }
        }
    }
}

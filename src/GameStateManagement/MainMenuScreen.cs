using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Craft_World.WorldEngine;
using Craft_World.Network;
using LanraVan;
using NORTALOR;
using NORTALOR.CONTROLLERS;
using NORTALOR.CONTENT;
using NORTALOR.RENDERING_2D;
using NORTALOR.MATH;
using Craft_World;

//This is used as the main screen of the Craft World's Menu, and is used on start of the game. 

namespace GameStateManagement
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// Players can choose to resume, play, view the options, or buy the game.
    /// </summary>
    public class MainMenuScreen : MenuScreen
    {
        #region Fields
        /// <summary>
        /// Only the first construction builds the menu, loads the textures and sets GET. Later
        /// instances skip all of this, including the transition times.
        /// </summary>
        private static bool HasBeenMade = false;

        private MessageBoxScreen ExitMessageBox;

        #endregion

        #region Screen Select
        public static MainMenuScreen GET;

        //Graphics
        static Texture2D HeaderImage, MainMenuScreenOverlay;
        #endregion

        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen() : base("---", null)
        {
            if (!HasBeenMade)
            {
                HasBeenMade = true;
                GET = this;
                // Called before the textures load because it only builds entries.
                RebootMainMenu();

                TransitionOnTime = TimeSpan.FromSeconds(1.5);
                TransitionOffTime = TimeSpan.FromSeconds(1.5);

                if (HeaderImage == null)
                    HeaderImage = g_ContentLoader.GameContent.Load<Texture2D>("Screen Content/CraftWorld Logo Chapter 1");

                if (MainMenuScreenOverlay == null)
                    MainMenuScreenOverlay = g_ContentLoader.GameContent.Load<Texture2D>("Screen Content/MainMenuOverlay");
            }
        }

        /// <summary>
        /// Rebuilds the entry list. "Resume Game" is added first, so it sits at the top, and only
        /// when a world was previously selected (not -1).
        /// </summary>
        public void RebootMainMenu()
        {
            if (MenuEntries != null)
            {
                MenuEntries.Clear();

                if (Craft_World.WorldEngine.Settings.GameSettings.LastSelectedWorld != -1)
                {
                    MenuEntryBase ResumeGameMenu = new MenuEntryBase("Resume Game");
                    ResumeGameMenu.Selected += ResumeWorld;
                    MenuEntries.Add(ResumeGameMenu);
                }
            }

            MenuEntryBase SinglePlayerMenuEntry = new MenuEntryBase("Single Player");
            MenuEntryBase AboutMenuEntry = new MenuEntryBase("Coming Soon");
            MenuEntryBase OptionsMenuEntry = new MenuEntryBase("Options");
            MenuEntryBase BuyEntry = new MenuEntryBase("Buy");

            // Hook up menu event handlers.
            SinglePlayerMenuEntry.Selected += EnterWorld;
            AboutMenuEntry.Selected += About;
            OptionsMenuEntry.Selected += Options;
            // The marketplace is always opened for PlayerIndex.One. The Buy entry is only listed
            // in trial mode.
            BuyEntry.Selected += delegate { Guide.ShowMarketplace(PlayerIndex.One); };

            //Add to entries
            MenuEntries.Add(SinglePlayerMenuEntry);
            MenuEntries.Add(AboutMenuEntry);
            MenuEntries.Add(OptionsMenuEntry);
            if (Craft_World.WorldEngine.Settings.IsTrialMode)
                MenuEntries.Add(BuyEntry);
        }

        private void ResumeWorld(object sender, PlayerIndexEventArgs e)
        {
            // Constructing GameManager creates the singleton that GET returns on the next line.
            new GameManager(); //to create Singleton
            GameManager.GET.LoadWorldNamesOnDisk();
            // The world name comes from the saved index. For example, index 2 gives "World 2".
            GameManager.GET.SetCurrentWorldName("World " + (Craft_World.WorldEngine.Settings.GameSettings.LastSelectedWorld));
            WorldSelectScreen.WorldLoaded = Craft_World.WorldEngine.Settings.GameSettings.LastSelectedWorld;
            // Reset so that Update, which force-removes this screen after more than 63 regions,
            // starts counting from zero.
            WorldSelectScreen.RegionsLoadedThisGame = 0;

            //exits the main menu screen
            g_ScreenManager.GET.RemoveScreen(this);
            LoadingScreenCraftWorld.LoadScreen(typeof(LanraVan.States.GameplayScreen), true);
            WorldSelectScreen.ShowRegionLoading = true;
        }

        private void EnterWorld(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreenCraftWorld.LoadScreen(typeof(WorldSelectScreen), true);
            ExitScreen();
        }

        private void Options(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreenCraftWorld.LoadScreen(typeof(OptionsScreen), true);
            ExitScreen();
        }

        void About(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreenCraftWorld.LoadScreen(typeof(ComingSoonScreen), true);
            ExitScreen();
        }
        #region deletes player data


        void AskDeletePlayerLocation(object sender, PlayerIndexEventArgs e)
        {
            // Create the Message to Confirm if they would like to delete player data
            ExitMessageBox = new MessageBoxScreen("Really Player Data?", false);
            ExitMessageBox.Accepted += OnDeletePlayerData;
            ExitMessageBox.Cancelled += ConfirmExitMessageBoxCancelled;
            g_ScreenManager.GET.AddScreen(ExitMessageBox);
        }
        void OnDeletePlayerData(object sender, PlayerIndexEventArgs e)
        {
            if (Player.GET != null)
            {
                // Load Player defaults
                Player.GET.LoadPlayerDefaults();
            }
        }
        #endregion

        /// <summary>
        /// Event handler for when the Quit Game menu entry is selected.
        /// </summary>
        protected void OnExitGame(object sender, PlayerIndexEventArgs e)
        {
            // Create the Message to Confirm if they would like to quit or not
            ExitMessageBox = new MessageBoxScreen("Would you like to quit?", false);
            ExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;
            ExitMessageBox.Cancelled += ConfirmExitMessageBoxCancelled;
            g_ScreenManager.GET.AddScreen(ExitMessageBox);
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            NortaLor.Source.PeldezaGame.GET.Exit();
        }


        /// <summary>
        /// Event handler for when the user selects cancel on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        void ConfirmExitMessageBoxCancelled(object sender, PlayerIndexEventArgs e)
        {
            ExitMessageBox.ExitScreen();
        }

        #region LoadContent
        public override void LoadContent()
        {
        }
        #endregion

        #region Update Things for the MainMenuScreen
        public override void Update(GameTime in_GameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Once 64 or more regions have loaded, the menu removes itself. IsForceExiting keeps
            // the removal from repeating every frame.
            if (WorldSelectScreen.RegionsLoadedThisGame > 63 && IsForceExiting == false)
            {
                g_ScreenManager.GET.RemoveScreen(this);
                IsForceExiting = true;
            }

            base.Update(in_GameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
        #endregion
        #region HandleInput for the MainMenu

        public override void HandleInput(GameTime in_GameTime)
        {
            base.HandleInput(in_GameTime);

            // Back exits the game immediately with no confirmation box, after the base class has
            // handled menu navigation.
            if (g_Controller.GET.IsButtonDown(Button.Back))
                MainGame.GET.Exit();
        }

        #endregion

        #region Draw Menu and Background
        /// <summary>
        /// Draws the main menu screen, this is it but not it, it calculates the placement, then offsets the screen transition
        /// </summary>
        /// <param name="in_GameTime"></param>
        public override void Draw(GameTime in_GameTime)
        {
            //Set the position after loading, which will be the new offset of the scale of the screen
            MenuItemPositions = PeldezaMath.GetScreenCoord(0.0f, 1.05f);

            // The list is laid out upward from 1.05 of the screen height by subtracting each
            // entry's height. With five or more entries, each step also includes the -0.023 screen
            // offset, to match the 0.85 spacing used when drawing.
            for(int i = 0; i < MenuEntries.Count; i++)
            {
                if (MenuEntries.Count >= 5)
                    MenuItemPositions.Y -= (MenuEntries[i].GetHeight()+ PeldezaMath.GetScreenCoord(0.0f, -0.023f).Y);
                else
                    MenuItemPositions.Y -= MenuEntries[i].GetHeight();
            }

            Vector2 MENUSELECTORPOS = new Vector2(0, 0);
            MENUSELECTORPOS += MenuItemPositions;

            // Entries slide by CurrentTransitionOffset times 512 pixels during both transition
            // directions.
            if (ScreenState == ScreenState.TransitionOn)
                MENUSELECTORPOS.Y += CurrentTransitionOffset * 512;
            else
                MENUSELECTORPOS.Y += CurrentTransitionOffset * 512;

            g_Camera2D.SpriteBatch.Begin();
            
            //draws the first set of menu entries
            for (int i = 0; i < MenuEntries.Count; i++)
            {
                MenuEntryBase menuEntry = MenuEntries[i];
                bool isSelected = IsActive && (i == selectedEntry);

                Rectangle box = menuEntry.Draw(this, MENUSELECTORPOS, isSelected, in_GameTime);

                // Mouse hits are tested against the rectangle each entry returns from this frame's
                // draw, and only while the screen is active.
                if (IsActive && g_Controller.GET.IsButtonDown(MouseButton.Left) &&
                    box.Contains(g_Controller.GET.MousePositionOnScreen.ToPoint()))
                    OnSelectEntry(i, PlayerIndex.One);

                if (MenuEntries.Count >= 5)
                    MENUSELECTORPOS.Y += menuEntry.GetHeight() * 0.85f;
                else
                    MENUSELECTORPOS.Y += menuEntry.GetHeight() * 1.0f;
            }
            
            g_Camera2D.SpriteBatch.End();
            
            // Non-premultiplied blending is needed because the sprite colours below carry straight
            // alpha taken from TransitionAlpha.
            g_Camera2D.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            // The header's position and scale follow the Y factor from GetScreenScaleVS800by480,
            // so the layout keeps its proportions at other resolutions.
            g_Camera2D.RenderSprite(HeaderImage, new Vector2(g_EngineConstants.BBWidthDiv2, 100 * MenuEntryBase.GetScreenScaleVS800by480().Y), 1.4f * MenuEntryBase.GetScreenScaleVS800by480().Y, 0, new Color(255, 255, 255, (int)TransitionAlpha));

            g_Camera2D.RenderSprite(MainMenuScreenOverlay, new Vector2(g_EngineConstants.BBWidthDiv2, 460 * MenuEntryBase.GetScreenScaleVS800by480().Y), 1.0f * MenuEntryBase.GetScreenScaleVS800by480().Y, 0, new Color(255, 255, 255, (int)TransitionAlpha));

            Vector2 disclaimerPos = new Vector2(g_Camera2D.ScreenWidthDiv2, g_Camera2D.ScreenHeight * 0.34f);

            // The version text fades in at half the screen's transition alpha.
            g_Camera2D.RenderTextCenteredNoDrop("Version       0.51", disclaimerPos, 0.5f, new Color(0, 0, 0, TransitionAlpha/2));
            g_Camera2D.SpriteBatch.End();
        }
        #endregion
    }
}

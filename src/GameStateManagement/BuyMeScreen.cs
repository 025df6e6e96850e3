using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using NORTALOR;
using NORTALOR.CONTENT;
using NORTALOR.CONTROLLERS;
using NORTALOR.MATH;
using NORTALOR.RENDERING_2D;
using LanraVan.States;

namespace GameStateManagement
{
    /// <summary>
    /// Shown over the game when the trial time is up: buy the game, or save and leave the world.
    /// </summary>
    public class BuyMeScreen : MenuScreen
    {
        /// <summary>
        /// Set by each constructor. LoadingScreenCraftWorld adds the screen through it right after
        /// constructing.
        /// </summary>
        public static BuyMeScreen GET;

        // While true the gameplay screen neither updates nor takes input
        public static bool IsOpen = false;

        public BuyMeScreen()
            : base("---")
        {
            GET = this;
            // Cleared again only in UnloadContent.
            IsOpen = true;

            BackgroundImage = g_ContentLoader.GameContent.Load<Texture2D>("Screen Content/BuyMe");

            MenuEntryBase BuyEntry = new MenuEntryBase("Buy");
            MenuEntryBase ExitEntry = new MenuEntryBase("Exit");

            BuyEntry.Selected += delegate { Guide.ShowMarketplace(PlayerIndex.One); };
            ExitEntry.Selected += ExitWorld;

            MenuEntries.Add(BuyEntry);
            MenuEntries.Add(ExitEntry);
        }

        /// <summary>
        /// Leaves the world the way the pause window's Exit does: save it, then back to the main menu.
        /// </summary>
        private void ExitWorld(object sender, PlayerIndexEventArgs e)
        {
            // The pause window's Options may be open under this screen (the game runs on beneath it): it goes as its Back does,
            // else the main menu's loading screen waits for it for ever
            if (OptionsScreen.FromGameplay)
                g_ScreenManager.GET.RemoveScreen(OptionsScreen.GET);
            OptionsScreen.FromGameplay = false;
            // The quitting screen goes in before the gameplay screen and this one are told to
            // exit.
            g_ScreenManager.GET.AddScreen(new QuittingScreen(false));
            GameplayScreen.GET.ExitScreen();
            ExitScreen();
        }

        // Up and Down reach the entries only with a pad: on a desktop Back (Escape) is the way out
        public override void HandleInput(GameTime in_GameTime)
        {
            // Back runs the Exit entry's path. Returning here skips the menu's own input on the
            // frame the screen leaves.
            if (g_Controller.GET.IsButtonDown(Button.Back))
            {
                ExitWorld(this, null);
                return;
            }
            base.HandleInput(in_GameTime);
        }

        public override void UnloadContent()
        {
            IsOpen = false;
        }

        public override void Draw(GameTime in_GameTime)
        {
            g_Camera2D.BeginHudRender(BlendState.NonPremultiplied);
            // The background fades with the screen's transition.
            g_Camera2D.RenderSpriteRect(BackgroundImage, g_EngineConstants.FullScreen, new Color(255, 255, 255, (int)TransitionAlpha), 0.0f);
            g_Camera2D.EndRender();

            // Set on every draw, before base.Draw.
            MenuItemPositions = PeldezaMath.GetScreenCoord(0.0f, 0.75f);
            base.Draw(in_GameTime);
        }
    }
}

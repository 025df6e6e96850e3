namespace GameStateManagement
{
    #region Using Statements

    using LanraVan.States;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    using System;
    using System.Collections.Generic;


    using NORTALOR.RENDERING_2D;
    using NORTALOR.CONTROLLERS;
    using NORTALOR.CONTENT;
    #endregion

    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen
    /// instances. It maintains a stack of screens, calls their Update and Draw
    /// methods at the appropriate times, and automatically routes input to the
    /// topmost active screen.
    /// </summary>
    public class g_ScreenManager : DrawableGameComponent
    {
        /// <summary>
        /// List order is draw order: index 0 is drawn first. The last screen is on top and is
        /// updated first.
        /// </summary>
        public List<GameScreen> screens = new List<GameScreen>();
        List<GameScreen> screensToUpdate = new List<GameScreen>();


        private static g_ScreenManager instance;

        public Texture2D blankTexture;

        private bool isInitialized;

        private bool traceEnabled = true;
        #region Properties

        #region Singletons

        /// <summary>
        /// Grab with singleton
        /// </summary>
        public static g_ScreenManager GET
        {
            get { return instance; }
        }

        /// <summary>
        /// Write-only access to the singleton; the constructor also sets it.
        /// </summary>
        public static g_ScreenManager SET
        {
            set { instance = value; }
        }

        #endregion

		public g_ScreenManager(Game game)
            : base(game)
        {
            instance = this;
        }

        ///// <summary>
        ///// Initializes the screen manager component.
        ///// </summary>
        public override void Initialize()
        {
            base.Initialize();
            LoadContent();
            // RemoveScreen unloads screen content only once this is true.
            isInitialized = true;
        }

        ///// <summary>
        ///// Load your graphics content.
        ///// </summary>
        protected override void LoadContent()
        {
				// Solid texture used for the black frame and for fades.
				blankTexture = g_ContentLoader.PermanentContent.Load<Texture2D>("Common//blank"); //IMAGE
            // Tell each of the screens to load their content.
            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }
        }

        ///// <summary>
        ///// Unload your graphics content.
        ///// </summary>
        protected override void UnloadContent()
        {
            // Tell each of the screens to unload their content.
            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }
            // Both content managers are emptied, including content no screen loaded itself.
            g_ContentLoader.PermanentContent.Unload();
            g_ContentLoader.GameContent.Unload();

        }

        #endregion



        #region Update and Draw

        /// <summary>
        /// Allows each screen to run logic.
        /// </summary>
        public override void Update(GameTime in_GameTime)
        {
 
           
            // Make a copy of the master screen list, to avoid confusion if
            // the process of updating one screen adds or removes others.
            screensToUpdate.Clear();

            // Working copy; screens added during this update are not updated until the next frame.
            foreach (GameScreen screen in screens)
            {
                screensToUpdate.Add(screen);
            }

            // While the game window is inactive, no screen except gameplay handles input.
            bool otherScreenHasFocus = !base.Game.IsActive;
            bool coveredByOtherScreen = false;

			// Loop as long as there are screens waiting to be updated.
			while (screensToUpdate.Count > 0)
			{
				// Pop the topmost screen off the waiting list.
				GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

				screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

				// Update the screen.
				screen.Update(in_GameTime, otherScreenHasFocus, coveredByOtherScreen);


				// Hidden screens neither take input nor cover the screens below them.
				if (screen.ScreenState == ScreenState.TransitionOn ||
						screen.ScreenState == ScreenState.TransitionOff ||
						screen.ScreenState == ScreenState.Active)
				{
					// If this is the first active screen we came across,
					// give it a chance to handle input.
					if (screen.GetType() == typeof(GameplayScreen))
					{
						// Gameplay takes input even when a screen above holds focus or the window
						// is inactive. It is blocked only while an OptionsScreen is anywhere in
						// the list.
						bool addGameScreenHandle = true;

						for (int i = 0; i < screens.Count; i++)
						{
							if (screens[i].GetType() == typeof(OptionsScreen))
							{
								addGameScreenHandle = false;
							}
						}

						if (addGameScreenHandle)
						{
							screen.HandleInput(in_GameTime);
							otherScreenHasFocus = true;
						}
					}
					else if (!otherScreenHasFocus)
					{
						screen.HandleInput(in_GameTime);

						otherScreenHasFocus = true;
					}

					// Popups leave the screens beneath uncovered.
					if (!screen.IsPopup)
					{
						// If this is an active non-popup, inform any subsequent
						// screens that they are covered by it.
						coveredByOtherScreen = true;
					}
				}
			}


			if (traceEnabled)
			{
				if (g_Controller.GET.IsKeyDown(Keys.M))
				{
					TraceScreens();
				}
			}
        }

        /// <summary>
        /// Collects the names of the current screens.
        /// </summary>
        public void TraceScreens()
        {
            List<string> screenNames = new List<string>();

            for (int i = 0; i < screens.Count; i++)
            {
                GameScreen screen = screens[i];
                screenNames.Add(screen.GetType().Name);
            }
        }

        /// <summary>
        /// Tells each screen to draw itself.
        /// </summary>
        public override void Draw(GameTime in_GameTime)
        {
            // Screens draw from bottom to top, skipping Hidden ones. PreDraw always runs before
            // Draw.
            for (int i = 0; i < screens.Count; i++)
            {
                GameScreen screen = screens[i];

                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.PreDraw(in_GameTime);
                screen.Draw(in_GameTime);
            }



            // After any non-loading screen is added, one opaque black frame is drawn over
            // everything. End always runs, even when this method did not call Begin.
            if (drawBlackNextFrame)
            {
                var viewport = g_Camera2D.Device.Viewport;

                if (!g_Camera2D.SpritebatchEnabled)
                {
                    g_Camera2D.SpriteBatch.Begin();
                }
                g_Camera2D.SpriteBatch.Draw(blankTexture, new Rectangle(0, 0, viewport.Width, viewport.Height), new Color(0, 0, 0, 255));

                g_Camera2D.SpriteBatch.End();
                

                drawBlackNextFrame = false;
            }
        }


        #endregion

        #region Public Methods

        private bool drawBlackNextFrame;

        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen(GameScreen screen)
        {
            // Adding a loading screen does not trigger the black frame.
            if (!(screen is LoadingScreenCraftWorld))
            {
                drawBlackNextFrame = true;
            }

            // Cleared so a re-added screen is not treated as exiting.
            screen.IsExiting = false;

            screens.Add(screen);
        }

        /// <summary>
        /// Removes a screen from the screen manager. You should normally
        /// use GameScreen.ExitScreen instead of calling this directly, so
        /// the screen can gradually transition off rather than just being
        /// instantly removed.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            // A screen with a destination loads it when removed; QuittingScreen sets
            // MainMenuScreen.
            if (screen.ScreenToQuitTo != null)
            {
                LoadingScreenCraftWorld.LoadScreen(screen.ScreenToQuitTo, true);
            }

            if (isInitialized)
            {
                screen.UnloadContent();
            }

            screens.Remove(screen);
            // Also dropped from this frame's pending updates, so it is not updated after removal.
            screensToUpdate.Remove(screen);
        }

        /// <summary>
        /// Expose an array holding all the screens. We return a copy rather
        /// than the real master list, because screens should only ever be added
        /// or removed using the AddScreen and RemoveScreen methods.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        /// <summary>
        /// Returns whether the given screen is held by the screen manager.
        /// </summary>
        public bool ContainsScreen(GameScreen in_ScreenToCheck)
        {
            if (screens.Contains(in_ScreenToCheck))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Helper draws a translucent black fullscreen sprite, used for fading
        /// screens in and out, and for darkening the background behind popups.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            GraphicsDevice device = g_Camera2D.Device;
            g_Camera2D.SpriteBatch.Begin();

            // The byte cast wraps values outside 0 to 255; 300 becomes 44.
            g_Camera2D.SpriteBatch.Draw(blankTexture, new Rectangle(0, 0, device.Viewport.Width,
                                                     device.Viewport.Height),
                            new Color(0, 0, 0, (int)(byte)(alpha)));
            g_Camera2D.SpriteBatch.End();


            // Loading screens record the alpha of the last fade drawn.
            foreach (GameScreen screen in screens)
            {
                if (screen is LoadingScreenCraftWorld)
                {
                    (screen as LoadingScreenCraftWorld).LastRenderedColor = (byte)alpha;
                }
            }

        }



        #endregion
    }
}

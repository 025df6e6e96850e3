using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameStateManagement;
using NORTALOR;
using NORTALOR.CONTENT;
using NORTALOR.CONTROLLERS;
using NORTALOR.OUTPUT;
using NORTALOR.RENDERING_2D;
using NortaLor.Source;
using Craft_World.Cameras;
using Craft_World.MainGame_Extension;
using Craft_World.WorldEngine;
using PerformanceUtility.GameDebugTools;

namespace Craft_World
{
    /// <summary>
    /// The game: sets up the engine's services and the screen manager, then shows the splash screen.
    /// </summary>
    public class MainGame : Game
    {
        /// <summary>
        /// Set in the constructor, so it is only valid once the game has been created.
        /// </summary>
        public static MainGame GET;

        // The block shaders every region draws with: solid (alpha tested) and translucent (water).
        public static AlphaTestEffect PhoneBlockEffect;
        public static BasicEffect PhoneBlockEffectTranslucent;

        // The in-game console (PeldezaGame.GameDebug), opened with the backquote key.
        public bool DebugSystemOn = true;

        public GraphicsDeviceManager Graphics;
        public GameTimers GameTimers = new GameTimers();
        public GameInterpolators GameInterpolators = new GameInterpolators();

        public MainGame()
        {
            GET = this;

            Graphics = new GraphicsDeviceManager(this);
            Graphics.PreferredBackBufferWidth = g_EngineConstants.BBWidth;
            Graphics.PreferredBackBufferHeight = g_EngineConstants.BBHeight;

            Content.RootDirectory = "Content";
            IsMouseVisible = true;
            // One update per drawn frame: the screens read their clicks in Draw, so no click may fall between two updates.
            IsFixedTimeStep = false;
        }

        protected override void Initialize()
        {
            // The services the screen manager and every screen use; the device exists by now.
            g_Camera2D.Startup(Graphics);
            g_ContentLoader.Startup(Services, Content.RootDirectory);
            g_Controller.GET.Startup(Window);

            // Loaded before base.Initialize, because LoadContent reads the FX volume from these
            // settings.
            Settings.GET.Load();

            // As a component, the screen manager is updated and drawn by the base Update and Draw.
            Components.Add(new g_ScreenManager(this));

            // Initializes the screen manager, then calls LoadContent.
            base.Initialize();
        }

        protected override void LoadContent()
        {
            g_ContentLoader.GET.LoadContent();

            // Created here rather than in the constructor because the effects need the
            // GraphicsDevice.
            PhoneBlockEffect = new AlphaTestEffect(GraphicsDevice);
            PhoneBlockEffectTranslucent = new BasicEffect(GraphicsDevice);

            PeldezaGame.GameCamera = new Camera3D();
            PeldezaGame.GameAudioManager = new GameAudioManager(Content.RootDirectory);
            PeldezaGame.GameAudioManager.SoundVolume = Settings.GameSettings.FXVolume;
            PeldezaGame.GameScreenCaptureManager = new ScreenCaptureManager();
            // When DebugSystemOn is false, GameDebug is never created.
            if (DebugSystemOn)
            {
                PeldezaGame.GameDebug = new DebugSystem(this, g_ContentLoader.GET.DebugFont);
            }

            // The thumbsticks draw with the 2D camera's sprite batch, so this must follow
            // g_Camera2D.Startup.
            TouchThumbsticks.VirtualThumbsticks.SpriteBatch = g_Camera2D.SpriteBatch;
            TouchThumbsticks.VirtualThumbsticks.StickTexture = g_ContentLoader.GET.DefaultSliderButton;

            // The menu sprites must be loaded before any screen is added, since the inventory
            // draws from them.
            MenuRenderer.GET.Startup(this);
            MenuRenderer.GET.LoadContent();

            g_ScreenManager.GET.AddScreen(new SplashScreen());
        }

        protected override void Update(GameTime gameTime)
        {
            // Input is read first, so the timers and screens in base.Update see this frame's
            // input.
            g_Controller.GET.Update(gameTime);

            GameTimers.Update(gameTime);
            GameInterpolators.Update(gameTime);

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            base.Draw(gameTime);
        }
    }
}

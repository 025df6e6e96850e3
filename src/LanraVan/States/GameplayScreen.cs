/*
 * Runs the in-game screen of a block world: LoadContent starts the world, player, inventory,
 * crafting, sky and menu singletons, then builds the HUD buttons and the pause and help windows,
 * and UnloadContent saves and tears them down. Each frame, HandleInput feeds the HUD and menus,
 * Update drives controls, music, camera, player, world and managers, and Draw renders the 3D world
 * and then two sprite batches of HUD, menus and overlays. For a new world, Draw also plays a timed
 * intro that steers the player to the inventory button and a book. Debug panels and a region map
 * show memory and region buffer state.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.Serialization.Json;

using PerformanceUtility.GameDebugTools;

using Craft_World;
using Craft_World.Cameras;
using Craft_World.Controllers;
using Craft_World.Inventory;
using Craft_World.Network;
using Craft_World.Source;

using Craft_World.WorldEngine;

using GameStateManagement;

using NortaLor.Source;
using NortaLor.Source.Types;

using DorteRen;

using DorteRen.Buttons;
using DorteRen.Windows;

using NORTALOR;
using NORTALOR.CONTENT;
using NORTALOR.CONTROLLERS;
using NORTALOR.MANAGERS;
using NORTALOR.MATH;
using NORTALOR.RENDERING_2D;
using NORTALOR.RENDERING_3D;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

using com.mtiks.winmobile;

namespace LanraVan.States
{
    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    public class GameplayScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// GETTER FOR THIS SCREEN
        /// will be set when the constructor is called
        /// </summary>
        public static GameplayScreen GET;

        /// <summary>
        /// Is the game currently going
        /// </summary>
        public static bool ISGAMEON;


        /// <summary>
        /// Cleared in LoadContent when the current world name is already on disk; the intro
        /// sequence in Draw only runs while this stays true.
        /// </summary>
        public bool IsNewGame = true;
        public List<string> DirtyRegions = new List<string>();

        /// <summary>
        /// Drawn at the back buffer centre at half scale by RenderHUD; loaded in SetupHUD.
        /// </summary>
        public Texture2D CrosshairSprite;
        private Texture2D HelpSprite;
        private Texture2D InventorySprite;
        /// <summary>
        /// Highlighted inventory icon, drawn only as the pulsing glow around the inventory button
        /// during the intro.
        /// </summary>
        private Texture2D InventorySpriteBright;


        /// <summary>
        /// Created in SetupHUD, then updated and rendered once per Draw through RenderHUD.
        /// </summary>
        public PlayerBar HealthBar;

        /// <summary>
        /// Samples of managed memory in megabytes, pushed once per MemoryDeltaTimeInterval by
        /// RenderGCDebug; the first two entries give the allocation delta shown in the GC panel.
        /// </summary>
        private readonly NORTALOR.History<float> ManagedMemoryUsageHistory = new NORTALOR.History<float>(100);
        private const float MemoryDeltaTimeInterval = 1f;
        /// <summary>
        /// Starts at the full interval, so the first sample is pushed about one second after GC
        /// debugging begins, not on the first frame.
        /// </summary>
        private float MemoryDeltaTimer = MemoryDeltaTimeInterval;

        /// <summary>
        /// GCCount counts frames where the memory reading dropped below the previous one, which
        /// RenderGeneralDebug takes as a collection; OldGarbageCount holds that previous reading.
        /// LastSongPlayed is the Songs index last started, which TryPlayNewSong never repeats back
        /// to back.
        /// </summary>
        private int GCCount;
        private int LastSongPlayed;
        private float OldGarbageCount;

        public MenuWindow PauseWindow;
        public MenuWindow HelpOverlayWindow;

        public List<int> testBallIDs = new List<int>();

        /// <summary>
        /// Running text cursor for the debug panel; DebugOverlayRendering resets it to (900, 0) and
        /// each RenderDebugData call moves it down.
        /// </summary>
        private Vector2 PositionForDebug;

        #region FPS TRACKING

        private double FPSlastTime;
        private double FPStotalSinceLast;
        private double FPStoDisplay;
        private double averagePhysicsTime;
        private int FPStotalFramesSinceLast;

        #endregion

        #region START UP STUFF

        /// <summary>
        /// Reference time for the intro: UpdateAndRenderStartSequence measures elapsed seconds as
        /// the gap between now and this value.
        /// </summary>
        public static DateTime TimeGameHasBeenActivelyRunningFor;
        #endregion

        private MenuButton HUDHelp, HUDOpenInventory;
        private Texture2D HelpOverlaySprite;

        /// <summary>
        /// Tuning values for the region debug map drawn by RenderRegionOverlay; an alpha of 0 or a
        /// disabled overlay makes that method return before drawing anything.
        /// </summary>
        public static bool _oOverlayEnabled = false;
        public static byte _oOverlayAlpha = 100;
        public static float _oDrawThickness = 2;
        public static float _SmallFontSize = 0.7f;
        public static float _LargeFontSize = 0.9f;
        public static float _oFontScale = 1;
        public static float _oScale = 1;
        public static float _oCellScale = 1;
        public static Vector2 _oPositionOffset = new Vector2(0, 0);

        /// <summary>
        /// Pixel size of one region cell on the debug map, written by RenderRegionOverlay and read
        /// by RenderFilledRegionRect for sub-cell offsets and label scale, so the overlay must run
        /// before the cells it sizes.
        /// </summary>
        private static Vector2 CellSize;


        /// <summary>
        /// Scaled intro clock in seconds, recomputed every frame the intro runs;
        /// LastTimeInSecondsSinceStart copies it the same frame.
        /// </summary>
        public float TimeInSecondsSinceStart, LastTimeInSecondsSinceStart;
        /// <summary>
        /// Number of frames the final "tap the blue book" hint is drawn before the intro ends and
        /// the inventory button drops its GlowingInventory handler.
        /// </summary>
        private const int NumToShowBeforeGlowingBook = 250;
        /// <summary>
        /// HasBookGlowed is set once, the first frame the intro passes StartGameText4;
        /// IsBookGlowing stays true from then until the player taps the inventory button.
        /// </summary>
        private bool HasBookGlowed;
        private bool IsBookGlowing;

        /// <summary>
        /// Intro timeline in scaled seconds: black only from StartGameText1 (0) to 6.5, first line
        /// to 11, second line to 16, backpack prompt to 20; StartGameText4 also sets how long the
        /// camera takes to swing into place.
        /// </summary>
        private float StartGameText1;
        private float StartGameText2 = 6.5f;
        private float StartGameText3 = 11;
        public float StartGameText4 = 16;
        public float StartGameText5 = 20;
        /// <summary>
        /// Frame counter for the final hint, compared with NumToShowBeforeGlowingBook.
        /// </summary>
        private int HasShownFinalBookMessage;
        /// <summary>
        /// Subtracted from the intro clock; loaded worlds set it to -20, and the V debug key sets
        /// it so the clock restarts near zero.
        /// </summary>
        public float ResetSeconds;

        /// <summary>
        /// Moment of the last inventory tap; the final hint stops five seconds after it by clearing
        /// HasPlayerClickedInventory.
        /// </summary>
        private DateTime HasPlayerClickedInventoryTime;
        private bool HasPlayerClickedInventory;

        /// <summary>
        /// Counted down by the frame time in every Draw call.
        /// </summary>
        private float TimeTillshoot = 0.2f;

        #endregion

        /// <summary>
        /// A second switch for the intro; when false, UpdateAndRenderStartSequence only restores
        /// full camera rotation speed.
        /// </summary>
        private bool PlayIntro = true;

        #region CONSTRUCTOR
        public GameplayScreen()
        {
            // Publishes the newest instance through the static GET so other code can reach the
            // live gameplay screen.
            GET = this;
        }

        #endregion

        #region ON SCREEN ACTIVATION AND REMOVAL

        // Load graphics content for the game.
        public override void LoadContent()
        {
            // The order matters: the trial flag and subsystem content load first, the world
            // summary is loaded before the save cache, the button size is fixed before MenuManager
            // and the HUD use it, and the player loads before world threads start and the map
            // loads. Any exception is reported to the analytics client and then rethrown, so
            // loading still fails as before.
            try
            {
            Craft_World.WorldEngine.Settings.IsTrialMode = Guide.IsTrialMode;
            RegionBufferManager.GET.Startup();
            Craft_World.BookSystem.BookManagerBase.GET.LoadContent();
            EquipmentManager.GET.LoadContent();
            EquipmentManager.GET.Initialize();
            SyleMex.WorldEngine.DroppedBlockOrItemManager.GET.LoadContent();
            SkyDome.GET.LoadContent();
            SkyDome.GET.Startup(g_Camera2D.Device);
            g_PhoneSkyBox.GET.Startup(g_Camera2D.Device);
            PhotoCameraManager.GET.LoadContent();

            GameManager.GET.LoadWorldSummary();
            World.LoadSaveCache(World.SaveCache);
            
            // Buttons are 70 by 70 at 800 by 480 and scale with the screen; at a scale of (1.5,
            // 1.5) they become 105 by 105. SetupHUD positions its buttons from this size.
            MenuManager.ButtonSize = new Vector2(70, 70);
            MenuManager.ButtonSize *= MenuEntryBase.GetScreenScaleVS800by480();

            MenuManager.GET.LoadContent();

            Inventory.GET.LoadContent();
            CraftingManager.GET.LoadContent();

            Player.GET.LoadContent();
            World.GET.StartThreads();
            GameManager.GET.LoadMap();

            // Done after LoadMap so the camera starts with the current far plane setting.
            PeldezaGame.GameCamera.Initialize(Settings.FarPlane);

            // Centres the mouse in the back buffer so the first mouse-look frame starts from a
            // known point.
            Mouse.SetPosition(g_EngineConstants.BBWidthDiv2, g_EngineConstants.BBHeightDiv2);

            #region Setup Hud Razzle Dazzle

            SetupHUD();

            #endregion

            // History is turned off while the startup script runs so its commands are not
            // recorded, then turned back on.
            if (PeldezaGame.GameDebug != null)
            {
                DebugCommandUI.HistoryAddOn = false;
                PeldezaGame.GameDebug.DebugCommandUI.ExecuteCommand("script Startup");
                DebugCommandUI.HistoryAddOn = true;
            }

            // A world whose name is already saved resumes without the intro; a new world instead
            // gets the tutorial book, update book and resurrection stone in fresh stacks.
            if (GameManager.GET.WorldNamesOnDisk.Contains(GameManager.GET.CurrentWorldSummary.GetCurrentWorldName))
            {
                this.ResetSeconds = -20;
                this.IsNewGame = false;
            }
            else
            {
                Inventory.GET.AddItemToNewInventoryStack(false, true, Craft_World.Inventory.ItemType.TutorialBook);
                Inventory.GET.AddItemToNewInventoryStack(false, true, Craft_World.Inventory.ItemType.UpdateBook);
                Inventory.GET.AddItemToNewInventoryStack(false, true, Craft_World.Inventory.ItemType.ResurrectionStone);
            }
            // Built last because the windows need MenuRenderer and camera sizes ready and the help
            // window loads its own sprite.
            BuildGameWindows();
                    }
            catch (Exception ex)
            {
                // The exception message is the key and the fixed event text is the value of the
                // single attribute sent.
                var trackDictionary = new Dictionary<String, String> { { ex.Message, "Crash on loading screen startup" } };
                mtiks.Instance.postEventAttributes("Crash on loading screen startup", trackDictionary);
                throw;
            }
        }

        // Unload graphics content used by the game.

        public override void UnloadContent()
        {
            // Closing the pause window comes first and happens even when nothing is saved.
            if (PauseWindow != null)
                PauseWindow.SetIsOpen = false;

            // With no save cache path, the method returns before saving or unloading anything and
            // before base.UnloadContent.
            if (string.IsNullOrEmpty(World.WorldSaveCache))
                return;

            // Saves the world summary before the player and inventory are unloaded; the player
            // save is skipped if no player exists.
            GameManager.GET.SaveWorldSummary();
            if (Player.GET != null)
                Player.GET.SavePlayer();
            Craft_World.Inventory.Inventory.GET.UnloadContent();
            CraftingManager.GET.UnloadContent();
            EquipmentManager.GET.UnloadContent();

            // Pending input is dropped so a held key or tap does not leak into the next screen.
            g_Controller.GET.ClearInputEvents();

            // The pause window is dropped and all game windows cleared, so BuildGameWindows
            // creates them again on the next load.
            PauseWindow = null;
            MenuManager.GET.GameWindows.Clear();

            base.UnloadContent();
        }
        #endregion

        #region MUSIC STUFF

        /// <summary>
        /// This method is called every frame update and will play a new song if the current song is done or nothing is playing
        /// </summary>
        public void TryPlayNewSong()
        {
            // Called from Update each frame. With music off, any song is stopped; with music on, a
            // song starts only when none is set or the player has stopped.
            if (Settings.GameSettings.MusicEnabled)
            {
                PeldezaGame.GameAudioManager.SongTimeLeft();

                if (PeldezaGame.GameAudioManager.CurrentSong == null ||
                    MediaPlayer.State == MediaState.Stopped)
                {
                    int songID;// randomly choose a song from file that isn't lastsong played...
                    do
                    {
                        // Picks from 0 to 3 and retries until it differs from the last song; since
                        // LastSongPlayed starts at 0, the first pick is 1, 2 or 3. The index is
                        // cast to Songs and its name passed to PlaySong.
                        songID = PeldezaMath.Rand.Next(0, 4);
                    } while (songID == this.LastSongPlayed);
                    this.LastSongPlayed = songID;
                    PeldezaGame.GameAudioManager.PlaySong(((Songs)this.LastSongPlayed).ToString());
                }
            }
            else
            {
                PeldezaGame.GameAudioManager.StopSong();
            }
        }

        #endregion

        #region POP UP

        /// <summary>
        /// Builds the pause window with Options and Exit buttons, and the full-screen help overlay
        /// window; both are recreated after UnloadContent clears the game windows.
        /// </summary>
        public void BuildGameWindows()
        {
            PauseWindow = new MenuWindow("Paused",
                                       new Vector2(g_Camera2D.ScreenWidthDiv2, g_Camera2D.ScreenHeightDiv2),
                                       new Vector2(g_Camera2D.ScreenWidthDiv2 * .7f, g_Camera2D.ScreenHeightDiv2),
                                       1, 2, WindowFocusType.SelfCollapseOnLossOfFocus);

            /// Attatch the rendering events to have a descent look
            PauseWindow.AttachRendering(MenuRenderer.GET.RenderWindowStoneBackground, RenderingLayer.Background);
            // Pause window: centred, 70% of half the screen width wide and half the screen height
            // tall, with stone background and foreground drawn around its buttons.
            PauseWindow.AttachRendering(MenuRenderer.GET.RenderWindowStoneForeground, RenderingLayer.Foreground);

            /// Add the buttons needed to the menu and define what they do
            #region pause window!

            PauseWindow.ButtonArray[0, 1].SetDestRect = new Rectangle(PauseWindow.ButtonArray[0, 1].GetDestRect.X - 64,
                                                                        PauseWindow.ButtonArray[0, 1].GetDestRect.Y,
                                                                        PauseWindow.ButtonArray[0, 1].GetDestRect.Width + 128,
                                                                        PauseWindow.ButtonArray[0, 1].GetDestRect.Height);
            // Exit button is 128 pixels wider and moved 64 pixels left, so it grows evenly on both
            // sides; clicking it runs QuitAndSave.
            PauseWindow.ButtonArray[0, 1].Title = "Exit";

            PauseWindow.ButtonArray[0, 1].AttachRendering(RenderQuitToWindowsButton, RenderingLayer.Middleground);
            PauseWindow.ButtonArray[0, 1].OnMouseLeftClick += QuitAndSave;

            PauseWindow.ButtonArray[0, 0].SetDestRect = new Rectangle(PauseWindow.ButtonArray[0, 0].GetDestRect.X - 64,
                                                                        PauseWindow.ButtonArray[0, 0].GetDestRect.Y - 10,
                                                                        PauseWindow.ButtonArray[0, 0].GetDestRect.Width + 128,
                                                                        PauseWindow.ButtonArray[0, 0].GetDestRect.Height);
            // Options gets the same widening and is raised 10 pixels; it shares the Exit button's
            // drawing and opens OptionsScreen through the loading screen.
            PauseWindow.ButtonArray[0, 0].Title = "Options";
            PauseWindow.ButtonArray[0, 0].AttachRendering(RenderQuitToWindowsButton, RenderingLayer.Middleground);
            PauseWindow.ButtonArray[0, 0].OnMouseLeftClick += delegate
            {
                LoadingScreenCraftWorld.LoadScreen(typeof(OptionsScreen), false);
            };
            #endregion

            #region help window
            // Help overlay: a modal window covering the whole screen whose only content is this
            // sprite stretched to its bounds.
            HelpOverlaySprite = g_ContentLoader.MenuContent.Load<Texture2D>("FullScreen\\HelpOverlay");

            this.HelpOverlayWindow = new MenuWindow("",
                                                    new Vector2(g_Camera2D.ScreenWidthDiv2, g_Camera2D.ScreenHeightDiv2),
                                                    new Vector2(g_Camera2D.ScreenWidth, g_Camera2D.ScreenHeight),
                                                    0, 0, WindowFocusType.Modal);

            // The window closes when this returns true, on Escape or the MenuRight button.
            this.HelpOverlayWindow.OnClose = delegate
            {
                return g_Controller.GET.IsKeyDown(Keys.Escape) || g_Controller.GET.IsButtonDown(Button.MenuRight);
            };

            this.HelpOverlayWindow.AttachRendering(RenderHelpOverlay, RenderingLayer.Foreground);

            #endregion

        }

        /// <summary>
        /// Adds the quitting screen before exiting this one, so the manager always has a screen to
        /// show.
        /// </summary>
        private void QuitAndSave()
        {
            g_ScreenManager.GET.AddScreen(new QuittingScreen(false));
            this.ExitScreen();
        }

        private void MainMenuAndSave()
        {
            this.ExitScreen();
        }

        /// <summary>
        /// Draws the help sprite over the whole window bounds without tint.
        /// </summary>
        public void RenderHelpOverlay(string in_ButtonLabel, Rectangle in_Bounds, bool in_HasFocus, float in_FocusTime, GameTime in_GameTime)
        {
            g_Camera2D.RenderSpriteRect(this.HelpOverlaySprite, in_Bounds, Color.White, 0);
        }

        /// <summary>
        /// Draws the stone window background inside the button bounds, then the button label
        /// centred in white at scale 1.
        /// </summary>
        public void RenderQuitToWindowsButton(string in_ButtonLabel, Rectangle in_Bounds, bool in_HasFocus, float in_FocusTime, GameTime in_GameTime)
        {
            MenuRenderer.GET.RenderWindowStoneBackground("", in_Bounds, in_HasFocus, in_FocusTime, in_GameTime);

            Color textColour = Color.White;

            g_Camera2D.RenderTextCentered(in_ButtonLabel, new Vector2(in_Bounds.X + in_Bounds.Width / 2, in_Bounds.Y + in_Bounds.Height / 2), 1, textColour);
        }

        /// <summary>
        /// Grey sprite and label, turning white while the button has focus; the text is drawn at
        /// the top left of the bounds.
        /// </summary>
        public void RenderQuitToMainButton(Rectangle in_Bounds, bool in_HasFocus, float in_FocusTime, GameTime in_GameTime)
        {
            Color TextColor = Color.Gray;
            if (in_HasFocus)
            {
                TextColor = Color.White;
            }
            g_Camera2D.RenderSpriteRect(MenuRenderer.GET.InventoryEmptySlotSprite, in_Bounds, TextColor, 0);
            g_Camera2D.RenderText("Main", new Vector2(in_Bounds.X, in_Bounds.Y), 1, TextColor);
        }

        #endregion

        #region UPDATING FUNCTIONS

        /// <summary>
        /// While the buy screen is open nothing is handled. HUD buttons always get input; menu
        /// windows get it only while no book is open, so an open book keeps taps off the menus.
        /// </summary>
        public override void HandleInput(GameTime in_GameTime)
        {

            if (GameStateManagement.BuyMeScreen.IsOpen)
                return;
			
            UpdateHUD(in_GameTime);
            
            if(Craft_World.BookSystem.BookManagerBase.GET.CurrentOpenBook==null)
                MenuManager.GET.HandleInput(in_GameTime);
        }

        /// <summary>
        /// Updates the state of the game.
        /// </summary>
        public override void Update(GameTime in_GameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Returns straight away while the buy screen is open, so the world and player are
            // frozen behind it.
            if (GameStateManagement.BuyMeScreen.IsOpen)
                return;
            
            // Control inversion and effects volume are copied from settings each frame, so changes
            // on the options screen apply right away.
            g_Controller.GET.InvertRightY = Settings.GameSettings.InvertY;
            PeldezaGame.GameAudioManager.SoundVolume = Settings.GameSettings.FXVolume;

            // In trial mode, once the world's total play time passes the trial limit the buy
            // screen is loaded; its IsOpen check then halts later updates.
            if (Settings.IsTrialMode && GameManager.GET.CurrentWorldSummary.TotalPlayTime > UserSettings.TrialTime)
            {
                LoadingScreenCraftWorld.LoadScreen(typeof(BuyMeScreen), false);
            }

            // The timer only grows while no book is open, giving the time since the last book was
            // closed.
            if(Craft_World.BookSystem.BookManagerBase.GET.CurrentOpenBook==null)
                Craft_World.BookSystem.BookManagerBase.GET.TimeSinceBookClosed += in_GameTime.GetElapsedSeconds();

            // Debug key: each region in memory is regenerated from noise. It is taken out of the
            // sunburn set first and added back after its buffers are rebuilt and bounds
            // recalculated, so it is never listed while half rebuilt. Skipped while the debug
            // console has focus.
            if (g_Controller.GET.IsKeyDown(Keys.X) && (PeldezaGame.GameDebug == null || PeldezaGame.GameDebug.DebugCommandUI.Focused == false))
            {
                foreach (KeyValuePair<RegionPoint, Region> kvp in World.GET.RegionsInMemory)
                {
                    kvp.Value.RemoveFromSunburn();
                    kvp.Value.PerlinGenerateBlockData();
                    kvp.Value.BuildGraphicsVertexBuffers(true);
                    kvp.Value.RecalculateBounds();
                    kvp.Value.AddToSunburn();
                }
            }

            // Escape or MenuRight first closes any open modal or self-collapsing window; only with
            // none open does it open the pause window.
            if (g_Controller.GET.IsKeyDown(Keys.Escape) || g_Controller.GET.IsButtonDown(Button.MenuRight))
            {
                if (MenuManager.GET.AnyWindowHasOpen(WindowFocusType.Modal, WindowFocusType.SelfCollapseOnLossOfFocus))
                {
                    MenuManager.GET.CloseAllWindows(WindowFocusType.Modal, WindowFocusType.SelfCollapseOnLossOfFocus);
                }
                else
                {
                    this.PauseWindow.OpenControl();                    
                }
            }

            TryPlayNewSong();

            #region CAMERA STUFF

            // The controller runs before the camera so the camera uses this frame's rotation
            // input; the far plane is refreshed from settings each frame.
            FirstPersonCameraController.GET.Update(in_GameTime);

            PeldezaGame.GameCamera.CurrentFarPlane = Settings.FarPlane;
            PeldezaGame.GameCamera.Update(in_GameTime);

            #endregion


            // Player, world, equipment, menus, inventory, crafting, books, particles and photo
            // camera then update in this fixed order.
            Player.GET.Update(in_GameTime);

            World.GET.Update(in_GameTime);

            EquipmentManager.GET.Update(in_GameTime);

            MenuManager.GET.Update(in_GameTime);
            Craft_World.Inventory.Inventory.GET.Update(in_GameTime);
            CraftingManager.GET.Update(in_GameTime);
            Craft_World.BookSystem.BookManagerBase.GET.Update(in_GameTime);
            UniversalParticleManager.GET.Update(in_GameTime);
            PhotoCameraManager.GET.Update(in_GameTime);
        }

        /// <summary>
        /// Runs the new-world intro from Draw. The clock is real seconds since
        /// TimeGameHasBeenActivelyRunningFor times 0.8, minus ResetSeconds: after 10 real seconds
        /// it reads 8. A black layer pulses over the screen, the camera swings from a tilted start
        /// to level over StartGameText4 seconds, timed lines are drawn, and the inventory button
        /// glows until tapped.
        /// </summary>
        private void UpdateAndRenderStartSequence(GameTime in_GameTime)
        {
            if (this.IsNewGame && this.PlayIntro)
            {
                this.TimeInSecondsSinceStart = -(float)(TimeGameHasBeenActivelyRunningFor - DateTime.Now).TotalSeconds;
                this.TimeInSecondsSinceStart *= .8f;
                this.TimeInSecondsSinceStart -= this.ResetSeconds;

                this.LastTimeInSecondsSinceStart = this.TimeInSecondsSinceStart;

                if (PeldezaGame.GameDebug != null && PeldezaGame.GameDebug.DebugCommandUI.Focused == false && g_Controller.GET.IsKeyDown(Keys.V))
                {
                    // Adds the current clock to ResetSeconds, so next frame the clock reads about
                    // zero and the intro restarts; camera rotation is frozen.
                    this.ResetSeconds = TimeInSecondsSinceStart + this.ResetSeconds;
                    FirstPersonCameraController.GET.ROTATIONSPEED = 0;
                }
                // Black layer strength: |sin(t / 1.5 + 1.3)| times 1.3, then capped. At t = 0,
                // sin(1.3) is about 0.964, giving about 1.25 before the cap.
                float blackAlpha = (float)Math.Sin(this.TimeInSecondsSinceStart / 1.5f + 1.3);
                blackAlpha = Math.Abs(blackAlpha);
                blackAlpha *= 1.3f;  // slightly too fast movement
                PeldezaMath.CapValue(ref blackAlpha);

                // Slow wobble values used to sway the start camera pose; each is the absolute
                // value of a sine, then capped.
                float CamUpDown = (float)Math.Sin(this.TimeInSecondsSinceStart / 4 + 1.3);
                CamUpDown = Math.Abs(CamUpDown);
                PeldezaMath.CapValue(ref CamUpDown);

                float CamLeftRight = (float)Math.Sin(this.TimeInSecondsSinceStart / 3 + 1.3);
                CamLeftRight = Math.Abs(CamLeftRight);
                PeldezaMath.CapValue(ref CamLeftRight);

                // Intro progress as t / 16 with the default timings; at t = 8 it is 0.5. Up to 1,
                // the camera pitch, yaw and head height ease to their final values by the cube of
                // this (0.125 at t = 8). Past 1 the camera is left alone and rotation speed ramps
                // in: at t = 20, (1.25 - 1) * 3 = 0.75.
                float blackAlphaEdge = this.TimeInSecondsSinceStart - this.StartGameText1;
                blackAlphaEdge /= this.StartGameText4;

                if (blackAlphaEdge > 1)
                {
                    FirstPersonCameraController.GET.ROTATIONSPEED = PeldezaMath.CapValue((blackAlphaEdge-1) * 3);
                }
                else
                {

                    PeldezaMath.CapValue(ref blackAlphaEdge);
                    PeldezaGame.GameCamera.UpDownRotation = MathHelper.Lerp(-1.0940000f + CamUpDown * .2f, 0, blackAlphaEdge * blackAlphaEdge * blackAlphaEdge);
                    PeldezaGame.GameCamera.LeftRightRotation = MathHelper.Lerp(-1.6960200f + CamLeftRight * .2f, 0, blackAlphaEdge * blackAlphaEdge * blackAlphaEdge);
                    Player.GET.PlayerHeadHeight = MathHelper.Lerp(-.7f + CamLeftRight * .2f, 0.3f, blackAlphaEdge * blackAlphaEdge * blackAlphaEdge);
                }

                // Sixth power of the progress, so the black layer barely fades until late: at t =
                // 8 it is about 0.016, leaving about 98% of blackAlpha.
                float blackAlphaEdge2 = blackAlphaEdge * blackAlphaEdge * blackAlphaEdge * blackAlphaEdge * blackAlphaEdge * blackAlphaEdge;

                // Only one of these four windows matches at a time; the last one is skipped once
                // the player has tapped the inventory.
                if (this.TimeInSecondsSinceStart > this.StartGameText1 && this.TimeInSecondsSinceStart <= this.StartGameText2)
                {


                    g_Camera2D.RenderSpriteRect(
                        g_ContentLoader.GET.WhiteTexture,
                        g_EngineConstants.FullScreen,
                        new Color(0, 0, 0, blackAlpha * (1 - blackAlphaEdge2)),
                        0);
                }
                else if (this.TimeInSecondsSinceStart > this.StartGameText2 && this.TimeInSecondsSinceStart <= this.StartGameText3)
                {
                    g_Camera2D.RenderSpriteRect(
                        g_ContentLoader.GET.WhiteTexture,
                        g_EngineConstants.FullScreen,
                        new Color(0, 0, 0, blackAlpha * (1 - blackAlphaEdge2)),
                        0);

                    g_Camera2D.RenderTextCentered("Ugh.. My head... where, where am I ?", new Vector2(g_EngineConstants.BBWidthDiv2, 20), .9f, Color.White);
                }
                else if (TimeInSecondsSinceStart > StartGameText3 && TimeInSecondsSinceStart <= StartGameText4)
                {
                    g_Camera2D.RenderSpriteRect(
                        g_ContentLoader.GET.WhiteTexture,
                        g_EngineConstants.FullScreen,
                        new Color(0, 0, 0, blackAlpha * (1 - blackAlphaEdge2)),
                        0);
                    g_Camera2D.RenderTextCentered("Where is all of my stuff...", new Vector2(g_EngineConstants.BBWidthDiv2, 20), .9f, Color.White);
                }
                else if (this.TimeInSecondsSinceStart > this.StartGameText4 && this.TimeInSecondsSinceStart <= this.StartGameText5 && HasPlayerClickedInventory == false)
                {
                    // The first frame past StartGameText4 starts the glow exactly once;
                    // GlowingInventory later ends it.
                    if (HasBookGlowed == false)
                    {
                        HasBookGlowed = true;
                        this.IsBookGlowing = true;
                    }
                    g_Camera2D.RenderSpriteRect(
                        g_ContentLoader.GET.WhiteTexture,
                        g_EngineConstants.FullScreen,
                        new Color(0, 0, 0, blackAlpha * (1 - blackAlphaEdge2)),
                        0);
                    g_Camera2D.RenderTextCentered("I should check what is in my backpack...", new Vector2(g_EngineConstants.BBWidthDiv2, 20), .75f, Color.White);
                    g_Camera2D.RenderTextCentered("I should read this blue book.", new Vector2(g_EngineConstants.BBWidthDiv2, 50), .75f, Color.White);
                }

                if (IsBookGlowing && this.TimeInSecondsSinceStart > this.StartGameText4)
                {
                    // Glow strength ramps in over two seconds past StartGameText4, then flickers
                    // with sin(3t).
                    float blackAlphaEdge4 = this.TimeInSecondsSinceStart - this.StartGameText4;
                    blackAlphaEdge4 /= 2;
                    PeldezaMath.CapValue(ref blackAlphaEdge4);

                    float bookLightUpAmount = (float)(blackAlphaEdge4 * Math.Sin((this.TimeInSecondsSinceStart * 3)));

                    // The glow rectangle starts as a zero-size rectangle near the inventory
                    // button's top left, shifted by 8 pixels scaled to the screen, then is grown
                    // by MyExtensions.Inflate from the button size.
                    Rectangle bookRec = new Rectangle(HUDOpenInventory.GetDestRect.X - HUDOpenInventory.GetDestRect.Width + (int)(8 * MenuEntryBase.GetScreenScaleVS800by480().X), HUDOpenInventory.GetDestRect.Y + (int)(8 * MenuEntryBase.GetScreenScaleVS800by480().Y), 0, 0);
                    bookRec = MyExtensions.Inflate(bookRec, HUDOpenInventory.GetDestRect.Width * 2f + 2f, HUDOpenInventory.GetDestRect.Height * 1f + 2f);
                    g_Camera2D.RenderSpriteRect(
                        this.InventorySpriteBright,
                        bookRec,
                        new Color(1f, 1f, 1f, bookLightUpAmount),
                        0);
                }

                // After the player tapped the inventory, this hint is drawn once per frame until
                // the counter reaches 250, and it stops five seconds after the last tap.
                if (this.HasShownFinalBookMessage < NumToShowBeforeGlowingBook && this.HasPlayerClickedInventory && IsBookGlowing == false && HasBookGlowed)
                {
                    if ((-(float)(this.HasPlayerClickedInventoryTime - DateTime.Now).TotalSeconds) > 5)
                        this.HasPlayerClickedInventory = false;

                    g_Camera2D.RenderTextCentered("Lets see what the blue book says by tapping it...", new Vector2(g_EngineConstants.BBWidthDiv2, 20), .6f, Color.White);
                    this.HasShownFinalBookMessage++;
                }
            }
            else
            {
                // Any frame without the intro restores normal camera rotation speed.
                FirstPersonCameraController.GET.ROTATIONSPEED = 1;
            }
        }

        /// <summary>
        /// Inventory button handler during the intro: stops the glow and starts the five second
        /// hint window. Once the hint has been shown 250 times it unsubscribes itself, so later
        /// taps only open the inventory.
        /// </summary>
        public void GlowingInventory()
        {
            this.IsBookGlowing = false;
            this.HasPlayerClickedInventory = true;
            this.HasPlayerClickedInventoryTime = DateTime.Now;
            if (this.HasShownFinalBookMessage >= NumToShowBeforeGlowingBook)
                this.HUDOpenInventory.OnMouseLeftClick -= GlowingInventory;
        }
        #endregion

        #region DRAWING FUNCTIONS

        /// <summary>
        /// Draws the world with false as the second argument, where Draw passes true.
        /// </summary>
        private void RenderRefractiveScene(GameTime in_GameTime)
        {
            World.GET.Draw(in_GameTime, false);
        }

        /// <summary>
        /// Frame drawing: the 3D world first, then an alpha-blended, point-sampled batch for
        /// thumbsticks, HUD and menu backgrounds, then a non-premultiplied, linear-wrap batch for
        /// menu layers, inventory, books, photo camera, the intro and the death overlay, which
        /// therefore appear above the HUD.
        /// </summary>
        public override void Draw(GameTime in_GameTime)
        {
            TimeTillshoot -= in_GameTime.GetElapsedSeconds();

            World.GET.Draw(in_GameTime, true);

            g_Camera2D.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null);
            g_Camera2D.SpritebatchEnabled = true;

            TouchThumbsticks.VirtualThumbsticks.Render();
            RenderHUD(in_GameTime);
            MenuManager.GET.RenderBackground(in_GameTime);

            g_Camera2D.EndRender();

            g_Camera2D.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearWrap, null, null);
            g_Camera2D.SpritebatchEnabled = true;

            MenuManager.GET.RenderMiddleground(in_GameTime);
            MenuManager.GET.RenderForeground(in_GameTime);

            // Inventory and books are drawn only while UI elements are enabled in the engine
            // constants.
            if (g_EngineConstants.DebugEnableUIElements)
            {
                Craft_World.Inventory.Inventory.GET.Render(in_GameTime);
                Craft_World.BookSystem.BookManagerBase.GET.Render(in_GameTime);
            }

            PhotoCameraManager.GET.Render(in_GameTime);

            // The intro keeps running in a new game while the final hint has frames left, the book
            // is glowing, or the glow has not started yet.
            if ((this.HasShownFinalBookMessage < NumToShowBeforeGlowingBook || IsBookGlowing || HasBookGlowed == false) && this.IsNewGame)
            {
                UpdateAndRenderStartSequence(in_GameTime);
            }
            else
            {
                FirstPersonCameraController.GET.ROTATIONSPEED = 1;
            }

            // The death screen appears whenever the player's death colour has any alpha; both
            // lines of text reuse that alpha so they fade with it.
            if (Player.GET.DEATHbackgroundAlpha.A != 0)
            {
                g_Camera2D.RenderSpriteRect(g_ContentLoader.GET.WhiteTexture, g_EngineConstants.FullScreen, Player.GET.DEATHbackgroundAlpha, 0);
                g_Camera2D.RenderTextCentered("You have died", PeldezaMath.GetScreenCoord(0.5f, 0.5f), 1.4f * MenuEntryBase.GetScreenScaleVS800by480().X, new Color(255, 255, 255, (int)Player.GET.DEATHbackgroundAlpha.A));
                g_Camera2D.RenderTextCentered("Respawning you at your resurrection stone", PeldezaMath.GetScreenCoord(0.5f, 0.7f), 0.75f * MenuEntryBase.GetScreenScaleVS800by480().X, new Color(255, 255, 255, (int)Player.GET.DEATHbackgroundAlpha.A));
            }

            g_Camera2D.EndRender();
        }

        /// <summary>
        /// Swaps the default font for the debug font, draws the GC and general panels from (900, 0)
        /// downwards, then restores the font. The argument order maps heading2Size (0.7) to the
        /// spacing size and heading1Size (1.2) to headings.
        /// </summary>
        private void DebugOverlayRendering(GameTime in_GameTime)
        {

            float garbageCount = 0;
            float heading1Size = 1.2f;
            float heading2Size = 0.7f;
            float textSize = 0.8f;

            SpriteFont tempFont = null;

            PositionForDebug = new Vector2(900, 0);
            tempFont = g_ContentLoader.GET.DefaultFont;
            g_ContentLoader.GET.DefaultFont = g_ContentLoader.GET.DebugFont;

            garbageCount = this.RenderGCDebug(in_GameTime);

            this.RenderDebugPhysics(in_GameTime, textSize, heading2Size, heading1Size);

            this.RenderGeneralDebug(heading2Size, garbageCount, heading1Size, textSize);


            g_ContentLoader.GET.DefaultFont = tempFont;
        }

        /// <summary>
        /// Returns managed memory in MB rounded to two places, e.g. 52,428,800 bytes is 50 MB.
        /// Returns 0 when GC debugging is off, and a sample is pushed into the history once per
        /// second.
        /// </summary>
        private float RenderGCDebug(GameTime in_GameTime)
        {
            float GarbageCount = 0;

            if (g_EngineConstants.DebugGCEnabled)
            {
                GarbageCount = PeldezaMath.Round(GC.GetTotalMemory(false) / 1024f / 1024f, 2);

                this.MemoryDeltaTimer -= in_GameTime.GetElapsedSeconds();

                if (this.MemoryDeltaTimer < 0)
                {
                    this.ManagedMemoryUsageHistory.Push(GarbageCount);
                    this.MemoryDeltaTimer = MemoryDeltaTimeInterval;
                }
            }

            return GarbageCount;
        }

        /// <summary>
        /// Draws the player, rendering, placing and camera readouts over a dark 404 by 553 box when
        /// general debug is on. The GC section draws its own box only if the general one did not,
        /// otherwise it adds a spacer line.
        /// </summary>
        private void RenderGeneralDebug(float SpacingSize, float GarbageCount, float HeadingSize, float TextSize)
        {
            /// if there is gc debug enabled then render the math mem etc 
            /// otherwise render the darkness around the AVERAGE FPS
            if (g_EngineConstants.DebugGeneralEnabled)
            {
                g_Camera2D.RenderSpriteRect(g_ContentLoader.GET.WhiteTexture, new Rectangle(866, 10, 404, 553), new Color(0f, 0f, 0f, 0.7f), 0);
                RenderDebugData(HeadingSize, "PLAYER");
                RenderDebugData(TextSize, "Player Position : " + Player.GET.Position.ToLittleString());
                RenderDebugData(TextSize, "Player Velocity : " + Player.GET.Velocity.ToLittleString());
                RenderDebugData(SpacingSize, "");
                RenderDebugData(HeadingSize, "RENDERING");
                RenderDebugData(TextSize, "Regions Rendered: " + World.GET.RegionsAddedThisFrame);
                RenderDebugData(TextSize, "Triangles Rendered: " + World.GET.TrianglesAddedThisFrame);
                RenderDebugData(SpacingSize, "");
                RenderDebugData(HeadingSize, "PLACING");
                RenderDebugData(TextSize, "Picking Location: " + Player.GET.targetPointInt);
                RenderDebugData(TextSize, "Picking Location Float: " + Player.GET.targetPoint.ToLittleString());
                RenderDebugData(TextSize, "Currently Touching: " + Player.GET.CurrentlyTouchingBlock);
                RenderDebugData(TextSize, "Currently Placing : " + EquipmentManager.GET.HeldBlockType);
                RenderDebugData(SpacingSize, "");
                RenderDebugData(HeadingSize, "OTHER DEBUG");
                RenderDebugData(TextSize, "Camera Position : " + PeldezaGame.GameCamera.Position.ToLittleString());
                RenderDebugData(TextSize, "Day Time: " + SkyDome.GET.GetDayTime);
                RenderDebugData(TextSize, "Region Count : " + World.GET.RegionsInMemory.Count);
            }

          

            ///now for GC DEBUG but open box for space if AVERAGE FPS didnt already exist....
            if (g_EngineConstants.DebugGCEnabled)
            {
                if (g_EngineConstants.DebugGeneralEnabled == false)
                {
                    g_Camera2D.RenderSpriteRect(g_ContentLoader.GET.WhiteTexture, new Rectangle(866, 10, 404, 553), new Color(0, 0, 0, 0.7f), 0);
                }
                else
                {
                    RenderDebugData(SpacingSize, "");
                }

                RenderDebugData(HeadingSize, "GC DEBUG");
                RenderDebugData(TextSize, "Managed Memory In Use: " + GarbageCount + "MB");
                if (this.ManagedMemoryUsageHistory.Count > 1)
                {
                    // Difference between the first two history entries, shown only once at least
                    // two samples exist.
                    RenderDebugData(TextSize, "Allocated Delta (Over " + MemoryDeltaTimeInterval + " Seconds): " + (ManagedMemoryUsageHistory[0] - ManagedMemoryUsageHistory[1]) + "MB");
                }
                RenderDebugData(TextSize, "Garbage Collections: " + GCCount);



                // A lower reading than last frame counts as one collection; this update only
                // happens while the GC section is drawn.
                if (OldGarbageCount > GarbageCount)
                {
                    GCCount++;
                }

                OldGarbageCount = GarbageCount;
            }
        }

        private void RenderDebugPhysics(GameTime in_GameTime, float TextSize, float SpacingSize, float HeadingSize)
        {
        }

        /// <summary>
        /// Moves the cursor down 20 pixels times the size before drawing, so a size of 1.2 moves 24
        /// pixels; an empty string only adds space.
        /// </summary>
        private void RenderDebugData(float Size, string Text)
        {
            this.PositionForDebug += new Vector2(0, 20 * Size);

            if (Text != string.Empty)
            {
                g_Camera2D.RenderText(Text, PositionForDebug, Size);
            }
        }

        #endregion


        #region update regions

        /// <summary>
        /// Crosshair, the two HUD buttons and the health bar; the bar is updated here in Draw, not
        /// in Update.
        /// </summary>
        private void RenderHUD(GameTime in_GameTime)
        {
            g_Camera2D.RenderSprite(this.CrosshairSprite, new Vector2(g_EngineConstants.BBWidthDiv2, g_EngineConstants.BBHeightDiv2), 0.5f, 0, Color.White);

            HUDHelp.RenderMiddleground(in_GameTime);
            HUDOpenInventory.RenderMiddleground(in_GameTime);

            this.HealthBar.Update();
            this.HealthBar.Render();
            
        }

        /// <summary>
        /// Loads HUD sprites and builds a column of two buttons at the right edge. With 800 pixels
        /// width and 70-pixel buttons, help is centred at (765, 35) and inventory at (765, 105).
        /// </summary>
        public void SetupHUD()
        {
            this.CrosshairSprite = g_ContentLoader.MenuContent.Load<Texture2D>("HUD\\crosshair");

            this.HealthBar = new PlayerBar(g_ContentLoader.MenuContent.Load<Texture2D>("HUD\\HealthBar"),
                g_ContentLoader.MenuContent.Load<Texture2D>("HUD\\HealthBarContent"));
            this.HealthBar.Update();
            HUDHelp = new MenuButton(new Vector2(g_EngineConstants.BBWidth - MenuManager.ButtonSize.X/2, MenuManager.ButtonSize.Y / 2),
                                    MenuManager.ButtonSize);
            HUDOpenInventory = new MenuButton(new Vector2(g_EngineConstants.BBWidth - MenuManager.ButtonSize.X / 2, MenuManager.ButtonSize.Y*1.5f),
                                               MenuManager.ButtonSize);
            HelpSprite = g_ContentLoader.MenuContent.Load<Texture2D>("Icons\\Icon.Information");
            InventorySprite = g_ContentLoader.MenuContent.Load<Texture2D>("Icons\\Inventory");
            this.InventorySpriteBright = g_ContentLoader.MenuContent.Load<Texture2D>("Icons\\InventoryBright");
            HUDHelp.AttachRendering(RenderHelpButton, RenderingLayer.Middleground);
            HUDOpenInventory.AttachRendering(RenderInventoryButton, RenderingLayer.Middleground);

            // Plain assignment replaces any earlier handler, so GlowingInventory must be added
            // after it; a tap closes open windows if any, otherwise opens the crafting and
            // inventory windows together.
            HUDOpenInventory.OnMouseLeftClick = delegate
            {
                if (MenuManager.GET.AnyWindowHasOpen(WindowFocusType.Modal, WindowFocusType.SelfCollapseOnLossOfFocus))
                {
                    MenuManager.GET.CloseAllWindows(WindowFocusType.Modal, WindowFocusType.SelfCollapseOnLossOfFocus);
                }
                else
                {
                    CraftingManager.GET.PlayerCraftingWindow.SetIsOpen = true;
                    Inventory.GET.InventoryWindow.SetIsOpen = true;
                }
            };

            HUDOpenInventory.OnMouseLeftClick += this.GlowingInventory;
            // Help toggles the full-screen help overlay built in BuildGameWindows, so SetupHUD and
            // BuildGameWindows must both run before the first tap.
            HUDHelp.OnMouseLeftClick = delegate
            {
                this.HelpOverlayWindow.ToggleOpenOrClosed();
            };
        }

        /// <summary>
        /// Both buttons update before either handles input.
        /// </summary>
        public void UpdateHUD(GameTime in_GameTime)
        {
            HUDOpenInventory.Update(in_GameTime);
            HUDHelp.Update(in_GameTime);
            HUDOpenInventory.HandleInput(in_GameTime);
            HUDHelp.HandleInput(in_GameTime);
        }

        /// <summary>
        /// Grey-tinted icon, white while the button has focus; the label is not drawn.
        /// </summary>
        public void RenderHelpButton(string in_Label, Rectangle in_Bounds, bool in_HasFocus, float in_FocusTime, GameTime in_GameTime)
        {
            Color TextColor = Color.Gray;
            if (in_HasFocus)
            {
                TextColor = Color.White;
            }
            g_Camera2D.RenderSpriteRect(HelpSprite, in_Bounds, TextColor, 0);
        }
        /// <summary>
        /// Same focus tint as the help button, using the plain inventory icon.
        /// </summary>
        public void RenderInventoryButton(string in_Label, Rectangle in_Bounds, bool in_HasFocus, float in_FocusTime, GameTime in_GameTime)
        {
            Color TextColor = Color.Gray;
            if (in_HasFocus)
            {
                TextColor = Color.White;
            }
            g_Camera2D.RenderSpriteRect(InventorySprite, in_Bounds, TextColor, 0);
        }

        #region DEBUG MAP FOR BLOCK SUNBURN

        /// <summary>
        /// Draws a map of regions in memory around the player's region. Each cell is red when its
        /// buffers render and green otherwise, with blue, red and purple thirds along the bottom
        /// for primary rendering, secondary rendering and finished async generation. The camera
        /// frustum is drawn as lines on top. Up and Down change the cell scale by 0.5 per second
        /// while the debug console exists and is not focused.
        /// </summary>
        private static void RenderRegionOverlay(GameTime in_GameTime)
        {
            if (_oOverlayEnabled == false) return;
            if (_oOverlayAlpha == 0) return;

            g_Camera2D.RenderText("Regions in memory: " + World.GET.RegionsInMemory.Keys.Count, new Vector2(400, 50), 1);
            g_Camera2D.RenderText("Regions in pool: " + World.GET.RegionsInMemory.RegionPoolSize(), new Vector2(400, 75), 1);

            if (PeldezaGame.GameDebug != null)
            {
                if (PeldezaGame.GameDebug.DebugCommandUI.Focused == false)
                {
                    if (g_Controller.GET.IsKeyHeld(Keys.Up))
                    {
                        _oCellScale += 0.5f * in_GameTime.GetElapsedSeconds();
                    }

                    if (g_Controller.GET.IsKeyHeld(Keys.Down))
                    {
                        _oCellScale -= 0.5f * in_GameTime.GetElapsedSeconds();
                    }
                }
            }

            float SmallFontSize = _SmallFontSize;
            float LargeFontSize = _LargeFontSize;
            float dt = _oDrawThickness;
            float FontScale = _oFontScale;

            SpriteFont tempFont = g_ContentLoader.GET.DefaultFont;
            g_ContentLoader.GET.DefaultFont = g_ContentLoader.GET.DebugFont;

            // The map is a square with the back buffer height as its side, scaled by _oScale; each
            // third of it at a cell scale of 1 gives a cell of (height / 3) / 1.9. At height 480
            // that is 160 / 1.9, about 84 pixels.
            Vector2 MapScale = new Vector2(g_EngineConstants.BBHeight, g_EngineConstants.BBHeight) * _oScale;

            Vector2 MapPosition = new Vector2(g_EngineConstants.BBWidth / 2, g_EngineConstants.BBHeight / 2) + _oPositionOffset;

            Vector2 TopLeft = MapPosition - MapScale / 2;

            Vector2 rMapScale = MapScale / 3;
            Vector2 innerCellSize = (rMapScale / (1.9f / _oCellScale));


            CellSize = rMapScale / (1.9f / _oCellScale);


            // Green and grey use half the overlay alpha, so the non-rendering cells stay fainter
            // than the red ones.
            Color greenColor = new Color(0, 255, 0, _oOverlayAlpha / 2);
            Color redColor = new Color(255, 0, 0, (int)_oOverlayAlpha);
            Color whiteColor = new Color(255, 255, 255, (int)_oOverlayAlpha);
            Color blackColor = new Color(50, 0, 0, (int)_oOverlayAlpha);
            Color purpleColor = new Color(75, 0, 75, (int)_oOverlayAlpha);
            Color blueColor = new Color(0, 0, 50, (int)_oOverlayAlpha);
            Color transparentColor = new Color(100, 100, 100, _oOverlayAlpha / 2);
       


            try
            {
                foreach (KeyValuePair<RegionPoint, Region> kvp in World.GET.RegionsInMemory)
                {
                    var region = kvp.Value;

                    if (region.BufferGroup.GetIsRendering)
                    {
                        RenderFilledRegionRect(MapPosition, innerCellSize.ToPoint(), redColor, region, Point.Zero, 1f);
                    }
                    else
                    {
                        RenderFilledRegionRect(MapPosition, innerCellSize.ToPoint(), greenColor, region, Point.Zero, 1f);
                    }

                    // The sub-cell markers are only drawn above a cell scale of 0.15.
                    if (_oCellScale > .15f)
                    {

                        if (region.BufferGroup.GetIsPrimaryRendering)
                        {
                            RenderFilledRegionRect(MapPosition, innerCellSize.ToPoint(), Color.Blue, region, new Point((int)(CellSize.X * 0f), (int)(CellSize.Y * .6666666f)), .333333334f);
                        }
                        if (region.BufferGroup.GetIsSecondaryRendering)
                        {
                            RenderFilledRegionRect(MapPosition, innerCellSize.ToPoint(), Color.Red, region, new Point((int)(CellSize.X * 0.3333334f), (int)(CellSize.Y * .6666666f)), .333333334f);
                        }

                        if (region.AsyncGeneratingDone)
                        {
                            RenderFilledRegionRect(MapPosition, innerCellSize.ToPoint(), purpleColor, region, new Point((int)(CellSize.X * 0.6666667f), (int)(CellSize.Y * .6666666f)), .333333334f);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }

            // Frustum outline: each corner's X and Z offset from the player is divided by 4.5 /
            // cell scale and drawn around the point where the player sits inside its cell.
            if (_oCellScale
            > .25f && PeldezaGame.GameCamera._frustum != null)
            {

                float scale = 4.5f / _oCellScale;
                Vector2 v2 = new Vector2(-PeldezaGame.GameCamera._frustum.cornerArray[3].X + Player.GET.Position.X, -PeldezaGame.GameCamera._frustum.cornerArray[3].Z + Player.GET.Position.Z) / scale;
                Vector2 v22 = new Vector2(-PeldezaGame.GameCamera._frustum.cornerArray[2].X + Player.GET.Position.X, -PeldezaGame.GameCamera._frustum.cornerArray[2].Z + Player.GET.Position.Z) / scale;
                Vector2 v23 = new Vector2(-PeldezaGame.GameCamera._frustum.cornerArray[7].X + Player.GET.Position.X, -PeldezaGame.GameCamera._frustum.cornerArray[7].Z + Player.GET.Position.Z) / scale;
                Vector2 v24 = new Vector2(-PeldezaGame.GameCamera._frustum.cornerArray[6].X + Player.GET.Position.X, -PeldezaGame.GameCamera._frustum.cornerArray[6].Z + Player.GET.Position.Z) / scale;

                Vector2 v25 = new Vector2(-PeldezaGame.GameCamera._frustum.cornerArray[1].X + Player.GET.Position.X, -PeldezaGame.GameCamera._frustum.cornerArray[1].Z + Player.GET.Position.Z) / scale;
                Vector2 v26 = new Vector2(-PeldezaGame.GameCamera._frustum.cornerArray[0].X + Player.GET.Position.X, -PeldezaGame.GameCamera._frustum.cornerArray[0].Z + Player.GET.Position.Z) / scale;
                Vector2 v27 = new Vector2(-PeldezaGame.GameCamera._frustum.cornerArray[5].X + Player.GET.Position.X, -PeldezaGame.GameCamera._frustum.cornerArray[5].Z + Player.GET.Position.Z) / scale;
                Vector2 v28 = new Vector2(-PeldezaGame.GameCamera._frustum.cornerArray[4].X + Player.GET.Position.X, -PeldezaGame.GameCamera._frustum.cornerArray[4].Z + Player.GET.Position.Z) / scale;

                //the offset to export whole numbers for the transitions to rooms
                Vector2 realPos = new Vector2(Player.GET.Position.X, Player.GET.Position.Z);
                // The player's position is snapped down to its region origin; the remainder as a
                // fraction of a region, times the cell size, moves the centre. With a region size
                // of 32 and X = 40, the origin is 32 and the fraction is 0.25 of a cell.
                Vector2 centerch = new Vector2((int)(realPos.X / Settings.RegionSizeXZ), (int)(realPos.Y / Settings.RegionSizeXZ)) * Settings.RegionSizeXZ;
                Vector2 offset = (realPos - centerch) / Settings.RegionSizeXZ;
                offset *= CellSize;
                centerch = MapPosition - offset + (CellSize / 2);


                Vector2 v;

                // Corners 6 and 7 are pulled 35% toward each other, and so are 5 and 4. The pairs
                // are then brought halfway together, and 28 and 27 halfway back toward 23 and 24,
                // shortening the far side of the outline.
                v = v24;
                v24 = Vector2.Lerp(v24, v23, 0.35f);
                v23 = Vector2.Lerp(v23, v, 0.35f);

                v = v27;
                v27 = Vector2.Lerp(v27, v28, 0.35f);
                v28 = Vector2.Lerp(v28, v, 0.35f);

                v23 = Vector2.Lerp(v23, v28, 0.5f);
                v24 = Vector2.Lerp(v24, v27, 0.5f);

                v28 = Vector2.Lerp(v23, v28, 0.5f);
                v27 = Vector2.Lerp(v24, v27, 0.5f);


                // Ten purple lines two pixels wide: two quadrilaterals and the two lines joining
                // them.
                Color lineColor = new Color(150, 0, 255, 255);
                float lineSize = 2f;
                g_Camera2D.RenderLineCheap(v2 + centerch, v23 + centerch, lineSize, lineColor);
                g_Camera2D.RenderLineCheap(v22 + centerch, v24 + centerch, lineSize, lineColor);
                g_Camera2D.RenderLineCheap(v22 + centerch, v2 + centerch, lineSize, lineColor);
                g_Camera2D.RenderLineCheap(v23 + centerch, v24 + centerch, lineSize, lineColor);

                g_Camera2D.RenderLineCheap(v25 + centerch, v27 + centerch, lineSize, lineColor);
                g_Camera2D.RenderLineCheap(v26 + centerch, v28 + centerch, lineSize, lineColor);
                g_Camera2D.RenderLineCheap(v26 + centerch, v25 + centerch, lineSize, lineColor);
                g_Camera2D.RenderLineCheap(v27 + centerch, v28 + centerch, lineSize, lineColor);

                g_Camera2D.RenderLineCheap(v28 + centerch, v23 + centerch, lineSize, lineColor);
                g_Camera2D.RenderLineCheap(v27 + centerch, v24 + centerch, lineSize, lineColor);
            }
            g_ContentLoader.GET.DefaultFont = tempFont;
        }

        /// <summary>
        /// Places one region cell relative to the player's region. Cells step by the cell size plus
        /// a sixteenth (84 + 5 = 89 pixels for an 84-pixel cell), and larger region coordinates go
        /// left and up. Sub-cells shrink by a one-pixel inset. Full cells get seven text rows once
        /// the cell scale passes 0.4.
        /// </summary>
        private static void RenderFilledRegionRect(Vector2 Location, Point innerCellSize, Color in_Color, Region in_Region, Point in_Offset, float in_ScaleMulti)
        {
            // Region and player coordinates are both turned into region indices by dividing by the
            // region size, so the player's own region sits at (0, 0).
            int RegX = in_Region.RegionPosition.X / Settings.RegionSizeXZ;
            int RegZ = in_Region.RegionPosition.Z / Settings.RegionSizeXZ;
            int PlayerRegX = (int)(Player.GET.Position.X / Settings.RegionSizeXZ);
            int PlayerRegZ = (int)(Player.GET.Position.Z / Settings.RegionSizeXZ);
            Point RelativeLocation = new Point(RegX - PlayerRegX, RegZ - PlayerRegZ);

            Rectangle RegionRectangle = new Rectangle((int)(Location.X - (RelativeLocation.X * (innerCellSize.X + innerCellSize.X / 16))) - innerCellSize.X / 2 + in_Offset.X, (int)(Location.Y - (RelativeLocation.Y * (innerCellSize.Y + innerCellSize.Y / 16))) - innerCellSize.Y / 2 + in_Offset.Y, (int)(innerCellSize.X * in_ScaleMulti), (int)(innerCellSize.Y * in_ScaleMulti));


            if (in_ScaleMulti != 1)
            {
                RegionRectangle.Inflate(-1, -1);
            }

            g_Camera2D.RenderFilledRect(ref RegionRectangle, in_Color);

            if (_oCellScale > .4f && in_ScaleMulti == 1)
            {
                string row1 = in_Region.RegionPosition.ToString();
                string row2 = "Added: " + in_Region.BufferGroup.TimesAddedToSunburn;
                string row3 = "Removed: " + in_Region.BufferGroup.TimesRemovedFromSunburn;
                string row4 = "Batch ID: " + in_Region.RegionBatchID;
                string row5 = "Region ID: " + in_Region.RegionID;
                string row6 = "# Used: " + in_Region.TimesUsed;
                string row7 = "Vert #: " + (in_Region.RecentVertCount + in_Region.RecentVertCountTRANSLUCENT);

                // Text scale is the cell width over 126.3157894, which is 1 exactly when the cell
                // scale is 1.5 and the map third is 160 pixels (160 / (1.9 / 1.5)).
                float fontScale = CellSize.X/126.3157894f;
                float LeftBorderWidth = 1*fontScale;
                float distanceBetweenRowsKindOf = 10*fontScale;
                float LeftBorderHeight = 3*fontScale;

                Color textColor = Color.White;
                Color shadowColor = Color.Black;

                // Rows start 1.5 row steps below the first and are 10 pixels times the font scale
                // apart, all drawn in the shadow colour.
                g_Camera2D.RenderTextNoDrop(row1, new Vector2(RegionRectangle.Left + LeftBorderHeight, RegionRectangle.Top + LeftBorderHeight), fontScale, shadowColor);
                g_Camera2D.RenderTextNoDrop(row2, new Vector2(RegionRectangle.Left + LeftBorderHeight, RegionRectangle.Top + LeftBorderHeight + (distanceBetweenRowsKindOf*1.5f)), fontScale, shadowColor);
                g_Camera2D.RenderTextNoDrop(row3, new Vector2(RegionRectangle.Left + LeftBorderHeight, RegionRectangle.Top + LeftBorderHeight + (distanceBetweenRowsKindOf*2.5f)), fontScale, shadowColor);
                g_Camera2D.RenderTextNoDrop(row4, new Vector2(RegionRectangle.Left + LeftBorderHeight, RegionRectangle.Top + LeftBorderHeight + (distanceBetweenRowsKindOf*3.5f)), fontScale, shadowColor);
                g_Camera2D.RenderTextNoDrop(row5, new Vector2(RegionRectangle.Left + LeftBorderHeight, RegionRectangle.Top + LeftBorderHeight + (distanceBetweenRowsKindOf*4.5f)), fontScale, shadowColor);
                g_Camera2D.RenderTextNoDrop(row6, new Vector2(RegionRectangle.Left + LeftBorderHeight, RegionRectangle.Top + LeftBorderHeight + (distanceBetweenRowsKindOf*5.5f)), fontScale, shadowColor);
                g_Camera2D.RenderTextNoDrop(row7, new Vector2(RegionRectangle.Left + LeftBorderHeight, RegionRectangle.Top + LeftBorderHeight + (distanceBetweenRowsKindOf*6.5f)), fontScale, shadowColor);
            }
        }
        #endregion
        #endregion

    }
}

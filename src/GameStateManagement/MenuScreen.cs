/*
 * Gives list-style menu screens their shared behaviour: holding the entries, turning gamepad,
 * keyboard and mouse input into a selected index, and drawing the list over a scrolling
 * background. In each input pass HandleInput first lets a gamepad claim the menu, then moves
 * selectedEntry, then fires select, left/right or cancel on it. Update tells every entry whether
 * it is the selected one. PreDraw tiles the background and Draw stacks the entries downward from
 * MenuItemPositions. Derived screens such as MainMenuScreen fill MenuEntries and position them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using NORTALOR;
using NORTALOR.CONTROLLERS;
using NORTALOR.RENDERING_2D;
using NORTALOR.MATH;
using Craft_World;

namespace GameStateManagement
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// </summary>
    public abstract class MenuScreen : GameScreen
    {
        #region Fields
        /// <summary>
        /// Seconds a direction must stay held before each repeat step; at 60 frames per second that
        /// is roughly every 13th frame, since the timer must exceed 0.2.
        /// </summary>
        const float  ButtonHoldTime        = 0.2f;

        //Entries on the menu
        public List<MenuEntryBase> MenuEntries = new List<MenuEntryBase>();
        //Vars for reading the input
        public int selectedEntry = 0;
        /// <summary>
        /// Hold timers; TimeHeldDown also counts held left and right, so those three holds share
        /// one timer.
        /// </summary>
        float TimeHeldDown = 0.0f, TimeHeldUp = 0.0f;
        //a position offset for the menu entry positions
        protected Vector2 MenuItemPositions;
        //If the player has been set to anything
        bool hasPlayerbeenset = false;
        #endregion

        #region Initialization
        /// <summary>
        /// Constructor.
        /// </summary>
        public MenuScreen(string in_MenuTitle) : this(in_MenuTitle, null) { }

        /// <summary>
        /// in_ScreenToQuitTo is stored in ScreenToQuitTo; leaving it null turns off the Back-button
        /// exit in HandleInput.
        /// </summary>
        public MenuScreen(string in_MenuTitle, Type in_ScreenToQuitTo) 
        {
            //store for drawing on the screen
            MenuTitle      = in_MenuTitle;

            this.ScreenToQuitTo = in_ScreenToQuitTo;

            // Base defaults; a derived constructor runs after this one, so its own values win, as
            // MainMenuScreen's 1.5 seconds do.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }
        #endregion

        #region Update
        /// <summary>
        /// Responds to user Input
        /// </summary>
        public override void HandleInput(GameTime in_GameTime)
        {
            // Back only exits screens that were given a screen to quit to; UserDidQuit is set
            // before ExitScreen so it is already true while the screen leaves.
            if (g_Controller.GET.IsButtonDown(Button.Back) && (ScreenToQuitTo != null))
            {
                UserDidQuit = true;
                this.ExitScreen();
            }

            // Runs before movement, so the same gamepad press that claims the menu can also move
            // the selection in this frame.
            FindController();

            MoveMenuEntries(in_GameTime);

            SelectMenuEntries();
        }

        /// <summary>
        /// Clicking and stuff selects a menu entry
        /// </summary>
        private void SelectMenuEntries()
        {
            // ControllingPlayer is whichever pad FindController last recorded.
            PlayerIndex playerIndex = g_EngineConstants.ControllingPlayer;

            // The checks are ordered, so confirm beats right, right beats left, and left beats
            // cancel; at most one action fires per call.
            if (g_Controller.GET.IsButtonDown(Button.RightTrigger) || g_Controller.GET.IsButtonDown(Button.Enter) || g_Controller.GET.IsKeyDown(Keys.Enter))
                OnSelectEntry(selectedEntry, playerIndex);
            else if (g_Controller.GET.IsButtonDown(Button.DpadRight) || g_Controller.GET.IsButtonDown(Button.Right) || g_Controller.GET.IsKeyDown(Keys.Right))
                OnLeftOrRightSelectEntry(selectedEntry, playerIndex, ButtonPressDirection.RIGHT);
            else if (g_Controller.GET.IsButtonDown(Button.DpadLeft) || g_Controller.GET.IsButtonDown(Button.Left) || g_Controller.GET.IsKeyDown(Keys.Left))
                OnLeftOrRightSelectEntry(selectedEntry, playerIndex, ButtonPressDirection.LEFT);
            else if (g_Controller.GET.IsButtonDown(Button.LeftTrigger) || g_Controller.GET.IsKeyDown(Keys.Back))
                this.OnCancel(playerIndex);
        }

        /// <summary>
        /// Scrolls the current menu selections up and down
        /// </summary>
        /// <param name="in_GameTime"></param>
        private void MoveMenuEntries(GameTime in_GameTime)
        {
            //See if the player has controlled the menu, cannot move until the player has selected it
            if (hasPlayerbeenset && MenuEntries != null && MenuEntries.Count > 1)
            {
                //move up or down depending on the input
                if (g_Controller.GET.IsGameInputPressed(GameInputType.MENU_UP))
                {
                    // Steps up with wrap-around and keeps stepping while it lands on an entry with
                    // empty Text, so blank entries act as skipped separators. Example: three
                    // entries with index 1 blank, starting at 2, goes to 1, then on to 0.
                    do
                    {
                        selectedEntry--;
                        if (selectedEntry < 0)
                        {
                            selectedEntry = (MenuEntries.Count - 1);
                        }
                    } while (String.IsNullOrEmpty(MenuEntries[selectedEntry].Text));
                }
                else if (g_Controller.GET.IsGameInputPressed(GameInputType.MENU_DOWN))
                {
                    // Same as moving up, but wraps from the last entry back to 0.
                    do
                    {
                        selectedEntry++;
                        if (selectedEntry >= MenuEntries.Count)
                        {
                            selectedEntry = 0;
                        }
                    } while (String.IsNullOrEmpty(MenuEntries[selectedEntry].Text));
                }
                else if (g_Controller.GET.IsGameInputPressed(GameInputType.MENU_RIGHT))
                {
                    // Jumps nine entries only when the target exists. Example: with 12 entries,
                    // index 2 goes to 11, while index 5 stays because 14 is past the end.
                    if (selectedEntry + 9 < MenuEntries.Count)
                    {
                        selectedEntry += 9;
                        if (selectedEntry >= MenuEntries.Count)
                        {
                            selectedEntry = 0;
                        }
                    }
                }
                else if (g_Controller.GET.IsGameInputPressed(GameInputType.MENU_LEFT))
                {
                    // Jumps back nine only when the result stays at 0 or above; from index 4
                    // nothing happens.
                    if (selectedEntry - 9 >= 0)
                    {
                        selectedEntry -= 9;
                        if (selectedEntry >= MenuEntries.Count)
                        {
                            selectedEntry = 0;
                        }
                    }
                }

                //Hold down
                if (g_Controller.GET.IsGameInputHeld(GameInputType.MENU_UP))
                {
                    // Adds this frame's time and steps one entry once the hold passes
                    // ButtonHoldTime, then restarts the count. If the step lands on a blank entry,
                    // the loop adds the same frame time again until it passes the limit and steps
                    // once more, so blanks are skipped within one frame.
                    do
                    {
                        TimeHeldUp += (float)in_GameTime.ElapsedGameTime.TotalSeconds;
                        if (TimeHeldUp > MenuScreen.ButtonHoldTime)
                        {
                            TimeHeldUp = 0;
                            selectedEntry--;
                            if (selectedEntry < 0)
                            {
                                selectedEntry = (MenuEntries.Count - 1);
                            }
                        }
                    } while (String.IsNullOrEmpty(MenuEntries[selectedEntry].Text));
                }
                else if (g_Controller.GET.IsGameInputHeld(GameInputType.MENU_DOWN))
                {
                    do
                    {
                        TimeHeldDown += (float)in_GameTime.ElapsedGameTime.TotalSeconds;
                        if (TimeHeldDown > MenuScreen.ButtonHoldTime)
                        {
                            TimeHeldDown = 0;
                            selectedEntry++;
                            if (selectedEntry >= MenuEntries.Count)
                            {
                                selectedEntry = 0;
                            }
                        }
                    } while (String.IsNullOrEmpty(MenuEntries[selectedEntry].Text));
                }
                else if (g_Controller.GET.IsGameInputHeld(GameInputType.MENU_RIGHT))
                {
                    // On each repeat step a held right is also sent to the selected entry before
                    // any nine-entry jump, so holding keeps adjusting that entry.
                    TimeHeldDown += (float)in_GameTime.ElapsedGameTime.TotalSeconds;
                    if (TimeHeldDown > MenuScreen.ButtonHoldTime)
                    {
                        TimeHeldDown = 0;
                            OnLeftOrRightSelectEntry(selectedEntry, g_EngineConstants.ControllingPlayer, ButtonPressDirection.RIGHT);
                            if (selectedEntry + 9 < MenuEntries.Count)
                            {
                                selectedEntry += 9;
                                if (selectedEntry >= MenuEntries.Count)
                                {
                                    selectedEntry -= 1;
                                }
                            }
                    }
                }
                else if (g_Controller.GET.IsGameInputHeld(GameInputType.MENU_LEFT))
                {
                    // Mirror of the held-right case, sending LEFT and jumping back nine.
                    TimeHeldDown += (float)in_GameTime.ElapsedGameTime.TotalSeconds;
                    if (TimeHeldDown > MenuScreen.ButtonHoldTime)
                    {
                        TimeHeldDown = 0;
                            OnLeftOrRightSelectEntry(selectedEntry, g_EngineConstants.ControllingPlayer, ButtonPressDirection.LEFT);
                            if (selectedEntry - 9 >= 0)
                            {
                                selectedEntry -= 9;
                                if (selectedEntry >= MenuEntries.Count)
                                {
                                    selectedEntry -= 1;
                                }
                            }
                    }
                }
                else
                {
                    // With no direction held both timers restart, so the next hold waits the full
                    // ButtonHoldTime before repeating.
                    TimeHeldUp = 0;
                    TimeHeldDown = 0;
                }
            }
        }

        /// <summary>
        /// Finds the controller to control the menu
        /// </summary>
        private void FindController()
        {
            // Runs only until one pad has claimed the menu; until then MoveMenuEntries does
            // nothing.
            if (hasPlayerbeenset == false && MenuEntries != null)
            {
                // Scans from pad 3 down to 0 without stopping, so when several pads press in the
                // same frame the lowest index is recorded last and wins.
                for (int player = 3; player > -1; player--)
                {
                    GamePadState stateOfController = GamePad.GetState((PlayerIndex)player);

                    if (stateOfController.IsConnected)
                    {
                        // Only these buttons and stick directions claim the menu; a connected pad
                        // that is idle is ignored.
                        if (stateOfController.IsButtonDown(Buttons.A) || stateOfController.IsButtonDown(Buttons.B) ||
                            stateOfController.IsButtonDown(Buttons.DPadDown) || stateOfController.IsButtonDown(Buttons.DPadUp) ||
                            stateOfController.IsButtonDown(Buttons.LeftThumbstickDown) || stateOfController.IsButtonDown(Buttons.LeftThumbstickUp))
                        {
                            g_EngineConstants.ControllingPlayer = (PlayerIndex)player;
                            hasPlayerbeenset = true;
                        }
                    }
                }
            }
        }

        #endregion

        #region Virtual Event Handlers
        /// <summary>
        /// Reacts to a menu item being selected.
        /// </summary>
        /// <param name="entryIndex">The index of the menu item</param>
        /// <param name="playerIndex"></param>
        protected virtual void OnSelectEntry(int entryIndex,
                                             PlayerIndex playerIndex)
        {
            // The confirm sound plays even when there is no entry to select; the random value
            // between -0.5 and 0.5 is drawn fresh on each selection.
            NortaLor.Source.PeldezaGame.GameAudioManager.PlaySound(SoundEffects.BtnConfirmLeft, 0.4f, PeldezaMath.Rand.NextFloat(-0.5f, 0.5f), 0.0f);

            // An empty list makes selection a no-op apart from the sound.
            if (MenuEntries.Count > 0)
                MenuEntries[entryIndex].OnSelectEntry(playerIndex, entryIndex);
        }

        /// <summary>
        /// Reacts to a menu item being left or right selected.
        /// </summary>
        /// <param name="entryIndex">The index of the menu item</param>
        protected virtual void OnLeftOrRightSelectEntry(int entryIndex,
                                             PlayerIndex playerIndex, ButtonPressDirection Direction)
        {
            // Dispatches to the entry at selectedEntry, not at the entryIndex argument.
            if (MenuEntries.Count > 0)
                MenuEntries[selectedEntry].OnLeftOrRightSelectEntry(playerIndex, Direction);
        }

        /// <summary>
        /// Reacts to the screen being cancelled.
        /// </summary>
        protected void OnCancel(PlayerIndex playerIndex) {
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime in_GameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Base update runs first so IsActive and the transition state are current before the
            // entries read them.
            base.Update(in_GameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Update each nested MenuEntry object.
            for (int i = 0; i < MenuEntries.Count; i++)
            {
                // An entry counts as selected only while this screen is active, so a covered menu
                // shows no highlight.
                bool isSelected = IsActive && (i == selectedEntry);

                MenuEntries[i].Update(this, isSelected, in_GameTime);
            }
        }

        /// <summary>
        /// Draws the background screen behind the menu
        /// </summary>
        /// <param name="in_GameTime"></param>
        public override void PreDraw(GameTime in_GameTime)
        {
            // The background only shows when there is no world or the game is not running, and
            // only if a background image exists.
            if ((Craft_World.WorldEngine.World.GET == null || 
                ((LanraVan.States.GameplayScreen.ISGAMEON) == false)) && 
                    (BackgroundImage != null))
            {
                Point sz = new Point(BackgroundImage.Width, BackgroundImage.Height);
                // The strip is treated as twice the image width when scrolling.
                sz.X = sz.X * 2;

                byte fade = TransitionAlpha;
                // Scroll offset grows 50 pixels per second of total game time.
                float time = (float)(in_GameTime.TotalGameTime.TotalSeconds * 50);

                g_Camera2D.BeginHudRender(BlendState.NonPremultiplied);

                     //logic so as the tiles 
                int frame1 = (int)time % sz.X, frame2 = frame1 - sz.X;
                // The first copy sits at time modulo strip width and the second one strip width to
                // its left, so together they cover the wrap. Example: a 400-pixel image gives an
                // 800 strip; at 10 seconds time is 500, so copies start at 500 and -300, each
                // scaled by the 800 by 480 ratio.
                g_Camera2D.RenderSpriteRect(GameScreen.BackgroundImage1, new Rectangle((int)Math.Round(frame1 * MenuEntryBase.GetScreenScaleVS800by480().X, 0), 0, (int)Math.Round(sz.X * MenuEntryBase.GetScreenScaleVS800by480().X, 0), g_EngineConstants.FullScreen.Height), new Color(255, 255, 255, (int)fade), 0f);
                g_Camera2D.RenderSpriteRect(GameScreen.BackgroundImage1, new Rectangle((int)Math.Round(frame2 * MenuEntryBase.GetScreenScaleVS800by480().X, 0), 0, (int)Math.Round(sz.X * MenuEntryBase.GetScreenScaleVS800by480().X, 0), g_EngineConstants.FullScreen.Height), new Color(255, 255, 255, (int)fade), 0f);
                g_Camera2D.EndRender();
            }
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime in_GameTime)
        {
            // Entries start at MenuItemPositions and are pushed down by CurrentTransitionOffset
            // times 512 pixels, so they slide in and out with the transition.
            Vector2 MENUSELECTORPOS = new Vector2(0,0);
            MENUSELECTORPOS += MenuItemPositions;

            if (ScreenState == ScreenState.TransitionOn)
                MENUSELECTORPOS.Y += CurrentTransitionOffset * 512;
            else
                MENUSELECTORPOS.Y += CurrentTransitionOffset * 512;
            g_Camera2D.SpriteBatch.Begin();

            // Draw each menu entry in turn.
            for (int i = 0; i < MenuEntries.Count; i++)
            {
                MenuEntryBase menuEntry = MenuEntries[i];
                bool isSelected = IsActive && (i == selectedEntry);

                // Each entry draws itself and returns its on-screen box, which the mouse check
                // below uses.
                Rectangle box = menuEntry.Draw(this, MENUSELECTORPOS, isSelected, in_GameTime);

                // While the screen is active, a left mouse button held inside an entry's box
                // selects it as player one, whoever holds the controller.
                if (IsActive && g_Controller.GET.IsButtonDown(MouseButton.Left) && box.Contains(g_Controller.GET.MousePositionOnScreen.ToPoint()))
                    OnSelectEntry(i, PlayerIndex.One);

                // Entries stack without gaps, each placed directly below the previous one by its
                // own height.
                MENUSELECTORPOS.Y += menuEntry.GetHeight();
            }

            g_Camera2D.SpriteBatch.End();
            // Base drawing comes after this sprite batch has ended, so it does not nest inside it.
            base.Draw(in_GameTime);
        }
        #endregion
    }
}

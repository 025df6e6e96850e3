/*
 * Shows a popup confirmation box with a message and Yes and No buttons, answered by mouse clicks
 * handled in Draw while HandleInput stays empty. Each frame Draw adds to the time the box has been
 * open, shifts the panel down by the current transition offset, draws both buttons through
 * MenuEntryBase.Draw, and tests the returned rectangles against the mouse. A click inside a button
 * after the first 0.3 seconds raises Accepted or Cancelled, sets Old so no further answer is
 * taken, and exits the screen.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Craft_World;
using Microsoft.Xna.Framework.Content;
using NORTALOR.CONTROLLERS;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages.
    /// </summary>
    public class MessageBoxScreen : GameScreen
    {
        #region Fields
        Texture2D gradientTexture;

        string message;
        string messageusageText;

        /// <summary>
        /// Set when an answer is taken; both button checks require it to be false, so while it
        /// stays true at most one of Accepted or Cancelled is raised.
        /// </summary>
        public bool Old = false;

        #endregion

        #region Events

        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        #endregion
        MenuEntryBase Yes;
        MenuEntryBase No;
        #region Initialization

        /// <summary>
        /// Chains to the two-argument constructor without usage text, then assigns the buttons and
        /// Old again to the same values.
        /// </summary>
        public MessageBoxScreen(string message) : this(message, false) 
        {
            Yes = new MenuEntryBase("Yes");
            No = new MenuEntryBase("No");
            Old = false;
        }


        /// <summary>
        /// Constructor lets the caller specify whether to include the
        /// "A = Yes B = No" usage text prompt.
        /// </summary>
        public MessageBoxScreen(string message, bool includeUsageText)
        {
            Yes = new MenuEntryBase("Yes");
            No = new MenuEntryBase("No");
            // The usage prompt is kept in its own field and is not added to the message.
            if (includeUsageText)
            {
                this.message = message;
                this.messageusageText = "\nA = Yes B = No";
            }
            else
            {
                this.message = message;
            }


            // Marks the screen as a popup and gives it 0.2 second transitions on and off.
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
            Old = false;
            gradientTexture = NORTALOR.CONTENT.g_ContentLoader.GET.WhiteTexture;
        }

        public override void LoadContent()
        {
        }


        #endregion

        #region Handle Input


        public override void HandleInput( GameTime in_GameTime)
        {
        }
        #endregion
        /// <summary>
        /// Seconds added up in Draw from 0; clicks count only once it passes 0.3, which is about 18
        /// frames at 60 frames per second.
        /// </summary>
        private float TimeOpen;
        #region Draw


        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw( GameTime in_GameTime)
        {
            NORTALOR.RENDERING_2D.g_Camera2D.BeginHudRender(BlendState.NonPremultiplied);

            TimeOpen += in_GameTime.GetElapsedSeconds();

                // A base drop of 140 reference pixels, plus up to 512 more scaled by the
                // transition offset; on an 800 by 480 buffer an offset of 0.5 gives 140 + 256 =
                // 396 pixels.
                Vector2 tempYCoord = new Vector2(0, 140) * MenuEntryBase.GetScreenScaleVS800by480();

                if (ScreenState == ScreenState.TransitionOn)
                    tempYCoord.Y += CurrentTransitionOffset * 512 * MenuEntryBase.GetScreenScaleVS800by480().Y;
                else
                    tempYCoord.Y += CurrentTransitionOffset * 512 * MenuEntryBase.GetScreenScaleVS800by480().Y;

            // Starts as a zero-size rectangle centred horizontally, 130 scaled pixels above the
            // offset point, then is grown by 190 by 120 scaled pixels through
            // MyExtensions.Inflate.
            Rectangle BackgroundBase = new Rectangle(NORTALOR.g_EngineConstants.BBWidthDiv2, (int)(NORTALOR.g_EngineConstants.BBHeightDiv2 + tempYCoord.Y - (130*MenuEntryBase.GetScreenScaleVS800by480().Y)), 0, 0);
            BackgroundBase = MyExtensions.Inflate(BackgroundBase, 190 * MenuEntryBase.GetScreenScaleVS800by480().X,120 * MenuEntryBase.GetScreenScaleVS800by480().Y);

            NORTALOR.RENDERING_2D.g_Camera2D.RenderSpriteRect(NORTALOR.CONTENT.g_ContentLoader.GET.OptionsBackground, BackgroundBase, new Color(200, 200, 200, 255), 0f);

            // Draw forces X to the buffer's centre, so only the Y from GetScreenCoord plus the
            // offset decides where Yes goes.
            Rectangle space = Yes.Draw(255, NORTALOR.MATH.PeldezaMath.GetScreenCoord(0f, 0.2f) + tempYCoord, false, in_GameTime);
            if (!Old && NORTALOR.CONTROLLERS.g_Controller.GET.IsButtonDown(MouseButton.Left) && space.Contains(NORTALOR.CONTROLLERS.g_Controller.GET.MousePositionOnScreen.ToPoint()) && TimeOpen > 0.3f)
            {
                Old = true;
                if (Accepted != null) 
                    Accepted(this, new PlayerIndexEventArgs(NORTALOR.g_EngineConstants.ControllingPlayer));
                ExitScreen();
            }
            // No sits below Yes, at 35% of the screen height instead of 20%, with the same offset.
            space = No.Draw(255, NORTALOR.MATH.PeldezaMath.GetScreenCoord(0f, 0.35f) + tempYCoord, false, in_GameTime);
            if (!Old && NORTALOR.CONTROLLERS.g_Controller.GET.IsButtonDown(MouseButton.Left) && space.Contains(NORTALOR.CONTROLLERS.g_Controller.GET.MousePositionOnScreen.ToPoint()) && TimeOpen > 0.3f)
            {
                Old = true;
                if(Cancelled != null) 
                    Cancelled(this, new PlayerIndexEventArgs(NORTALOR.g_EngineConstants.ControllingPlayer));
                ExitScreen();
            }

            // The message is drawn dark gray at 7% of the screen height, moved by the same offset
            // as the panel.
            NORTALOR.RENDERING_2D.g_Camera2D.RenderTextCentered(this.message, NORTALOR.MATH.PeldezaMath.GetScreenCoord(0.5f, 0.07f) + tempYCoord, 1f, Color.DarkGray);

            // Closes the HUD pass opened at the start of Draw.
            NORTALOR.RENDERING_2D.g_Camera2D.EndRender();
        }
        #endregion
    }
}

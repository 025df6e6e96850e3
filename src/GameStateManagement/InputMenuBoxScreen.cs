/*
 * Shows a popup box with a prompt and live keyboard text entry, fading the screen behind it. Each
 * input pass either confirms or cancels, then appends any typed characters to CurrentTag.
 * Confirming raises On_Accepted and then hands the typed text to the callback from the
 * constructor; cancelling raises only On_Cancelled. Both paths close the screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NORTALOR;
using NORTALOR.CONTENT;
using NORTALOR.RENDERING_2D;
using NORTALOR.CONTROLLERS;

namespace GameStateManagement
{
    public class InputMenuBoxScreen : GameScreen
    {
        #region Fields

        readonly string message;
        readonly Texture2D gradientTexture;
        readonly RetrieveStringFunc On_ReturnStringFun;
        /// <summary>
        /// Holds the text typed so far; it starts empty, is changed each input pass by
        /// GetKeyboardTyping, and is what the callback receives on confirm.
        /// </summary>
        public string CurrentTag = "";

        #endregion

        #region Events


        public event EventHandler<PlayerIndexEventArgs> On_Accepted;
        public event EventHandler<PlayerIndexEventArgs> On_Cancelled;

        #endregion

        #region Initialization

        public InputMenuBoxScreen(string message, RetrieveStringFunc in_RetrieveStringFunc)
        {
            this.message = message;
            this.CurrentTag = "";
            On_ReturnStringFun = in_RetrieveStringFunc;

            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(.2);
            gradientTexture = g_ContentLoader.GameContent.Load<Texture2D>("Screens\\gradient");
        }


        public override void LoadContent()
        {
        }

        #endregion

        #region Handle Input

        public override void HandleInput(GameTime in_GameTime)
        {
            // The Action button, Enter and the left mouse button all confirm; the checks run
            // before typing is read, so the keystroke pressed this pass is not yet in CurrentTag.
            if (g_Controller.GET.IsButtonDown(Button.Action) ||
                g_Controller.GET.IsKeyDown(Keys.Enter) ||
                g_Controller.GET.IsButtonDown(MouseButton.Left))
            {
                // The event fires before the callback, so listeners see the accept first and the
                // callback gets the text as it stands.
                if (On_Accepted != null)
                    On_Accepted(this, new PlayerIndexEventArgs(g_EngineConstants.ControllingPlayer));
                if(On_ReturnStringFun != null)
                    On_ReturnStringFun(CurrentTag);
                    
                ExitScreen();
            }
            else if (g_Controller.GET.IsButtonDown(Button.Back) ||
                     g_Controller.GET.IsKeyDown(Keys.Escape))
            {
                if (On_Cancelled != null)
                    On_Cancelled(this, new PlayerIndexEventArgs(g_EngineConstants.ControllingPlayer));

                ExitScreen();
            }
            // Runs even on a pass that confirmed or cancelled, after ExitScreen has been called.
            g_Controller.GET.GetKeyboardTyping(ref CurrentTag);
        }

        #endregion

        #region Draw

        public override void Draw(GameTime in_GameTime)
        {
            // The background darkens to two thirds of the transition alpha, so it follows the
            // popup's fade in and out.
            g_ScreenManager.GET.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            // Scale is relative to a width of 1080: a 1920-wide screen gives about 1.78.
            float CalculatedScale = (g_Camera2D.ScreenWidth / 1080f);
            //Draw the message box
            g_Camera2D.SpriteBatch.Begin();

            Viewport viewport = g_Camera2D.Device.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width,viewport.Height);

            Vector2 textSize = g_ContentLoader.GET.DefaultFont.MeasureString(message);
            Vector2 textPosition = (viewportSize - textSize) / 2;

            // Pads the box 90 px left and right and 128 px above and below the centred message; a
            // 300x40 message on 1280x720 gives a box at (400,212) sized 480x296.
            Rectangle BackgroundRect = new Rectangle((int)textPosition.X - 90, (int)textPosition.Y - 128,
                                                        (int)textSize.X + 180, (int)textSize.Y+256);

            Color c = new Color(255, 255, 255, (int)TransitionAlpha);
            g_Camera2D.SpriteBatch.Draw(gradientTexture, BackgroundRect, c);
            // The prompt sits just above the vertical centre (0.9) and the typed text just below
            // it (1.1).
            g_Camera2D.RenderTextCentered(message, new Vector2(g_Camera2D.ScreenWidthDiv2, g_Camera2D.ScreenHeightDiv2 * 0.9f), CalculatedScale, Color.White);
            if (CurrentTag != null)
            {
                textSize = g_ContentLoader.GET.DefaultFont.MeasureString(CurrentTag);
                textPosition = (viewportSize - textSize) / 2;
                g_Camera2D.RenderTextCentered(CurrentTag, new Vector2(g_Camera2D.ScreenWidthDiv2, g_Camera2D.ScreenHeightDiv2*1.1f), CalculatedScale, Color.White);
            }
            g_Camera2D.SpriteBatch.End();
        }
        #endregion

    }
}

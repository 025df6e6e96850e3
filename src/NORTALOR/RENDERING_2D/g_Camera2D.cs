/*
 * Wraps one shared SpriteBatch as a static 2D drawing layer. Startup must run first: it stores the
 * device, builds the batch and copies the back buffer size into g_EngineConstants. Each frame a
 * caller opens the batch with BeginHudRender, queues any number of sprite, rectangle, line and
 * text draws, then closes it with EndRender. Every text overload goes through DrawText, and the
 * overloads differ only in the alignment fraction and whether a black shadow is drawn.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NORTALOR.CONTENT;

namespace NORTALOR.RENDERING_2D
{
    /// <summary>
    /// The 2D renderer: one SpriteBatch, drawn into between BeginHudRender and EndRender.
    /// Text uses g_ContentLoader.GET.DefaultFont; the plain text forms draw a drop shadow, the NoDrop forms don't.
    /// </summary>
    public static class g_Camera2D
    {
        public static GraphicsDeviceManager Graphics;
        public static GraphicsDevice Device;
        public static SpriteBatch SpriteBatch;
        /// <summary>
        /// Records whether Begin has run without a matching End, so calling EndRender when no batch
        /// is open does nothing instead of throwing.
        /// </summary>
        public static bool SpritebatchEnabled = false;

        /// <summary>
        /// The offset is in unscaled font pixels; DrawText multiplies it by the text scale, so at
        /// scale 2 the shadow sits 4,4 pixels away.
        /// </summary>
        private static readonly Vector2 DropShadowOffset = new Vector2(2, 2);

        #region Startup
        /// <summary>
        /// The manager's GraphicsDevice must already exist, because it is passed straight to the
        /// device overload.
        /// </summary>
        public static void Startup(GraphicsDeviceManager in_Graphics)
        {
            Graphics = in_Graphics;
            Startup(in_Graphics.GraphicsDevice);
        }

        public static void Startup(GraphicsDevice in_Device)
        {
            Device = in_Device;
            SpriteBatch = new SpriteBatch(Device);
            // g_EngineConstants keeps the size as it was at this call, while ScreenWidth and
            // ScreenHeight read the device every time they are used.
            g_EngineConstants.BBWidth = ScreenWidth;
            g_EngineConstants.BBHeight = ScreenHeight;
        }
        #endregion

        #region Screen Size
        public static int ScreenWidth { get { return Device.PresentationParameters.BackBufferWidth; } }
        public static int ScreenHeight { get { return Device.PresentationParameters.BackBufferHeight; } }
        /// <summary>
        /// Float division keeps the half pixel of an odd size; for example, 1365 gives 682.5.
        /// </summary>
        public static float ScreenWidthDiv2 { get { return ScreenWidth / 2f; } }
        public static float ScreenHeightDiv2 { get { return ScreenHeight / 2f; } }
        #endregion

        #region Begin / End
        public static void BeginHudRender()
        {
            BeginHudRender(BlendState.AlphaBlend);
        }

        /// <summary>
        /// Calling this again before EndRender throws, because SpriteBatch does not allow a second
        /// Begin before End.
        /// </summary>
        public static void BeginHudRender(BlendState in_BlendState)
        {
            // Deferred mode renders the queued draws in call order at End, which is what puts
            // DrawText's shadow under its text.
            SpriteBatch.Begin(SpriteSortMode.Deferred, in_BlendState, SamplerState.LinearClamp, null, null);
            SpritebatchEnabled = true;
        }

        public static void EndRender()
        {
            if (SpritebatchEnabled)
            {
                SpriteBatch.End();
                SpritebatchEnabled = false;
            }
        }
        #endregion

        #region Sprites
        public static void RenderSpriteRect(Texture2D in_Texture, Rectangle in_Dest, Color in_Color)
        {
            SpriteBatch.Draw(in_Texture, in_Dest, in_Color);
        }

        public static void RenderSpriteRect(Texture2D in_Texture, Rectangle in_Dest, Color in_Color, float in_Rotation)
        {
            // A zero origin makes the rotation pivot on the destination's top-left corner, not its
            // centre.
            SpriteBatch.Draw(in_Texture, in_Dest, null, in_Color, in_Rotation, Vector2.Zero, SpriteEffects.None, 0);
        }

        public static void RenderSpriteRect(Texture2D in_Texture, Rectangle in_Dest, Rectangle in_Source, Color in_Color)
        {
            SpriteBatch.Draw(in_Texture, in_Dest, in_Source, in_Color);
        }

        public static void RenderSpriteRect(Texture2D in_Texture, Rectangle in_Dest, Rectangle in_Source, Color in_Color, float in_Rotation)
        {
            SpriteBatch.Draw(in_Texture, in_Dest, in_Source, in_Color, in_Rotation, Vector2.Zero, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Draws the texture centred on in_Position.
        /// </summary>
        public static void RenderSprite(Texture2D in_Texture, Vector2 in_Position, float in_Scale, float in_Rotation, Color in_Color)
        {
            // Putting the origin at the texture's centre makes scale and rotation pivot on
            // in_Position; for example, a 32x32 texture at scale 2 covers in_Position plus or
            // minus 32.
            SpriteBatch.Draw(in_Texture, in_Position, null, in_Color, in_Rotation,
                new Vector2(in_Texture.Width / 2f, in_Texture.Height / 2f), in_Scale, SpriteEffects.None, 0);
        }

        public static void RenderSpriteFromTopLeft(Texture2D in_Texture, Vector2 in_Position)
        {
            SpriteBatch.Draw(in_Texture, in_Position, Color.White);
        }

        public static void RenderFilledRect(ref Rectangle in_Rect, Color in_Color)
        {
            // ref only avoids copying the struct; the rectangle is not changed.
            SpriteBatch.Draw(g_ContentLoader.GET.WhiteTexture, in_Rect, in_Color);
        }

        /// <summary>
        /// A line as one stretched white pixel.
        /// </summary>
        public static void RenderLineCheap(Vector2 in_Start, Vector2 in_End, float in_Thickness, Color in_Color)
        {
            Vector2 Delta = in_End - in_Start;
            float Angle = (float)Math.Atan2(Delta.Y, Delta.X);
            // The origin (0, 0.5) is the middle of the pixel's left edge, so the thickness
            // straddles the start-to-end line, and the X scale sets the length. For example, from
            // (10,10) to (13,14): Delta is (3,4), the length is 5 and the angle is atan2(4,3),
            // about 0.93 radians. Equal points give length 0, so nothing is visible.
            SpriteBatch.Draw(g_ContentLoader.GET.WhiteTexture, in_Start, null, in_Color, Angle,
                new Vector2(0, 0.5f), new Vector2(Delta.Length(), in_Thickness), SpriteEffects.None, 0);
        }
        #endregion

        #region Text
        public static void RenderText(string in_Text, Vector2 in_Position, float in_Scale)
        {
            RenderText(in_Text, in_Position, in_Scale, Color.White);
        }

        public static void RenderText(string in_Text, Vector2 in_Position, float in_Scale, Color in_Color)
        {
            DrawText(in_Text, in_Position, new Vector2(in_Scale), in_Color, Vector2.Zero, true);
        }

        public static void RenderTextNoDrop(string in_Text, Vector2 in_Position, float in_Scale, Color in_Color)
        {
            DrawText(in_Text, in_Position, new Vector2(in_Scale), in_Color, Vector2.Zero, false);
        }

        public static void RenderTextNoDrop(string in_Text, Vector2 in_Position, Vector2 in_Scale, Color in_Color)
        {
            DrawText(in_Text, in_Position, in_Scale, in_Color, Vector2.Zero, false);
        }

        public static void RenderTextCentered(string in_Text, Vector2 in_Position, float in_Scale, Color in_Color)
        {
            DrawText(in_Text, in_Position, new Vector2(in_Scale), in_Color, new Vector2(0.5f, 0.5f), true);
        }

        public static void RenderTextCentered(string in_Text, Vector2 in_Position, Vector2 in_Scale, Color in_Color)
        {
            DrawText(in_Text, in_Position, in_Scale, in_Color, new Vector2(0.5f, 0.5f), true);
        }

        public static void RenderTextCenteredNoDrop(string in_Text, Vector2 in_Position, float in_Scale, Color in_Color)
        {
            DrawText(in_Text, in_Position, new Vector2(in_Scale), in_Color, new Vector2(0.5f, 0.5f), false);
        }

        /// <summary>
        /// Left aligned at in_Position.X, centred on in_Position.Y.
        /// </summary>
        public static void RenderTextCenteredVertical(string in_Text, Vector2 in_Position, float in_Scale, Color in_Color)
        {
            DrawText(in_Text, in_Position, new Vector2(in_Scale), in_Color, new Vector2(0, 0.5f), true);
        }

        /// <summary>
        /// Centred on in_Position.X, top at in_Position.Y, no shadow.
        /// </summary>
        public static void RenderTextCenteredNoDropHor(string in_Text, Vector2 in_Position, Vector2 in_Scale, Color in_Color)
        {
            DrawText(in_Text, in_Position, in_Scale, in_Color, new Vector2(0.5f, 0), false);
        }

        /// <summary>
        /// in_Alignment is the fraction of the text's size used as its origin (0,0 = top left, 0.5,0.5 = centre).
        /// </summary>
        private static void DrawText(string in_Text, Vector2 in_Position, Vector2 in_Scale, Color in_Color, Vector2 in_Alignment, bool in_DropShadow)
        {
            // Returning before MeasureString means null or empty text draws nothing.
            if (string.IsNullOrEmpty(in_Text))
            {
                return;
            }
            SpriteFont Font = g_ContentLoader.GET.DefaultFont;
            // The origin is in unscaled font pixels and DrawString scales it along with the text,
            // so alignment holds at any scale. For example, text measuring 100x20 with alignment
            // 0.5,0.5 gets origin 50,10 and, at scale 2, spans 100 pixels either side of
            // in_Position.X.
            Vector2 Origin = Font.MeasureString(in_Text) * in_Alignment;
            if (in_DropShadow)
            {
                // The shadow is black with the text's alpha, so fading text fades its shadow too,
                // and it is queued first so it lands underneath.
                SpriteBatch.DrawString(Font, in_Text, in_Position + DropShadowOffset * in_Scale, new Color((byte)0, (byte)0, (byte)0, in_Color.A),
                    0, Origin, in_Scale, SpriteEffects.None, 0);
            }
            SpriteBatch.DrawString(Font, in_Text, in_Position, in_Color, 0, Origin, in_Scale, SpriteEffects.None, 0);
        }
        #endregion
    }
}

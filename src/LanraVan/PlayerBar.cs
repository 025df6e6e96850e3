using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NORTALOR.RENDERING_2D;

namespace LanraVan
{
    /// <summary>
    /// The HUD bar showing the player's health: a frame with a fill as wide as the health percentage.
    /// </summary>
    public class PlayerBar
    {
        private readonly Texture2D FrameTexture;
        private readonly Texture2D FillTexture;

        private Rectangle FrameRect;
        private Rectangle FillRect;
        private float ShownPercentage = 1f;

        public PlayerBar(Texture2D in_FrameTexture, Texture2D in_FillTexture)
        {
            FrameTexture = in_FrameTexture;
            FillTexture = in_FillTexture;
        }

        /// <summary>Places the bar for the screen's size and eases the shown fill towards the player's health.</summary>
        public void Update()
        {
            Vector2 scale = MenuEntryBase.GetScreenScaleVS800by480();
            // The layout is written for an 800x480 screen and scaled per axis. At a scale of (2,
            // 2) the frame sits at (32, 32) and is 400x48.
            FrameRect = new Rectangle((int)(16 * scale.X), (int)(16 * scale.Y), (int)(200 * scale.X), (int)(24 * scale.Y));

            // With no player or no stats the target stays 0, so the bar drains instead of
            // throwing.
            float target = 0;
            if (Player.GET != null && Player.GET.GameplayStats != null)
                target = MathHelper.Clamp(Player.GET.GameplayStats.HealthPercentage, 0f, 1f);

            // Each call closes 20% of the remaining gap, so the easing speed follows the call
            // rate. From 1 towards 0.5 the steps are 0.9, then 0.82, and so on.
            ShownPercentage = MathHelper.Lerp(ShownPercentage, target, 0.2f);
            // Snapping once within 0.001 stops the endless approach, so the fill settles on the
            // exact value.
            if (System.Math.Abs(ShownPercentage - target) < 0.001f)
                ShownPercentage = target;

            // The border uses the Y scale on all four sides. At scale 1 a 0.5 fill is (200 - 6) *
            // 0.5 = 97 pixels wide.
            int border = (int)(3 * scale.Y);
            FillRect = new Rectangle(FrameRect.X + border, FrameRect.Y + border,
                                     (int)((FrameRect.Width - border * 2) * ShownPercentage), FrameRect.Height - border * 2);
        }

        public void Render()
        {
            // The frame is drawn before the fill, so the fill lies on top of it.
            g_Camera2D.RenderSpriteRect(FrameTexture, FrameRect, Color.White, 0);
            g_Camera2D.RenderSpriteRect(FillTexture, FillRect, Color.White, 0);
        }
    }
}

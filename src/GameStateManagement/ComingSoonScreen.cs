/*
 * Lists the features the loading tips announce as coming soon, drawn as centred lines of text
 * under the title, with one Back entry that closes the screen. The text fades and slides with the
 * screen's transition, and the base MenuScreen then draws the Back entry.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NORTALOR.MATH;
using NORTALOR.RENDERING_2D;

namespace GameStateManagement
{
    /// <summary>
    /// Shows what is coming soon to the game (the loading tips point here).
    /// </summary>
    public class ComingSoonScreen : MenuScreen
    {
        // The features the loading tips announce as coming soon
        static readonly string[] ComingSoonFeatures = new string[]
        {
            "Multiplayer",
            "Magic",
            "RPG",
            "Armour",
            "Smithing weapons",
            "Metal seams and smelting",
            "Cooking food",
            "Book crafting",
            "HD Mode",
        };

        public ComingSoonScreen()
            : base("Coming Soon", typeof(MainMenuScreen))
        {
            MenuEntryBase BackEntry = new MenuEntryBase("Back");
            BackEntry.Selected += delegate { ExitScreen(); };
            MenuEntries.Add(BackEntry);
        }

        public override void Draw(GameTime in_GameTime)
        {
            Color TextColor = new Color(255, 255, 255, (int)TransitionAlpha);
            float Scale = MenuEntryBase.GetScreenScaleVS800by480().Y;
            Vector2 Position = PeldezaMath.GetScreenCoord(0.5f, 0.1f);
            // CurrentTransitionOffset is the square of TransitionPosition, so at 0.5 the text sits
            // 0.25 × 512 = 128 pixels lower, and at 0 it rests in place.
            Position.Y += CurrentTransitionOffset * 512;

            g_Camera2D.BeginHudRender(BlendState.NonPremultiplied);

            g_Camera2D.RenderTextCentered(MenuTitle, Position, 1.5f * Scale, TextColor);
            Position.Y += 60 * Scale;

            for (int i = 0; i < ComingSoonFeatures.Length; i++)
            {
                g_Camera2D.RenderTextCentered(ComingSoonFeatures[i], Position, 0.8f * Scale, TextColor);
                Position.Y += 30 * Scale;
            }

            g_Camera2D.EndRender();

            // base.Draw reads this to place the Back entry, so it must be set just before that
            // call.
            MenuItemPositions = PeldezaMath.GetScreenCoord(0.0f, 0.9f);
            base.Draw(in_GameTime);
        }
    }
}

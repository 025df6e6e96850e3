using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using NORTALOR.RENDERING_2D;

namespace NORTALOR.CONTENT
{
    /// <summary>
    /// The game's content managers and the few assets every screen shares.
    /// </summary>
    public class g_ContentLoader
    {
        /// <summary>
        /// The single shared instance; LoadContent fills its asset fields.
        /// </summary>
        public static g_ContentLoader GET = new g_ContentLoader();

        // Unloaded when a world is left
        public static ContentManager GameContent;
        // Menus and HUD
        public static ContentManager MenuContent;
        // Kept for the whole run
        public static ContentManager PermanentContent;

        #region Shared Assets
        public Texture2D LoadingBackgroundImage;
        public Texture2D OptionsBackground;
        public Texture2D DefaultTextButton;
        public Texture2D BigTextButton;
        public Texture2D DefaultSliderButton;
        public Texture2D WhiteTexture;

        // Swapped by the book and debug renderers, then put back
        public SpriteFont DefaultFont;
        public SpriteFont DebugFont;
        public SpriteFont BookFont;
        #endregion

        /// <summary>
        /// Creates the three content managers from the game's services.
        /// </summary>
        public static void Startup(IServiceProvider in_Services, string in_RootDirectory)
        {
            // Each manager keeps its own cache, so an asset loaded through two of them is loaded
            // twice, and unloading one leaves the other's copies alive.
            GameContent = new ContentManager(in_Services, in_RootDirectory);
            MenuContent = new ContentManager(in_Services, in_RootDirectory);
            PermanentContent = new ContentManager(in_Services, in_RootDirectory);
        }

        /// <summary>
        /// Loads the shared assets (after Startup and g_Camera2D.Startup).
        /// </summary>
        public void LoadContent()
        {
            // Built in code rather than loaded, so no content manager owns it. It needs
            // g_Camera2D.Device, which is why LoadContent must run after g_Camera2D.Startup.
            WhiteTexture = new Texture2D(g_Camera2D.Device, 1, 1);
            WhiteTexture.SetData(new Color[] { Color.White });

            // Loaded through PermanentContent so they survive leaving a world and unloading the
            // menus.
            LoadingBackgroundImage = PermanentContent.Load<Texture2D>("Screen Content/LoadingBackground");
            OptionsBackground = PermanentContent.Load<Texture2D>("Screen Content/OptionsBackground");
            DefaultTextButton = PermanentContent.Load<Texture2D>("MenuFramework/TextButton");
            BigTextButton = PermanentContent.Load<Texture2D>("MenuFramework/BigTextButton");
            DefaultSliderButton = PermanentContent.Load<Texture2D>("MenuFramework/SliderButton");

            DefaultFont = LoadFont("Fonts/DefaultFont");
            DebugFont = LoadFont("Fonts/DebugFont");
            BookFont = LoadFont("Fonts/BookFont");
        }

        private SpriteFont LoadFont(string in_AssetName)
        {
            SpriteFont Font = PermanentContent.Load<SpriteFont>(in_AssetName);
            // Text the font can't draw (typed names, saved strings) shows as '?' instead of throwing
            if (Font.DefaultCharacter == null)
            {
                // DefaultCharacter is a nullable char; it is only set when the font file gives
                // none.
                Font.DefaultCharacter = '?';
            }
            return Font;
        }
    }
}

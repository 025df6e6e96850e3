#region File Description
//-----------------------------------------------------------------------------
// MenuRenderer.cs
//
// Implements the generic rendering class for things such as the inventory and the varios GUI elements
// Skin them here, change where sprites are necessary.
//-----------------------------------------------------------------------------
#endregion

#region Using Directives
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


using Craft_World.WorldEngine;
using Craft_World.Inventory;
using GameStateManagement;

using NORTALOR.RENDERING_2D;
using NORTALOR.GENERAL;
#endregion

namespace Craft_World
{
    /// <summary>
    /// This class is the menu renderer that skins the standard render items.
    /// It will be implemented inside of a few screens for rendering.
    /// </summary>
    public class MenuRenderer
    {
        #region Fields

        /// <summary>
        /// Menu assets load through this separate ContentManager, which Startup creates;
        /// LoadContent dereferences it, so Startup has to run first or LoadContent throws a
        /// NullReferenceException.
        /// </summary>
        private ContentManager MenuContent;
        /// <summary>
        /// This is the base slot texture under every button and icon button: drawn White when the
        /// control has focus and Gray otherwise.
        /// </summary>
        public Texture2D InventoryEmptySlotSprite;
        public Texture2D PauseMenuSlotSprite;
        public Texture2D HighlightSlotSprite;

        private Texture2D InventorySprite;
        private Texture2D PersonalCraftingSprite;
        private Texture2D WorkbenchSprite;

        /// <summary>
        /// Keyed by the ItemType value cast to byte, so distinct item types must differ in their
        /// low byte; a type with no texture of its own maps to the shared ERROR texture.
        /// </summary>
        public Dictionary<int, Texture2D> InventoryTypeSprites;

        /// <summary>
        /// Same layout as InventoryTypeSprites but for BlockType, with ERRORBLOCK as the fallback
        /// texture.
        /// </summary>
        public Dictionary<int, Texture2D> InventoryBlockSprites;

        /// <summary>
        /// Source rectangle of the centre cell of the grid2 texture, cut into a 4x4 grid; its Width
        /// and Height also set the on-screen thickness of window borders and the size of the
        /// corners.
        /// </summary>
        public Rectangle WindowFillingRect;
        /// <summary>
        /// Corner cells, clockwise from top-left: 0 top-left, 1 top-right, 2 bottom-right, 3
        /// bottom-left.
        /// </summary>
        public Rectangle[] WindowCornerRects = new Rectangle[ 4 ];
        /// <summary>
        /// Edge cells: 0 top, 1 right, 2 bottom, 3 left; they are stretched along a side, so only
        /// their cross-section thickness is kept.
        /// </summary>
        public Rectangle[] WindowEdgeRects = new Rectangle[ 4 ];
        public Texture2D WindowBackplateEdgeSprite;
        public Texture2D WindowBackplateSprite;

        public Texture2D HealthBarSprite;

        public Texture2D CursorTexture;

        private Texture2D IconError;
        private Texture2D IconInfo;
        public Texture2D IconWarning;
        private Texture2D IconQuestion;

        #endregion

        /// <summary>
        /// Shared instance created at type initialisation; Startup and then LoadContent must be
        /// called on it before any Render method.
        /// </summary>
        public static MenuRenderer GET = new MenuRenderer();

        /// <summary>
        /// Gives the menu its own ContentManager, so its loaded assets sit in their own cache,
        /// apart from the game's Content manager.
        /// </summary>
        public void Startup( Game in_Game )
        {
            MenuContent = new ContentManager( in_Game.Services );

            // The root directory is copied so asset names like "Icons\\Inventory" resolve the same
            // way they do for the game's content.
            MenuContent.RootDirectory = in_Game.Content.RootDirectory;
        }

        /// <summary>
        /// Builds both sprite dictionaries, loads the fixed menu textures and slices grid2 into
        /// corner and edge cells; the dictionaries are recreated here, so a repeat call rebuilds
        /// them instead of adding duplicate keys.
        /// </summary>
        public void LoadContent()
        {
            ItemType[] allTypes = EnumHelper.GetValuesXbox360<ItemType>();
            BlockType[] allBlocks = EnumHelper.GetValuesXbox360<BlockType>();

            InventoryTypeSprites = new Dictionary<int, Texture2D>();
            InventoryBlockSprites = new Dictionary<int, Texture2D>();

            for ( int i = 0; i < allTypes.Length; ++i )
            {
                try
                {
                    // The asset name is the enum name, e.g. ItemType.WoodAxe gives
                    // "Inventory\\WoodAxe".
                    InventoryTypeSprites.Add( (byte)allTypes[ i ], MenuContent.Load<Texture2D>( "Inventory\\" + allTypes[ i ] ) );
                }
                catch ( System.Exception )
                {
                    // Any load failure falls back to the ERROR texture; if that load also fails,
                    // the exception leaves LoadContent.
                    InventoryTypeSprites.Add( (byte)allTypes[ i ], MenuContent.Load<Texture2D>( "Inventory\\ERROR" ) );
                }
            }


            for ( int i = 0; i < allBlocks.Length; ++i )
            {
                try
                {
                    // Block textures are named after the BlockType, under "Blocks\\".
                    InventoryBlockSprites.Add( (byte)allBlocks[ i ], MenuContent.Load<Texture2D>( "Blocks\\" + allBlocks[ i ] ) );
                }
                catch ( System.Exception )
                {
                    InventoryBlockSprites.Add( (byte)allBlocks[ i ], MenuContent.Load<Texture2D>( "Blocks\\ERRORBLOCK" ) );
                }
            }

            // These fixed assets have no fallback, so a missing one throws out of LoadContent
            // before the window rectangles are set.
            InventoryEmptySlotSprite = MenuContent.Load<Texture2D>( "MenuFramework\\grid" );
            HighlightSlotSprite = MenuContent.Load<Texture2D>( "MenuFramework\\HighlightGrid" );
            WindowBackplateEdgeSprite = MenuContent.Load<Texture2D>( "MenuFramework\\grid2" );
            WindowBackplateSprite = MenuContent.Load<Texture2D>( "MenuFramework\\gridBackplate" );
            CursorTexture = MenuContent.Load<Texture2D>( "Cursors\\XCursor" );
            HealthBarSprite = MenuContent.Load<Texture2D>( "HealthBar" );

            IconError = MenuContent.Load<Texture2D>( "Icons\\Icon.Error" );
            IconInfo = MenuContent.Load<Texture2D>( "Icons\\Icon.Information" );
            IconWarning = MenuContent.Load<Texture2D>( "Icons\\Icon.Warning" );

            PersonalCraftingSprite = MenuContent.Load<Texture2D>( "Icons\\PersonalCrafting" );
            WorkbenchSprite = MenuContent.Load<Texture2D>( "Icons\\Workbench" );
            InventorySprite = MenuContent.Load<Texture2D>( "Icons\\Inventory" );

            // Integer division: a 64-pixel-wide texture gives 16; with a width that is not a
            // multiple of 4, the leftover right-hand pixels are never sampled.
            int fourth = WindowBackplateEdgeSprite.Width / 4;

            // X, Y and width use the width quarter while height uses Height/4, so the cells line
            // up only on a square texture; 64x64 gives (16,16,16,16), column 1, row 1.
            WindowFillingRect = new Rectangle( fourth, fourth, fourth, ( WindowBackplateEdgeSprite.Height / 4 ) );

            // Top-left corner: column 0, row 0 of the grid.
            WindowCornerRects[ 0 ] = new Rectangle(
                0,
                0,
                fourth,
                fourth );

            // Top-right corner: column 3, row 0.
            WindowCornerRects[ 1 ] = new Rectangle(
                fourth * 3,
                0,
                fourth,
                fourth);
            
            // Bottom-right corner: column 3, row 3.
            WindowCornerRects[ 2 ] = new Rectangle(
                fourth * 3,
                fourth * 3,
                fourth,
                fourth );

            // Bottom-left corner: column 0, row 3.
            WindowCornerRects[ 3 ] = new Rectangle(
                0,
                fourth * 3,
                fourth,
                fourth );

            // Top edge: column 1, row 0.
            WindowEdgeRects[ 0 ] = new Rectangle(
               fourth,
               0,
               fourth,
               fourth );

            // Right edge: column 3, row 1.
            WindowEdgeRects[ 1 ] = new Rectangle(
                fourth * 3,
                fourth,
                fourth,
                fourth );

            // Bottom edge: column 1, row 3.
            WindowEdgeRects[ 2 ] = new Rectangle(
                fourth,
                fourth * 3,
                fourth,
                fourth );

            // Left edge: column 0, row 2.
            WindowEdgeRects[ 3 ] = new Rectangle(
                0,
                fourth * 2,
                fourth,
                fourth );
        }

        /// <summary>
        /// Draws the slot base, tinted by focus, and then the error icon in Gray, stretched over
        /// the same bounds.
        /// </summary>
        public void RenderExitButton( String in_ButtonName, Rectangle in_Bounds, bool in_HasFocus, float in_FocusTime, GameTime in_GameTime )
        {
            if ( in_HasFocus == true )
            {
                g_Camera2D.RenderSpriteRect( InventoryEmptySlotSprite, in_Bounds, Color.White );
            }
            else
            {
                g_Camera2D.RenderSpriteRect( InventoryEmptySlotSprite, in_Bounds, Color.Gray );
            }

            g_Camera2D.RenderSpriteRect( IconError, in_Bounds, Color.Gray );
        }

        /// <summary>
        /// Draws only the slot base, White with focus and Gray without; in_ButtonName is not drawn.
        /// </summary>
        public void RenderButton( String in_ButtonName, Rectangle in_Bounds, bool in_HasFocus, float in_FocusTime, GameTime in_GameTime )
        {
            if ( in_HasFocus == true )
            {
                g_Camera2D.RenderSpriteRect( InventoryEmptySlotSprite, in_Bounds, Color.White );
            }
            else
            {
                g_Camera2D.RenderSpriteRect( InventoryEmptySlotSprite, in_Bounds, Color.Gray );
            }
        }

        /// <summary>
        /// Shifts the position by half the texture size before drawing from the top-left; a 32x32
        /// cursor at (100,100) is drawn with its top-left at (116,116).
        /// </summary>
        public void RenderDefaultCursor( Vector2 in_CursorPosition )
        {
            g_Camera2D.RenderSpriteFromTopLeft( CursorTexture, 
                new Vector2( CursorTexture.Width / 2, CursorTexture.Height / 2 ) + in_CursorPosition );
        }

        /// <summary>
        /// Draws the window nine-slice style: the centre cell fills everything, the four edge
        /// strips go on top, and the corners go last so they cover the places where the strips
        /// overlap.
        /// </summary>
        public void RenderWindow( String in_WindowTitle, Rectangle in_Bounds, bool in_HasFocus, float in_FocusTime, GameTime in_GameTime )
        {
            // The centre cell is stretched across the whole of in_Bounds as the window fill.
            g_Camera2D.RenderSpriteRect( WindowBackplateEdgeSprite, in_Bounds, WindowFillingRect, Color.White );

            // Top strip, inset by one cell on each side; bounds (0,0,200,100) with 16-pixel cells
            // give (16,0,168,16). Bounds narrower than two cells give a negative width.
            Rectangle temp = new Rectangle( in_Bounds.X + WindowFillingRect.Width, in_Bounds.Y, in_Bounds.Width - ( WindowFillingRect.Width * 2 ),
                WindowFillingRect.Height );

            g_Camera2D.RenderSpriteRect( WindowBackplateEdgeSprite, temp, WindowEdgeRects[ 0 ], Color.White );

            // Bottom strip: with the same example it is (16,84,168,16).
            temp = new Rectangle( in_Bounds.X + WindowFillingRect.Width, in_Bounds.Y + in_Bounds.Height - WindowFillingRect.Height, in_Bounds.Width - ( WindowFillingRect.Width * 2 ),
                WindowFillingRect.Height );

            g_Camera2D.RenderSpriteRect( WindowBackplateEdgeSprite, temp, WindowEdgeRects[ 2 ], Color.White );

            // Left strip runs the full height, (0,0,16,100) in the example, so it overlaps both
            // left corners.
            temp = new Rectangle( in_Bounds.X, in_Bounds.Y, WindowFillingRect.Width,
                in_Bounds.Height );

            g_Camera2D.RenderSpriteRect( WindowBackplateEdgeSprite, temp, WindowEdgeRects[ 3 ], Color.White );

            // Right strip runs the full height, (184,0,16,100) in the example.
            temp = new Rectangle( in_Bounds.X + in_Bounds.Width - WindowFillingRect.Width, in_Bounds.Y, WindowFillingRect.Width,
                in_Bounds.Height );

            g_Camera2D.RenderSpriteRect( WindowBackplateEdgeSprite, temp, WindowEdgeRects[ 1 ], Color.White );



            // The corners are drawn last so they sit over the strip overlaps; in the example they
            // land at (0,0), (184,0), (184,84) and (0,84).
            Rectangle temp2 = new Rectangle( in_Bounds.X,
                in_Bounds.Y,
                WindowFillingRect.Width,
                WindowFillingRect.Height );

            g_Camera2D.RenderSpriteRect( WindowBackplateEdgeSprite, temp2, WindowCornerRects[ 0 ], Color.White );

            temp2 = new Rectangle( in_Bounds.X - WindowFillingRect.Width + in_Bounds.Width,
                 in_Bounds.Y,
                 WindowFillingRect.Width,
                 WindowFillingRect.Height );

            g_Camera2D.RenderSpriteRect( WindowBackplateEdgeSprite, temp2, WindowCornerRects[ 1 ], Color.White );

            temp2 = new Rectangle( in_Bounds.X - WindowFillingRect.Width + in_Bounds.Width,
                 in_Bounds.Y - WindowFillingRect.Height + in_Bounds.Height,
                 WindowFillingRect.Width,
                 WindowFillingRect.Height );

            g_Camera2D.RenderSpriteRect( WindowBackplateEdgeSprite, temp2, WindowCornerRects[ 2 ], Color.White );

            temp2 = new Rectangle( in_Bounds.X,
                in_Bounds.Y - WindowFillingRect.Height + in_Bounds.Height,
                WindowFillingRect.Width,
                WindowFillingRect.Height );

            g_Camera2D.RenderSpriteRect( WindowBackplateEdgeSprite, temp2, WindowCornerRects[ 3 ], Color.White );
        }

        /// <summary>
        /// Same border as RenderWindow, but the interior is the whole gridBackplate texture
        /// stretched over in_Bounds instead of the grid2 centre cell.
        /// </summary>
        public void RenderWindowStoneBackground( String in_WindowTitle, Rectangle in_Bounds, bool in_HasFocus, float in_FocusTime, GameTime in_GameTime )
        {
            // Drawn first so the border strips and corners that follow sit on top of it.
            g_Camera2D.RenderSpriteRect( WindowBackplateSprite, in_Bounds, Color.White );

            Rectangle temp = new Rectangle( in_Bounds.X + WindowFillingRect.Width, in_Bounds.Y, in_Bounds.Width - ( WindowFillingRect.Width * 2 ),
                WindowFillingRect.Height );

            g_Camera2D.RenderSpriteRect( WindowBackplateEdgeSprite, temp, WindowEdgeRects[ 0 ], Color.White );

            temp = new Rectangle( in_Bounds.X + WindowFillingRect.Width, in_Bounds.Y + in_Bounds.Height - WindowFillingRect.Height, in_Bounds.Width - ( WindowFillingRect.Width * 2 ),
                WindowFillingRect.Height );

            g_Camera2D.RenderSpriteRect( WindowBackplateEdgeSprite, temp, WindowEdgeRects[ 2 ], Color.White );

            temp = new Rectangle( in_Bounds.X, in_Bounds.Y, WindowFillingRect.Width,
                in_Bounds.Height );

            g_Camera2D.RenderSpriteRect( WindowBackplateEdgeSprite, temp, WindowEdgeRects[ 3 ], Color.White );

            temp = new Rectangle( in_Bounds.X + in_Bounds.Width - WindowFillingRect.Width, in_Bounds.Y, WindowFillingRect.Width,
                in_Bounds.Height );

            g_Camera2D.RenderSpriteRect( WindowBackplateEdgeSprite, temp, WindowEdgeRects[ 1 ], Color.White );



            Rectangle temp2 = new Rectangle( in_Bounds.X,
                in_Bounds.Y,
                WindowFillingRect.Width,
                WindowFillingRect.Height );

            g_Camera2D.RenderSpriteRect( WindowBackplateEdgeSprite, temp2, WindowCornerRects[ 0 ], Color.White );

            temp2 = new Rectangle( in_Bounds.X - WindowFillingRect.Width + in_Bounds.Width,
                 in_Bounds.Y,
                 WindowFillingRect.Width,
                 WindowFillingRect.Height );

            g_Camera2D.RenderSpriteRect( WindowBackplateEdgeSprite, temp2, WindowCornerRects[ 1 ], Color.White );

            temp2 = new Rectangle( in_Bounds.X - WindowFillingRect.Width + in_Bounds.Width,
                 in_Bounds.Y - WindowFillingRect.Height + in_Bounds.Height,
                 WindowFillingRect.Width,
                 WindowFillingRect.Height );

            g_Camera2D.RenderSpriteRect( WindowBackplateEdgeSprite, temp2, WindowCornerRects[ 2 ], Color.White );

            temp2 = new Rectangle( in_Bounds.X,
                in_Bounds.Y - WindowFillingRect.Height + in_Bounds.Height,
                WindowFillingRect.Width,
                WindowFillingRect.Height );

            g_Camera2D.RenderSpriteRect( WindowBackplateEdgeSprite, temp2, WindowCornerRects[ 3 ], Color.White );
        }

        /// <summary>
        /// Draws only the title, centred across the width and one fourteenth of the height down;
        /// bounds (0,0,800,420) put its centre at (400,30).
        /// </summary>
        public void RenderWindowStoneForeground( String in_WindowTitle, Rectangle in_Bounds, bool in_HasFocus, float in_FocusTime, GameTime in_GameTime )
        {
            Vector2 centre = new Vector2( in_Bounds.X, in_Bounds.Y );
            centre.X += in_Bounds.Width / 2f;
            centre.Y += in_Bounds.Height / 14f;

            // The text scale is 0.75 times the scale that MenuEntryBase returns for an 800x480
            // layout.
            g_Camera2D.RenderTextCentered( in_WindowTitle, centre, MenuEntryBase.GetScreenScaleVS800by480() * 0.75f , Color.White );
        }

        /// <summary>
        /// Slot base tinted by focus, then the inventory icon in Gray whether focused or not, over
        /// the same bounds.
        /// </summary>
        public void RenderInventoryButton( Rectangle in_Bounds, bool in_HasFocus, float in_FocusTime, GameTime in_GameTime )
        {
            if ( in_HasFocus == true )
            {
                g_Camera2D.RenderSpriteRect( InventoryEmptySlotSprite, in_Bounds, Color.White );
            }
            else
            {
                g_Camera2D.RenderSpriteRect( InventoryEmptySlotSprite, in_Bounds, Color.Gray );
            }

            g_Camera2D.RenderSpriteRect( InventorySprite, in_Bounds, Color.Gray );
        }

        /// <summary>
        /// Same pattern as RenderInventoryButton, with the personal crafting icon.
        /// </summary>
        public void RenderPersonalCrafting( Rectangle in_Bounds, bool in_HasFocus, float in_FocusTime, GameTime in_GameTime )
        {
            if ( in_HasFocus == true )
            {
                g_Camera2D.RenderSpriteRect( InventoryEmptySlotSprite, in_Bounds, Color.White );
            }
            else
            {
                g_Camera2D.RenderSpriteRect( InventoryEmptySlotSprite, in_Bounds, Color.Gray );
            }

            g_Camera2D.RenderSpriteRect( PersonalCraftingSprite, in_Bounds, Color.Gray );
        }

        /// <summary>
        /// Same pattern as RenderInventoryButton, with the workbench icon.
        /// </summary>
        public void RenderWorkbench( Rectangle in_Bounds, bool in_HasFocus, float in_FocusTime, GameTime in_GameTime )
        {
            if ( in_HasFocus == true )
            {
                g_Camera2D.RenderSpriteRect( InventoryEmptySlotSprite, in_Bounds, Color.White );
            }
            else
            {
                g_Camera2D.RenderSpriteRect( InventoryEmptySlotSprite, in_Bounds, Color.Gray );
            }

            g_Camera2D.RenderSpriteRect( WorkbenchSprite, in_Bounds, Color.Gray );
        }

    }
}

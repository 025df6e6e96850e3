/*
 * Draws an open book as a two-page spread over an underlay texture and turns its pages. RenderBook
 * walks a flat list of TextRenderItem entries and moves a vertical cursor down the page, drawing
 * only the items on the starting page and the page after it. Runs of picture items are laid side
 * by side at one shared height, and text lines are either left-aligned or centred. In the same
 * call, mouse clicks and the Back or B buttons change CurrentOpenBook's page or close the book.
 * Layout values are authored for a 1280x720 or 800x480 screen and scaled to the back buffer.
 */
using System;
using System.Collections.Generic;
using GameStateManagement;
using NORTALOR;
using NORTALOR.CONTROLLERS;
using NORTALOR.RENDERING_2D;
using NORTALOR.RENDERING_3D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Craft_World.BookSystem
{
    public class BookManagerRenderer : BookManagerBase
    {
        public float TimeSinceBookClosed;

        public void Update(GameTime in_GameTime)
        {

        }

        /// <summary>
        /// Hands drawing to the open book itself; nothing is drawn while no book is open.
        /// </summary>
        public void Render( GameTime in_GameTime )
        {
            if ( CurrentOpenBook != null )
            {
                CurrentOpenBook.Render(in_GameTime);
            }
        }

        /// <summary>
        /// Scales an x value authored for a 1280-wide screen to the back-buffer width, truncating
        /// toward zero; with BBWidth 1920, 640 becomes 960.
        /// </summary>
        public int MultiX( int in_Val )
        {
            return (int)( in_Val * ( g_EngineConstants.BBWidth / 1280.0f ) );
        }

        /// <summary>
        /// Scales a y value authored for a 720-high screen; with BBHeight 1080, 80 becomes 120.
        /// </summary>
        public int MultiY( int in_Val )
        {
            return (int)( in_Val * ( g_EngineConstants.BBHeight / 720.0f ) );
        }

        public void RenderBook( GameTime in_GameTime, List< TextRenderItem > in_BookToRender, int in_StartingPage )
        {
            // Page numbers start at 1, so zero or less returns before the underlay is drawn or any
            // input is read.
            if ( in_StartingPage <= 0 )
            {
                return;
            }
            Rectangle BoundingBox = g_EngineConstants.FullScreen;
            // The 140 by 48 border is authored for 800x480 and scaled before it resizes the
            // full-screen rectangle that the underlay is stretched over.
            Vector2 BorderSizing = new Vector2(140, 48) * MenuEntryBase.GetScreenScaleVS800by480();

            BoundingBox = MyExtensions.Inflate( BoundingBox, BorderSizing.X, BorderSizing.Y );

            g_Camera2D.RenderSpriteRect( BookUnderlay, BoundingBox, Color.White, 0.0f );

            Vector2 Scaler = MenuEntryBase.GetScreenScaleVS800by480();
            // Although named per row, this value is the top margin where each page's text starts:
            // 80 at 720 high.
            int DepthUpdatePerTextRow = MultiY( 80 );
            int LeftStart = (int)( 118.0f * Scaler.X );
            int RightStart = (int)( 114.0f * Scaler.X );
            int BetweenRows = (int)( 20 * Scaler.Y );
            int PageXDist = (int)( 310.0f * Scaler.X );

            float CurrentCursorY = DepthUpdatePerTextRow;

            // Both click areas share a top and a size. At 1280 width, next covers x 640 to 1140
            // and previous covers 140 to 640, so they meet at the centre line.
            Rectangle NextPageButton = new Rectangle( MultiX( 640 ), DepthUpdatePerTextRow, MultiX( 500 ), MultiY( 600 ) );
            Rectangle PreviousPageButton = new Rectangle( MultiX( 140 ), DepthUpdatePerTextRow, MultiX( 500 ), MultiY( 600 ) );

            // A click is ignored while the pointer sits exactly at the back-buffer centre.
            if ( g_Controller.GET.IsButtonDown( MouseButton.Left ) == true && g_Controller.GET.MousePositionOnScreen.ToPoint() != g_EngineConstants.BBCenter.ToPoint() )
            {
                if ( NextPageButton.Contains( g_Controller.GET.MousePositionOnScreen.ToPoint() ) == true )
                {
                    // Pages turn in pairs. With PageCount 5, page 3 becomes 5 and shows pages 5
                    // and 6, but page 5 would become 7, which exceeds 5, so it is set back to 5.
                    CurrentOpenBook.CurrentBookPage += 2;
                    if ( CurrentOpenBook.CurrentBookPage > CurrentOpenBook.PageCount )
                    {
                        CurrentOpenBook.CurrentBookPage -= 2;
                    }
                }
                else if ( PreviousPageButton.Contains( g_Controller.GET.MousePositionOnScreen.ToPoint() ) == true )
                {
                    // Going back from page 2 gives 0, which is clamped to 1.
                    CurrentOpenBook.CurrentBookPage -= 2;
                    if ( CurrentOpenBook.CurrentBookPage <= 0 )
                    {
                        CurrentOpenBook.CurrentBookPage = 1;
                    }
                }
                else
                {
                    // A click outside both page areas closes the book.
                    CurrentOpenBook.CloseBook();
                }
            }


            if ( IsBookOpen() == true )
            {
                if ( g_Controller.GET.IsButtonDown( Button.Back ) == true || g_Controller.GET.IsButtonDown( Button.B ) == true )
                {
                    CurrentOpenBook.CloseBook();
                }
            }

            for ( int i = 0; i < in_BookToRender.Count; i++ )
            {
                TextRenderItem TranItem = in_BookToRender[i];

                // Only the left page (in_StartingPage) and the right page (in_StartingPage + 1)
                // are drawn; every other item is skipped without moving the cursor.
                if ( in_BookToRender[i].PageNumber != in_StartingPage && in_BookToRender[i].PageNumber != in_StartingPage + 1 )
                {
                    continue;
                }

                if ( TranItem.EmptyLine == true )
                {
                    // A blank line moves the cursor down one row and draws nothing.
                    CurrentCursorY += BetweenRows;
                    continue;
                }

                if ( TranItem.NewPage == true )
                {
                    // A page break sends the cursor back to the top margin, so the right page
                    // starts at the same height as the left.
                    CurrentCursorY = DepthUpdatePerTextRow;
                    continue;
                }

                //'Image' based stuff
                #region Pictures

                if ( TranItem.StretchPictureOverLines > 0 )
                {
                    // The picture run starts with this item and grows to include each item after
                    // it whose StretchPictureOverLines is the same, whatever its page. Every part
                    // is scaled to TotalHeight: a span of 3 lines with 20-pixel rows gives 60.
                    int NumberOfPicParts = 1; //We have one part, the first part.
                    int PictureLineSpan = TranItem.StretchPictureOverLines;
                    int Page = TranItem.PageNumber;

                    float TotalHeight = PictureLineSpan * BetweenRows;

                    int nextIndex;
                    //get next indexes.
                    for ( nextIndex = i + 1; nextIndex < in_BookToRender.Count; nextIndex++ )
                    {
                        if ( in_BookToRender[ nextIndex ].StretchPictureOverLines != PictureLineSpan )
                        {
                            break;
                        }
                        NumberOfPicParts += 1;
                    }

                    // (Page + 1) % 2 is 0 for odd pages and 1 for even ones, so page 3 starts at
                    // LeftStart and page 4 is shifted right by PageXDist.
                    float CursorPosition = ( ( ( Page + 1 ) % 2 ) * PageXDist ) + LeftStart;

                    if ( TranItem.Centered == true )
                    {
                        float FinalWidth = 0;
                        for ( int ii = 0; ii < NumberOfPicParts; ii++ )
                        {
                            Texture2D bd = GetTempPicSafely( i, ii, in_BookToRender ); ;

                            float Height = bd.Height;

                            // Each part keeps its aspect ratio at TotalHeight. A 200x100 texture
                            // at height 60 gives a ratio of about 1.667 and a width of 120.
                            float HeightRatio = Height / TotalHeight;

                            float NewWidth = (int)( bd.Width / HeightRatio );

                            FinalWidth += NewWidth;
                        }
                        FinalWidth = FinalWidth / 2.0f;

                        // Half the run's total width is subtracted so the run is centred on
                        // LeftStart + RightStart within its page column.
                        CursorPosition = ( ( ( Page + 1 ) % 2 ) * PageXDist ) + LeftStart + RightStart - FinalWidth;
                    }

                    for ( int ii = 0; ii < NumberOfPicParts; ii++ )
                    {
                        Texture2D TempPage = GetTempPicSafely( i, ii, in_BookToRender );


                        // This uses the same width formula as the centring pass, so the drawn run
                        // matches the width that was centred.
                        float NewWidth = (int)( TempPage.Width / ( TempPage.Height / TotalHeight ) );

                        Vector2 Position = new Vector2( CursorPosition, CurrentCursorY );

                        CursorPosition += NewWidth;

                        Rectangle Bounds = new Rectangle( (int)Position.X, (int)Position.Y + 4, (int)NewWidth, (int)TotalHeight );

                        g_Camera2D.RenderSpriteRect( TempPage, Bounds, Color.White, 0.0f );
                    }

                    // Below the picture, the cursor drops by the full picture height.
                    CurrentCursorY += TotalHeight;

                    // Jumps past the extra parts already drawn; the loop's own increment then
                    // moves beyond the last one.
                    i += NumberOfPicParts - 1;
                    continue;
                }
                #endregion //Pictures
                //Text

                if ( TranItem.MyText != null )
                {
                    // Centred headings are drawn at a larger 1.2 by 1.5 scale, centred slightly
                    // right of the plain-text margin.
                    if ( TranItem.Centered == true 
                        && TranItem.Heading == true )
                    {
                        g_Camera2D.RenderTextCenteredNoDropHor( TranItem.MyText,
                            new Vector2( ( ( ( TranItem.PageNumber + 1 ) % 2 ) * PageXDist ) + ( LeftStart * 1.15f ) + RightStart, (int)CurrentCursorY ),
                            new Vector2( 1.2f, 1.5f ) * Scaler.X,
                            Color.Black );
                        g_Camera2D.RenderTextCenteredNoDropHor( TranItem.MyText,
                            new Vector2( ( ( ( TranItem.PageNumber + 1 ) % 2 ) * PageXDist ) + ( LeftStart * 1.15f ) + RightStart, (int)CurrentCursorY ),
                            new Vector2( 1.2f, 1.5f ) * Scaler.X,
                            Color.Black );
                    }
                    else if ( TranItem.Centered == true )
                    {
                        g_Camera2D.RenderTextCenteredNoDropHor( TranItem.MyText,
                            new Vector2( ( ( ( TranItem.PageNumber + 1 ) % 2 ) * PageXDist ) + ( LeftStart * 1.15f ) + RightStart, (int)CurrentCursorY ),
                            new Vector2( 0.8f, 1f ) * Scaler.X,
                            Color.Black );
                    }
                    else
                    {
                        // Plain text is left-aligned at LeftStart in its page column, at 0.75
                        // scale.
                        g_Camera2D.RenderTextNoDrop( TranItem.MyText, 
                            new Vector2( ( ( TranItem.PageNumber + 1 ) % 2 ) * PageXDist + LeftStart, (int)CurrentCursorY ),
                            new Vector2( 0.75f, 1f ) * Scaler.X,
                            Color.Black );
                    }
                    
                    // Each drawn text line moves the cursor down one row; an item with null text
                    // and no other flag moves nothing.
                    CurrentCursorY += BetweenRows;
                }
            }

            // Page labels sit at a fixed height of 20.5 rows and use CurrentBookPage rather than
            // in_StartingPage. The right label shows the next page number.
            if ( CurrentOpenBook != null )
            {
                g_Camera2D.RenderTextNoDrop( "Page " + CurrentOpenBook.CurrentBookPage,
                    new Vector2( LeftStart + RightStart - ( LeftStart * 0.15f ), BetweenRows * 20.5f ), 
                    0.7f * Scaler.X, 
                    Color.Black );
                g_Camera2D.RenderTextNoDrop( "Page " + ( CurrentOpenBook.CurrentBookPage + 1 ),
                    new Vector2( PageXDist + LeftStart + RightStart - ( LeftStart * 0.05f ), BetweenRows * 20.5f ), 
                    0.7f * Scaler.X, 
                    Color.Black );
            }
        }
    }
}

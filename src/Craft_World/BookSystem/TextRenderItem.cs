#region File Description
//-----------------------------------------------------------------------------
// TextRenderItem.cs
//
//-----------------------------------------------------------------------------
#endregion

#region Using Directives
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using com.mtiks.winmobile;

using Craft_World.WorldEngine;
using Craft_World.Inventory;
using NORTALOR.RENDERING_2D;
#endregion

namespace Craft_World.BookSystem
{
    /// <summary>
    /// One line of a book page. Its flags and fields together decide how the line is drawn and how
    /// ToString describes it.
    /// </summary>
    public class TextRenderItem
    {
        // is this line a centered line of text
        public bool Centered;

        // is this line a heading
        public bool Heading;

        // is this line an empty line
        public bool EmptyLine;

        // is this line a new page. will ignore everything that gets passed with it.
        public bool NewPage;

        // what text is to be rendered on this line (null if nothing)
        public String MyText = null;

        // what picture is to be rendered on this line (have to create in code).
        public String PictureName = null;

        // the number of lines to keep rendering this picture beyond the start for
        public int StretchPictureOverLines;

        public int PageNumber;

        /// <summary>
        /// The checks run in a fixed order: empty line, then text, then picture, then new page. The
        /// first match wins, so a line flagged EmptyLine that also has text reports as empty.
        /// Heading without Centered reports as plain text. A picture with StretchPictureOverLines
        /// of 0 and no NewPage falls through to the invalid text.
        /// </summary>
        public override string ToString()
        {
            if (EmptyLine)
            {
                return "Empty Line pn:" + PageNumber;
            }
            else if (MyText != null)
            {
                if (Centered && Heading)
                {
                    return "Text Centered & Heading : " + MyText + " pn:" + PageNumber;
                }
                else if (Centered)
                {
                    return "Text Centered : " + MyText +  " pn:" + PageNumber;
                }
                else
                {
                    return "Text : " + MyText +  " pn:" + PageNumber;
                }
            }
            else if (StretchPictureOverLines != 0)
            {
                return "Picture : " + PictureName + " over " + StretchPictureOverLines + " lines pn:" + PageNumber;
            }
            else if ( NewPage )
            {
                return "Next Page"; 
            }
          
            return "INVALID BOOK ITEM";
        }
    }
}

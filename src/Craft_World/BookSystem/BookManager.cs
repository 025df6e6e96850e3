using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Craft_World.BookSystem;
using System.IO;
using System.Windows;

namespace Craft_World.BookSystem
{
    /// <summary>
    /// Holds the one open book and a texture cache shared by all books. GET is a
    /// BookManagerRenderer, so every caller uses the subclass.
    /// </summary>
    public class BookManagerBase
    {
        //references.
        protected Texture2D BookUnderlay;
        public Book CurrentOpenBook = null;
        //string directories.
        public static string BookDirectory = "Books\\";
        public static string BookExtension = ".txt";
        //dictionary
        readonly Dictionary<string, Texture2D> BookImages = new Dictionary<string, Texture2D>();

        //singleton
        public static BookManagerRenderer GET = new BookManagerRenderer();
        

        /// <summary>
        /// Call this before any book is drawn, because GetTempPicSafely falls back to the "Error"
        /// entry added here.
        /// </summary>
        public void LoadContent()
        {
            BookUnderlay = MainGame.GET.Content.Load<Texture2D>("Textures\\BookImages\\" + "BookUnderlay");
            if (BookImages.Count > 0)
            {
                // Dictionary.Add throws on a duplicate key, so the cache is emptied first to let
                // LoadContent run again.
                BookImages.Clear();
            }
            BookImages.Add("Error", MainGame.GET.Content.Load<Texture2D>("Textures\\BookImages\\Error"));
        }

        /// <summary>
        /// The path is resolved as a relative application resource URI, not as a file-system path.
        /// </summary>
        public static StreamReader GetPlatformAgnosticStreamReader(string FilePath)
        {
            var resource = new System.Uri(FilePath, System.UriKind.Relative);
            var info = Application.GetResourceStream(resource);
            return new StreamReader(info.Stream);
        }


        //logic
        public List<TextRenderItem> LoadBookData(string in_FileName, string in_Directory, Book in_BookToLoad)
        {
            using (var sr = GetPlatformAgnosticStreamReader(in_Directory + in_FileName))
            {
                return LoadBookDataStream(sr, in_BookToLoad);
            }
        }

        /// <summary>
        /// The first line of a book file must equal this number.
        /// </summary>
        static int SaveFileVersion = 1;

        /// <summary>
        /// An empty file or a non-numeric first line makes byte.Parse throw.
        /// </summary>
        private List<TextRenderItem> LoadBookDataStream(StreamReader sr, Book in_BookToLoad)
        {
            //textRender items list ... we will add to this...
            List<TextRenderItem> renderizee = new List<TextRenderItem>();

            //SO, at the top of the file in this position, a number stored.
            var ver = byte.Parse(sr.ReadLine());
            //no need to read further if its wrong.
            if (ver != SaveFileVersion)
            {
                // On a version mismatch the list is empty and PageCount keeps its default of 0.
                return renderizee;
            }

            bool FoundPageCount = false;

            int CurPageNumber = 1;
            // Reading stops at the page-count line, so anything after it is never parsed. That
            // line must come last.
            while (!sr.EndOfStream && FoundPageCount == false)
            {
                string line = sr.ReadLine(); //Read the line.
                {
                    // Whitespace-only lines are not empty and are kept as ordinary text items.
                    if (line.Length > 0) //If line when read contains something, not empty-ish.
                    {
                        if (line[0] == '`') //If first char is this if so this is our page count.
                        {
                            string TempString = line;
                            TempString = TempString.Trim();
                            // Trim, then drop the backtick, so "`12 " gives 12. A non-numeric
                            // count makes int.Parse throw.
                            TempString = TempString.Remove(0, 1);

                            in_BookToLoad.PageCount = int.Parse(TempString);
                            FoundPageCount = true;
                        }
                        //If this char is this this is the next page marker.
                        else if (line[0] == ';')
                        {
                            CurPageNumber++;
                            // The marker item carries the new page number, so the renderer resets
                            // to the top when it reaches that page.
                            renderizee.Add(new TextRenderItem());
                            renderizee[renderizee.Count - 1].NewPage = true;
                            renderizee[renderizee.Count - 1].PageNumber = CurPageNumber;
                        }
                        else //we have a normal line of text.
                        {
                            switch (line[0])
                            {
                                case '@': //Marker for centered text.
                                    renderizee.Add(new TextRenderItem());
                                    renderizee[renderizee.Count - 1].PageNumber = CurPageNumber;
                                    renderizee[renderizee.Count - 1].Centered = true;
                                    //Remove this character from the front of the new drawing item's string.
                                    StringRemoveChar(ref line, 1, 0);
                                    break;
                                case '#': //Marker for a centered title.
                                    renderizee.Add(new TextRenderItem());
                                    renderizee[renderizee.Count - 1].PageNumber = CurPageNumber;
                                    renderizee[renderizee.Count - 1].Centered = true;
                                    renderizee[renderizee.Count - 1].Heading = true;
                                    StringRemoveChar(ref line, 1, 0);
                                    break;
                                // Format "^span[@]name^". Only one digit is read, so the span is 1
                                // to 9; 0 or a non-digit becomes 1. A picture item therefore
                                // always has a span of at least 1, which is how the renderer
                                // recognises it.
                                case '^':
                                    //We iterate through the line now to read a image.
                                    for (int i = 0; i < line.Length; i++)
                                    {
                                        //^4@INNOCENT^
                                        //This is a token, meaning we have a picture.
                                        if (line[0] == '^')
                                        {
                                            renderizee.Add(new TextRenderItem());
                                            renderizee[renderizee.Count - 1].PageNumber = CurPageNumber;
                                            //First char is number signifying how many lines of empty space this takes up, every line is 16 pixels high.
                                            int pictureLines = 0;
                                            int.TryParse(line[1].ToString(), out pictureLines);
                                            if (pictureLines == 0)
                                                pictureLines = 1;

                                            renderizee[renderizee.Count - 1].StretchPictureOverLines = pictureLines;
                                            // Removes the '^' and the span digit. The digit is
                                            // required; without it the first name character is
                                            // consumed instead.
                                            StringRemoveChar(ref line, 2, 0);

                                            if (line[0] == '@')
                                            {
                                                renderizee[renderizee.Count - 1].Centered = true;
                                                StringRemoveChar(ref line, 1, 0);
                                            }

                                            var pictureName = new List<char>();
                                            for (int t = 0; t < line.Length; t++)
                                            {
                                                if (line[t] == '^') //when we found our second closing token.. we break.
                                                {
                                                    break;
                                                }
                                                pictureName.Add(line[t]);
                                            }
                                            // Removes the name and its closing '^', e.g.
                                            // "INNOCENT^" is 9 characters. Without a closing '^'
                                            // the count is too large, the line is left unchanged,
                                            // and the loop ends with no further pictures.
                                            StringRemoveChar(ref line, pictureName.Count + 1, 0);
                                            renderizee[renderizee.Count - 1].PictureName = new string(pictureName.ToArray());
                                        }
                                    }
                                    // Continues the outer while loop and skips the MyText
                                    // assignment, so picture items carry no text.
                                    continue;
                                default:
                                    renderizee.Add(new TextRenderItem());
                                    renderizee[renderizee.Count - 1].PageNumber = CurPageNumber;
                                    break;
                            }

                            // Whatever is left after the marker is removed becomes the text.
                            renderizee[renderizee.Count - 1].MyText = line;
                        }
                    }
                    //empty line that wasnt whitespace
                    else
                    {
                        // A truly empty line becomes a spacer that moves the cursor down one row.
                        renderizee.Add(new TextRenderItem());
                        renderizee[renderizee.Count - 1].EmptyLine = true;
                        renderizee[renderizee.Count - 1].PageNumber = CurPageNumber; //if this page is used, dont increment, if not then?
                    }
                }
            }
            //return this list finally whether it contains data or not.
            return renderizee;
        }

        #region Logic Helpers

        public void StringRemoveChar(ref string in_ToRemoveFrom, int in_CharsToRemove, int in_StartPosition)
        {
            if (in_CharsToRemove + in_StartPosition > in_ToRemoveFrom.Length)
            {
                return;
            }

            //(Deep breath)Create a list of chars, a list cause we are modifying it, length is there to make the for loop work,
            //and length is used to check exeptions for outside the bounds of the string.
            //we store the list of chars so we can modify it, we need to modify it, because we cannot directly modify the string!
            //
            //we extract the characters from the strong and put them into a more malleable structure.
            var temp = new List<char>();
            for (int i = 0; i < in_ToRemoveFrom.Length; i++)
            {
                temp.Add(in_ToRemoveFrom[i]);
            }

            //Then, for every char we need to remove from the NEW (list) char collection.
            //we remove the character in the given position, then decrement from the chars to remove, until
            //we reach '0'.. therefore removing all the required chars by removal.
            for (int i = 0; i < in_CharsToRemove; in_CharsToRemove--)
            {
                temp.RemoveAt(in_StartPosition);
            }

            //Update the given string by converting the List<char> back into a string.
            in_ToRemoveFrom = new string(temp.ToArray());
        }

        #endregion
        #region Book Manager Renderer Helper

        /// <summary>
        /// Returns the texture for item i + k, loading and caching it on first use. A failed load
        /// is not cached, so it is retried on every call and shows "Error".
        /// </summary>
        protected Texture2D GetTempPicSafely(int i, int k, List<TextRenderItem> in_BookToRender)
        {
            Texture2D tempPic;
            if (BookImages.ContainsKey(in_BookToRender[i + k].PictureName))
            {
                tempPic = BookImages[in_BookToRender[i + k].PictureName];
            }
            else
            {
                try
                {
                    BookImages.Add(in_BookToRender[i + k].PictureName, MainGame.GET.Content.Load<Texture2D>("Textures\\BookImages\\" + in_BookToRender[i + k].PictureName));
                    tempPic = BookImages[in_BookToRender[i + k].PictureName];
                }
                catch (System.Exception)
                {
                    tempPic = BookImages["Error"];
                }
            }

            return tempPic;
        }

        #endregion

        /// <summary>
        /// Is there currently a book open?
        /// </summary>
        /// <returns></returns>
        public bool IsBookOpen()
        {
            return !(CurrentOpenBook == null);
        }
    }
}

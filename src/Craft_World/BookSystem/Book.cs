namespace Craft_World.BookSystem
{
	using System.Collections.Generic;
	using NORTALOR.CONTENT;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;

	public class Book
	{
		public List<TextRenderItem> BookData;
		public string BookName; // This is the name of the book, the book file itself is this name plus the book extension
		public int PageCount;
		public int CurrentBookPage = -1;

		public Book(string in_BookName)
		{
			BookName = in_BookName;

			// The file path is BookDirectory + BookName + BookExtension; a book named "Intro"
			// reads "Books\Intro.txt".
			BookData = BookManagerBase.GET.LoadBookData(BookName + BookManagerBase.BookExtension, BookManagerBase.BookDirectory, this);

			// Pages are 1-based. RenderBook draws nothing while the page is zero or less.
			CurrentBookPage = 1;
		}
		
		public void Render(GameTime in_GameTime)
		{
			//
			// We have to trick the system by switching the font for both referencing strings built at runtime... so override
			// the code which references it with our own book font... for a little bit while passing in the render commands
			//

			SpriteFont PrevFont = g_ContentLoader.GET.DefaultFont;
			g_ContentLoader.GET.DefaultFont = g_ContentLoader.GET.BookFont;

			BookManagerBase.GET.RenderBook(in_GameTime, BookData, CurrentBookPage);

			g_ContentLoader.GET.DefaultFont = PrevFont;
		}

		public void OpenBook()
		{
			BookManagerBase.GET.TimeSinceBookClosed = 0.0f;
			BookManagerBase.GET.CurrentOpenBook = this;
			CurrentBookPage = 1;
		}

		/// <summary>
		/// Opening and closing both reset the shared timer. Closing leaves CurrentBookPage as it
		/// is, but OpenBook sets it back to 1.
		/// </summary>
		public void CloseBook()
		{
			BookManagerBase.GET.TimeSinceBookClosed = 0.0f;
			BookManagerBase.GET.CurrentOpenBook = null;
		}
	}
}

#region File Description
//-----------------------------------------------------------------------------
// WO_Book.cs
//
//-----------------------------------------------------------------------------
#endregion

#region Using Directives
using System;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using com.mtiks.winmobile;
using NORTALOR.RENDERING_2D;
using Craft_World.WorldEngine;
using Craft_World.Inventory;
using Craft_World.BookSystem;
#endregion

namespace Craft_World.Source.Gameplay
{
    /// <summary>
    /// Base class for the first complex world object - the book.
    /// </summary>
    public class WO_Book : WorldObjectBase
    {
        /// <summary>
        /// Name the Book is built from; it is also the only value saved.
        /// </summary>
        public String BookName = null;
        public Book MyBook = null;

        #region Priv Empty Constructor

        public WO_Book()
        {
            
        }

        /// <summary>
        /// Only this constructor sets the item and block types; the parameterless one leaves them
        /// at the base defaults.
        /// </summary>
        public WO_Book( long in_ID ) : base( in_ID )
        {
            this.ComplexType = ComplexItemType.ComplexObject;
            this.TypeOfItem = ItemType.TutorialBook ;
            this.TypeOfBlock = BlockType.None;
        }

        #endregion

        #region Implementation

        public override void LoadContent()
        {
            if ( HasBeenLoaded == true )
            {
                return;
            }

            // The book is built once, and only if a name is set; LoadItem builds it as well.
            if (MyBook == null && BookName != null)
            {
                MyBook = new Book(BookName);
            }

            HasBeenLoaded = true;
        }


        public override void Render( Craft_World.WorldEngine.Region in_Region )
        {
            throw new NotImplementedException();
        }

        public override void PrimaryAction( GameTime in_GameTime )
        {
            // Needs MyBook; it stays null until LoadContent or LoadItem builds it from a name.
            MyBook.OpenBook();
        }

        public override void SecondaryAction( GameTime in_GameTime )
        {
            LanraVan.Player.GET.DigBlock( DiggingDamage, in_GameTime );
        }

        /// <summary>
        /// This can be used as a debug function.
        /// </summary>
        public override void Poke()
        {
            throw new NotImplementedException( "Action not implemented." );
        }

        public override void AddToWorld( NORTALOR.MATH.Point3D in_Pos )
        {
            throw new NotImplementedException();
        }

        public override void RemoveFromWorld( NORTALOR.MATH.Point3D in_Pos )
        {
            throw new NotImplementedException( "Action not implemented." );
        }

        protected override void SaveItem( StreamWriter sw )
        {
            // save the name of the book.
            BookName.Write( sw );
        }

        protected override void LoadItem( StreamReader sr )
        {
            // load the name of the book
            BookName = sr.ReadLine();
            // Reads back the single name line from SaveItem and replaces any book already built.
            MyBook = new Book(BookName);

            HasLoadedFromFile = true;
        }

        #endregion
    }

    /// <summary>
    /// The book that holds the tutorial.
    /// </summary>
    public class WO_TutorialBook : WO_Book
    {
        /// <summary>
        /// Name and type are set after the base constructor, so LoadContent can build the tutorial
        /// book.
        /// </summary>
        public WO_TutorialBook()
        {
            TypeOfItem = ItemType.TutorialBook;
            BookName = "TutorialBook";
        }

        public WO_TutorialBook( long in_ID ) : base( in_ID )
        {
            TypeOfItem = ItemType.TutorialBook;
            BookName = "TutorialBook";
        }

        // have to override this on account of the Type being set incorrectly when spawning from the upgrade book
        protected override void LoadItem(StreamReader sr)
        {
            // load the book info
            base.LoadItem(sr);

            // pick the right type.
            TypeOfItem = ItemType.TutorialBook;
        }

    }

    /// <summary>
    ///  This is the update book that gets spawned on version updates.
    /// </summary>
    public class WO_UpdateBook : WO_Book
    {
        public WO_UpdateBook()
        {
            TypeOfItem = ItemType.UpdateBook;
            BookName = "UpdateBook";
        }

        public WO_UpdateBook( long in_ID ) : base( in_ID )
        {
            TypeOfItem = ItemType.UpdateBook;
            BookName = "UpdateBook";
        }

        /// <summary>
        /// The base load leaves the type as set by the object's creator, so it is forced back to
        /// UpdateBook afterwards.
        /// </summary>
        protected override void LoadItem( StreamReader sr )
        {
            // load the book info
            base.LoadItem( sr );

            // pick the right type.
            TypeOfItem = ItemType.UpdateBook;
        }

    }
}

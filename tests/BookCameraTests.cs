/*
 * Four xUnit tests on books, the debug camera and screenshots in a running game. ClickOnBook fakes
 * a fresh left press at a fraction of the back buffer and draws the open book in the HUD pass,
 * which is where the book reads the click. One test opens the tutorial book from its backpack
 * slot, turns pages, closes it, and checks that digging is blocked while it is open. The others
 * parse a page with a missing picture, check that the debug camera enters and leaves camera mode
 * and saves a picture each use, and check that the Y key and prtscn command each save a
 * back-buffer-sized PNG and that U and J turn the camera.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Text;
using Craft_World;
using Craft_World.BookSystem;
using Craft_World.Inventory;
using Craft_World.Source;
using Craft_World.Source.Gameplay;
using Craft_World.WorldEngine;
using LanraVan;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NORTALOR;
using NORTALOR.CONTROLLERS;
using NORTALOR.RENDERING_2D;
using NortaLor.Source;
using Xunit;

namespace CraftWorld.Tests
{
    public class BookCameraTests
    {
        class Probe : BookManagerRenderer
        {
            /// <summary>
            /// Exposes the renderer's protected picture lookup for one parsed item.
            /// </summary>
            public Texture2D Picture(List<TextRenderItem> in_Items, int in_Index) { return GetTempPicSafely(in_Index, 0, in_Items); }
        }

        // A left click at a point of the screen this frame, then the open book drawn as GameplayScreen.Draw draws it.
        static void ClickOnBook(float in_X, float in_Y)
        {
            // Index 0 is the newest mouse state and 1 the previous; pressed now after released
            // before is a fresh click.
            g_Controller.GET.MouseStates[1] = new MouseState();
            g_Controller.GET.MouseStates[0] = new MouseState(0, 0, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            // Fractions scale to back buffer pixels, so (0.75, 0.5) is the middle of the right
            // half.
            g_Controller.GET.MousePositionOnScreen = new Vector2(in_X * g_EngineConstants.BBWidth, in_Y * g_EngineConstants.BBHeight);
            g_Camera2D.BeginHudRender();
            BookManagerBase.GET.Render(new GameTime());
            g_Camera2D.EndRender();
        }

        static InventoryStack Find(InventoryStack[,] in_Stacks, ItemType in_Type)
        {
            // A 2D array enumerates row by row, so this is the last matching stack in that order;
            // it throws if none matches.
            return in_Stacks.Cast<InventoryStack>().Last(s => s.MyItemType == in_Type);
        }

        [Fact]
        public void TheTutorialBookTappedInTheBackpackOpensAndTurnsTwoPagesUpToTheLast()
        {
            GameHost.Run(game =>
            {
                GameHost.EnterWorld(game);
                Inventory.GET.AddItemToNewInventoryStack(false, true, ItemType.TutorialBook);
                InventoryStack stack = Find(Inventory.GET.PlayerInventory, ItemType.TutorialBook);
                int x = 0, y = 0;
                // x is stepped first and wraps at InventoryAreaX, matching the [x, y] indexing of
                // the window's button grid.
                while (Inventory.GET.PlayerInventory[x, y] != stack)
                    if (++x == Inventory.InventoryAreaX) { x = 0; y++; }
                Inventory.GET.InventoryWindow.ButtonArray[x, y].OnTap();

                Book book = BookManagerBase.GET.CurrentOpenBook;
                Assert.Equal(5, book.PageCount);
                // The first item is the heading "Craft World" on page 1; page 3 holds the Mouse
                // picture stretched over 4 lines.
                Assert.True(book.BookData[0].Heading && book.BookData[0].MyText == "Craft World" && book.BookData[0].PageNumber == 1);
                Assert.Contains(book.BookData, i => i.PictureName == "Mouse" && i.StretchPictureOverLines == 4 && i.PageNumber == 3);

                ClickOnBook(0.75f, 0.5f);
                // One right-half click moves from page 1 to page 3, two pages at a time.
                Assert.Equal(3, book.CurrentBookPage);
                ClickOnBook(0.75f, 0.5f);
                ClickOnBook(0.75f, 0.5f);
                // The second click reaches page 5 and the third leaves it there, since the book
                // has 5 pages.
                Assert.Equal(5, book.CurrentBookPage);
                ClickOnBook(0.25f, 0.5f);
                Assert.Equal(3, book.CurrentBookPage);
                // A click near the top centre closes the book.
                ClickOnBook(0.5f, 0.05f);
                Assert.Null(BookManagerBase.GET.CurrentOpenBook);

                // while a book is open the secondary action (left button) digs nothing behind it
                Inventory.GET.InventoryWindow.ButtonArray[x, y].OnTap();
                Vector3 feet = Player.GET.Position;
                // Walks down from the player's feet to the first non-empty block, the ground to
                // target.
                while (World.GET.BlockAtSafe((int)feet.X, (int)feet.Y, (int)feet.Z) == BlockType.None)
                    feet.Y--;
                Player.GET.targetPoint = Player.GET.targetPointInt = new Vector3((int)feet.X, (int)feet.Y, (int)feet.Z);
                Player.GET.isTouchingABlock = true;
                EquipmentManager.GET.DoSecondaryAction(new GameTime());
                // With the book open, the secondary action records no damage on the targeted
                // block.
                Assert.False(EquipmentManager.GET.BlockDamages.ContainsKey(Player.GET.targetPoint));
                // Closes the book again before cleanup.
                ClickOnBook(0.5f, 0.05f);

                stack.EmptyThisStack();
                GameHost.LeaveWorld(game);
            });
        }

        [Fact]
        public void TwoPicturesOnALineBothParseAndAMissingOneShowsTheErrorPicture()
        {
            GameHost.Run(game =>
            {
                Probe probe = new Probe();
                probe.LoadContent();
                Book book = new Book("UpdateBook");
                // The UpdateBook resource has 3 pages; the book is only the target for the
                // hand-made stream below.
                Assert.Equal(3, book.PageCount);
                // LoadBookDataStream is non-public, so it is run by reflection on a stream whose
                // one text line holds two pictures.
                var items = (List<TextRenderItem>)typeof(BookManagerBase).GetMethod("LoadBookDataStream", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(probe, new object[] { new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes("1\n^2@Mouse^^2@NoSuchPicture^\n`1"))), book });

                Assert.Equal(new[] { "Mouse", "NoSuchPicture" }, items.Select(i => i.PictureName));
                // ContentManager returns its cached asset for the same name, so Assert.Same can
                // compare against the renderer's error texture.
                Texture2D error = MainGame.GET.Content.Load<Texture2D>("Textures\\BookImages\\Error");
                Assert.NotSame(error, probe.Picture(items, 0));
                Assert.Same(error, probe.Picture(items, 1));
            });
        }

        [Fact]
        public void TheDebugCameraFromTheConsoleEntersCameraModeTakesAPictureEachUseAndLeavesOnTheSecondary()
        {
            GameHost.Run(game =>
            {
                GameHost.EnterWorld(game);
                InventoryStack held = EquipmentManager.GET.HeldItemStack;
                // The console command puts the camera in the belt, where Find looks for it.
                PeldezaGame.GameDebug.DebugCommandUI.ExecuteCommand("giveitem DebugCamera 1");
                InventoryStack stack = Find(Inventory.GET.PlayerBelt, ItemType.DebugCamera);
                EquipmentManager.GET.SetStackAsHeldObject(stack);
                WorldObjectBase camera = EquipmentManager.GET.GetHeldObjectInstance;
                // The inventory is opened so the test can show that entering camera mode closes
                // it.
                Inventory.GET.InventoryWindow.SetIsOpen = true;

                camera.PrimaryAction(new GameTime());
                Assert.True(PhotoCameraManager.GET.InCameraMode);
                Assert.False(Inventory.GET.InventoryWindow.GetIsOpen);
                game.RunOneFrame();

                // Each saved picture adds one painting texture, so the count is taken before the
                // shot.
                int pictures = WO_Painting.PaintingTextures.Count;
                camera.PrimaryAction(new GameTime());
                Assert.True(PhotoCameraManager.GET.TakeAndSaveScreenShotOnNextFrame);
                game.RunOneFrame();
                // The shot is taken on the next frame, which then clears the flag and adds exactly
                // one texture.
                Assert.False(PhotoCameraManager.GET.TakeAndSaveScreenShotOnNextFrame);
                Assert.Equal(pictures + 1, WO_Painting.PaintingTextures.Count);

                camera.SecondaryAction(new GameTime());
                // The secondary action leaves camera mode.
                Assert.False(PhotoCameraManager.GET.InCameraMode);

                stack.EmptyThisStack();
                // Restores the stack the player held before the test.
                EquipmentManager.GET.SetStackAsHeldObject(held);
                GameHost.LeaveWorld(game);
            });
        }

        [Fact]
        public void YAndPrtscnSaveAPngOfTheBackBufferAndUAndJTurnTheCameraAnEighthOfATurn()
        {
            GameHost.Run(game =>
            {
                GameHost.EnterWorld(game);
                LanraVan.States.GameplayScreen.GET.IsNewGame = false; // the new world's intro turns the camera itself
                IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
                // The folder may not exist before the first screenshot, so the file count starts
                // at 0 then.
                int files = store.DirectoryExists("Screenshots") ? store.GetFileNames("Screenshots/*").Length : 0;
                int pictures = WO_Painting.PaintingTextures.Count;

                GameHost.Press(game, Keys.Y);
                PeldezaGame.GameDebug.DebugCommandUI.ExecuteCommand("prtscn");
                game.RunOneFrame();
                // The Y key and prtscn each take one shot in the same frame: two textures and two
                // files.
                Assert.Equal(pictures + 2, WO_Painting.PaintingTextures.Count);
                string[] names = store.GetFileNames("Screenshots/*");
                Assert.Equal(files + 2, names.Length);
                // The name that sorts last is opened and its size compared with the back buffer's.
                using (Stream png = store.OpenFile("Screenshots/" + names.Max(), FileMode.Open))
                using (Texture2D saved = Texture2D.FromStream(game.GraphicsDevice, png))
                    Assert.Equal(World.GET.GameBackBuffer.Bounds, saved.Bounds);

                float turn = PeldezaGame.GameCamera.LeftRightRotation;
                GameHost.Press(game, Keys.U);
                // U turns left-right rotation by minus a quarter pi, an eighth of a full turn; J
                // turns it back to the start, checked to 2 decimal places.
                Assert.Equal(turn - MathHelper.PiOver4, PeldezaGame.GameCamera.LeftRightRotation, 2);
                GameHost.Press(game, Keys.J);
                Assert.Equal(turn, PeldezaGame.GameCamera.LeftRightRotation, 2);

                GameHost.LeaveWorld(game);
            });
        }
    }
}

/*
 * Copies a render target's pixels into a new texture and writes that copy as PNG or JPEG into the
 * application's isolated storage under Screenshots, named by the local time to the millisecond. In
 * SharedAsPiece mode the copy is also appended to the caller's list and kept alive; otherwise it
 * is disposed after saving. The list is passed by ref so a list created here for a null argument
 * reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework.Graphics;
using Craft_World.Save;

namespace NortaLor.Source
{
    /// <summary>
    /// Takes a copy of a render target as a picture, keeps it for the paintings and saves it in the game's store.
    /// </summary>
    public class ScreenCaptureManager
    {
        /// <summary>
        /// Created in the store on the first save if it does not exist yet.
        /// </summary>
        public const string ScreenShotDirectory = "Screenshots";

        public void GenerateScreenShot(RenderTarget2D in_Source, ref List<Texture2D> in_Pictures, GenerateScreenShotMode in_Mode, PictureFormat in_Format)
        {
            // A null source neither saves nor adds a picture.
            if (in_Source == null)
                return;

            // A copy, so the picture stays when the render target is drawn over.
            Texture2D picture = new Texture2D(in_Source.GraphicsDevice, in_Source.Width, in_Source.Height);
            // GetData fills one Color per pixel, so the array must hold exactly Width × Height
            // entries.
            Microsoft.Xna.Framework.Color[] pixels = new Microsoft.Xna.Framework.Color[in_Source.Width * in_Source.Height];
            in_Source.GetData(pixels);
            picture.SetData(pixels);

            if (in_Mode == GenerateScreenShotMode.SharedAsPiece)
            {
                // Only this mode touches the list; other modes leave a null list as null.
                if (in_Pictures == null)
                    in_Pictures = new List<Texture2D>();
                in_Pictures.Add(picture);
            }

            using IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (!store.DirectoryExists(ScreenShotDirectory))
                store.CreateDirectory(ScreenShotDirectory);

            // The name is built as yyyyMMdd_HHmmss_fff plus the extension, and any format other
            // than Png is written as JPEG.
            string name = ScreenShotDirectory + "/Screenshot_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff")
                + (in_Format == PictureFormat.Png ? ".png" : ".jpg");
            using (IsolatedStorageFileStream stream = store.OpenFile(name, FileMode.Create))
            {
                if (in_Format == PictureFormat.Png)
                    picture.SaveAsPng(stream, picture.Width, picture.Height);
                else
                    picture.SaveAsJpeg(stream, picture.Width, picture.Height);
            }
            // A picture kept in the list belongs to the list's owner from here on.
            if (in_Mode != GenerateScreenShotMode.SharedAsPiece)
                picture.Dispose();
        }
    }
}

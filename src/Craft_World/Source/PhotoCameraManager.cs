/*
 * Runs a photo mode: the first TryTakePhoto enters camera mode and closes the inventory window,
 * and later calls set TakeAndSaveScreenShotOnNextFrame. Update fades the overlay in while in
 * camera mode and out otherwise, and Render draws the overlay at that fade and a black full-screen
 * rectangle while the screenshot flag is set. Both Update and Render do nothing while a menu
 * window has game or mouse focus. HasCamUsed is set on entering and cleared by the next Update in
 * camera mode, so ExitCameraMode has no effect until that Update has run.
 */
using System;
using NORTALOR;
using NORTALOR.CONTENT;
using NORTALOR.MANAGERS;
using NORTALOR.MATH;
using NORTALOR.RENDERING_2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Craft_World.Inventory;
using Craft_World.WorldEngine;
using static Craft_World.WorldEngine.Settings;

using NORTALOR.GENERAL;
using DorteRen;

namespace Craft_World.Source
{
    public class PhotoCameraManager
    {
        public static PhotoCameraManager GET = new PhotoCameraManager();

        SoundEffect CameraFocusSound;
        float CameraModeFade;
        Texture2D CameraOverlay;

        Rectangle CameraShutterRect;
        SoundEffect CameraShutterSound;

        bool HasCamUsed;

        public bool InCameraMode;
        public bool TakeAndSaveScreenShotOnNextFrame;
        public PhotoCameraManager()
        {
            CameraShutterRect = new Rectangle(700, 0, 100,100);
        }

        public void LoadContent()
        {
            CameraOverlay = g_ContentLoader.GameContent.Load<Texture2D>("Textures\\CameraOverlay");
        }


        public void Update(GameTime in_GameTime)
        {
            if (MenuManager.GET.GetWindowGameFocus || MenuManager.GET.GetWindowMouseFocus)
                return;
			UpdateCameraMode(in_GameTime);
        }

        public void ExitCameraMode()
        {
            // Ignored until an Update in camera mode has cleared HasCamUsed.
            if (InCameraMode && !HasCamUsed)
            {
                InCameraMode = false;
            }
        }

        public void TryTakePhoto()
        {
            if (!InCameraMode)
            {
                GotoCameraMode();
            }
            else if (InCameraMode)
            {
                TakePhoto();
            }
			
        }

		private void UpdateCameraMode(GameTime in_GameTime)
		{
			if (InCameraMode)
			{
				// Fades in at 1.5 per second, so from zero the overlay is at full strength after
				// about 0.67 seconds.
				CameraModeFade += in_GameTime.GetElapsedSeconds()*1.5f;
				PeldezaMath.CapValue(ref CameraModeFade);

				 HasCamUsed = false;
			}
			else
			{
				// Fades out by 0.03 per call regardless of elapsed time, so it takes about 34
				// updates to go from 1 to 0.
				CameraModeFade -= .03f;
				PeldezaMath.CapValue(ref CameraModeFade);
			}
		}

        public void GotoCameraMode()
        {
            InCameraMode = true;
            Inventory.Inventory.GET.InventoryWindow.CloseControl();

            HasCamUsed = true;
        }

        public bool TakePhoto()
        {
            TakeAndSaveScreenShotOnNextFrame = true;
            return true;
        }

        public void Render(GameTime in_GameTime)
        {
            if (MenuManager.GET.GetWindowGameFocus || MenuManager.GET.GetWindowMouseFocus)
                return;
            if (CameraModeFade > 0)
                g_Camera2D.RenderSpriteRect(CameraOverlay, g_EngineConstants.FullScreen,
                    new Color(1f, 1f, 1f, CameraModeFade), 0f);

            if (TakeAndSaveScreenShotOnNextFrame)
            {
                // Black at full alpha over the whole screen while the screenshot flag is set.
                g_Camera2D.RenderSpriteRect(g_ContentLoader.GET.WhiteTexture, g_EngineConstants.FullScreen, new Color(0f, 0f, 0f, 1f), 0f);
            }


        }
    }
}

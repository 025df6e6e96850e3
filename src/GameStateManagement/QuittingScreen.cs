/*
 * Saves every region held in World memory before leaving a game. The constructor snapshots the
 * regions. Update queues them for saving in batches limited to about 100 ms, signals the save
 * thread, waits for the save queue to empty and saves the save cache once. It then exits the game
 * or returns to the main menu. Draw shows the queue count from the last Update.
 */
using NORTALOR;
using NORTALOR.CONTENT;
using NORTALOR.RENDERING_2D;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;

using System.Diagnostics;
using Craft_World;
using Craft_World.WorldEngine;
using LanraVan.States;
using NortaLor.Source.Types;



namespace GameStateManagement
{
	public class QuittingScreen : MenuScreen
	{
		public static bool ISQUITING;

		/// <summary>
		/// A snapshot of the regions, taken in the constructor and drained as they are queued.
		/// </summary>
		private readonly List<Region> RegionsToProcess;

		private readonly Stopwatch tempStopWatch;

		public bool BeginSaving;

        public bool HasSavedCache;

		public bool QuitMode;

		/// <summary>
		/// Cached in Update so Draw shows the same count.
		/// </summary>
		private int saveCount;

	    public QuittingScreen(bool in_QuitMode)
	        : base("---")
	    {
	        ISQUITING = true;
	        this.QuitMode = in_QuitMode;

	        RegionsToProcess = new List<Region>(World.GET.RegionsInMemory.Count / 4);

	        BackgroundImage = g_ContentLoader.GameContent.Load<Texture2D>("Screen Content/BuyMe");

	        // g_ScreenManager.RemoveScreen loads this screen type through the loading screen when
	        // this screen is removed.
	        ScreenToQuitTo = typeof (MainMenuScreen);

	        tempStopWatch = new Stopwatch();

	        foreach (var kvp in World.GET.RegionsInMemory)
	        {
	            RegionsToProcess.Add(kvp.Value);
	        }
	    }

		#region Other Methods

		/// <summary>
		/// Load graphics content for the screen.
		/// </summary>
		public override void LoadContent()
		{
		}


		#endregion

		/// <summary>
		/// Left empty so the player cannot interact while saving.
		/// </summary>
		public override void HandleInput(GameTime in_GameTime)
		{
		}


		public override void Update(GameTime in_GameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			saveCount = World.GET.GetCurrentSaveQueueCount;

			if (!BeginSaving)
			{
				// Once the snapshot is drained, saving begins; the return defers it to the next
				// frame.
				if (RegionsToProcess.Count <= 0)
				{
					BeginSaving = true;
					return;
				}

				tempStopWatch.Restart();

				// The save thread is signalled before the loop so it can start while the remaining
				// regions are queued.
				if (RegionsToProcess.Count > 0)
				{
					World.GET.CueSaveRegion(RegionsToProcess[0], 0);
					World.GET.LoadSaveThreadSignaler.Set();
				}

				// After about 100 ms the batch stops and signals the save thread; leftover regions
				// wait for the next frame, which keeps frames short.
				while (RegionsToProcess.Count > 0)
				{
					World.GET.CueSaveRegion(RegionsToProcess[0], 0);
					RegionsToProcess.RemoveAt(0);

					if (tempStopWatch.ElapsedMilliseconds > 100)
					{
						tempStopWatch.Stop();
						World.GET.LoadSaveThreadSignaler.Set();
						break;
					}
				}
			}


			// The thread is re-signalled each frame until the save queue reports zero.
			if (BeginSaving)
			{
				World.GET.LoadSaveThreadSignaler.Set();

				if (World.GET.GetCurrentSaveQueueCount == 0)
				{
                    // The cache is saved once, and the return delays leaving by one frame.
                    if (!HasSavedCache)
                    {
                        World.SaveSaveCache();
                        HasSavedCache = true;
                        return;
                    }

					// QuitMode closes the whole game. Otherwise the gameplay flag and region
					// counter are reset and the main menu is rebuilt.
					if (QuitMode)
					{
						MainGame.GET.Exit();
					}
					else
					{
						ExitScreen();

						GameplayScreen.ISGAMEON = false;
						WorldSelectScreen.RegionsLoadedThisGame = 0;
						MainMenuScreen.GET.RebootMainMenu();
					}
				}
			}


			base.Update(in_GameTime, otherScreenHasFocus, coveredByOtherScreen);
		}


		public override void Draw(GameTime in_GameTime)
		{
			float s = 1*MenuEntryBase.GetScreenScaleVS800by480().X;

			base.Draw(in_GameTime);
			Vector2 posOne = new Vector2(g_Camera2D.ScreenWidthDiv2, g_Camera2D.ScreenHeightDiv2 + 0 * MenuEntryBase.GetScreenScaleVS800by480().Y);
			Vector2 posTwo = new Vector2(g_Camera2D.ScreenWidthDiv2, g_Camera2D.ScreenHeightDiv2 + 40 * MenuEntryBase.GetScreenScaleVS800by480().Y);
			// The three text lines sit 0, 40 and 190 scaled units below the screen centre.
			Vector2 posThree = new Vector2(g_Camera2D.ScreenWidthDiv2, g_Camera2D.ScreenHeightDiv2 + 190 * MenuEntryBase.GetScreenScaleVS800by480().Y);

			g_Camera2D.BeginHudRender();

			g_Camera2D.RenderSpriteRect(BackgroundImage, g_EngineConstants.FullScreen, Color.White, 0.0f);

			g_Camera2D.RenderTextCentered(
				" Regions left to save: ", posOne, s, Color.SkyBlue);

			g_Camera2D.RenderTextCentered(
				saveCount.ToString(), posTwo, s * 1.2f, Color.LightSkyBlue);

            g_Camera2D.RenderTextCentered(
                "Please do not turn off your device.", posThree, s * 1.3f, Color.Red);

			g_Camera2D.EndRender();
		}
	}
}

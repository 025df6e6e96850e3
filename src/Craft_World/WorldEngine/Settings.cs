/*
 * Holds global game settings: region and debug constants, tunable player physics, fog and view
 * values, the user settings object and counters that hand out ids. Load resets the user settings
 * to defaults and overlays the saved file if one exists. It then derives the region dimensions and
 * Region's stride values from those settings. Load must therefore run before the size and stride
 * properties are used.
 */
using System;
using System.Collections.Generic;
using Craft_World.Cameras;
using Microsoft.Xna.Framework;
using NORTALOR.CONTENT;
using NORTALOR.OUTPUT;

namespace Craft_World.WorldEngine
{	
	public class Settings
	{
		public const int TextureAtlasCount = 16;
        public const int RegionSizeX = 16;
		public const int RegionSizeZ = 16;

		public const bool ShowFPS = false;
        public const bool ShowDebugRuler = false;

		public static bool IsTrialMode = false;
		
		/// <summary>
		/// Must stay above GET: static initializers run in textual order, and the Settings
		/// constructor calls GameSettings.SetDefaults.
		/// </summary>
		public static UserSettings GameSettings = new UserSettings();
		public static Settings GET = new Settings();

		public static int MemoryMapRegionCount
		{
			get
			{
				// The side length is twice the view distance plus the centre region; a distance of
				// 3 gives 7 × 7 = 49 regions.
				return (GameSettings.RegionViewDistance * 2 + 1) * (GameSettings.RegionViewDistance * 2 + 1);
			}
		}
		
		public static bool FogEnabled = true;
		
		public static int FogNear = 50;
		public static int FogFar = 100;

		public static int RegionSizeXZ;
		public static int RegionSizeY;

		public static Vector3 FogColor = Microsoft.Xna.Framework.Color.SkyBlue.ToVector3();

		public static Vector3 RegionVolumeAsV3
		{
			get
			{
				return new Vector3(RegionSizeXZ, RegionSizeY, RegionSizeXZ);
			}
		}

		public static int GetXArrayMovementSize
		{
			get
			{
				return Region.MultiSize * RegionSizeY;
			}
		}

		public static int GetXArrayMovementSizeTime15
		{
			get
			{
				return Region.MultiSize * RegionSizeY * (RegionSizeXZ - 1);
			}
		}

		public static int GetZArrayMovementSize
		{
			get
			{
				// Example: RegionSizeXZ 16 and RegionSizeY 128 give 2048. The Time15 variant below
				// multiplies by RegionSizeXZ - 1, which is 15 with the current constant, giving
				// 30720.
				return RegionSizeXZ * RegionSizeY;
			}
		}

		public static int GetZArrayMovementSizeTime15
		{
			get
			{
				return RegionSizeXZ * RegionSizeY * (RegionSizeXZ - 1);
			}
		}

		public static int FarPlane = 100;
		//player values
		public static float PlayerUnderwaterJumpMultiplier = 1.5f;
		public static float PlayerUnderwaterMovementMultiplier = 0.75f;
		public static float PlayerGravity = -5f;
		public static float PlayerJumpSpeed = 3f;
		public static float PlayerMoveSpeed = 0.95f;

		private Settings()
		{
            GameSettings.SetDefaults();
		}
		
		public void Save()
		{
			g_SaveManager.GET.Save(GameSettings.InternalSave, "User_Settings.config", false);
		}
		
		public void Load()
		{
            GameSettings.SetDefaults();
			try
			{
				if (g_SaveManager.GET.saveDevice.FileExists("CraftWorld", "User_Settings.config"))
				{
					g_SaveManager.GET.Load(GameSettings.InternalLoad, "User_Settings.config", false);
				}
			}
			catch (Exception ex)
			{
				// A load failure is reported as an analytics event and not rethrown, so the
				// defaults set above stay in effect.
				var attributes = new Dictionary<string, string>();

				attributes.Add(ex.Message, "Crash when loading settings");

				com.mtiks.winmobile.mtiks.Instance.postEventAttributes("Crash in Init Mini", attributes);
			}

            RegionSizeXZ = RegionSizeX;
            // WorldHeight comes from the user settings, so the vertical region size follows the
            // loaded value or the default.
            RegionSizeY = (int)GameSettings.WorldHeight;

            RegionSizeXZ = RegionSizeX;
            Region.MultiSize = RegionSizeXZ * RegionSizeY;
            Region.FlattenOffset = RegionSizeXZ * RegionSizeY;
		}

		private static int CurrentRegionID = 0;

		/// <summary>
		/// This and the other id counters pre-increment, so the first id returned is 1 and 0 is
		/// never handed out.
		/// </summary>
		public static int GetRegionID
		{
			get
			{
				CurrentRegionID++;

				return CurrentRegionID;
			}
		}

		private static int CurrentPoolRegionID;

		public static int GetRegionPoolID
		{
			get
			{
				CurrentPoolRegionID++;

				return CurrentPoolRegionID;
			}
		}

		private static int PaintingID;
		
		public static int GetPaintingID
		{
			get
			{
				PaintingID++;

				return PaintingID;
			}
		}

		private static int RegionDataID;

		public static int GetRegionDataID
		{
			get
			{
				RegionDataID++;

				return RegionDataID;
			}
		}
	}
}

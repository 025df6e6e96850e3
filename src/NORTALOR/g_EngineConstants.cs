using Microsoft.Xna.Framework;

namespace NORTALOR
{
    /// <summary>
    /// Engine wide values: back buffer size (set by the host / g_Camera2D.Startup), controlling pad, debug switches.
    /// </summary>
    public static class g_EngineConstants
    {
        #region Back Buffer
        // The phone layout the screens are written for, until the host sets the real size
        public static int BBWidth = 800;
        public static int BBHeight = 480;

        /// <summary>
        /// Integer division, so an odd size drops the half pixel: 801 gives 400.
        /// </summary>
        public static int BBWidthDiv2 { get { return BBWidth / 2; } }
        public static int BBHeightDiv2 { get { return BBHeight / 2; } }
        /// <summary>
        /// (400, 240) with the default 800 × 480.
        /// </summary>
        public static Vector2 BBCenter { get { return new Vector2(BBWidthDiv2, BBHeightDiv2); } }
        public static Rectangle FullScreen { get { return new Rectangle(0, 0, BBWidth, BBHeight); } }

        // Size of the render target the 3D world is drawn into
        public static int GameWidth { get { return BBWidth; } }
        public static int GameHeight { get { return BBHeight; } }
        #endregion

        public static PlayerIndex ControllingPlayer = PlayerIndex.One;

        #region Debug
        // The inventory and the books render only while this is on
        public static bool DebugEnableUIElements = true;
        public static bool DebugGCEnabled = false;
        public static bool DebugGeneralEnabled = false;
        public static bool DebugRegion3DTextHelper = false;
        public static bool DebugWireframeSunburn = false;
        public static bool DebugHazzahPhysicsEnabled = false;
        public static bool DebugSunburnEnabled = false;
        public static bool DebugDirectionHelper = false;
        #endregion
    }
}

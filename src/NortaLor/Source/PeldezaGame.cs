using Microsoft.Xna.Framework;
using Craft_World.Cameras;
using PerformanceUtility.GameDebugTools;

namespace NortaLor.Source
{
    /// <summary>
    /// The engine's view of the running game: the services every part of the game reaches.
    /// MainGame fills these when it starts. HazzahGame is the same thing under its other name.
    /// </summary>
    public class PeldezaGame
    {
        public static Game GET
        {
            // No storage of its own; this always returns MainGame's instance.
            get { return Craft_World.MainGame.GET; }
        }

        /// <summary>
        /// These are null until MainGame fills them at start.
        /// </summary>
        public static Camera3D GameCamera;

        public static GameAudioManager GameAudioManager;

        // The in-game console; null when MainGame.DebugSystemOn is false.
        public static DebugSystem GameDebug;

        public static ScreenCaptureManager GameScreenCaptureManager;

        public static bool TimeOfDayEnabled = true;
    }
}

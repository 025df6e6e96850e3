using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Craft_World.Cameras
{
    /// <summary>
    /// Shake feedback that goes with a camera shake: the pad's vibration.
    /// </summary>
    public static class CameraShake
    {
        /// <summary>
        /// Only one player is tracked. A new Vibrate call takes over the timer and the player, and
        /// the previous player's motors are not stopped here.
        /// </summary>
        public static class VibrationManager
        {
            private static PlayerIndex VibratingPlayer;
            private static float TimeLeft;

            /// <summary>Vibrates the pad's motors for in_Duration seconds.</summary>
            public static void Vibrate(PlayerIndex in_Player, float in_LeftMotor, float in_RightMotor, float in_Duration)
            {
                VibratingPlayer = in_Player;
                TimeLeft = in_Duration;
                // Motor speeds outside 0..1 are clamped.
                GamePad.SetVibration(in_Player, MathHelper.Clamp(in_LeftMotor, 0f, 1f), MathHelper.Clamp(in_RightMotor, 0f, 1f));
            }

            /// <summary>Stops the motors when the vibration's time is up.</summary>
            public static void Update(float in_Dt)
            {
                if (TimeLeft <= 0)
                    return;

                TimeLeft -= in_Dt;

                // The motors are set to zero once, on the frame the timer crosses zero. After that
                // Update does nothing until the next Vibrate.
                if (TimeLeft <= 0)
                    GamePad.SetVibration(VibratingPlayer, 0f, 0f);
            }
        }
    }
}

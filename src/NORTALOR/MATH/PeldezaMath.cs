using System;
using Microsoft.Xna.Framework;

namespace NORTALOR.MATH
{
    /// <summary>
    /// Math helpers (also reached as HazzahMath).
    /// </summary>
    public class PeldezaMath
    {
        /// <summary>
        /// This one instance is shared by every caller. System.Random is not thread safe, so use it
        /// from one thread at a time.
        /// </summary>
        public static Random Rand = new Random();

        #region CapValue
        /// <summary>
        /// Keeps the value within 0..1.
        /// </summary>
        public static void CapValue(ref float in_Value)
        {
            in_Value = CapValue(in_Value);
        }

        public static float CapValue(float in_Value)
        {
            return CapValue(in_Value, 0f, 1f);
        }

        public static float CapValue(float in_Value, float in_Min, float in_Max)
        {
            return MathHelper.Clamp(in_Value, in_Min, in_Max);
        }

        public static void CapValue(ref int in_Value, int in_Min, int in_Max)
        {
            // Max is applied first, then Min, so the result never exceeds in_Max. If in_Min is
            // above in_Max, in_Max wins.
            in_Value = Math.Min(Math.Max(in_Value, in_Min), in_Max);
        }
        #endregion

        /// <summary>
        /// A point given as fractions of the back buffer (0.5, 0.5 = centre).
        /// </summary>
        public static Vector2 GetScreenCoord(float in_FractionX, float in_FractionY)
        {
            // Uses the sizes g_Camera2D.Startup stored. For example, (0.5, 0.25) on a 1280x720
            // back buffer gives (640, 180).
            return new Vector2(in_FractionX * g_EngineConstants.BBWidth, in_FractionY * g_EngineConstants.BBHeight);
        }

        public static float Round(float in_Value, int in_Digits)
        {
            return (float)Math.Round(in_Value, in_Digits);
        }

        /// <summary>
        /// 0..1 as in_Time goes from 0 to in_Duration, easing in and out; 1 after.
        /// </summary>
        public static float SlowLerpCapped(float in_Time, float in_Duration)
        {
            // A zero or negative duration counts as already finished, so there is no division by
            // zero. Times past the duration are capped at 1.
            float Amount = in_Duration > 0 ? CapValue(in_Time / in_Duration) : 1f;
            return MathHelper.SmoothStep(0f, 1f, Amount);
        }

        /// <summary>
        /// Moves in_Value towards in_Target by at most in_MaxStep.
        /// </summary>
        public static void TweenTowards(ref float in_Value, float in_Target, float in_MaxStep)
        {
            // Equal values take the else branch, and Max returns the target unchanged.
            if (in_Value < in_Target)
            {
                in_Value = Math.Min(in_Value + in_MaxStep, in_Target);
            }
            else
            {
                in_Value = Math.Max(in_Value - in_MaxStep, in_Target);
            }
        }
    }
}

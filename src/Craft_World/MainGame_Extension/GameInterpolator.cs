/*
 * Runs one value over time from From to To. Each Update adds elapsed seconds, recomputes Value and
 * calls OnStep, including on the final step. The step that reaches or passes Duration sets Value
 * to To and marks the interpolator done.
 */
using System;
using Microsoft.Xna.Framework;

namespace Craft_World.MainGame_Extension
{
    /// <summary>
    /// Moves Value from a start to an end value over a time, calling its action with each new value.
    /// </summary>
    public class GameInterpolator
    {
        public float From;
        public float To;
        public float Duration;
        public float Elapsed;
        public float Value;
        public bool IsDone;
        public Action<GameInterpolator> OnStep;

        public GameInterpolator(float in_From, float in_To, float in_Duration, Action<GameInterpolator> in_OnStep)
        {
            From = in_From;
            To = in_To;
            Duration = in_Duration;
            Value = in_From;
            OnStep = in_OnStep;
        }

        public void Update(float in_ElapsedSeconds)
        {
            if (IsDone)
                return;

            Elapsed += in_ElapsedSeconds;
            // A Duration of 0 or less jumps straight to To on the first update.
            if (Duration <= 0 || Elapsed >= Duration)
            {
                Value = To;
                IsDone = true;
            }
            else
            {
                // For example, 0 to 10 over 2 seconds with 0.5 seconds elapsed gives 2.5.
                Value = MathHelper.Lerp(From, To, Elapsed / Duration);
            }

            OnStep(this);
        }
    }
}

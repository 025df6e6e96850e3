/*
 * Holds the running interpolators. Create registers one, and Update steps every registered
 * interpolator once per call, then drops the finished ones.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Craft_World.MainGame_Extension
{
    /// <summary>
    /// The game's running interpolations, updated once a frame by MainGame.
    /// </summary>
    public class GameInterpolators
    {
        private readonly List<GameInterpolator> Interpolators = new List<GameInterpolator>();
        private readonly List<GameInterpolator> Running = new List<GameInterpolator>();

        public GameInterpolator Create(float in_From, float in_To, float in_Duration, Action<GameInterpolator> in_OnStep)
        {
            GameInterpolator interpolator = new GameInterpolator(in_From, in_To, in_Duration, in_OnStep);
            Interpolators.Add(interpolator);
            return interpolator;
        }

        public void Update(GameTime in_GameTime)
        {
            // Update walks a copy of the list. An OnStep callback may therefore Create new
            // interpolators without breaking the loop; they are first stepped on the next call.
            Running.Clear();
            Running.AddRange(Interpolators);

            float elapsed = (float)in_GameTime.ElapsedGameTime.TotalSeconds;
            foreach (GameInterpolator interpolator in Running)
                interpolator.Update(elapsed);

            // An interpolator is removed only after the step that set IsDone, so its final OnStep
            // always runs.
            Interpolators.RemoveAll(i => i.IsDone);
        }
    }
}

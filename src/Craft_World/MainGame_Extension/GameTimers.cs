using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Craft_World.MainGame_Extension
{
    /// <summary>
    /// The game's timers, updated once a frame by MainGame.
    /// </summary>
    public class GameTimers
    {
        private readonly List<GameTimer> Timers = new List<GameTimer>();
        private readonly List<GameTimer> Running = new List<GameTimer>();

        public GameTimer Create(float in_Delay, bool in_Repeat, Action<GameTimer> in_OnTimer)
        {
            GameTimer timer = new GameTimer(in_Delay, in_Repeat, in_OnTimer);
            Timers.Add(timer);
            return timer;
        }

        public void Update(GameTime in_GameTime)
        {
            // A timer's action may create more timers: they start next frame.
            Running.Clear();
            Running.AddRange(Timers);

            // Game time in seconds, the same value for every timer this frame.
            float elapsed = (float)in_GameTime.ElapsedGameTime.TotalSeconds;
            foreach (GameTimer timer in Running)
                timer.Update(elapsed);

            // Dropped only after all have run. A timer stopped by an earlier timer's action this
            // frame skips its own action, since its Update returns on IsDone.
            Timers.RemoveAll(t => t.IsDone);
        }
    }
}

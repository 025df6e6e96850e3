/*
 * Counts down a delay and calls OnTimer when it runs out. A repeating timer then starts its next
 * delay, and a one-shot timer marks itself done. Stop ends it before it fires again.
 */
using System;

namespace Craft_World.MainGame_Extension
{
    /// <summary>
    /// Calls its action once its delay has passed (again every delay when repeating).
    /// </summary>
    public class GameTimer
    {
        public float Delay;
        public bool Repeat;
        public float TimeLeft;
        public bool IsDone;
        public Action<GameTimer> OnTimer;

        public GameTimer(float in_Delay, bool in_Repeat, Action<GameTimer> in_OnTimer)
        {
            Delay = in_Delay;
            Repeat = in_Repeat;
            TimeLeft = in_Delay;
            OnTimer = in_OnTimer;
        }

        public void Update(float in_ElapsedSeconds)
        {
            if (IsDone)
                return;

            TimeLeft -= in_ElapsedSeconds;
            // A timer fires at most once per Update, even if the elapsed time covers several
            // delays.
            if (TimeLeft > 0)
                return;

            if (Repeat)
                TimeLeft += Delay;
            else
                IsDone = true;

            OnTimer(this);
        }

        public void Stop()
        {
            IsDone = true;
        }
    }
}

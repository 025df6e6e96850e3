// Stands in for PerformanceUtility.GameDebugTools.FpsCounter (the XNA GameDebugTools sample): frames drawn per second.
using System;
using Microsoft.Xna.Framework;

namespace PerformanceUtility.GameDebugTools
{
    public class FpsCounter : DrawableGameComponent
    {
        public float Fps { get; private set; }

        private int FrameCount;
        private TimeSpan Elapsed = TimeSpan.Zero;

        public FpsCounter(Game in_Game)
            : base(in_Game)
        {
        }

        public override void Update(GameTime in_GameTime)
        {
            Elapsed += in_GameTime.ElapsedGameTime;
            if (Elapsed >= TimeSpan.FromSeconds(1))
            {
                Fps = (float)(FrameCount / Elapsed.TotalSeconds);
                FrameCount = 0;
                Elapsed = TimeSpan.Zero;
            }
        }

        public override void Draw(GameTime in_GameTime)
        {
            FrameCount++;
        }
    }
}

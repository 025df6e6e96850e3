// Stands in for PerformanceUtility.GameDebugTools.DebugSystem (the XNA GameDebugTools sample): the holder the game
// reaches as GameDebug, with its console and frame counter. The font comes from the game (this library can't see it).
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PerformanceUtility.GameDebugTools
{
    public class DebugSystem
    {
        public DebugCommandUI DebugCommandUI { get; private set; }
        public FpsCounter FpsCounter { get; private set; }

        public DebugSystem(Game in_Game, SpriteFont in_Font)
        {
            DebugCommandUI = new DebugCommandUI(in_Game, in_Font);
            FpsCounter = new FpsCounter(in_Game);

            in_Game.Components.Add(DebugCommandUI);
            in_Game.Components.Add(FpsCounter);
        }
    }
}

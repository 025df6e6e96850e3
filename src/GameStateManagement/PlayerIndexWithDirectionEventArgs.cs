using Microsoft.Xna.Framework;

namespace GameStateManagement
{
    /// <summary>
    /// Event args for a left or right press on a menu entry.
    /// </summary>
    public class PlayerIndexWithDirectionEventArgs : PlayerIndexEventArgs
    {
        public ButtonPressDirection Direction { get; private set; }

        /// <summary>
        /// The single-argument base constructor leaves EntryIndex at -1.
        /// </summary>
        public PlayerIndexWithDirectionEventArgs(PlayerIndex in_PlayerIndex, ButtonPressDirection in_Direction)
            : base(in_PlayerIndex)
        {
            Direction = in_Direction;
        }
    }
}

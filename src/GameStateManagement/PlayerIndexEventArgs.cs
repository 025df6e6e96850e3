using System;
using Microsoft.Xna.Framework;

namespace GameStateManagement
{
    /// <summary>
    /// Event args for menu events: which player raised it, and which entry.
    /// </summary>
    public class PlayerIndexEventArgs : EventArgs
    {
        /// <summary>
        /// The controlling player that raised the event.
        /// </summary>
        public PlayerIndex PlayerIndex { get; private set; }

        /// <summary>
        /// Index of the menu entry that raised the event (-1 when not from a menu entry).
        /// </summary>
        public int EntryIndex { get; private set; }

        /// <summary>
        /// Set only by the benchmark constructor; the other constructors leave it at its default.
        /// </summary>
        public SingleBenchmarkOption BenchmarkOption { get; private set; }

        public PlayerIndexEventArgs(PlayerIndex in_PlayerIndex)
        {
            PlayerIndex = in_PlayerIndex;
            EntryIndex = -1;
        }

        public PlayerIndexEventArgs(PlayerIndex in_PlayerIndex, int in_EntryIndex)
        {
            PlayerIndex = in_PlayerIndex;
            EntryIndex = in_EntryIndex;
        }

        public PlayerIndexEventArgs(PlayerIndex in_PlayerIndex, SingleBenchmarkOption in_BenchmarkOption)
        {
            PlayerIndex = in_PlayerIndex;
            EntryIndex = -1;
            BenchmarkOption = in_BenchmarkOption;
        }
    }
}

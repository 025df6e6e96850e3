// Stands in for Microsoft.Xna.Framework.GamerServices.Guide (XNA's Xbox/phone store and licence, absent from MonoGame):
// a billing stand-in. The game is unpaid, so IsTrialMode answers true; ShowMarketplace buys nothing.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        // Only a test's own call sets this; the game only reads it.
        public static bool IsTrialMode { get; set; } = true;

        public static void ShowMarketplace(PlayerIndex in_Player)
        {
            Console.WriteLine("[Guide] ShowMarketplace(" + in_Player + "): no store here, nothing was bought.");
        }
    }
}

/*
 * Small static helpers for sixteenth-step texture offsets and single-bit flags in an sbyte.
 */
using System;
using Microsoft.Xna.Framework;

namespace utilities
{
    public sealed class Helper {

        public Helper() {}

        private const double DIV = 1d/16;
        
        public static Vector2 calcOffsetForTextureAt(int x, int y)
        {
            // Cell (3,5) gives (0.1875, 0.3125).
            return new Vector2((float)(x * DIV), (float)(y * DIV));
        }

        public static Boolean isFlagSet(sbyte value, short index)
        {
            return ((value & (1 << index)) != 0);
        }

        public static sbyte setFlag(sbyte value, short index)
        {
            // Sets bit index: value 1 with index 2 gives 5.
            return (sbyte)(value | (1 << index));
        }
    }

}

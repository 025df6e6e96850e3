namespace Craftworld.Peldeza.utilities
{
    public class MathHelperFast
    {
        /// <summary>
        /// The cast truncates toward zero, so negative non-integers step down one: -1.5 becomes -1,
        /// then -2, while -2.0 stays -2.
        /// </summary>
        public static int fastFloor(double in_Value)
        {
            int Truncated = (int)in_Value;
            return (in_Value < 0 && in_Value != Truncated) ? Truncated - 1 : Truncated;
        }

        public static int fastFloor(float in_Value)
        {
            int Truncated = (int)in_Value;
            return (in_Value < 0 && in_Value != Truncated) ? Truncated - 1 : Truncated;
        }

        public static double fastAbs(double in_Value)
        {
            return in_Value < 0 ? -in_Value : in_Value;
        }

        /// <summary>
        /// Keeps the value within 0..1.
        /// </summary>
        public static double clamp(double in_Value)
        {
            // NaN fails both tests and is returned unchanged.
            if (in_Value > 1.0)
                return 1.0;
            if (in_Value < 0.0)
                return 0.0;
            return in_Value;
        }

        /// <summary>
        /// Linear interpolation between q00 at x1 and q01 at x2; lerp(1.5, 1, 2, 10, 20) = 15. x1
        /// == x2 divides by zero.
        /// </summary>
        public static double lerp(double x, double x1, double x2, double q00, double q01)
        {
            return ((x2 - x) / (x2 - x1)) * q00 + ((x - x1) / (x2 - x1)) * q01;
        }

        /// <summary>
        /// Trilinear interpolation at (x,y,z) between the eight corner values; q(a)(b)(c) with
        /// a: x1/x2, b: y1/y2, c: z1/z2 in the order the callers pass them
        /// (q000 = x1y1z1, q001 = x1y2z1, q010 = x1y1z2, q011 = x1y2z2, then the same at x2).
        /// </summary>
        public static double triLerp(double x, double y, double z, double q000, double q001, double q010, double q011,
            double q100, double q101, double q110, double q111, double x1, double x2, double y1, double y2, double z1, double z2)
        {
            // Reduce along x first, then y, then z; the pairing follows the q order in the
            // summary.
            double x00 = lerp(x, x1, x2, q000, q100);
            double x10 = lerp(x, x1, x2, q010, q110);
            double x01 = lerp(x, x1, x2, q001, q101);
            double x11 = lerp(x, x1, x2, q011, q111);
            double r0 = lerp(y, y1, y2, x00, x01);
            double r1 = lerp(y, y1, y2, x10, x11);
            return lerp(z, z1, z2, r0, r1);
        }
    }
}

/*
 * Helpers for MonoGame time, rectangles, textures, mouse and random values, plus a save format
 * with exactly one value per line. The write helpers use the invariant culture: floats in
 * round-trip "R" form, and a Vector3 as three floats split by single spaces. Each read helper
 * takes its fallback as the receiver, consumes exactly one line, and returns the parsed value or
 * that fallback. A load must therefore call Read in the same order and with the same types as the
 * save called WriteLine. One unreadable line then costs only its own value and does not shift the
 * values after it.
 */
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace System
{
    /// <summary>
    /// The engine's extension methods, and the save helpers: one value per line;
    /// Read(in_Default, sr) parses the next line, or gives in_Default when it is missing or unreadable.
    /// </summary>
    public static class MyExtensions
    {
        #region Time
        /// <summary>
        /// Frame time as float seconds; a 60 fps frame gives about 0.0167.
        /// </summary>
        public static float GetElapsedSeconds(this GameTime in_GameTime)
        {
            return (float)in_GameTime.ElapsedGameTime.TotalSeconds;
        }
        #endregion

        #region Rectangles and Points
        /// <summary>
        /// The same size of rectangle, moved so its centre is in_Center.
        /// </summary>
        public static Rectangle SetCenter(this Rectangle in_Rect, Point in_Center)
        {
            // Integer halving keeps Center where asked: width 5 and centre X 10 give X 8, and
            // Rectangle.Center.X is then 8 + 5/2 = 10.
            in_Rect.X = in_Center.X - in_Rect.Width / 2;
            in_Rect.Y = in_Center.Y - in_Rect.Height / 2;
            // Rectangle is a struct, so only this copy moved; the caller must use the returned
            // value.
            return in_Rect;
        }

        public static Point GetCenterLeft(this Rectangle in_Rect)
        {
            // Center.Y is Y + Height / 2 in integers, so an odd height rounds toward the top.
            return new Point(in_Rect.Left, in_Rect.Center.Y);
        }

        /// <summary>
        /// A copy grown by in_X each side horizontally and in_Y vertically (MonoGame's own Inflate changes the rectangle in place).
        /// </summary>
        public static Rectangle Inflate(Rectangle in_Rect, float in_X, float in_Y)
        {
            // This acts on the by-value copy, so the caller's rectangle is untouched; with no
            // 'this' parameter it is called as MyExtensions.Inflate, not on a rectangle.
            in_Rect.Inflate(in_X, in_Y);
            return in_Rect;
        }

        public static Vector2 GetSize(this Texture2D in_Texture)
        {
            // Pixel dimensions as a vector, e.g. a 64 by 32 texture gives (64, 32).
            return new Vector2(in_Texture.Width, in_Texture.Height);
        }

        public static Vector2 GetPosition(this MouseState in_State)
        {
            // Cursor position in window pixels, as MouseState reports it.
            return new Vector2(in_State.X, in_State.Y);
        }
        #endregion

        #region Numbers
        public static float NextFloat(this Random in_Random, float in_Min, float in_Max)
        {
            // NextDouble lies in [0, 1), so the result lies in [in_Min, in_Max): min 2, max 6 and
            // a draw of 0.25 give 3.
            return in_Min + (float)in_Random.NextDouble() * (in_Max - in_Min);
        }

        public static Vector3 GetRandomVector3(this Random in_Random, float in_Min, float in_Max)
        {
            // Three separate draws in X, Y, Z order, so each axis varies on its own and a seeded
            // Random repeats the same vector.
            return new Vector3(in_Random.NextFloat(in_Min, in_Max), in_Random.NextFloat(in_Min, in_Max), in_Random.NextFloat(in_Min, in_Max));
        }

        public static float ToDecimalPlace(this float in_Value, int in_Places)
        {
            // Math.Round works in double and rounds midpoints to even by default; 3.14159 with 2
            // places gives 3.14, which then may not be exact as a float.
            return (float)Math.Round(in_Value, in_Places);
        }

        public static string ToLittleString(this Vector3 in_Vector)
        {
            // Fixed two decimals for display, formatted in the current culture: (1.5, -2, 0.25)
            // gives "(1.50, -2.00, 0.25)".
            return "(" + in_Vector.X.ToString("0.00") + ", " + in_Vector.Y.ToString("0.00") + ", " + in_Vector.Z.ToString("0.00") + ")";
        }
        #endregion

        #region Save Helpers - Write
        public static void WriteLine(this int in_Value, StreamWriter in_Writer)
        {
            // Invariant culture lets a save written under any locale parse back in Read.
            in_Writer.WriteLine(in_Value.ToString(CultureInfo.InvariantCulture));
        }

        public static void WriteLine(this long in_Value, StreamWriter in_Writer)
        {
            in_Writer.WriteLine(in_Value.ToString(CultureInfo.InvariantCulture));
        }

        public static void WriteLine(this float in_Value, StreamWriter in_Writer)
        {
            // "R" gives a string that parses back to the same float, so saved positions do not
            // drift across save and load.
            in_Writer.WriteLine(in_Value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static void WriteLine(this bool in_Value, StreamWriter in_Writer)
        {
            // bool text is "True" or "False", which bool.TryParse accepts back.
            in_Writer.WriteLine(in_Value.ToString());
        }

        public static void WriteLine(this string in_Value, StreamWriter in_Writer)
        {
            // The string must not hold a line break, or it would take two lines and every later
            // Read would get the wrong line; a null string writes an empty line.
            in_Writer.WriteLine(in_Value);
        }

        public static void WriteLine(this Vector3 in_Value, StreamWriter in_Writer)
        {
            // Single spaces between parts, the one form Read(Vector3) splits into its three parts.
            in_Writer.WriteLine(in_Value.X.ToString("R", CultureInfo.InvariantCulture) + " "
                + in_Value.Y.ToString("R", CultureInfo.InvariantCulture) + " "
                + in_Value.Z.ToString("R", CultureInfo.InvariantCulture));
        }

        // Write also ends the line: every value is read back with one ReadLine
        public static void Write(this float in_Value, StreamWriter in_Writer)
        {
            WriteLine(in_Value, in_Writer);
        }

        public static void Write(this string in_Value, StreamWriter in_Writer)
        {
            WriteLine(in_Value, in_Writer);
        }
        #endregion

        #region Save Helpers - Read
        public static int Read(this int in_Default, StreamReader in_Reader)
        {
            int Value;
            // NumberStyles.Integer allows a sign and surrounding spaces, so " -12 " gives -12;
            // "abc", an overflow or end of stream (null) gives in_Default.
            return int.TryParse(in_Reader.ReadLine(), NumberStyles.Integer, CultureInfo.InvariantCulture, out Value) ? Value : in_Default;
        }

        public static long Read(this long in_Default, StreamReader in_Reader)
        {
            long Value;
            // Same as the int reader over the long range; a value past that range gives
            // in_Default.
            return long.TryParse(in_Reader.ReadLine(), NumberStyles.Integer, CultureInfo.InvariantCulture, out Value) ? Value : in_Default;
        }

        public static float Read(this float in_Default, StreamReader in_Reader)
        {
            float Value;
            // NumberStyles.Float accepts a decimal point and exponent ("1.5e3" gives 1500) but no
            // thousands separators.
            return float.TryParse(in_Reader.ReadLine(), NumberStyles.Float, CultureInfo.InvariantCulture, out Value) ? Value : in_Default;
        }

        public static bool Read(this bool in_Default, StreamReader in_Reader)
        {
            bool Value;
            // Case and surrounding spaces are ignored ("true" parses), but "1" fails and gives
            // in_Default.
            return bool.TryParse(in_Reader.ReadLine(), out Value) ? Value : in_Default;
        }

        public static Vector3 Read(this Vector3 in_Default, StreamReader in_Reader)
        {
            string Line = in_Reader.ReadLine();
            // A null line means the stream has ended.
            if (Line == null)
            {
                return in_Default;
            }
            // Splitting on one space means a double space leaves an empty part: "1  2 3" gives
            // four parts, so in_Default is returned; "1 2 3" gives (1, 2, 3).
            string[] Parts = Line.Split(' ');
            float X, Y, Z;
            if (Parts.Length == 3
                && float.TryParse(Parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out X)
                && float.TryParse(Parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out Y)
                && float.TryParse(Parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out Z))
            {
                return new Vector3(X, Y, Z);
            }
            return in_Default;
        }

        public static string ReadLine(this string in_Default, StreamReader in_Reader)
        {
            string Line = in_Reader.ReadLine();
            // An empty line comes back as "", not in_Default; only the end of the stream gives the
            // fallback.
            return Line ?? in_Default;
        }
        #endregion
    }
}

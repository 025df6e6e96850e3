/*
 * A mutable integer triple for block positions, with value equality and a matching hash so it can
 * key dictionaries and sets. Adding or subtracting a Vector3 converts to floats and back, so the
 * Vector3 constructor cuts off any fraction in the result.
 */
using System;
using Microsoft.Xna.Framework;

namespace NORTALOR.MATH
{
    /// <summary>
    /// An integer block position. The code reads it both as x/y/z and as X/Y/Z.
    /// </summary>
    public struct Point3D : IEquatable<Point3D>
    {
        public static readonly Point3D Zero = new Point3D(0, 0, 0);

        public int x;
        public int y;
        public int z;

        public int X { get { return x; } set { x = value; } }
        public int Y { get { return y; } set { y = value; } }
        public int Z { get { return z; } set { z = value; } }

        public Point3D(int in_X, int in_Y, int in_Z)
        {
            x = in_X;
            y = in_Y;
            z = in_Z;
        }

        /// <summary>
        /// The cast truncates toward zero rather than rounding down, so -0.5 and 0.5 both give 0,
        /// and positions just below zero share a block with those just above it.
        /// </summary>
        public Point3D(Vector3 in_Position)
        {
            x = (int)in_Position.X;
            y = (int)in_Position.Y;
            z = (int)in_Position.Z;
        }

        public Vector3 ToVector3()
        {
            return new Vector3(x, y, z);
        }

        public static Point3D operator +(Point3D a, Point3D b)
        {
            return new Point3D(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Point3D operator +(Point3D a, Vector3 b)
        {
            return new Point3D(a.ToVector3() + b);
        }

        public static Point3D operator -(Point3D a, Vector3 b)
        {
            return new Point3D(a.ToVector3() - b);
        }

        public static bool operator ==(Point3D a, Point3D b)
        {
            return a.x == b.x && a.y == b.y && a.z == b.z;
        }

        public static bool operator !=(Point3D a, Point3D b)
        {
            return !(a == b);
        }

        public bool Equals(Point3D other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            // Only a boxed Point3D can be equal to this one; any other type, or null, gives false.
            return obj is Point3D && this == (Point3D)obj;
        }

        public override int GetHashCode()
        {
            // Multiplies each coordinate by a large constant and XORs the three products; overflow
            // wraps in the default unchecked context instead of throwing.
            return (x * 73856093) ^ (y * 19349663) ^ (z * 83492791);
        }

        public override string ToString()
        {
            return "{X:" + x + " Y:" + y + " Z:" + z + "}";
        }
    }
}

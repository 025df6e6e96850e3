/*
 * A pair of ints on the XZ plane with value equality, so two points with equal fields find the
 * same dictionary entry. The +, * and / operators work per field, and the conversions place it as
 * (X, Z) or (X, 0, Z).
 */
using System;
using Microsoft.Xna.Framework;

namespace NortaLor.Source.Types
{
    /// <summary>
    /// A region's position on the XZ plane (corner block coordinates, or region indices once divided).
    /// Used as a dictionary key.
    /// </summary>
    public struct RegionPoint : IEquatable<RegionPoint>
    {
        public int X;
        public int Z;

        public RegionPoint(int in_X, int in_Z)
        {
            X = in_X;
            Z = in_Z;
        }

        public Vector2 ToVector2()
        {
            return new Vector2(X, Z);
        }

        public Vector3 ToVector3()
        {
            // The region lies on the ground plane, so Y is 0.
            return new Vector3(X, 0, Z);
        }

        public static RegionPoint operator +(RegionPoint a, RegionPoint b)
        {
            return new RegionPoint(a.X + b.X, a.Z + b.Z);
        }

        public static RegionPoint operator *(RegionPoint a, int in_Scale)
        {
            return new RegionPoint(a.X * in_Scale, a.Z * in_Scale);
        }

        /// <summary>
        /// Integer division truncates toward zero, so (-5, 7) / 4 gives (-1, 1).
        /// </summary>
        public static RegionPoint operator /(RegionPoint a, int in_Divisor)
        {
            return new RegionPoint(a.X / in_Divisor, a.Z / in_Divisor);
        }

        public static bool operator ==(RegionPoint a, RegionPoint b)
        {
            return a.X == b.X && a.Z == b.Z;
        }

        public static bool operator !=(RegionPoint a, RegionPoint b)
        {
            return !(a == b);
        }

        public bool Equals(RegionPoint other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            // Only a boxed RegionPoint can be equal; any other object or null gives false.
            return obj is RegionPoint && this == (RegionPoint)obj;
        }

        public override int GetHashCode()
        {
            // Multiplying by 397 keeps (X, Z) and (Z, X) apart: (1, 2) hashes to 397 ^ 2 = 399,
            // and (2, 1) to 794 ^ 1 = 795.
            return (X * 397) ^ Z;
        }

        public override string ToString()
        {
            return "{X:" + X + " Z:" + Z + "}";
        }
    }
}

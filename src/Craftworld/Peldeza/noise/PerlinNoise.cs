/*
 * Seeded three-dimensional Perlin gradient noise, plus fractal sums of several octaves of it. The
 * constructor shuffles 0 to 255 with a seeded generator and stores the result twice in a 512-entry
 * table, so a given seed always yields the same values. noise and noiseVect each sample one
 * octave. The fBm methods add octaves at rising frequency and falling weight; the fixed two- and
 * three-octave variants use weights precomputed through PowA. noiseVect relies on static vectors
 * that the constructor sets, so an instance must exist before it is called.
 */
using System;

namespace Craftworld.Peldeza.noise
{
    using System;
    using Microsoft.Xna.Framework;

    public class PerlinNoise
    {
        // Hash lookup table as defined by Ken Perlin.  This is a randomly
        // arranged array of all numbers from 0-255 inclusive.
        private readonly int[] _noisePermutations;
        /// <summary>
        /// Identity table of 0 to 255 before the shuffle; afterwards it only feeds
        /// _noisePermutations.
        /// </summary>
        private readonly int[] _noiseTable;

        /// <summary>
        /// Octave weights are computed once per instance with the approximate PowA, so they are
        /// close to the true powers but not exact.
        /// </summary>
        private double Pow12351to0 = PowA(2.12351, 0d);
        private double Pow12351to091 = PowA(2.12351, -0.91);
        private double Pow221312to0 = PowA(2.221312, 0d);
        private double Pow221312to091 = PowA(2.221312, -0.91);
        private double Pow2163721to0 = PowA(2.163721, 0d);
        private double Pow2163721to07 = PowA(2.163721, -0.7);
        private double Pow2163721to072 = PowA(2.163721, -1.4);
        private double Pow23to0 = PowA(2.3719000816345215, 0d);
        private double Pow23to07 = PowA(2.3719000816345215, -0.7);

        public PerlinNoise(int seed)
        {
            // These fields are static, so every instance rewrites the same shared values, which
            // noiseVect reads.
            neg15 = new Vector3(15f, 15f, 15f);
            six = new Vector3(6f, 6f, 6f);
            ten = new Vector3(10f, 10f, 10f);

            utilities.FastRandom seededRandom = new utilities.FastRandom(seed);

            this._noisePermutations = new int[512];
            this._noiseTable = new int[256];

            for (int i = 0; i < 256; i++)
            {
                this._noiseTable[i] = i;
            }

            for (int i = 0; i < 256; i++)
            {
                // C# % keeps the sign of a negative dividend, so the result is mirrored into
                // 0..255 before it is used as an index.
                int otherIndex = seededRandom.randomInt() % 256;
                otherIndex = otherIndex < 0 ? -otherIndex : otherIndex;

                int tmpVal = this._noiseTable[i];
                this._noiseTable[i] = this._noiseTable[otherIndex];
                this._noiseTable[otherIndex] = tmpVal;
            }

            for (int i = 0; i < 256; i++)
            {
                // Doubling the table lets corner lookups skip wrapping: perm[fx] + fy reaches at
                // most 510, and adding 1 gives 511, the last index.
                this._noisePermutations[i] = this._noisePermutations[i + 256] = this._noiseTable[i];
            }
        }

        // Returns the value of the perlin noise function evaluated at (x, y, z).  The return
        // value will always be in the range <-1, 1>. Warning: avoid integer coordinates.
        // These are the lattice points used by the algorithm and will always result in 0.
        public virtual double noise(double x, double y, double z)
        {
            // Masking with 255 wraps the lattice cell, so the pattern repeats every 256 units on
            // each axis, negative coordinates included.
            int fx = utilities.MathHelperFast.fastFloor(x) & 255;
            int fy = utilities.MathHelperFast.fastFloor(y) & 255;
            int fz = utilities.MathHelperFast.fastFloor(z) & 255;

            // The fractional part, from 0 up to 1, is the position inside the cell. Example: x =
            // 1.5 gives cell 1 and x = 0.5, and fade(0.5) = 0.5.
            x -= utilities.MathHelperFast.fastFloor(x);
            y -= utilities.MathHelperFast.fastFloor(y);
            z -= utilities.MathHelperFast.fastFloor(z);

            double u = fade(x);
            double v = fade(y);
            double w = fade(z);

            // Hashes the eight cube corners; aa, ab, ba, bb and their + 1 neighbours each select
            // one corner's gradient.
            int a = _noisePermutations[fx] + fy;
            int aa = _noisePermutations[a] + fz;
            int ab = _noisePermutations[a + 1] + fz;
            int b = _noisePermutations[fx + 1] + fy;
            int ba = _noisePermutations[b] + fz;
            int bb = _noisePermutations[b + 1] + fz;

            // Blends the eight corner contributions along x with u, then along y with v, then
            // along z with w.
            return lerp(w, lerp(v, lerp(u, grad(_noisePermutations[aa], x, y, z), grad(_noisePermutations[ba], x - 1, y, z)), lerp(u, 
                grad(_noisePermutations[ab], x, y - 1, z), grad(_noisePermutations[bb], x - 1, y - 1, z))), lerp(v, lerp(u, 
                grad(_noisePermutations[aa + 1], x, y, z - 1), grad(_noisePermutations[ba + 1], x - 1, y, z - 1)), lerp(u, grad(_noisePermutations[ab + 1], x, y - 1,
                z - 1), grad(_noisePermutations[bb + 1], x - 1, y - 1, z - 1))));
        }

        public virtual double noiseVect(Vector3 in_Pos)
        {
            int fx = utilities.MathHelperFast.fastFloor(in_Pos.X) & 255;
            int fy = utilities.MathHelperFast.fastFloor(in_Pos.Y) & 255;
            int fz = utilities.MathHelperFast.fastFloor(in_Pos.Z) & 255;

            in_Pos.X = in_Pos.X - utilities.MathHelperFast.fastFloor(in_Pos.X);
            in_Pos.Y = in_Pos.Y - utilities.MathHelperFast.fastFloor(in_Pos.Y);
            in_Pos.Z = in_Pos.Z - utilities.MathHelperFast.fastFloor(in_Pos.Z);

            // Component-wise form of fade, t³(t(6t − 15) + 10); neg15 holds +15 and is subtracted.
            Vector3 return_Vect = in_Pos * in_Pos * in_Pos * ((in_Pos * ((in_Pos * six) - neg15)) + ten);

            double u = return_Vect.X;
            double v = return_Vect.Y;
            double w = return_Vect.Z;

            int a = _noisePermutations[fx] + fy;
            int aa = _noisePermutations[a] + fz;
            int ab = _noisePermutations[a + 1] + fz;
            int b = _noisePermutations[fx + 1] + fy;
            int ba = _noisePermutations[b] + fz;
            int bb = _noisePermutations[b + 1] + fz;

            return lerp(w, lerp(v, 
                lerp(u, grad(_noisePermutations[aa], in_Pos.X, in_Pos.Y, in_Pos.Z), 
                grad(_noisePermutations[ba], in_Pos.X - 1f, in_Pos.Y, in_Pos.Z)), 
                lerp(u, grad(_noisePermutations[ab], in_Pos.X, in_Pos.Y - 1, in_Pos.Z),
                grad(_noisePermutations[bb], in_Pos.X - 1, in_Pos.Y - 1, in_Pos.Z))),
                lerp(v, lerp(u, 
                grad(_noisePermutations[aa + 1], in_Pos.X, in_Pos.Y, in_Pos.Z - 1), 
                grad(_noisePermutations[ba + 1], in_Pos.X - 1, in_Pos.Y, in_Pos.Z - 1)), 
                lerp(u, grad(_noisePermutations[ab + 1], in_Pos.X, in_Pos.Y - 1, in_Pos.Z - 1), 
                grad(_noisePermutations[bb + 1], in_Pos.X - 1, in_Pos.Y - 1, in_Pos.Z - 1))));
        }

        // Fade function as defined by Ken Perlin.  This eases coordinate values
        // so that they will "ease" towards integral values.  This ends up smoothing
        // the final output.
        // 6t^5 - 15t^4 + 10t^3

        static Vector3 neg15;
        static Vector3 six;
        static Vector3 ten;


        private static double fade(double t)
        {
            return t*t*t*(t*(t*6.0 - 15.0) + 10.0);
        }

        /// <summary>
        /// Applies the same fade to each component; the eased vector overwrites in_t and its parts
        /// are also returned through u, v and w.
        /// </summary>
        private static void fadeVectcrap(ref Vector3 in_t, out double u, out double v, out double w)
        {
            Vector3 check = (in_t * six) - neg15;
            Vector3 checkrTen = in_t * check;
            Vector3 checkrTen2 = checkrTen + ten;
            Vector3 cubedt = in_t * in_t * in_t;

            in_t = cubedt * checkrTen2;

            u = in_t.X;
            v = in_t.Y;
            w = in_t.Z;
          
        }

        // Linear interpolation function as defined by Ken Perlin.  This is used
        // to determine the value for every position between integral values using
        // the determined values.
        private static double lerp(double t, double a, double b)
        {
            return a + t*(b - a);
        }

        private static double grad(int hash, double x, double y, double z)
        {
            // The low four bits pick one of the gradient directions. Example: hash 5 gives h = 5,
            // u = x and v = z; bit 0 negates u and bit 1 is clear, so the result is −x + z.
            int h = hash & 15;
            double u = h < 8 ? x : y;
            double v = h < 4 ? y : h == 12 || h == 14 ? x : z;
            return ((h & 1) == 0 ? u : -u) + ((h & 2) == 0 ? v : -v);
        }

        /// <summary>
        /// Two octaves: the second samples at 2.12351 times the frequency and is weighted by about
        /// 2.12351^−0.91.
        /// </summary>
        public virtual double fBmTemperature(double x, double y, double z)
        {
            double result = 0;
            result += noise(x, y, z) * Pow12351to0;
            x *= 2.12351;
            y *= 2.12351;
            z *= 2.12351;
            result += noise(x, y, z) * Pow12351to091;
            return result;
        }

        public virtual double fBmHumidity(double x, double y, double z)
        {
            double result = 0;

            result += noise(x, y, z) * Pow221312to0;
            x *= 2.221312;
            y *= 2.221312;
            z *= 2.221312;
            result += noise(x, y, z) * Pow221312to091;

            return result;
        }

        public virtual double fBmMountain(double x, double y, double z)
        {
            double result = 0;

            result += noise(x, y, z) * Pow2163721to0;
            x *= 2.163721;
            y *= 2.163721;
            z *= 2.163721;
            result += noise(x, y, z) * Pow2163721to07;
            x *= 2.163721;
            y *= 2.163721;
            z *= 2.163721;
            result += noise(x, y, z) * Pow2163721to072;

            return result;
        }

        /// <summary>
        /// General form: octave i samples at lacunarity^i times the input and is weighted by
        /// lacunarity^(−h·i). Example: octaves 3, lacunarity 2 and h 1 give weights near 1, 0.5 and
        /// 0.25 at frequencies 1, 2 and 4. Zero octaves return 0.
        /// </summary>
        public virtual double fBm(double x, double y, double z, int octaves, double lacunarity, double h)
        {
            double result = 0;

            for (int i = 0; i < octaves; ++i)
            {
                result += noise(x, y, z) * PowA(lacunarity, -h*i);
                x *= lacunarity;
                y *= lacunarity;
                z *= lacunarity;
            }

            return result;
        }

        public virtual double fBmVector2oct(double x, double y, double z)
        {
            double result = 0;

            result += noise(x, y, z) * Pow23to0;
            x *= 2.3719000816345215;
            y *= 2.3719000816345215;
            z *= 2.3719000816345215;

            result += noise(x, y, z) * Pow23to07;

            return result;
        }

        /// <summary>
        /// Pos is passed by ref and scaled in place on each octave, so the caller's vector comes
        /// back multiplied by lacunarity^octaves.
        /// </summary>
        public virtual double fBmVector(ref Vector3 Pos, int octaves, float lacunarity, double h)
        {
            double result = 0;
            for (int i = 0; i < octaves; ++i)
            {
                result += noiseVect(Pos)*PowA(lacunarity, -h*i);
                Vector3.Multiply(ref Pos, lacunarity, out Pos);
            }

            return result;
        }

        static public double PowA(double a, double b)
        {
            // Approximates a^b through the IEEE 754 layout. The high 32 bits of a double grow
            // roughly with log2 of its value, so scaling them by b around a fixed offset and
            // rebuilding a double estimates a^b. The low 32 bits come back zeroed, and results
            // only approximate Math.Pow.
            var tmp = (int) (BitConverter.DoubleToInt64Bits(a) >> 32);
            var tmp2 = (int) (b*(tmp - 1072632447) + 1072632447);
            return BitConverter.Int64BitsToDouble((long) tmp2 << 32);
        }
    }
}

using System;

namespace Craft_World.WorldEngine.Generators
{
    /// <summary>
    /// One octave of 2D value noise: a (Frequency + 1)² grid of random values, read between grid points
    /// with cosine interpolation. MapTools.SumNoiseFunctions adds octaves, each scaled by its Amplitude.
    /// (Not the 3D gradient noise of Craftworld.Peldeza.noise.PerlinNoise.)
    /// </summary>
    public class PerlinNoise2D
    {
        public int Frequency;
        public double Amplitude;
        private readonly double[,] Grid;

        public PerlinNoise2D(Random in_Random, int in_Frequency, double in_Amplitude)
        {
            Frequency = in_Frequency;
            Amplitude = in_Amplitude;
            // The grid has Frequency + 1 points per side, so indices 0 to Frequency are valid.
            // Each value lies in [0, 1).
            Grid = new double[in_Frequency + 1, in_Frequency + 1];
            for (int x = 0; x <= in_Frequency; x++)
            {
                for (int y = 0; y <= in_Frequency; y++)
                {
                    Grid[x, y] = in_Random.NextDouble();
                }
            }
        }

        /// <summary>
        /// The indices must lie in 0 to Frequency, and the amounts are expected in 0 to 1. The
        /// result stays within the range of the four corner values.
        /// </summary>
        public double getInterpolatedPoint(int xFirst, int xSecond, int yFirst, int ySecond, double xAmount, double yAmount)
        {
            double top = Interpolate(Grid[xFirst, yFirst], Grid[xSecond, yFirst], xAmount);
            double bottom = Interpolate(Grid[xFirst, ySecond], Grid[xSecond, ySecond], xAmount);
            return Interpolate(top, bottom, yAmount);
        }

        private static double Interpolate(double a, double b, double amount)
        {
            // Cosine easing. An amount of 0.5 gives f = 0.5, and 0.25 gives f = (1 - cos(pi/4)) /
            // 2, about 0.146, so samples ease in and out at grid points.
            double f = (1.0 - Math.Cos(amount * Math.PI)) * 0.5;
            return a * (1.0 - f) + b * f;
        }
    }
}

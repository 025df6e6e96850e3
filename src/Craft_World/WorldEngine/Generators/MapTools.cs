/*
 * Static helpers for building region block data. Clear writes one block type into every cell of a
 * region's flat array, using the same X, Z, Y index layout as RegionData. SumNoiseFunctions
 * returns a width by height grid in which each Perlin layer is sampled at its own frequency,
 * scaled by its amplitude and added in, so an empty list yields all zeros.
 */
using System.Collections.Generic;

namespace Craft_World.WorldEngine.Generators
{
    public class MapTools
    {
        public static void Clear(RegionData RegionTempData, BlockType clearTo)
        {
            for (int X = 0; X < Settings.RegionSizeXZ; X++)
            {
                for (int Z = 0; Z < Settings.RegionSizeXZ; Z++)
                {
                    // Y is the contiguous axis: k = MultiSize*X + RegionSizeY*Z + Y.
                    int MultiXZ = Region.MultiSize * X + Z * Settings.RegionSizeY;
                    for (int Y = 0; Y < Settings.RegionSizeY; Y++)
                    {
                        int k = MultiXZ + Y;
                        RegionTempData.BlockData[k] = clearTo;
                    }
                }
            }
        }

        public static double[,] SumNoiseFunctions(int width, int height, List<PerlinNoise2D> noiseFunctions)
        {

            double[,] result = new double[width, height];
            for (int i = 0; i < noiseFunctions.Count; i++)
            {
                // Output cells per noise lattice step. Example: width 64 and Frequency 8 give
                // scaleX 8, so x = 20 maps to 2.5, which passes corners 2 and 3 with a fraction of
                // 0.5 to getInterpolatedPoint.
                double scaleX = (float)width / (float)noiseFunctions[i].Frequency;
                double scaleY = (float)height / (float)noiseFunctions[i].Frequency;

                for (int x = 0; x < width; x++)
                {
                    for (int y = 0; y < height; y++)
                    {

                        int xFirst = (int)((x / scaleX));
                        int xSecond = xFirst + 1;
                        int yFirst = (int)((y / scaleY));
                        int ySecond = yFirst + 1;
                        double firstLerp = noiseFunctions[i].getInterpolatedPoint(xFirst, xSecond, yFirst, ySecond, (x / scaleX) - xFirst, (y / scaleY) - yFirst);
                        result[x, y] += firstLerp * noiseFunctions[i].Amplitude;
                    }
                }
            }
            return result;
        }
    }
}

/*
 * Turns noise into block numbers for one chunk, and through GenerateRegionDirectly into a region's
 * BlockTypes. generate runs three passes over x: Step1 fills per-column temperature, humidity and
 * noise and computes density only on a coarse grid; Step2 fills the rest of the density grid by
 * trilinear interpolation; Step3 walks each column top-down and picks blocks, with
 * GenerateOuterLayer and GenerateInnerLayer choosing the material. Each pass must finish over all
 * x before the next, since Step2 reads samples from later columns. The maps are static and shared
 * by every instance.
 */
using Craftworld.Peldeza.world.chunk;
using NORTALOR.MATH;
using Craftworld.Peldeza.utilities;

namespace Craftworld.Peldeza.generators
{

    public class ChunkGeneratorTerrain : ChunkGenerator, Craft_World.WorldEngine.Generators.IRegionGenerator
    {
        //3D helpers
        protected internal const int SAMPLE_RATE_3D_HOR = 8;
        /// <summary>
        /// Density is sampled every 8 blocks in x and z and every 4 in y; changing these changes
        /// both the grid Step1 fills and the corners Step2 reads.
        /// </summary>
        protected internal const int SAMPLE_RATE_3D_VERT = 4;



        /// <summary>
        /// Enum of Possible smaller biome types
        /// </summary>
        public enum BIOME_TYPE
        {
            /// <summary>
            /// Values are fixed explicitly; calcBiomeTypeForGlobalPositionold returns PLAINS for
            /// every position.
            /// </summary>
            MOUNTAINS = 0,
            SNOW = 1,
            DESERT = 2,
            FOREST = 3,
            PLAINS = 4
        }

        private const int WaterLevel1 = 48;
        public int WaterLevel
        {
            get
            {
                return WaterLevel1;
            }
            set
            {
                SandLowHeight = 42;
                SandHighHeight = 50;
            }
        }

        /// <summary>
        /// A block becomes sand when its y plus a random offset lies within these bounds inclusive
        /// and humidity exceeds 0.12; SandHighHeight plus 2 is also the lowest y, exclusive, at
        /// which grass is placed.
        /// </summary>
        private int SandLowHeight = 40;
        private int SandHighHeight = 50;
        public const float HeightDensityMod = 1.21f;


        public float CaveDensityMod = -0.2f;
        /// <summary>
        /// Base surface height added to every density sample; with calcBaseTerrain returning 1,
        /// Step1's height is 30 + 1 * 25 + 2 = 57.
        /// </summary>
        private double HeightAdjust = 30;

        /// <summary>
        /// Static, so every generator instance shares these maps and each constructor call replaces
        /// them; each axis is one larger than the chunk so the far sample at index chunkDimension
        /// exists for interpolation.
        /// </summary>
        public static float[, ,] DensityMap;
        NORTALOR.MATH.FastRandom rand = new FastRandom(1337);

        private static float[,] HumidityMap;
        private static float[,] TemperatureMap;
        private static float[,] NoiseMap;

        FastRandom FR = new FastRandom();

          public ChunkGeneratorTerrain()
        {
            DensityMap = new float[Chunk.chunkDimensionX + 1, Chunk.chunkDimensionY + 1, Chunk.chunkDimensionZ + 1];
            HumidityMap = new float[Chunk.chunkDimensionX + 1, Chunk.chunkDimensionZ + 1];
            TemperatureMap = new float[Chunk.chunkDimensionX + 1, Chunk.chunkDimensionZ + 1];
            NoiseMap = new float[Chunk.chunkDimensionX + 1, Chunk.chunkDimensionZ + 1];
        }

        public void Reset()
        {


        }

        /// <summary>
        ///Generation function
        ///Pass this function a chunk to generate
        /// </summary>
        /// <param name="c"></param>
        public override void generate(Chunk c)
        {
            // CaveDensityMod is public, so it is set back to -0.2 at the start of every chunk.
            CaveDensityMod = -0.2f;
            // Inclusive bound: Step1 must also fill column chunkDimensionX, because Step2
            // interpolates toward the sample at localX2, which can reach the chunk width.
            for (int i = 0; i <= Chunk.chunkDimensionX; ++i)
            {
                Step1(c, ref DensityMap, ref HumidityMap, ref TemperatureMap, ref NoiseMap, i);
            }

            // Runs only after every Step1 call, since interpolating column x reads the sample
            // column up to 8 ahead.
            for (int x = 0; x < Chunk.chunkDimensionX; ++x)
            {
                Step2(c, ref DensityMap, ref HumidityMap, ref TemperatureMap, ref NoiseMap, x);

            }

            // Needs the complete density grid and the per-column maps, so it follows Step2.
            for (int x = 0; x < Chunk.chunkDimensionX; ++x)
            {
                Step3(c, ref DensityMap, ref HumidityMap, ref TemperatureMap, ref NoiseMap, x);
            }
        }
        /// <summary>
        /// Generates the region's chunk and copies its blocks in; the region keeps the chunk's array layout.
        /// </summary>
        public void GenerateRegionDirectly(int xWidth, int yHeight, int zLength, NortaLor.Source.Types.RegionPoint RegionPosition, Craft_World.WorldEngine.Region in_Region)
        {
            // The region position becomes the chunk's world offset, so Step1 samples noise at
            // RegionPosition.X + x and RegionPosition.Z + z.
            Chunk c = new Chunk(new Microsoft.Xna.Framework.Vector3(RegionPosition.X, 0, RegionPosition.Z));
            FastRandom.SetQuickSeed(RegionPosition.X * 7919 + RegionPosition.Z); // the sand edge's jitter repeats with the region
            generate(c);

            for (int x = 0; x < xWidth; ++x)
            {
                for (int z = 0; z < zLength; ++z)
                {
                    // Each (x, z) column holds yHeight consecutive entries, with z varying faster
                    // than x; e.g. x 1, z 2, zLength 16, yHeight 128 starts at (16 + 2) * 128 =
                    // 2304.
                    int Column = (x * zLength + z) * yHeight;
                    for (int y = 0; y < yHeight; ++y)
                    {
                        // Heights at or above the chunk's y dimension have no chunk data and
                        // become None.
                        in_Region.BlockData[Column + y] = y < Chunk.chunkDimensionY ? ToBlockType(c.getBlock(x, y, z)) : Craft_World.WorldEngine.BlockType.None;
                    }
                }
            }
        }

        /// <summary>
        /// The chunk's block numbers as BlockTypes: 1 the bottom layer, 70 water up to the water level, 20 rock,
        /// 77 the inner layer's other stone, 60 sand, 30 dirt, 50 grass on the top block; 0 (and anything else) air.
        /// </summary>
        private static Craft_World.WorldEngine.BlockType ToBlockType(byte in_Block)
        {
            switch (in_Block)
            {
                case 1: return Craft_World.WorldEngine.BlockType.BedRock;
                case 70: return Craft_World.WorldEngine.BlockType.Water;
                case 20: return Craft_World.WorldEngine.BlockType.Rock;
                case 77: return Craft_World.WorldEngine.BlockType.Gravel;
                case 60: return Craft_World.WorldEngine.BlockType.Sand;
                case 30: return Craft_World.WorldEngine.BlockType.Dirt;
                case 50: return Craft_World.WorldEngine.BlockType.Grass;
                default: return Craft_World.WorldEngine.BlockType.None;
            }
        }

        private void Step4(Chunk c, ref float[,,] DensityMap, int x)
        {
            if (x % SAMPLE_RATE_3D_HOR == 0)
            {
                for (int z = 0; z <= Chunk.chunkDimensionZ; z += SAMPLE_RATE_3D_HOR)
                {
                    for (int y = 0; y <= Chunk.chunkDimensionY; y += SAMPLE_RATE_3D_VERT)
                    {
                        DensityMap[x, y, z] = (float)MathHelperFast.fastAbs(_pGen5.fBm(x, y, z, 3, 2.163721, .7d));

                    }
                }
            }
        }

        private void Step1(Chunk c, ref float[, ,] DensityMap, ref float[,] HumidityMap, ref float[,] TemperatureMap, ref float[,] NoiseMap, int x)
        {
            //                            Step 1

            int gX = (int)(c._position.X + x);
            int gZ;

            // Climate and noise are stored for every z including chunkDimensionZ, though Step3
            // reads only z below it.
            for (int z = 0; z <= Chunk.chunkDimensionZ; ++z)
            {
                gZ = (int)(c._position.Z + z);

                TemperatureMap[x, z] = (calcTemperatureAtGlobalPosition(gX, gZ));
                HumidityMap[x, z] = (calcHumidityAtGlobalPosition(gX, gZ));
                // Noise uses x negated and a 0.04 scale, ten times finer than the 0.004 used for
                // temperature and humidity; it later steers the layer material choices.
                NoiseMap[x, z] = (float)_pGen5.fBmHumidity(-gX * .04, 0, gZ * .04);
            }

            // Density is computed only where x and z are multiples of 8 and y a multiple of 4; for
            // x = 8 the inner loop runs z = 0, 8, 16 and so on up to chunkDimensionZ.
            if (x % SAMPLE_RATE_3D_HOR == 0)
            {
                for (int z = 0; z <= Chunk.chunkDimensionZ; z += SAMPLE_RATE_3D_HOR)
                {
                    gZ = (int)(c._position.Z + z);
                    double ADJ_height = HeightAdjust + (calcBaseTerrain(gX, gZ)) * 25 + 2;

                    for (int y = 0; y <= Chunk.chunkDimensionY; y += SAMPLE_RATE_3D_VERT)
                    {
                        double dens = calcDensity(gX, y, gZ, TemperatureMap[x, z], HumidityMap[x, z], ADJ_height);
                        DensityMap[x, y, z] = ((float)dens);
                    }
                }
            }

        }

        /// <summary>
        /// Fills every non-sample point of column x from the eight sample corners around it; for x
        /// 13, y 6, z 3 the corners lie at x 8/16, y 4/8, z 0/8. It writes only non-sample points
        /// and reads only sample points, so the x order does not change the result.
        /// </summary>
        private static void Step2(Chunk c, ref float[, ,] DensityMap, ref float[,] HumidityMap, ref float[,] TemperatureMap, ref float[,] NoiseMap, int x)
        {
            int localX1 = (x / SAMPLE_RATE_3D_HOR) * SAMPLE_RATE_3D_HOR;
            int localX2 = SAMPLE_RATE_3D_HOR + localX1;
            int localY1, localY2;

            for (int y = 0; y < Chunk.chunkDimensionY; ++y)
            {
                localY1 = (y / SAMPLE_RATE_3D_VERT) * SAMPLE_RATE_3D_VERT;
                localY2 = SAMPLE_RATE_3D_VERT + localY1;

                for (int z = 0; z < Chunk.chunkDimensionZ; ++z)
                {
                    if (x % SAMPLE_RATE_3D_HOR != 0 || y % SAMPLE_RATE_3D_VERT != 0 || z % SAMPLE_RATE_3D_HOR != 0)
                    {
                        int localZ1 = (z / SAMPLE_RATE_3D_HOR) * SAMPLE_RATE_3D_HOR;
                        int localZ2 = SAMPLE_RATE_3D_HOR + localZ1;

                        DensityMap[x, y, z] = (float)MathHelperFast.triLerp(x, y, z, DensityMap[localX1, localY1, localZ1], DensityMap[localX1, localY2, localZ1], DensityMap[localX1, localY1, localZ2], DensityMap[localX1, localY2, localZ2], DensityMap[localX2, localY1, localZ1], DensityMap[localX2, localY2, localZ1], DensityMap[localX2, localY1, localZ2], DensityMap[localX2, localY2, localZ2], localX1, localX2, localY1, localY2, localZ1, localZ2);
                    }
                }
            }
        }

        private void Step3(Chunk c, ref float[, ,] DensityMap, ref float[,] HumidityMap, ref float[,] TemperatureMap, ref float[,] NoiseMap, int x)
        {
            // Column start is x * Chunk.MultiSize plus z * chunkDimensionY, and the column's y
            // values follow it consecutively.
            int mult = x * Chunk.MultiSize;
            for (int z = 0; z < Chunk.chunkDimensionZ; ++z)
            {
                double temp = TemperatureMap[x, z];
                double humidity = HumidityMap[x, z];
                double Noise = NoiseMap[x, z];
                // -1 means the scan is not inside a solid run; it takes the y of the first solid
                // block met from above and resets at each gap, making height in GenerateOuterLayer
                // the depth below the run's top.
                int firstBlockHeight = -1;


                int Column = mult + z * Chunk.chunkDimensionY;
                // Scanning downward means the top of each run is known before the blocks beneath
                // it are chosen.
                for (int y = Chunk.chunkDimensionY - 1; y >= 0; --y)
                {
                    // y 0 always becomes block 1 and ends the column, so density is never
                    // consulted there.
                    if (y == 0)
                    {
                        c._blocks[Column + y] = 1;
                        break;
                    }
                    else if (y <= 54 && y > 0) c._blocks[Column + y] = 70;

                    // Blocks 1 to 54 were just set to water (70); a solid result overwrites it,
                    // while density under 5 leaves the water in place.
                    double dens = DensityMap[x, y, z];

                    const int heightpos = 118;
                    const int maxLevelH = 128;
                    const int heightDiff = maxLevelH - heightpos;
                    // Above y 118 density fades linearly to 0 at 128: the factor is (y - 118) *
                    // 0.1 - 1 negated, so y 123 gives 0.5 and y 128 gives 0.
                    float newHeightNormaliser = 1.0f / heightDiff;

                    float curheightnormal = 1f;
                    if (y >= heightpos)
                    {
                        curheightnormal = ((((y - heightpos) * newHeightNormaliser) - 1) * -1);
                        dens *= curheightnormal;
                    }

                    // Density 5 up to 35 is the outer layer, 35 and above the inner layer, and
                    // below 5 is empty and ends the current run.
                    if (dens >= 5 && dens < 35)
                    {
                        if (firstBlockHeight == -1) firstBlockHeight = y;
                        GenerateOuterLayer(Column, y, firstBlockHeight, c, temp, humidity, Noise, dens);
                    }
                    else if (dens >= 35)
                    {
                        if (firstBlockHeight == -1) firstBlockHeight = y;
                        GenerateInnerLayer(Column, y, c, temp, Noise, humidity);
                    }
                    else firstBlockHeight = -1;
                }
            }
        }

        public virtual BIOME_TYPE calcBiomeTypeForGlobalPositionold(int x, int z)
        {
            return BIOME_TYPE.PLAINS;
        }

        /// <summary>
        /// Method used by GenerateTerrain to determine what blocks to generate and in which order. 
        /// </summary>
        /// Used to set out crevas and grottos mostly, as things like dirt and gravel get generated in the outer layer
        /// <param name="mult"></param>
        /// <param name="y"></param>
        /// <param name="c"></param>
        protected internal virtual void GenerateInnerLayer(int mult, int y, Chunk c, double temp, double Noise, double humidity)
        {

            humidity += 0.5; //normalise goes from -.5 to .5, this makes it 0 - 1

            // opus scales noise by the shifted humidity; e.g. Noise 0.6 and raw humidity 0.3 give
            // 0.6 * 1.6 = 0.96, inside (0.5, 1.2), so the block is 77, otherwise 20.
            float opus = (float)(Noise * (humidity * 2.0));

            if (opus > 0.5f && opus < 1.2)
            {
                c._blocks[mult + y] = 77;
            }
            else
            {
                c._blocks[mult + y] = 20;
            }
        }

        /// <summary>
        /// Method used by GenerateTerrain to determine what blocks to generate and in which order. 
        /// </summary>
        /// Used to set up shelves and other top layered of the terrain, things like dirt and sand are placed here
        /// <param name="mult"></param>
        /// <param name="y"></param>
        /// <param name="firstBlockHeight"></param>
        /// <param name="c"></param>
        protected internal virtual void GenerateOuterLayer(int mult, int y, int firstBlockHeight, Chunk c, double temp, double humidity, double Noise, double dens)
        {


            // Depth below the top of the current solid run: 0 for the top block, 1 for the one
            // under it.
            int height = firstBlockHeight - y;

            // Mixes density with noise and doubled humidity; the rock, air and dirt tests below
            // compare against this value.
            float den = (float)(dens * (Noise * (humidity * 2.0)));

            // Random offset added to y so the sand band's edges vary; with a draw of -2.5, y 52
            // gives 49.5, inside 40..50, so that block becomes sand.
            float DifL = FastRandom.GetQuickFloat(-3f, 1);
            float curheight = DifL + y;

            if (curheight >= SandLowHeight && curheight <= SandHighHeight && humidity > .12f)
            {
                c._blocks[mult + y] = 60;
            }
            else
            if (height < 20 && den > 5 && den < 14 && height > 5)
            {
                // Rock for blocks 6 to 19 below the run's top when den lies strictly between 5 and
                // 14.
                c._blocks[mult + y] = 20;
            }
            else
                if (den > 1.5 && den < 7 && temp > .05f)
                {
                    // In this warm, mid-den branch, raw density strictly between 5 and 10 leaves
                    // air (0) in the run; otherwise the block is dirt.
                    if (dens > 5 && dens < 10)
                    {
                        c._blocks[mult + y] = 0;
                    }
                    else
                    {
                        // Grass is written one block up, onto the run's top, once the block
                        // beneath it turns out to be dirt; e.g. firstBlockHeight 70 and y 69 give
                        // height 1, so block 70 becomes grass above y 52.
                        if (height == 1 && y > SandHighHeight + 2)
                        {
                            c._blocks[mult + y + 1] = 50;
                        }
                        c._blocks[mult + y] = 30;
                    }
                }
                else
                {
                    // The depth needed grows with density and humidity; e.g. dens 10 and humidity
                    // 0.2 require height above 30 * 10 * 0.2 = 60.
                    if (height > 30 * dens * humidity)
                    {
                        // Deep enough blocks become rock when dens times Noise lies strictly
                        // between 1.2 and 14, else dirt.
                        double rote = dens * Noise;
                        if (rote > 1.2f && rote < 14)
                        {
                            c._blocks[mult + y] = 20;
                        }
                        else
                        {
                            if (height == 1 && y > SandHighHeight + 2)
                            {
                                c._blocks[mult + y + 1] = 50;
                            }
                            c._blocks[mult + y] = 30;
                        }
                    }
                    else
                    {
                        if (height == 1 && y > SandHighHeight + 2)
                        {
                            c._blocks[mult + y + 1] = 50;
                        }
                        c._blocks[mult + y] = 30;
                    }
                }
        }

        /// <summary>
        /// Helper function used by Generate Terrain to apply a trilienar inerpilation to a 3D density map.
        /// </summary>
        /// <param name="densityMap"></param>
        protected internal virtual void triLerpDensityMap(double[][][] densityMap)
        {
            // Jagged-array form of Step2's interpolation over the whole chunk; it reads corners
            // one sample step beyond localX1, localY1 and localZ1, so every axis needs entries up
            // to those indices.
            for (int x = 0; x < Chunk.chunkDimensionX; ++x)
            {
                for (int y = 0; y < Chunk.chunkDimensionY; ++y)
                {
                    for (int z = 0; z < Chunk.chunkDimensionZ; ++z)
                    {
                        if (x % SAMPLE_RATE_3D_HOR != 0 || y % SAMPLE_RATE_3D_VERT != 0 || z % SAMPLE_RATE_3D_HOR != 0)
                        {
                            int localX1 = (x / SAMPLE_RATE_3D_HOR) * SAMPLE_RATE_3D_HOR;

                            int localY1 = (y / SAMPLE_RATE_3D_VERT) * SAMPLE_RATE_3D_VERT;

                            int localZ1 = (z / SAMPLE_RATE_3D_HOR) * SAMPLE_RATE_3D_HOR;

                            densityMap[x][y][z] = MathHelperFast.triLerp(x, y, z, densityMap[localX1][localY1][localZ1],
                                                            densityMap[localX1][SAMPLE_RATE_3D_VERT + localY1][localZ1],
                                                            densityMap[localX1][localY1][localZ1 + SAMPLE_RATE_3D_HOR],
                                                            densityMap[localX1][localY1 + SAMPLE_RATE_3D_VERT][localZ1 + SAMPLE_RATE_3D_HOR],

                                                            densityMap[SAMPLE_RATE_3D_HOR + localX1][localY1][localZ1],
                                                            densityMap[SAMPLE_RATE_3D_HOR + localX1][localY1 + SAMPLE_RATE_3D_VERT][localZ1],
                                                            densityMap[SAMPLE_RATE_3D_HOR + localX1][localY1][localZ1 + SAMPLE_RATE_3D_HOR],
                                                            densityMap[SAMPLE_RATE_3D_HOR + localX1][localY1 + SAMPLE_RATE_3D_VERT][localZ1 + SAMPLE_RATE_3D_HOR],

                                                            localX1, SAMPLE_RATE_3D_HOR + localX1, localY1, SAMPLE_RATE_3D_VERT + localY1, localZ1, localZ1 + SAMPLE_RATE_3D_HOR);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Main function of the terrain generator
        /// given a global position, this function will return a density )for that spot.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        public virtual double calcDensity(double x, double y, double z, double temp, double humidity, double height)
        {
            // Humidity stretches the y fed to the noise and temperature scales the result; e.g.
            // humidity 0.25, temp 0.2 and mountain density 0.5 give 0.5 * 1.0, and at y 40 with
            // height 57 the result is -40 + 57 + 27.5 = 44.5, inner layer.
            double multForY = 1d + (humidity * 0.4f);
            double multforDensity = 0.8f + temp;
            double density = calcMountainDensity(x, y * multForY, z);

            density *= multforDensity;
            return (-y + (height + (density) * 55));
        }

        public virtual double calcBaseTerrain(double x, double z)
        {
            return 1;
        }

        public virtual double calcMountainDensity(double x, double y, double z)
        {
            const double globalDensityMod = 0.003;//

            // The 0.003 scale makes the noise vary over hundreds of blocks rather than single
            // blocks.
            x *= globalDensityMod;
            y *= globalDensityMod;
            z *= globalDensityMod;

            double MountainDensity1 = MathHelperFast.fastAbs(_pGen1.fBm(x * 4.5, y * 4.5, z * 4.5, 2, 2.163721, .7d));//Generally mountain
            // Same scale as the first layer but with x and y negated, so the two layers differ;
            // their product adds peaks only where both are strong.
            double MountainDensity2 = MathHelperFast.fastAbs(_pGen3.fBm(-x * 4.5, -y * 4.5, z * 4.5, 2, 2.163721, .7d));//Generall mountain

            // The product is added to a coarser three-octave layer and the sum made non-negative.
            return MathHelperFast.fastAbs(_pGen5.fBm(x, y, z, 3, 2.163721, .7d) + (MountainDensity1 * MountainDensity2));//Generall mountain
        }

        public virtual double calcLakeIntensity(double x, double z)
        {
            // Samples two-octave noise on the x-z plane at a 0.002 scale, with y fixed at 0.
            return ChunkGenerator._pGen2.fBm(x * 0.002, 0, 0.002 * z, 2, 2.1836171, 0.7631);
        }

        public virtual float calcTemperatureAtGlobalPosition(double x, double z)
        {
            double _height = _pGen4.fBmTemperature(x * 0.004, 0f, z * 0.004);

            // Shifts by 0.5 and halves before clamping; e.g. a noise value of 0.3 gives 0.4.
            return (float)MathHelperFast.clamp((_height + 0.5) * .5);
        }

        public virtual float calcHumidityAtGlobalPosition(double x, double z)
        {
            double _height = _pGen5.fBmHumidity(x * 0.004, 0f, z * 0.004);

            return (float)MathHelperFast.clamp((_height + 0.5) * .5);
        }

        public virtual double calcCaveDensity(double x, double y, double z)
        {
            // Three-dimensional noise at a 0.07 scale, halved before the low-height boost.
            double density = ChunkGenerator._pGen6.fBmVector2oct(x * .07, y * .07, z * .07);
            density *= 0.5;

            if (y < 20)
            {
                // Below y 20 density is raised by 1 - 0.05y: 1 at y 0, 0.5 at y 10, nearly 0 at y
                // 19.
                density += ((y * -.05f + 1));
            }

            return density;
        }

    }
}

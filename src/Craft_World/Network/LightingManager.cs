/*
 * Computes per-cell light bytes for the world's regions: sky light falling down columns, a fixed
 * brightness for cells beside sunlit columns, and torch and lantern light that spreads outward,
 * losing MinimumLightStep per cell. A full relight runs in order. GatherRegionsToDump collects a
 * region and the side neighbours its border light outshines. DumpCollectedRegions zeroes them and
 * moves them to RegionsToLight. GatherAllLighting downlights each one, seeds its light sources,
 * pulls edge light from east and west neighbours and hands it to the world builder. Light that
 * must keep spreading is held as world positions in BlocksToProcess and drained by
 * PropagateCollectedLightSources. Every per-cell array is indexed x * Region.MultiSize + z *
 * RegionSizeY + y, with east, west, north and south meaning +x, -x, +z and -z.
 */
using System;
using Craft_World.WorldEngine;
using NORTALOR.MATH;
using NortaLor.Source.Types;
using System.Collections.Generic;

namespace Craft_World.Network
{
    /// <summary>
    /// Two shared instances, LM_PipeLine and LM_BlockPlace, each keep their own queues and daylight
    /// mask, so work on one never touches the other's scratch state. Startup must run before either
    /// is used.
    /// </summary>
    public class LightingManager
    {// THIS IS GOING TO BE VERY SIMPLISTIC!!!!!
        #region Constants
        /// <summary>
        /// Light lost per cell of spread; a cell at or below this value passes nothing on. Example:
        /// a torch at 250 gives 230, 210 and so on, and the cell reached at 10 stops the spread.
        /// </summary>
        public const byte MinimumLightStep = 20;
        /// <summary>
        /// Subtracted from a column's running light for each water cell on the way down in
        /// GenerateBaseDownlighting.
        /// </summary>
        public const byte WaterDownlightStep = 12;
        /// <summary>
        /// In GenerateBaseDownlighting this is the floor water can bring the running light down to,
        /// not a per-leaf step; leaves set the running light to 160 instead.
        /// </summary>
        public const byte LeavesDownlightStep = 40;
        // Lght maxes at 254.
        private const byte CAVEDARK = 180;
        /// <summary>
        /// Seed value for lanterns in GatherRegionLightSources; GatherAllLighting gives lanterns
        /// TORCHLIGHT instead.
        /// </summary>
        private const byte LANTERNLIGHT = 240;
        /// <summary>
        /// Seed value for torches; spread in steps of 20 it reaches at most 12 cells out (250 - 12
        /// * 20 = 10).
        /// </summary>
        private const byte TORCHLIGHT = 250;
        /// <summary>
        /// GetRegionIamLighting throws once a region's LightingFunctionCount passes this, so with 1
        /// a region may be entered once between resets of the count.
        /// </summary>
        private const int GetRegionIAmLightingRecursionSafetyLimit = 1;
        /// <summary>
        /// Full sky light, written into each cell of a column above its first solid block.
        /// </summary>
        private const byte DAYLIGHT = 254;
        /// <summary>
        /// Base value every cell gets in GenerateBaseDownlighting before columns are lit; cells
        /// under the first solid block keep it.
        /// </summary>
        private const byte SHADOWLIGHT = 170;
        /// <summary>
        /// Written by GeneratePropagationDownlighting into non-sunlit cells beside a sunlit cell,
        /// and into neighbour regions' border cells; it is 20 below DAYLIGHT.
        /// </summary>
        private const byte ADJACENT_TO_DAYLIGHT = 234;
        #endregion

        #region Members
        /// <summary>
        /// Both shared instances are created by Startup and share no queues or mask with each
        /// other.
        /// </summary>
        public static LightingManager LM_PipeLine;
        public static LightingManager LM_BlockPlace;
        /// <summary>
        /// Scratch mask [x, y, z] of cells reached directly by sky light in the last
        /// GeneratePropagationDownlighting call. Each call overwrites it, so one instance must not
        /// run two calls at once.
        /// </summary>
        private bool[, ,] DaylightPropagationArray;

        /// <summary>
        /// World positions whose light still has to spread to their neighbours; EnqueueBlock
        /// appends and PropagateCollectedLightSources drains. Startup creates it, with capacity
        /// 1024, for LM_BlockPlace.
        /// </summary>
        public Queue<Point3D> BlocksToProcess;
        /// <summary>
        /// Regions whose lighting is to be zeroed and rebuilt. GatherRegionsToDump fills it and
        /// DumpCollectedRegions empties it, throwing if a region appears twice.
        /// </summary>
        public Queue<Region> RegionsToDump = new Queue<Region>(8);
        /// <summary>
        /// Regions already zeroed, waiting for GatherAllLighting to downlight them.
        /// </summary>
        private Queue<Region> RegionsToLight = new Queue<Region>(8);
        /// <summary>
        /// Regions downlit in the current GatherAllLighting call, waiting for edge gathering and
        /// hand-off to the builder.
        /// </summary>
        private Queue<Region> RegionsToGather = new Queue<Region>(8);
        /// <summary>
        /// Neighbours of a dug cell, seeded and drained inside one PropagateDigLighting call.
        /// </summary>
        public Queue<Point3D> DigLightsToProcess; 
        #endregion

        #region Accessors
        /// <summary>
        /// Locks on the queue object itself. An empty queue returns Point3D.Zero.
        /// </summary>
        public Point3D GetABlockToProcessThreadSafe()
        {
            lock (BlocksToProcess)
            {
                if (BlocksToProcess.Count > 0)
                {
                    return BlocksToProcess.Dequeue();
                }
            }

            return Point3D.Zero;
        }
        #endregion

        /// <summary>
        /// Creates both shared instances and gives each a daylight mask sized RegionSizeXZ by
        /// RegionSizeY by RegionSizeXZ and a dig queue. The block-place instance also gets a
        /// BlocksToProcess queue with initial capacity 1024.
        /// </summary>
        public static void Startup()
        {
            LM_PipeLine = new LightingManager();
            LM_BlockPlace = new LightingManager();

            LM_PipeLine.DaylightPropagationArray = new bool[Settings.RegionSizeXZ, Settings.RegionSizeY, Settings.RegionSizeXZ];
            LM_BlockPlace.DaylightPropagationArray = new bool[Settings.RegionSizeXZ, Settings.RegionSizeY, Settings.RegionSizeXZ];

            LM_PipeLine.DigLightsToProcess = new Queue<Point3D>();
            LM_BlockPlace.DigLightsToProcess = new Queue<Point3D>();
            LM_BlockPlace.BlocksToProcess = new Queue<Point3D>(1024);
        }

        #region Propagation Methods
        /// <summary>
        /// First lighting pass. Every cell starts at SHADOWLIGHT, then each column is walked
        /// top-down carrying a running value: water lowers it by 12 (never below 40) and leaves set
        /// it to 160. The walk stops at the first solid block. Example, top-down air, water, water,
        /// leaves, air, stone: 254, 242, 230, 160, 160, and every cell under the stone keeps 170.
        /// </summary>
        public void GenerateBaseDownlighting(Region in_RegionToLight)
        {
            // Total cell count. The whole array is filled before any column is lit, so cells under
            // a solid block end at 170 rather than whatever they held.
            int c = (Settings.RegionSizeY * Settings.RegionSizeXZ) * Settings.RegionSizeXZ;
            for (int i = 0; i < c; i++)
                in_RegionToLight.LightingData[i] = SHADOWLIGHT;

            for (int x = 0; x < Settings.RegionSizeXZ; x++)
            {
                for (int z = 0; z < Settings.RegionSizeXZ; z++)
                {
                    // Start of the (x, z) column; adding y gives the cell, since y is the
                    // innermost index.
                    int localIndex = x * Region.MultiSize + z * Settings.RegionSizeY;
                    // Running light, reset to DAYLIGHT for each column.
                    byte nextLightformula = DAYLIGHT;
                    bool leavesFound = false;
                    for (int y = Settings.RegionSizeY - 1; y >= 0; y--)
                    {
                        int index = localIndex + y;
                        BlockType type = in_RegionToLight.BlockData[index];

                        if (type == BlockType.Water)
                        {
                            nextLightformula -= WaterDownlightStep;
                            // The clamp keeps the byte from wrapping: from 40 the step would give
                            // 28, which is lifted back to 40.
                            if (nextLightformula <= LeavesDownlightStep)
                            {
                                nextLightformula = LeavesDownlightStep;
                            }
                            in_RegionToLight.LightingData[index] = nextLightformula;
                        }
                        else
                            if (type == BlockType.Leaves)
                            {
                                // Leaves replace the running value rather than lowering it, so
                                // water above leaves has no effect on the cells under them.
                                nextLightformula = 160;
                                in_RegionToLight.LightingData[index] = nextLightformula;
                                leavesFound = true;
                            }
                            else
                                if ((type & BlockType.SolidPhysical) == BlockType.SolidPhysical)
                                {
                                    // The rest of the column, below this block, keeps SHADOWLIGHT.
                                    break;
                                }
                                else
                                {
                                    // A non-solid cell under leaves takes the running value (160,
                                    // or less after more water). With no leaves above, it gets
                                    // full DAYLIGHT even under water.
                                    if (leavesFound == true)
                                        in_RegionToLight.LightingData[index] = nextLightformula;
                                    else
                                        in_RegionToLight.LightingData[index] = DAYLIGHT;
                                }
                    }
                }
            }
        }
        /// <summary>
        /// Phase a sets DAYLIGHT down each column to the first solid block and records those cells
        /// in DaylightPropagationArray. Phase b gives each non-sunlit, non-solid cell with a sunlit
        /// horizontal neighbour ADJACENT_TO_DAYLIGHT and queues it in BlocksToProcess. With
        /// in_CheckNeighbours, sunlit cells on the x and z edges also raise the touching cell of an
        /// existing neighbour region to ADJACENT_TO_DAYLIGHT and queue it. Cells below solid blocks
        /// are not reset here, so they keep what they held.
        /// </summary>
        public void GeneratePropagationDownlighting(Region in_RegionToLight, bool in_CheckNeighbours)
        {
            #region phase a
            // Clears the mask left by the previous call on this instance.
            for (int x = 0; x < Settings.RegionSizeXZ; x++)
                for (int z = 0; z < Settings.RegionSizeXZ; z++)
                    for (int y = 0; y < Settings.RegionSizeY; y++)
                        DaylightPropagationArray[x, y, z] = false;

            for (int x = 0; x < Settings.RegionSizeXZ; x++)
            {
                for (int z = 0; z < Settings.RegionSizeXZ; z++)
                {
                    int localIndex = x * Region.MultiSize + z * Settings.RegionSizeY;
                    for (int y = Settings.RegionSizeY - 1; y >= 0; y--)
                    {
                        int index = localIndex + y;
                        BlockType type = in_RegionToLight.BlockData[index];

                        // Sky light stops at the first block whose type includes every
                        // SolidPhysical flag; everything above it is set to DAYLIGHT.
                        if ((type & BlockType.SolidPhysical) == BlockType.SolidPhysical)
                        {
                            break;
                        }

                        in_RegionToLight.LightingData[index] = DAYLIGHT;
                        DaylightPropagationArray[x, y, z] = true;
                    }
                }
            }
            #endregion

            #region phase b
            for (int x = 0; x < Settings.RegionSizeXZ; x++)
            {
                for (int z = 0; z < Settings.RegionSizeXZ; z++)
                {
                    int localIndex = x * Region.MultiSize + z * Settings.RegionSizeY;
                    for (int y = 0; y < Settings.RegionSizeY; y++)
                    {
                        int i = localIndex + y;

                        // Only cells not lit directly by the sky can take the adjacent value.
                        if (!DaylightPropagationArray[x, y, z])
                        {
                            if ((in_RegionToLight.BlockData[i] & BlockType.SolidPhysical) != BlockType.SolidPhysical)
                            {
                                // These side tests stay inside this region. Pushing light into
                                // other regions is done by the else branch below, and only from
                                // sunlit cells.
                                if (x + 1 < Settings.RegionSizeXZ)
                                {
                                    // Once one side sets 234, the < ADJACENT_TO_DAYLIGHT test
                                    // fails for the remaining sides, so each cell is queued at
                                    // most once per call.
                                    if (DaylightPropagationArray[x + 1, y, z] && in_RegionToLight.LightingData[i] < ADJACENT_TO_DAYLIGHT)
                                    {
                                        in_RegionToLight.LightingData[i] = ADJACENT_TO_DAYLIGHT;
                                        // Queued as a world position: local x and z plus the
                                        // region origin. y is used unchanged because regions span
                                        // the full height.
                                        EnqueueBlock(new Point3D(x + in_RegionToLight.RegionPosition.X, y, z + in_RegionToLight.RegionPosition.Z));
                                    }
                                }

                                if (x - 1 >= 0)
                                {
                                    if (DaylightPropagationArray[x - 1, y, z] && in_RegionToLight.LightingData[i] < ADJACENT_TO_DAYLIGHT)
                                    {
                                        in_RegionToLight.LightingData[i] = ADJACENT_TO_DAYLIGHT;
                                        EnqueueBlock(new Point3D(x + in_RegionToLight.RegionPosition.X, y, z + in_RegionToLight.RegionPosition.Z));
                                    }
                                }

                                if (z + 1 < Settings.RegionSizeXZ)
                                {
                                    if (DaylightPropagationArray[x, y, z + 1] && in_RegionToLight.LightingData[i] < ADJACENT_TO_DAYLIGHT)
                                    {
                                        in_RegionToLight.LightingData[i] = ADJACENT_TO_DAYLIGHT;
                                        EnqueueBlock(new Point3D(x + in_RegionToLight.RegionPosition.X, y, z + in_RegionToLight.RegionPosition.Z));
                                    }
                                }

                                if (z - 1 >= 0)
                                {
                                    if (DaylightPropagationArray[x, y, z - 1] && in_RegionToLight.LightingData[i] < ADJACENT_TO_DAYLIGHT)
                                    {
                                        in_RegionToLight.LightingData[i] = ADJACENT_TO_DAYLIGHT;
                                        EnqueueBlock(new Point3D(x + in_RegionToLight.RegionPosition.X, y, z + in_RegionToLight.RegionPosition.Z));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // GatherAllLighting passes true, so sunlit border cells push into
                            // neighbour regions in that path.
                            if (in_CheckNeighbours) // only when we build regions.
                            {
                                #region am I in boarder? x region.
                                // The east edge (x = max) touches the east region's x = 0 slice.
                                // The x and z tests are independent, so a corner cell can push
                                // into both an x and a z neighbour.
                                if (x == Settings.RegionSizeXZ - 1)
                                {
                                    if (in_RegionToLight._E != null)
                                    {
                                        if (DaylightPropagationArray[x, y, z])
                                        {
                                            // In the east region x is 0, so the index keeps only
                                            // the z and y terms: z * RegionSizeY + y.
                                            int eastIndex = z * Settings.RegionSizeY + y;
                                            if (in_RegionToLight._E.LightingData[eastIndex] < ADJACENT_TO_DAYLIGHT)
                                            {
                                                in_RegionToLight._E.LightingData[eastIndex] = ADJACENT_TO_DAYLIGHT;
                                                // World position of the east region's cell; its
                                                // local x is 0.
                                                EnqueueBlock(new Point3D(in_RegionToLight._E.RegionPosition.X, y, z + in_RegionToLight._E.RegionPosition.Z));
                                            }
                                        }
                                    }
                                }
                                else
                                    if (x == 0)
                                    {
                                        if (in_RegionToLight._W != null)
                                        {
                                            if (DaylightPropagationArray[x, y, z])
                                            {
                                                // The west region's x = RegionSizeXZ - 1 slice, at
                                                // the same z and y.
                                                int westIndex = (Settings.RegionSizeXZ - 1) * Region.MultiSize + z * Settings.RegionSizeY + y;
                                                if (in_RegionToLight._W.LightingData[westIndex] < ADJACENT_TO_DAYLIGHT)
                                                {
                                                    in_RegionToLight._W.LightingData[westIndex] = ADJACENT_TO_DAYLIGHT;
                                                    EnqueueBlock(new Point3D(Settings.RegionSizeXZ - 1 + in_RegionToLight._W.RegionPosition.X, y, z + in_RegionToLight._W.RegionPosition.Z));
                                                }
                                            }
                                        }
                                    }
                                #endregion

                                #region am I in boarder? y region.
                                // The north edge (z = max) touches the north region's z = 0 cells.
                                if (z == Settings.RegionSizeXZ - 1)
                                {
                                    if (in_RegionToLight._N != null)
                                    {
                                        if (DaylightPropagationArray[x, y, z])
                                        {
                                            // In the north region z is 0, so only the x and y
                                            // terms remain.
                                            int northIndex = x * Region.MultiSize + y;
                                            if (in_RegionToLight._N.LightingData[northIndex] < ADJACENT_TO_DAYLIGHT)
                                            {
                                                in_RegionToLight._N.LightingData[northIndex] = ADJACENT_TO_DAYLIGHT;
                                                EnqueueBlock(new Point3D(x + in_RegionToLight._N.RegionPosition.X, y, in_RegionToLight._N.RegionPosition.Z));
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (z == 0)
                                    {
                                        if (in_RegionToLight._S != null)
                                        {
                                            if (DaylightPropagationArray[x, y, 0])
                                            {
                                                // The south region's z = RegionSizeXZ - 1 row, at
                                                // the same x and y.
                                                int southIndex = x * Region.MultiSize + (Settings.RegionSizeXZ - 1) * Settings.RegionSizeY + y;
                                                if (in_RegionToLight._S.LightingData[southIndex] < ADJACENT_TO_DAYLIGHT)
                                                {
                                                    in_RegionToLight._S.LightingData[southIndex] = ADJACENT_TO_DAYLIGHT;
                                                    EnqueueBlock(new Point3D(x + in_RegionToLight._S.RegionPosition.X, y, Settings.RegionSizeXZ - 1 + in_RegionToLight._S.RegionPosition.Z));
                                                }
                                            }
                                        }
                                    }
                                }
                                #endregion
                            }
                        }

                    }
                }
            }
            #endregion
        }
        #endregion
        #region Gather Methods
        /// <summary>
        /// Walks outward through the west, north and south neighbours and adds each region to the
        /// queue after the neighbours it followed. A neighbour is followed when some non-zero
        /// border cell here is brighter than the touching non-solid cell there. A neighbour already
        /// queued or already at the count limit is not followed, which ends the recursion. Example:
        /// here x = 0, z 3, y 10 holds 234 and the west region's x = max cell there holds 170, so
        /// the west region is visited and queued first.
        /// </summary>
        private void GetRegionIamLighting(Region in_Region, Queue<Region> in_QueueToAddTo)
        {
            // The count is raised before the check, so a region's first entry passes (1) and a
            // second entry before a reset throws (2).
            in_Region.LightingFunctionCount++;
            if (in_Region.LightingFunctionCount > GetRegionIAmLightingRecursionSafetyLimit)
            {
                throw new ArgumentOutOfRangeException("Regions are trying to rebuild there lighting many times causing performance and rendering issues...");
            }

            #region W
            if (in_Region._W != null)
            {
                if (!in_QueueToAddTo.Contains(in_Region._W))
                {
                    bool westFound = false;
                    // i is y and j is z. westFound ends the outer loop once one brighter cell is
                    // seen, and break ends the inner loop.
                    for (int i = 0; i < Settings.RegionSizeY && !westFound; i++)
                    {
                        for (int j = 0; j < Settings.RegionSizeXZ; j++)
                        {
                            // This region's x = 0 cell at z = j, y = i.
                            byte current = in_Region.LightingData[j * Settings.RegionSizeY + i];
                            // Cells with zero light are skipped; after DumpCollectedRegions every
                            // cell of a region is 0.
                            if (current != 0)
                            {
                                if (!in_Region._W.IsBlockSolidAtLocalPosition(Settings.RegionSizeXZ - 1, i, j))
                                {
                                    // The west region's touching cell is at x = RegionSizeXZ - 1,
                                    // at the same z and y.
                                    byte nextLight = in_Region._W.LightingData[(Settings.RegionSizeXZ - 1) * Region.MultiSize + j * Settings.RegionSizeY + i];
                                    if (current > nextLight)
                                    {
                                        // Recursion goes only into a neighbour not yet entered;
                                        // the brighter cell ends the scan either way.
                                        if (in_Region._W.LightingFunctionCount < GetRegionIAmLightingRecursionSafetyLimit)
                                            GetRegionIamLighting(in_Region._W, in_QueueToAddTo);
                                        westFound = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region N
            if (in_Region._N != null)
            {
                if (!in_QueueToAddTo.Contains(in_Region._N))
                {
                    bool northFound = false;
                    for (int i = 0; i < Settings.RegionSizeY && !northFound; i++)
                    {
                        for (int j = 0; j < Settings.RegionSizeXZ; j++)
                        {
                            // This region's north edge: x = j, z = RegionSizeXZ - 1, y = i.
                            byte current = in_Region.LightingData[j * Region.MultiSize + (Settings.RegionSizeXZ - 1) * Settings.RegionSizeY + i];
                            if (current != 0)
                            {
                                if (!in_Region._N.IsBlockSolidAtLocalPosition(j, i, 0))
                                {
                                    // The north region's z = 0 cell, at the same x and y.
                                    byte nextLight = in_Region._N.LightingData[j * Region.MultiSize + i];
                                    if (current > nextLight)
                                    {
                                        if (in_Region._N.LightingFunctionCount < GetRegionIAmLightingRecursionSafetyLimit)
                                            GetRegionIamLighting(in_Region._N, in_QueueToAddTo);
                                        northFound = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region S
            if (in_Region._S != null)
            {
                if (!in_QueueToAddTo.Contains(in_Region._S))
                {
                    bool southFound = false;
                    for (int i = 0; i < Settings.RegionSizeY && !southFound; i++)
                    {
                        for (int j = 0; j < Settings.RegionSizeXZ; j++)
                        {
                            // This region's south edge: x = j, z = 0, y = i.
                            byte current = in_Region.LightingData[j * Region.MultiSize + i];
                            if (current != 0)
                            {
                                if (!in_Region._S.IsBlockSolidAtLocalPosition(j, i, Settings.RegionSizeXZ - 1))
                                {
                                    // The south region's z = RegionSizeXZ - 1 cell, at the same x
                                    // and y.
                                    byte nextLight = in_Region._S.LightingData[j * Region.MultiSize + (Settings.RegionSizeXZ - 1) * Settings.RegionSizeY + i];
                                    if (current > nextLight)
                                    {
                                        if (in_Region._S.LightingFunctionCount < GetRegionIAmLightingRecursionSafetyLimit)
                                            GetRegionIamLighting(in_Region._S, in_QueueToAddTo);
                                        southFound = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            // Enqueued after its followed neighbours, so the queue holds regions in the order
            // their recursion finished.
            in_QueueToAddTo.Enqueue(in_Region);
        }
        /// <summary>
        /// Returns true if any cell pair has non-zero light on this region's x = MyBorderPosition
        /// slice, a non-solid cell on the touching slice of in_RegionToCheck, and more light here
        /// than there. A null neighbour, or one already in the queue, gives false, which keeps
        /// GatherRegionsToDump from queueing it twice. Every cell is scanned even after a match.
        /// </summary>
        private static bool AmILightingWestAndEast(Region in_Region, Region in_RegionToCheck, int MyBorderPosition, Queue<Region> in_QueueToAddTo)
        {
            #region Work out my Area.
            bool answer = false;
            int MyArea = MyBorderPosition;
            int TheirArea = 0;
            // Only 0 and RegionSizeXZ - 1 are passed. The east edge (max) faces the neighbour's x
            // = 0, and the west edge (0) faces its x = max.
            if (MyBorderPosition == 0)
            {
                TheirArea = Settings.RegionSizeXZ - 1;
            }
            #endregion
            if (in_RegionToCheck != null)
            {
                if (!in_QueueToAddTo.Contains(in_RegionToCheck))
                {
                    for (int z = 0; z < Settings.RegionSizeXZ; z++)
                    {
                        // Start of this region's (MyArea, z) column.
                        int msValue = MyArea * Region.MultiSize + z * Settings.RegionSizeY;
                        for (int y = 0; y < Settings.RegionSizeY; y++)
                        {
                            byte current = in_Region.LightingData[msValue + y];
                            if (current != 0)
                            {
                                if (!in_RegionToCheck.IsBlockSolidAtLocalPosition(TheirArea, y, z))
                                {
                                    // The neighbour's light is read through LightAt(x, y, z)
                                    // rather than its flat array.
                                    byte nextLight = in_RegionToCheck.LightAt(TheirArea, y, z);
                                    if (current > nextLight)
                                    {
                                        answer = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return answer;
        }
        /// <summary>
        /// Same test as AmILightingWestAndEast, but on z slices. This region's z = MyBorderPosition
        /// row is compared with the neighbour's z = 0 when it is the north edge, or z = max when it
        /// is the south edge.
        /// </summary>
        private static bool AmILightingNorthAndSouth(Region in_Region, Region in_RegionToCheck, int MyBorderPosition, Queue<Region> in_QueueToAddTo)
        {
            #region Work out my Area.
            bool answer = false;
            int MyArea = MyBorderPosition;
            int TheirArea = 0;
            if (MyBorderPosition == 0)
            {
                TheirArea = Settings.RegionSizeXZ - 1;
            }
            #endregion
            if (in_RegionToCheck != null)
            {
                if (!in_QueueToAddTo.Contains(in_RegionToCheck))
                {
                    for (int x = 0; x < Settings.RegionSizeXZ; x++)
                    {
                        // The x term plus this region's z = MyArea row; y is added below.
                        int msValue = x * Region.MultiSize + MyArea * Settings.RegionSizeY;
                        for (int y = 0; y < Settings.RegionSizeY; y++)
                        {
                            byte current = in_Region.LightingData[msValue + y];
                            if (current != 0)
                            {
                                if (!in_RegionToCheck.IsBlockSolidAtLocalPosition(x, y, TheirArea))
                                {
                                    byte nextLight = in_RegionToCheck.LightAt(x, y, TheirArea);
                                    if (current > nextLight)
                                    {
                                        answer = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return answer;
        }
        #endregion

        #region Dumping Methods
        /// <summary>
        /// First step of a relight. It queues the starting region once, then each of its four side
        /// neighbours that its border light outshines, as decided by the two AmILighting checks.
        /// Each check sees the queue as it stands, so a neighbour already queued is not added
        /// again. Diagonal neighbours are not added here.
        /// </summary>
        public void GatherRegionsToDump(Region in_StartingRegion)
        {
            if (!RegionsToDump.Contains(in_StartingRegion))
            {
                RegionsToDump.Enqueue(in_StartingRegion);
            }

            #region east
            // Example: the start region's x = max cell at z 3, y 10 holds 234 and the east
            // region's x = 0 cell there is non-solid with 170, so the east region is queued.
            bool EDump = AmILightingWestAndEast(in_StartingRegion, in_StartingRegion._E, Settings.RegionSizeXZ - 1, RegionsToDump);
            if (EDump)
            {
                RegionsToDump.Enqueue(in_StartingRegion._E);
            }
            #endregion
            #region west
            bool WDump = AmILightingWestAndEast(in_StartingRegion, in_StartingRegion._W, 0, RegionsToDump);
            if (WDump)
            {
                RegionsToDump.Enqueue(in_StartingRegion._W);
            }
            #endregion
            #region north
            bool NDump = AmILightingNorthAndSouth(in_StartingRegion, in_StartingRegion._N, Settings.RegionSizeXZ - 1, RegionsToDump);
            if (NDump)
            {
                RegionsToDump.Enqueue(in_StartingRegion._N);
            }
            #endregion
            #region south
            bool SDump = AmILightingNorthAndSouth(in_StartingRegion, in_StartingRegion._S, 0, RegionsToDump);
            if (SDump)
            {
                RegionsToDump.Enqueue(in_StartingRegion._S);
            }
            #endregion
        }
        /// <summary>
        /// Moves every queued region to RegionsToLight and wipes it. It resets
        /// LightingFunctionCount so GetRegionIamLighting may enter the region again, flags both
        /// vertex sets dirty and sets every light byte to 0. A region still present after being
        /// dequeued was queued twice, and that throws.
        /// </summary>
        public void DumpCollectedRegions()
        {
            while (RegionsToDump.Count > 0)
            {
                Region r = RegionsToDump.Dequeue();

                r.LightingFunctionCount = 0;

                // Checked after the dequeue, so this finds a second copy of r still waiting.
                if (RegionsToDump.Contains(r))
                {
                    throw new Exception("Region added to dump queue twice.");
                }

                RegionsToLight.Enqueue(r);

                // Both meshes must be rebuilt because the light they were built from is zeroed
                // below.
                r.SolidVertsDirty = true;
                r.TranslucentVertsDirty = true;
                int len = r.LightingData.Length;
                for (int i = 0; i < len; i++)
                {
                    r.LightingData[i] = 0;
                }
                
            }
        }
        #endregion
        #region Gather Lighting logic - Pipeline Stages
        /// <summary>
        /// Second stage after DumpCollectedRegions. It downlights every queued region and seeds its
        /// torches and lanterns. Then, once the whole batch is downlit, it pulls edge light from
        /// east and west neighbours into each region and hands it to the world builder with stage
        /// Building. The positions queued in BlocksToProcess are not spread here; they remain in
        /// the queue when this returns.
        /// </summary>
        public void GatherAllLighting()
        {
            // Drops positions left from earlier work, so only this call's seeds remain.
            BlocksToProcess.Clear();

            while (RegionsToLight.Count > 0)
            {
                Region r = RegionsToLight.Dequeue();

                // true, so sunlit border cells also push into neighbour regions.
                GeneratePropagationDownlighting(r, true);

                #region Add any light souces...
                for (int i = 0; i < r.RegionObjects.Count; i++)
                {
                    if (r.RegionObjects[i].TypeOfBlock == BlockType.Torch || r.RegionObjects[i].TypeOfBlock == BlockType.Lantern)
                    {
                        // World position, truncated from the object's position.
                        Point3D p = new Point3D((int)r.RegionObjects[i].Position.X, (int)r.RegionObjects[i].Position.Y, (int)r.RegionObjects[i].Position.Z);
                        EnqueueBlock(p);

                        // Torch and lantern cells both get TORCHLIGHT here. Local x and z are the
                        // remainders by RegionSizeXZ.
                        r.LightingData[(p.x % Settings.RegionSizeXZ) * Region.MultiSize + (p.z % Settings.RegionSizeXZ) * Settings.RegionSizeY + p.y] = TORCHLIGHT;
                    }
                }
                #endregion

                // A region cannot be gathered twice in one batch; a duplicate throws.
                if (RegionsToGather.Contains(r))
                {
                    throw new Exception("Region added to gather queue twice.");
                }

                RegionsToGather.Enqueue(r);
            }

            while (RegionsToGather.Count > 0)
            {
                Region r = RegionsToGather.Dequeue();

                GatherRegionEdgeLighting(r);

                // The stage is set before AddRegionToBuild, which takes the region by ref.
                r.AsyncProcessStage = ProcessStage.Building;
                World.GET.AddRegionToBuild(ref r);
            }

        }
        #endregion

        #region Block Place Stuff

        /// <summary>
        /// Looks up the six neighbours of the dug cell. Each one brighter than MinimumLightStep
        /// passes its light minus 20 to the cell directly below it, which is then queued in
        /// BlocksToProcess. The loop handles only the six seeded positions, since nothing in it
        /// adds to DigLightsToProcess. Afterwards the region is re-meshed, bordering neighbours are
        /// marked dirty and every dirty neighbour is re-meshed. Example: a neighbour at 234 over a
        /// non-solid cell at 100 sets that cell to 214.
        /// </summary>
        public void PropagateDigLighting(Region in_Region, Point3D in_DigLocation)
        {
            #region Phase A
            in_Region.LightingFunctionCount = 0; // we reset this so we can light again...
            // Clears positions left from an earlier dig.
            DigLightsToProcess.Clear();

            // The upper neighbour is seeded only below the top layer. The cell below it is the dug
            // cell itself, which is how light from above reaches the opened space.
            if (in_DigLocation.y < Settings.RegionSizeY - 1)
            {
                DigLightsToProcess.Enqueue(in_DigLocation + new Point3D(0, 1, 0));
            }

            if (in_DigLocation.y > 0)
            {
                DigLightsToProcess.Enqueue(in_DigLocation + new Point3D(0, -1, 0));
            }

            // Horizontal neighbours are always seeded; one that falls in no loaded region is
            // skipped in the loop.
            DigLightsToProcess.Enqueue(in_DigLocation + new Point3D(1, 0, 0));
            DigLightsToProcess.Enqueue(in_DigLocation + new Point3D(-1, 0, 0));

            DigLightsToProcess.Enqueue(in_DigLocation + new Point3D(0, 0, 1));
            DigLightsToProcess.Enqueue(in_DigLocation + new Point3D(0, 0, -1));

            while (DigLightsToProcess.Count > 0)
            {
                Point3D pos = DigLightsToProcess.Dequeue();

                RegionPoint regionPos = new RegionPoint(pos.x, pos.z);
                // Dividing and then multiplying by RegionSizeXZ turns the position into its
                // region's key in RegionsInMemory.
                regionPos /= Settings.RegionSizeXZ;
                regionPos *= Settings.RegionSizeXZ;

                Region r = World.GET.RegionsInMemory[regionPos.X, regionPos.Z];

                if (r != null)
                {
                    Point3D localPos = new Point3D(pos.x % Settings.RegionSizeXZ, pos.y, pos.z % Settings.RegionSizeXZ);

                    int index = localPos.x * Region.MultiSize + localPos.z * Settings.RegionSizeY + localPos.y;
                    // Cells at or below MinimumLightStep give nothing, which also keeps the byte
                    // subtraction below from wrapping.
                    if (r.LightingData[index] <= MinimumLightStep)
                        continue;
                    byte lightValue = (byte)(r.LightingData[index] - MinimumLightStep);

                    LightingCheckBlockDown(localPos.x, localPos.y, localPos.z, r, index, lightValue);
                }
            }
            #endregion

            #region Phase B
            // The dug region is re-meshed whatever its dirty flags, as long as it is rendering.
            RebuildRegionGraphicsImmediate(in_Region);
            #endregion

            // Marks the side and corner neighbours the dug cell borders. RebuildDirtyNeighbours
            // then re-meshes each of the eight neighbours that is dirty, including ones dirtied by
            // other work.
            GetDirtyBorderRegions(in_Region, in_DigLocation);

            RebuildDirtyNeighbours(in_Region);
        }

        /// <summary>
        /// Re-meshes each of the eight neighbours that exists and has SolidVertsDirty set;
        /// TranslucentVertsDirty is not consulted.
        /// </summary>
        private static void RebuildDirtyNeighbours(Region in_Region)
        {
            if (in_Region._N != null)
            {
                if (in_Region._N.SolidVertsDirty)
                {
                    RebuildRegionGraphicsImmediate(in_Region._N);
                }
            }
            if (in_Region._S != null)
            {
                if (in_Region._S.SolidVertsDirty)
                {
                    RebuildRegionGraphicsImmediate(in_Region._S);
                }
            }
            if (in_Region._E != null)
            {
                if (in_Region._E.SolidVertsDirty)
                {
                    RebuildRegionGraphicsImmediate(in_Region._E);
                }
            }
            if (in_Region._W != null)
            {
                if (in_Region._W.SolidVertsDirty)
                {
                    RebuildRegionGraphicsImmediate(in_Region._W);
                }
            }

            if (in_Region._NE != null)
            {
                if (in_Region._NE.SolidVertsDirty)
                {
                    RebuildRegionGraphicsImmediate(in_Region._NE);
                }
            }

            if (in_Region._NW != null)
            {
                if (in_Region._NW.SolidVertsDirty)
                {
                    RebuildRegionGraphicsImmediate(in_Region._NW);
                }
            }

            if (in_Region._SE != null)
            {
                if (in_Region._SE.SolidVertsDirty)
                {
                    RebuildRegionGraphicsImmediate(in_Region._SE);
                }
            }

            if (in_Region._SW != null)
            {
                if (in_Region._SW.SolidVertsDirty)
                {
                    RebuildRegionGraphicsImmediate(in_Region._SW);
                }
            }
        }

        /// <summary>
        /// Marks the neighbours that share a face or corner with the dug cell as needing new solid
        /// vertices. borderWestCount and borderNorthCount copy the local x and z but swap 0 and
        /// RegionSizeXZ - 1. A value that differs from the original therefore means the cell is on
        /// that edge, and the swapped value tells which edge. Example with a width of 16: local
        /// (15, y, 0) gives 0 and 15, so E, SE and S are marked.
        /// </summary>
        private static void GetDirtyBorderRegions(Region in_Region, Point3D in_DigLocation)
        {
            Point3D gatheredVal = new Point3D(in_DigLocation.x % Settings.RegionSizeXZ, in_DigLocation.y, in_DigLocation.z % Settings.RegionSizeXZ);
            int deltaX = gatheredVal.x;
            int deltaZ = gatheredVal.z;
            int borderWestCount = deltaX;
            int borderNorthCount = deltaZ;

            if (deltaX == 0)
            {
                borderWestCount = Settings.RegionSizeXZ - 1;
            }
            else
            {
                if (deltaX == Settings.RegionSizeXZ - 1)
                {
                    borderWestCount = 0;
                }
            }

            if (deltaZ == 0)
            {
                borderNorthCount = Settings.RegionSizeXZ - 1;
            }
            else
            {
                if (deltaZ == Settings.RegionSizeXZ - 1)
                {
                    borderNorthCount = 0;
                }
            }

            // The cell is on an x edge. A swapped value of 0 means local x was RegionSizeXZ - 1
            // (east); RegionSizeXZ - 1 means it was 0 (west).
            if (borderWestCount != deltaX)
            {

                if (borderWestCount == 0)
                {// Dig was on the east boarder

                    if (borderNorthCount != deltaZ)
                    {
                        if (borderNorthCount == 0)
                        {// north and east
                            // Null-conditional assignment: nothing is set when that neighbour is
                            // not loaded.
                            in_Region._NE?.SolidVertsDirty = true;
                        }
                    }

                    if (borderNorthCount != deltaZ)
                    {
                        if (borderNorthCount == Settings.RegionSizeXZ - 1)
                        {
                            in_Region._SE?.SolidVertsDirty = true;
                        }
                    }

                    in_Region._E?.SolidVertsDirty = true;

                }
                else
                {
                    if (borderWestCount == Settings.RegionSizeXZ - 1)
                    {// Dig was on the west boarder
                        if (borderNorthCount != deltaZ)
                        {
                            if (borderNorthCount == 0)
                            {// north
                                in_Region._NW?.SolidVertsDirty = true;
                            }
                        }

                        if (borderNorthCount != deltaZ)
                        {
                            if (borderNorthCount == Settings.RegionSizeXZ - 1)
                            {// south
                                in_Region._SW?.SolidVertsDirty = true;
                            }
                        }

                        in_Region._W?.SolidVertsDirty = true;
                    }
                }
            }

            // The z edge, tested independently of x. A swapped value of 0 means local z was
            // RegionSizeXZ - 1 (north); RegionSizeXZ - 1 means it was 0 (south).
            if (borderNorthCount != deltaZ)
            {
                if (borderNorthCount == 0)
                {
                    in_Region._N?.SolidVertsDirty = true;
                }

                if (borderNorthCount == Settings.RegionSizeXZ - 1)
                {
                    in_Region._S?.SolidVertsDirty = true;
                }
            }
        }

        /// <summary>
        /// Re-meshes a region on the calling thread, but only while its buffer group reports that
        /// it is rendering. The region is taken out of Sunburn, its vertex buffers are rebuilt and
        /// its bounds recalculated before AddToSunburn, so it goes back in with the new bounds.
        /// </summary>
        private static void RebuildRegionGraphicsImmediate(Region in_Region)
        {
            if (in_Region.BufferGroup.GetIsRendering == false)
            {
                return;
            }

            in_Region.RemoveFromSunburn();

            in_Region.BuildGraphicsVertexBuffers(true);

            in_Region.RecalculateBounds();
            in_Region.AddToSunburn();
        }
        #endregion
        #region other
        /// <summary>
        /// Pulls light across the x seams. Each non-solid cell on this region's x = RegionSizeXZ -
        /// 1 slice takes the east region's touching x = 0 value minus 20, when that cell is also
        /// non-solid and the result is brighter. Likewise x = 0 takes from the west region's x =
        /// max slice. Raised cells are queued in BlocksToProcess. North and south seams are not
        /// read here.
        /// </summary>
        private void GatherRegionEdgeLighting(Region in_Region)
        {
            #region east
            if (in_Region._E != null)
            {
                // In this block the "my" names refer to the east region and "their" names to
                // in_Region: myEast is the east region's x = 0, and theirWest is this region's x =
                // RegionSizeXZ - 1.
                int myEast = 0;
                int theirWest = Settings.RegionSizeXZ - 1;
                for (int z = 0; z < Settings.RegionSizeXZ; z++)
                {
                    int myIndex = myEast * Region.MultiSize + z * Settings.RegionSizeY;
                    int theirIndex = theirWest * Region.MultiSize + z * Settings.RegionSizeY;
                    for (int y = 0; y < Settings.RegionSizeY; y++)
                    {
                        int localIndex = myIndex + y;
                        int actualIndex = theirIndex + y;

                        byte current = in_Region._E.LightingData[localIndex];
                        BlockType myBlockType = in_Region._E.BlockData[localIndex];
                        BlockType theirBlockType = in_Region.BlockData[actualIndex];
                        if ((theirBlockType & BlockType.SolidPhysical) != BlockType.SolidPhysical)
                        {
                            if ((myBlockType & BlockType.SolidPhysical) != BlockType.SolidPhysical)
                            {
                                // The subtraction is int arithmetic, so a neighbour value below 20
                                // gives a negative number that never passes the test, and no byte
                                // wraps. Example: 234 there over 100 here writes 214.
                                if (current - MinimumLightStep > in_Region.LightingData[actualIndex])
                                {
                                    in_Region.LightingData[actualIndex] = (byte)(current - MinimumLightStep);
                                    EnqueueBlock(new Point3D(theirWest + in_Region.RegionPosition.X, y, z + in_Region.RegionPosition.Z));
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region west
            if (in_Region._W != null)
            {
                // Mirror of the east block: the west region's x = RegionSizeXZ - 1 slice feeds
                // this region's x = 0.
                int myWest = Settings.RegionSizeXZ - 1;
                int theirEast = 0;
                for (int z = 0; z < Settings.RegionSizeXZ; z++)
                {
                    int myIndex = myWest * Region.MultiSize + z * Settings.RegionSizeY;
                    int theirIndex = theirEast * Region.MultiSize + z * Settings.RegionSizeY;
                    for (int y = 0; y < Settings.RegionSizeY; y++)
                    {
                        int localIndex = myIndex + y;
                        int actualIndex = theirIndex + y;

                        byte current = in_Region._W.LightingData[localIndex];
                        BlockType myBlockType = in_Region._W.BlockData[localIndex];
                        BlockType theirBlockType = in_Region.BlockData[actualIndex];
                        if ((theirBlockType & BlockType.SolidPhysical) != BlockType.SolidPhysical)
                        {
                            if ((myBlockType & BlockType.SolidPhysical) != BlockType.SolidPhysical)
                            {
                                if (current - MinimumLightStep > in_Region.LightingData[actualIndex])
                                {
                                    in_Region.LightingData[actualIndex] = (byte)(current - MinimumLightStep);
                                    EnqueueBlock(new Point3D(theirEast + in_Region.RegionPosition.X, y, z + in_Region.RegionPosition.Z));
                                }
                            }
                        }
                    }
                }
            }
            #endregion
        }
        /// <summary>
        /// Appends with no bounds or duplicate test. A position queued twice is handled twice, and
        /// PropagateCollectedLightSources reads the cell's current light each time.
        /// </summary>
        public void EnqueueBlock(Point3D in_GlobalPosition)
        {
            BlocksToProcess.Enqueue(in_GlobalPosition);
        }
        /// <summary>
        /// Queues the region holding this block to be re-lit and re-meshed on the placement thread.
        /// </summary>
        public void AddRegionToAsyncProcessViaBlockPosition(Point3D in_GlobalPosition)
        {
            // Integer division and then multiplication by RegionSizeXZ give the region's origin x
            // and z, which key RegionsInMemory.
            Region r = World.GET.RegionsInMemory[(in_GlobalPosition.x / Settings.RegionSizeXZ) * Settings.RegionSizeXZ,
                (in_GlobalPosition.z / Settings.RegionSizeXZ) * Settings.RegionSizeXZ];

            if (r != null)
            {
                World.GET.AsyncRebuildRegion(r);

                // a light source's light reaches into the neighbours too
                foreach (Region n in new Region[] { r._N, r._S, r._E, r._W, r._NE, r._NW, r._SE, r._SW })
                {
                    // Only neighbours whose stage is Ready are requeued.
                    if (n != null && n.AsyncProcessStage == ProcessStage.Ready)
                        World.GET.AsyncRebuildRegion(n);
                }
                // Both are done after every rebuild request has been queued.
                World.GET.IsMicroPipeAsleep = false;
                World.GET.PlacementSignaler.Set();
            }
        }

        /// <summary>
        /// After a region's downlighting: lights the cells around each torch and lantern in it and in its neighbours.
        /// </summary>
        public void GatherRegionLightSources(Region in_Region)
        {
            // Clears leftover positions, so the flood below starts only from this call's light
            // sources.
            BlocksToProcess.Clear();

            // The region itself and its eight neighbours, since a source in a neighbour can light
            // cells here.
            foreach (Region n in new Region[] { in_Region, in_Region._N, in_Region._S, in_Region._E, in_Region._W, in_Region._NE, in_Region._NW, in_Region._SE, in_Region._SW })
            {
                if (n == null)
                    continue;

                for (int i = 0; i < n.RegionObjects.Count; i++)
                {
                    Craft_World.Source.Gameplay.WorldObjectBase o = n.RegionObjects[i];
                    if (o.TypeOfBlock == BlockType.Torch || o.TypeOfBlock == BlockType.Lantern)
                    {
                        Point3D p = new Point3D(o.Position);
                        int index = (p.x % Settings.RegionSizeXZ) * Region.MultiSize + (p.z % Settings.RegionSizeXZ) * Settings.RegionSizeY + p.y;
                        // Torches seed 250 and lanterns 240.
                        byte light = o.TypeOfBlock == BlockType.Torch ? TORCHLIGHT : LANTERNLIGHT;

                        // The cell is only raised, so a source standing in daylight keeps 254; it
                        // is queued either way.
                        if (n.LightingData[index] < light)
                            n.LightingData[index] = light;
                        EnqueueBlock(p);
                    }
                }
            }

            // Spreads every seed across region borders, as far as loaded regions reach.
            PropagateCollectedLightSources();
        }
        /// <summary>
        /// Floods light outward: each queued position passes its light minus MinimumLightStep to
        /// its six neighbours through LightingCheckBlock, which queues any neighbour it brightened.
        /// The flood ends because a cell is queued only when its light strictly rises, and a cell
        /// at or below 20 passes nothing on. Example: a torch at 250 gives 230 one cell away and 10
        /// twelve cells away, where the spread stops.
        /// </summary>
        public void PropagateCollectedLightSources()
        {
            while (BlocksToProcess.Count > 0)
            {
                Point3D pos = BlocksToProcess.Dequeue();

                RegionPoint regionPos = new RegionPoint(pos.x, pos.z);
                regionPos /= Settings.RegionSizeXZ;
                regionPos *= Settings.RegionSizeXZ;

                Region r = World.GET.RegionsInMemory[regionPos.X, regionPos.Z];

                if(r != null)
                {

                    Point3D localPos = new Point3D(pos.x % Settings.RegionSizeXZ, pos.y, pos.z % Settings.RegionSizeXZ);

                    int index = localPos.x * Region.MultiSize + localPos.z * Settings.RegionSizeY + localPos.y;
                    // Cells at or below 20 pass nothing on, which also keeps the byte subtraction
                    // from wrapping.
                    if (r.LightingData[index] <= MinimumLightStep)
                        continue;
                    byte lightValue = (byte)(r.LightingData[index] - MinimumLightStep);

                    // Each neighbour is checked by world position, so LightingCheckBlock finds the
                    // owning region for cells across a border and rejects y outside the world.
                    LightingCheckBlock(pos + new Point3D(0, -1, 0), lightValue);
                    LightingCheckBlock(pos + new Point3D(0, 1, 0), lightValue);
                    LightingCheckBlock(pos + new Point3D(1, 0, 0), lightValue);
                    LightingCheckBlock(pos + new Point3D(-1, 0, 0), lightValue);
                    LightingCheckBlock(pos + new Point3D(0, 0, 1), lightValue);
                    LightingCheckBlock(pos + new Point3D(0, 0, -1), lightValue);
                }
            }
        }

        /// <summary>
        /// Gives a cell (world position) this light when it is brighter than its own and the cell is not solid, and queues it to spread on.
        /// </summary>
        private void LightingCheckBlock(Point3D in_GlobalPosition, byte in_NextLightStep)
        {
            // y is both the world and the local height, so a y outside this range has no cell.
            if (in_GlobalPosition.y < 0 || in_GlobalPosition.y >= Settings.RegionSizeY)
                return;

            // Example with a width of 16: x = 37 gives 37 / 16 = 2, times 16 = origin 32, and the
            // local x below is 37 % 16 = 5.
            Region r = World.GET.RegionsInMemory[(in_GlobalPosition.x / Settings.RegionSizeXZ) * Settings.RegionSizeXZ,
                (in_GlobalPosition.z / Settings.RegionSizeXZ) * Settings.RegionSizeXZ];
            if (r == null)
                return;

            int local = (in_GlobalPosition.x % Settings.RegionSizeXZ) * Region.MultiSize + (in_GlobalPosition.z % Settings.RegionSizeXZ) * Settings.RegionSizeY + in_GlobalPosition.y;
            // Solid cells neither take nor pass light.
            if ((r.BlockData[local] & BlockType.SolidPhysical) == BlockType.SolidPhysical)
                return;

            // Only a strictly brighter value is written, so equal values are not requeued and the
            // flood ends.
            if (in_NextLightStep > r.LightingData[local])
            {
                r.LightingData[local] = in_NextLightStep;
                EnqueueBlock(in_GlobalPosition);
                // Marks the solid mesh of the region owning the changed cell for rebuild.
                r.SolidVertsDirty = true;
            }
        }

        /// <summary>
        /// Same step as LightingCheckBlock, for the cell at x - 1, but working from a local index.
        /// At Relx = 0 it steps into _W, which must then be non-null: it moves the index by
        /// Settings.GetXArrayMovementSizeTime15 and queues the world position of _W's x =
        /// RegionSizeXZ - 1 cell. Otherwise it moves back by Settings.GetXArrayMovementSize inside
        /// this region. Both branches flag in_CurrentRegion's solid vertices when light rises.
        /// </summary>
        private void LightingCheckBlockWest(int Relx, int Rely, int Relz, Region in_CurrentRegion, int LocalBlockPosition, byte in_NextLightStep)
        {
            int newX = Relx - 1;
            if (newX < 0)
            {
                newX = Settings.RegionSizeXZ - 1;
                int local = LocalBlockPosition + Settings.GetXArrayMovementSizeTime15;

                byte blockLightValue = in_CurrentRegion._W.LightingData[local];
                BlockType bt = in_CurrentRegion._W.BlockData[local];
                if ((bt & BlockType.SolidPhysical) == BlockType.SolidPhysical)
                {
                    return;
                }

                if (in_NextLightStep > blockLightValue)
                {
                    in_CurrentRegion._W.LightingData[local] = in_NextLightStep;
                    EnqueueBlock(new Point3D(newX + in_CurrentRegion._W.RegionPosition.X, Rely, Relz + in_CurrentRegion._W.RegionPosition.Z));
                    in_CurrentRegion.SolidVertsDirty = true;
                }
            }
            else
            {
                int local = LocalBlockPosition - Settings.GetXArrayMovementSize;

                byte blockLightValue = in_CurrentRegion.LightingData[local];
                BlockType bt = in_CurrentRegion.BlockData[local];
                if ((bt & BlockType.SolidPhysical) == BlockType.SolidPhysical)
                {
                    return;
                }

                if (in_NextLightStep > blockLightValue)
                {
                    in_CurrentRegion.LightingData[local] = in_NextLightStep;
                    EnqueueBlock(new Point3D(newX + in_CurrentRegion.RegionPosition.X, Rely, Relz + in_CurrentRegion.RegionPosition.Z));
                    in_CurrentRegion.SolidVertsDirty = true;
                }
            }
        }
        /// <summary>
        /// Passes light one cell down inside the same region; y is innermost, so the cell below is
        /// the previous index. At y = 0 there is nothing below and it returns. Otherwise a
        /// non-solid, darker cell is raised, queued by world position, and the region is flagged
        /// for a new solid mesh.
        /// </summary>
        private void LightingCheckBlockDown(int Relx, int Rely, int Relz, Region in_CurrentRegion, int LocalBlockPosition, byte in_NextLightStep)
        {
            int newY = Rely - 1;
            if (newY < 0)
            {
                return;
            }

            int local = LocalBlockPosition - 1;

            byte blockLightValue = in_CurrentRegion.LightingData[local];
            BlockType bt = in_CurrentRegion.BlockData[local];
            if ((bt & BlockType.SolidPhysical) == BlockType.SolidPhysical)
            {
                return;
            }

            if (in_NextLightStep > blockLightValue)
            {
                in_CurrentRegion.LightingData[local] = in_NextLightStep;
                EnqueueBlock(new Point3D(Relx + in_CurrentRegion.RegionPosition.X, newY, Relz + in_CurrentRegion.RegionPosition.Z));
                in_CurrentRegion.SolidVertsDirty = true;
            }
        }
        #endregion
    }
}

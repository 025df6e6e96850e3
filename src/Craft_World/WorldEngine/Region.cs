/*
 * Holds one column-shaped slice of a voxel world: a flat block-type array and a matching light
 * array, both indexed as x * MultiSize + z * Settings.RegionSizeY + y, plus its world objects and
 * links to the eight surrounding regions. Block data comes in through the run-length loader or the
 * map generator. It is then changed through AddBlock, RemoveBlock and setBlock.
 * BuildGraphicsVertexBuffers walks every column and emits lit, ambient-occluded quads into solid
 * or translucent vertex and index lists, and GetAndSwapBuffers copies those lists into buffers
 * from RegionBufferManager. Neighbour links from ResetNeighbours should be in place before
 * meshing, because BlockAt, LightAt and the face builders read across region edges and use fixed
 * values where a neighbour is absent.
 */
namespace Craft_World.WorldEngine
{
    #region Using Statements
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using Craft_World.Inventory;
    using Craft_World.Network;
    using Craft_World.RegionManagement;
    using Craft_World.Source.Block_Stuff.Map_Gen_Stuff;
    using Craft_World.Source.Gameplay;
    using Craft_World.Vertex;
    using NORTALOR.MATH;
    using NORTALOR.PHYSICS;
    using NORTALOR.RENDERING_3D;
    using NortaLor.Source.Types;
    using LanraVan;
    using Microsoft.Xna.Framework;

    #endregion

    /// <summary>
    /// Represents a single 'slice' of the world, containing block information and perfoming lighting calculations.
    /// </summary>
    public class Region : IEquatable<Region>, IComparable<Region>
    {
        #region Statics

        private const float AOAmount = -0.1f;
        private static OptimizationsEnabled CurrentOptimizations;
        private const string UnformattedRegionName = "UNFORMATTED_REGION";
        /// <summary>
        /// Stride between consecutive x slices in BlockData and LightingData; every index in this
        /// class is x * MultiSize + z * Settings.RegionSizeY + y. It starts at -99 and nothing here
        /// assigns it, so it must hold the real stride before any region is loaded, meshed or
        /// edited.
        /// </summary>
        public static int MultiSize = -99;
        public static int FlattenOffset = -99;

        /// <summary>
        /// Scratch buffer shared by every SaveRegion call: element 0 briefly holds the version
        /// byte, then each column's (type, run length) pairs are packed here and written in one
        /// call.
        /// </summary>
        private static readonly byte[] DataToSave = new byte[256];
        /// <summary>
        /// One-byte scratch so a column's pair count can go through the array overload of
        /// BinaryWriter.Write.
        /// </summary>
        private static readonly byte[] ArrayHack = new byte[1];
        /// <summary>
        /// Replaced by the array returned from each ReadBytes call in LoadRegionDirectly, so its
        /// starting size matters only until the first load.
        /// </summary>
        private static byte[] ByteArray = new byte[Settings.RegionSizeY * 2];
        public const string WorldSaveDirectory = "World";
        /// <summary>
        /// MAX holds the largest valid local coordinate on each axis, one less than SIZE on every
        /// axis; outOfBounds tests against SIZE, not Settings.
        /// </summary>
        public static Point3D SIZE = new Point3D(16, 128, 16);
        public static Point3D MAX = new Point3D(15, 127, 15);

        /// <summary>
        /// This byte represents the current World Save format.
        /// </summary>
        private const byte SaveFileVersion = 2;

        //---------------------START  REGION LOADING/SAVING STUFF--------------------------

        /// <summary>
        /// This bypasses the entire logic pipeline. It simply populates the given Region
        /// object with the information read from the stream.
        /// </summary>
        public static void LoadRegionDirectly(BinaryReader br, Region in_RegionToLoad)
        {
            // The loader only fills an instance that already exists and never allocates one, so a
            // null target is rejected before anything is read.
            if (in_RegionToLoad == null)
            {
                throw new Exception("No region to ovewrite, be sure to overwrite with one you wish to edit " +
                                    "before calling this function.");
            }
            // The version byte is read first but only consulted at the end; block runs and objects
            // are parsed the same way for every version.
            byte saveVersion = br.ReadByte();

            //need this, or there will be Wiggidy and SamuraiJack Ocean.
            for (int i = 0, a = 256 * Settings.RegionSizeY; i < a; i++)
            {
                // Every cell is set to None first because the file's runs only cover as much of a
                // column as was written; cells the runs do not reach keep None rather than data
                // left from the region's earlier use.
                in_RegionToLoad.BlockData[i] = BlockType.None;
            }

            // Columns are read in the same x-then-z order SaveRegion writes them; each begins with
            // a byte giving its number of (type, length) pairs.
            for (int x = 0; x < Settings.RegionSizeXZ; x++)
            {
                for (int z = 0; z < Settings.RegionSizeXZ; z++)
                {
                    byte runCount = br.ReadByte();
                    // Each pair is two bytes, a block type and a length, so a count of 3 means 6
                    // more bytes for this column.
                    int runBytes = runCount * 2;
                    // yStartVal carries across the pairs of one column: each run starts where the
                    // previous one ended, the first at y = 0.
                    int yStartVal = 0;

                    ByteArray = br.ReadBytes(runBytes);
                    //this is calced up here for out of context speed boost.
                    int xb = x * MultiSize + z * Settings.RegionSizeY;

                    // Example: pairs [A,3][B,125] fill y 0 to 2 with type A, then y 3 to 127 with
                    // type B, leaving yStartVal at 128.
                    for (int i = 0; i < runBytes; i += 2)
                    {
                        BlockType b = (BlockType)ByteArray[i];
                        int y_stop_val = ByteArray[i + 1];

                        // yE is fixed when the run starts, so exactly y_stop_val cells are written
                        // and yStartVal ends at the next free height.
                        for (int yE = y_stop_val + yStartVal; yStartVal < yE; yStartVal++)
                        {
                            in_RegionToLoad.BlockData[xb + yStartVal] = b;
                        }
                    }
                }
            }

            // After the columns comes a 32-bit object count, then for each object a 64-bit id and
            // a 32-bit type code.
            int containedObjects = br.ReadInt32();
            for (int i = 0; i < containedObjects; i++)
            {
                long id = br.ReadInt64();

                // The type code is narrowed to a byte before becoming an ItemType, so only its low
                // eight bits decide the class.
                ItemType itemType = (ItemType)(byte)br.ReadInt32();
                // The class is found by name: item type Foo becomes
                // Craft_World.Source.Gameplay.WO_Foo, built with its parameterless constructor. If
                // no such class exists Type.GetType returns null and CreateInstance throws, ending
                // the load after the block data has already been written.
                string className = "WO_" + itemType;
                Type t = Type.GetType("Craft_World.Source.Gameplay." + className);
                WorldObjectBase worldObject = (WorldObjectBase)Activator.CreateInstance(t);
                // The new object restores its own state from the saved id before it is attached to
                // this region.
                worldObject.LoadFromFile(id);
                in_RegionToLoad.RegionObjects.Add(worldObject);
            }


            // A version-1 file counts as one unsaved edit, so such a region reports a nonzero
            // CurrentUnsavedEditCount right after loading.
            if (saveVersion == 1)
            {
                in_RegionToLoad.CurrentUnsavedEditCount++;
            }
        }

        /// <summary>
        /// Loads the Contained WorldObjectBase
        /// </summary>
        public void LoadRegionObjects()
        {
            // Calls the parameterless LoadFromFile on each object already in RegionObjects, unlike
            // LoadRegionDirectly, which passes the saved id; the list itself is not changed.
            int L = RegionObjects.Count;
            for (int i = 0; i < L; i++)
            {
                RegionObjects[i].LoadFromFile();
            }
        }

        #endregion

        #region UVMappings

        /// <summary>
        /// Fills the static UVMappings table once; later calls, including the one in every
        /// constructor, stop at the null check. Keys are texture * 6 + face, faces ordered X+, X−,
        /// Y+, Y−, Z+, Z−, which is the offset the face builders add. Textures 0 to 254 are
        /// covered, so keys run 0 to 1529 and a texture of 255 or more has no entry.
        /// </summary>
        private void BuildUVMappings()
        {
            if (UVMappings != null)
            {
                return;
            }
            UVMappings = new Dictionary<int, Vector2[]>();
            for (int texture = 0; texture < 255; texture++)
            {
                UVMappings.Add(texture * 6, GetUVMapping(texture, BlockFaceDirection.XIncreasing));
                UVMappings.Add(texture * 6 + 1, GetUVMapping(texture, BlockFaceDirection.XDecreasing));
                UVMappings.Add(texture * 6 + 2, GetUVMapping(texture, BlockFaceDirection.YIncreasing));
                UVMappings.Add(texture * 6 + 3, GetUVMapping(texture, BlockFaceDirection.YDecreasing));
                UVMappings.Add(texture * 6 + 4, GetUVMapping(texture, BlockFaceDirection.ZIncreasing));
                UVMappings.Add(texture * 6 + 5, GetUVMapping(texture, BlockFaceDirection.ZDecreasing));
            }
        }

        ///<summary>
        ///Vertex Data
        /// +---+
        /// | 0 |
        /// +---+---+
        /// | 2 | 1 |
        /// +---+---+
        /// Triangle Winding
        /// +---+
        /// | 0 |
        /// +---+---+
        /// | 1 | 2 |
        /// +---+---+
        /// </summary>
        private static Vector2[] GetUVMapping(int texture, BlockFaceDirection faceDir)
        {
            int blockIndex = texture;
            // The textures sit on a 16 × 16 grid of tiles each 1/16 wide: the row is texture / 16
            // and the column texture % 16, so texture 17 is row 1, column 1.
            int textype = (blockIndex / 16);
            int numInRow = blockIndex % 16;
            float sizeOfUvCoord = 0.0625f; //which is 1 / (16 blocks)
            // errorShrink is negative, so subtracting it moves bottom and left inward by 0.00001
            // while adding it shrinks the size by the same amount; the far edges stay on the tile
            // boundary. For texture 17, left = bottom = 0.06251 and the tile spans 0.06251 to
            // 0.125.
            float errorShrink = -0.00001f;

            float bottom = (textype * sizeOfUvCoord) - errorShrink;
            float left = (numInRow * sizeOfUvCoord) - errorShrink;
            sizeOfUvCoord += errorShrink;

            // Six entries are filled per face, but the builders read only entries 0, 1, 2 and 5 as
            // the quad's corners; entries 3 and 4 always repeat one of 0, 1 or 2.
            Vector2[] toReturn = new Vector2[6];

            // The faces differ only in which tile corner each entry holds, which sets how the
            // texture is turned on that face.
            switch (faceDir)
            {
                case BlockFaceDirection.XIncreasing:
                    toReturn[0] = new Vector2(left, bottom);
                    toReturn[1] = new Vector2(left + sizeOfUvCoord, bottom);
                    toReturn[2] = new Vector2(left, bottom + sizeOfUvCoord);
                    toReturn[3] = new Vector2(left, bottom + sizeOfUvCoord);
                    toReturn[4] = new Vector2(left + sizeOfUvCoord, bottom);
                    toReturn[5] = new Vector2(left + sizeOfUvCoord, bottom + sizeOfUvCoord);
                    break;
                case BlockFaceDirection.XDecreasing:
                    toReturn[0] = new Vector2(left, bottom);
                    toReturn[1] = new Vector2(left + sizeOfUvCoord, bottom);
                    toReturn[2] = new Vector2(left + sizeOfUvCoord, bottom + sizeOfUvCoord);
                    toReturn[3] = new Vector2(left, bottom);
                    toReturn[4] = new Vector2(left + sizeOfUvCoord, bottom + sizeOfUvCoord);
                    toReturn[5] = new Vector2(left, bottom + sizeOfUvCoord);
                    break;
                case BlockFaceDirection.YIncreasing:
                    toReturn[0] = new Vector2(left, bottom + sizeOfUvCoord);
                    toReturn[1] = new Vector2(left, bottom);
                    toReturn[2] = new Vector2(left + sizeOfUvCoord, bottom);
                    toReturn[3] = new Vector2(left, bottom + sizeOfUvCoord);
                    toReturn[4] = new Vector2(left + sizeOfUvCoord, bottom);
                    toReturn[5] = new Vector2(left + sizeOfUvCoord, bottom + sizeOfUvCoord);
                    break;
                case BlockFaceDirection.YDecreasing:
                    toReturn[0] = new Vector2(left, bottom);
                    toReturn[1] = new Vector2(left + sizeOfUvCoord, bottom);
                    toReturn[2] = new Vector2(left, bottom + sizeOfUvCoord);
                    toReturn[3] = new Vector2(left, bottom + sizeOfUvCoord);
                    toReturn[4] = new Vector2(left + sizeOfUvCoord, bottom);
                    toReturn[5] = new Vector2(left + sizeOfUvCoord, bottom + sizeOfUvCoord);
                    break;
                case BlockFaceDirection.ZIncreasing:
                    toReturn[0] = new Vector2(left, bottom);
                    toReturn[1] = new Vector2(left + sizeOfUvCoord, bottom);
                    toReturn[2] = new Vector2(left + sizeOfUvCoord, bottom + sizeOfUvCoord);
                    toReturn[3] = new Vector2(left, bottom);
                    toReturn[4] = new Vector2(left + sizeOfUvCoord, bottom + sizeOfUvCoord);
                    toReturn[5] = new Vector2(left, bottom + sizeOfUvCoord);
                    break;
                case BlockFaceDirection.ZDecreasing:
                    toReturn[0] = new Vector2(left, bottom);
                    toReturn[1] = new Vector2(left + sizeOfUvCoord, bottom);
                    toReturn[2] = new Vector2(left, bottom + sizeOfUvCoord);
                    toReturn[3] = new Vector2(left, bottom + sizeOfUvCoord);
                    toReturn[4] = new Vector2(left + sizeOfUvCoord, bottom);
                    toReturn[5] = new Vector2(left + sizeOfUvCoord, bottom + sizeOfUvCoord);
                    break;
            }
            return toReturn;
        }

        #endregion

        #region Construction Stuff

        /// <summary>
        /// Brightness used for a side face whose neighbouring region is absent; after the face's
        /// −20 adjustment it clamps to 0, so such faces are drawn fully dark.
        /// </summary>
        private byte ERRORLIGHTING
        {
            get { return 0; }
        }

        private static void SetupConstructionSettings()
        {
        }

        #endregion

        #region Graphics

        #region VertexBufferingStuff

        /// <summary>
        /// Builds all of this Region's drawable data.
        /// </summary>
        /// <param name="GetNewBuffersNow">
        /// If true, GetAndSwapBuffers is called right away to upload the newly built vertex data.
        /// </param>
        public void BuildGraphicsVertexBuffers(bool GetNewBuffersNow)
        {
            // Counters and lists are cleared first because the builders append to the lists and
            // take each quad's index base from the counters; without this a rebuild would stack
            // new geometry on top of the old.
            CurrentBlockVertexCounter = 0;
            CurrentBlockIndiceCounter = 0;

            CurrentBlockVertexCounterTRANSLUCENT = 0;
            CurrentBlockIndiceCounterTRANSLUCENT = 0;

            RawVertices.Clear();
            RawIndices.Clear();

            RawVerticesTRANSLUCENT.Clear();
            RawIndicesTRANSLUCENT.Clear();

            // Only Standard produces geometry; NoAO throws, and any other mode leaves the lists
            // empty and both counts at zero.
            switch (CurrentRenderMode)
            {
                case RenderMode.Standard:
                    GenerateVerts();
                    break;
                case RenderMode.NoAO:
                    throw new Exception("Not Implemented");
            }

            // Keeps the vertex totals of this build; both fields stay at -1 until the first build.
            RecentVertCount = CurrentBlockVertexCounter;

            RecentVertCountTRANSLUCENT = CurrentBlockVertexCounterTRANSLUCENT;

            // Passing false leaves the data in the Raw lists so the upload can be done by a later
            // GetAndSwapBuffers call.
            if (GetNewBuffersNow)
            {
                GetAndSwapBuffers();
            }
        }

        /// <summary>
        /// Gets buffers large enough for the built vertices and uploads the vertex data into them.
        /// </summary>
        public void GetAndSwapBuffers()
        {
            #region SOLID

            // A new group is fetched only when there is none or its VerticeCount is below the new
            // count; a large enough group from an earlier build is reused. With zero solid
            // vertices nothing is fetched.
            if (CurrentBlockVertexCounter > 0)
            {
                if (BufferGroup.CurrentlyEditableBuffer == null ||
                    BufferGroup.CurrentlyEditableBuffer.VerticeCount < CurrentBlockVertexCounter)
                {
                    BufferGroup.CurrentlyEditableBuffer =
                        RegionBufferManager.GET.GetEmptyBufferGroup(CurrentBlockVertexCounter);
                }
            }

            #endregion
            #region TRANSLUCENT

            if (CurrentBlockVertexCounterTRANSLUCENT > 0)
            {
                if (MyBufferGroupTRANSLUCENT == null ||
                    MyBufferGroupTRANSLUCENT.VerticeCount < CurrentBlockVertexCounterTRANSLUCENT)
                {
                    MyBufferGroupTRANSLUCENT =
                        RegionBufferManager.GET.GetEmptyBufferGroup(CurrentBlockVertexCounterTRANSLUCENT);
                }
            }

            #endregion

            #region TRANSLUCENT

            // Uploads come after both buffers are secured. The translucent group is non-null here
            // because the block above fetched one whenever the translucent count is positive.
            // TranslucentVertsDirty is cleared only on a real upload, so a build with no
            // translucent geometry leaves the flag as it was.
            if (CurrentBlockVertexCounterTRANSLUCENT > 0 && RawVerticesTRANSLUCENT.Count > 0)
            {
                MyBufferGroupTRANSLUCENT.SetData(
                    CurrentBlockVertexCounterTRANSLUCENT,
                    CurrentBlockIndiceCounterTRANSLUCENT,
                    RawVerticesTRANSLUCENT,
                    RawIndicesTRANSLUCENT);
                TranslucentVertsDirty = false;
            }

            #endregion

            // The solid upload goes through the wrapper rather than the fetched group directly;
            // SolidVertsDirty is cleared only when vertices were actually uploaded.
            if (CurrentBlockVertexCounter > 0 && RawVertices.Count > 0)
            {
                BufferGroup.SetVertexBufferData(CurrentBlockVertexCounter, CurrentBlockIndiceCounter, RawVertices, RawIndices);
                SolidVertsDirty = false;
            }
        }

        #endregion

        #region Vert-Making

        /// <summary>
        /// Visits every column x, z and, within it, heights from yLow up to but not including
        /// yHigh, sending each drawable block to the solid or translucent lists.
        /// </summary>
        private void GenerateVerts()
        {
            for (int x = 0; x < Settings.RegionSizeXZ; x++)
            {
                for (int z = 0; z < Settings.RegionSizeXZ; z++)
                {
                    // xb is where this column starts in BlockData; adding y gives the cell.
                    int xb = x * MultiSize + z * Settings.RegionSizeY;

                    byte yHigh, yLow;
                    // The bounds come from region-wide fields, so every column gets the same
                    // height range.
                    CalculateHeightOptimizations(out yHigh, out yLow);

                    for (int y = yLow; y < yHigh; y++)
                    {
                        int index = xb + y;

                        BlockType blockType = BlockData[index];

                        // None and every type from Item upward produce no geometry.
                        if (blockType >= BlockType.Item || blockType == BlockType.None)
                        {
                            //we're OOB, do nothing
                        }
                        else
                        {
                            //we're in bounds! dont do nothing!
                            Point3D anchorPosition = new Point3D(x, y, z);
                            HasBuiltPoints = false;
                            // ResurrectionStone gets no block geometry in this pass.
                            if (blockType == BlockType.ResurrectionStone)
                            {
                                //this is a special block
                            }
                            else
                            {
                                // The corner vectors and localX/Y/Z must be set before either
                                // builder runs, because both read these fields instead of taking a
                                // position.
                                SetPointsForBlockBuild(anchorPosition);
                                // Water goes to the translucent lists; types from Grass1 to
                                // Mushroom are drawn as two crossing quads with their X+ texture;
                                // everything else is a cube with culled faces in the solid lists.
                                if (blockType == BlockType.Water)
                                {
                                    BuildBlockVertices(ref RawVerticesTRANSLUCENT, ref RawIndicesTRANSLUCENT, BufferType.Translucent, blockType, anchorPosition);
                                }
                                else if (blockType >= BlockType.Grass1 && blockType <= BlockType.Mushroom)
                                {
                                    BuildFaceVertices(ref RawVertices, ref RawIndices, anchorPosition.ToVector3(), BlockHelper.GetTexture(blockType, BlockFaceDirection.XIncreasing));
                                }
                                else
                                {
                                    BuildBlockVertices(ref RawVertices, ref RawIndices, BufferType.Solid, blockType, anchorPosition);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores the block's local position and its eight corners in fields shared with the
        /// builders. Width and depth use BlockSize (1.0001) and height BlockSizeVertical (1.0), so
        /// neighbouring cubes overlap by 0.0001 on X and Z. Example: block (3,10,5) spans x 3 to
        /// 4.0001, y 10 to 11, z 5 to 6.0001. The sbyte casts hold values up to 127.
        /// </summary>
        private void SetPointsForBlockBuild(Point3D RelativePosition)
        {
            localX = (sbyte)RelativePosition.x;
            localY = (sbyte)RelativePosition.y;
            localZ = (sbyte)RelativePosition.z;

            spfbPlusX = localX + BlockSize;
            spfbPlusY = localY + BlockSizeVertical;
            spfbPlusZ = localZ + BlockSize;

            _1pXpYpZ = new Vector3(spfbPlusX, spfbPlusY, spfbPlusZ);
            _2pXpYnZ = new Vector3(spfbPlusX, spfbPlusY, localZ);
            _3pXnYpZ = new Vector3(spfbPlusX, localY, spfbPlusZ);
            _4pXnYnZ = new Vector3(spfbPlusX, localY, localZ);

            _5nXpYnZ = new Vector3(localX, spfbPlusY, localZ);
            _6nXpYpZ = new Vector3(localX, spfbPlusY, spfbPlusZ);
            _7nXnYnZ = new Vector3(localX, localY, localZ);
            _8nXnYpZ = new Vector3(localX, localY, spfbPlusZ);
        }

        /// <summary>
        /// yLow takes LowestAirBlock only when it is positive, so the default -9999 gives 0. yHigh
        /// starts at Settings.RegionSizeY − 1 and drops to HighestSolidBlock only when the
        /// HighestBlock flag is set in CurrentOptimizations and HighestSolidBlock is lower; the
        /// default 9999 never lowers it.
        /// </summary>
        private void CalculateHeightOptimizations(out byte yHigh, out byte yLow)
        {
            yLow = 0;
            yHigh = (byte)(Settings.RegionSizeY - 1);
            if (LowestAirBlock > 0)
            {
                yLow = (byte)LowestAirBlock;
            }
            if ((CurrentOptimizations & OptimizationsEnabled.HighestBlock) == OptimizationsEnabled.HighestBlock)
            {
                if (HighestSolidBlock < Settings.RegionSizeY - 1)
                {
                    yHigh = (byte)HighestSolidBlock;
                }
            }
        }

        /// <summary>
        /// For each Position in RelativePosition along with all 6 of that position's faces,
        /// builds the correct Vertex and UV info.
        /// </summary>
        private void BuildBlockVertices(ref List<VertexPositionColorTexture> vertexArray,
            ref List<ushort> in_IndexArray,
            BufferType bufferType, BlockType blockType, Point3D in_RelativePosition)
        {
            // T, M and B are the layers at y+1, y and y−1; N, S, E and W are z+1, z−1, x+1 and
            // x−1. So T_NE is (x+1, y+1, z+1), and T_C and B_C are directly above and below.
            BlockType T_NW;
            BlockType T_N;
            BlockType T_NE;
            BlockType T_W;
            BlockType T_C;
            BlockType T_E;
            BlockType T_SW;
            BlockType T_S;
            BlockType T_SE;

            BlockType M_NW;
            BlockType M_N;
            BlockType M_NE;
            BlockType M_W;
            BlockType M_E;
            BlockType M_SW;
            BlockType M_S;
            BlockType M_SE;

            BlockType B_NW;
            BlockType B_N;
            BlockType B_NE;
            BlockType B_W;
            BlockType B_C;
            BlockType B_E;
            BlockType B_SW;
            BlockType B_S;
            BlockType B_SE;

            // The out arguments are matched by name, not position, since GetSurroundingBlocks
            // declares them in another order; all are BlockType, so a swapped argument would still
            // compile.
            GetSurroundingBlocks(out M_S, out B_NW, out M_SE, out M_SW, out M_W, out M_E, out B_N, out B_S, out B_SW, out B_SE, out B_W, out B_NE,
                out B_E, out B_C, out M_NE, out T_N, out T_NW, out T_NE, out T_SE, out T_S, out M_N, out M_NW, out T_C, out T_W,
                out T_SW, out T_E);

            float AOLight1;
            float AOLight2;
            float AOLight3;
            float AOLight4;
            // Each corner's shade starts at 1 and loses 0.26 for every light-solid cell touching
            // it: an edge cell darkens the two corners along its side, a diagonal cell only its
            // own corner. A corner with both edges and the diagonal solid ends at 1 − 3 × 0.26 =
            // 0.22.
            float aoNums = 0.26f;

            // A face is built only when the cell across it is not light-solid and holds a
            // different type, so faces between two water blocks are skipped. Top face: AOLight1 is
            // the −X/+Z corner, 2 is +X/+Z, 3 is −X/−Z and 4 is +X/−Z.
            if (!BlockHelper.IsLightSolidBlock(T_C) && blockType != T_C)
            {
                AOLight1 = 1f;
                AOLight2 = 1f;
                AOLight3 = 1f;
                AOLight4 = 1f;
                if (BlockHelper.IsLightSolidBlock(T_NW))
                {
                    AOLight1 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(T_N))
                {
                    AOLight1 -= aoNums;
                    AOLight2 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(T_NE))
                {
                    AOLight2 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(T_W))
                {
                    AOLight1 -= aoNums;
                    AOLight3 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(T_E))
                {
                    AOLight2 -= aoNums;
                    AOLight4 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(T_SW))
                {
                    AOLight3 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(T_S))
                {
                    AOLight3 -= aoNums;
                    AOLight4 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(T_SE))
                {
                    AOLight4 -= aoNums;
                }
                // The shades are passed in aoTL, aoTR, aoBL, aoBR order, and BuildFaceVertices
                // gives each to the vertex at the corner whose neighbours produced it.
                BuildFaceVertices(bufferType, ref vertexArray, ref in_IndexArray, BlockFaceDirection.YIncreasing, BlockHelper.GetTexture(blockType, BlockFaceDirection.YIncreasing), AOLight1, AOLight2, AOLight3, AOLight4);
            }

            // Bottom face, seen from below: AOLight1 is +X/+Z, 2 is −X/+Z, 3 is +X/−Z and 4 is
            // −X/−Z.
            if (!BlockHelper.IsLightSolidBlock(B_C) && blockType != B_C)
            {
                AOLight1 = 1f;
                AOLight2 = 1f;
                AOLight3 = 1f;
                AOLight4 = 1f;
                if (BlockHelper.IsLightSolidBlock(B_NW))
                {
                    AOLight2 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(B_N))
                {
                    AOLight1 -= aoNums;
                    AOLight2 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(B_NE))
                {
                    AOLight1 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(B_W))
                {
                    AOLight2 -= aoNums;
                    AOLight4 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(B_E))
                {
                    AOLight1 -= aoNums;
                    AOLight3 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(B_SW))
                {
                    AOLight4 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(B_S))
                {
                    AOLight3 -= aoNums;
                    AOLight4 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(B_SE))
                {
                    AOLight3 -= aoNums;
                }
                BuildFaceVertices(bufferType, ref vertexArray, ref in_IndexArray, BlockFaceDirection.YDecreasing, BlockHelper.GetTexture(blockType, BlockFaceDirection.YDecreasing), AOLight1, AOLight2, AOLight3, AOLight4);
            }

            // X+ face, using the cells on the +X side: AOLight1 is the top −Z corner, 2 top +Z, 3
            // bottom −Z, 4 bottom +Z.
            if (!BlockHelper.IsLightSolidBlock(M_E) && blockType != M_E)
            {
                AOLight1 = 1f;
                AOLight2 = 1f;
                AOLight3 = 1f;
                AOLight4 = 1f;
                if (BlockHelper.IsLightSolidBlock(T_NE))
                {
                    AOLight2 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(T_E))
                {
                    AOLight1 -= aoNums;
                    AOLight2 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(T_SE))
                {
                    AOLight1 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(M_NE))
                {
                    AOLight2 -= aoNums;
                    AOLight4 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(M_SE))
                {
                    AOLight1 -= aoNums;
                    AOLight3 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(B_NE))
                {
                    AOLight4 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(B_E))
                {
                    AOLight3 -= aoNums;
                    AOLight4 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(B_SE))
                {
                    AOLight3 -= aoNums;
                }
                BuildFaceVertices(bufferType, ref vertexArray, ref in_IndexArray, BlockFaceDirection.XIncreasing, BlockHelper.GetTexture(blockType, BlockFaceDirection.XIncreasing), AOLight1, AOLight2, AOLight3, AOLight4);
            }

            // X− face: AOLight1 is top +Z, 2 top −Z, 3 bottom +Z, 4 bottom −Z.
            if (!BlockHelper.IsLightSolidBlock(M_W) && blockType != M_W)
            {
                AOLight1 = 1f;
                AOLight2 = 1f;
                AOLight3 = 1f;
                AOLight4 = 1f;
                if (BlockHelper.IsLightSolidBlock(T_NW))
                {
                    AOLight1 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(T_W))
                {
                    AOLight1 -= aoNums;
                    AOLight2 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(T_SW))
                {
                    AOLight2 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(M_NW))
                {
                    AOLight1 -= aoNums;
                    AOLight3 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(M_SW))
                {
                    AOLight2 -= aoNums;
                    AOLight4 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(B_NW))
                {
                    AOLight3 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(B_W))
                {
                    AOLight3 -= aoNums;
                    AOLight4 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(B_SW))
                {
                    AOLight4 -= aoNums;
                }
                BuildFaceVertices(bufferType, ref vertexArray, ref in_IndexArray, BlockFaceDirection.XDecreasing, BlockHelper.GetTexture(blockType, BlockFaceDirection.XDecreasing), AOLight1, AOLight2, AOLight3, AOLight4);
            }

            // Z+ face: AOLight1 is top +X, 2 top −X, 3 bottom +X, 4 bottom −X.
            if (!BlockHelper.IsLightSolidBlock(M_N) && blockType != M_N)
            {
                AOLight1 = 1f;
                AOLight2 = 1f;
                AOLight3 = 1f;
                AOLight4 = 1f;
                if (BlockHelper.IsLightSolidBlock(T_NW))
                {
                    AOLight2 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(T_N))
                {
                    AOLight1 -= aoNums;
                    AOLight2 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(T_NE))
                {
                    AOLight1 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(M_NW))
                {
                    AOLight2 -= aoNums;
                    AOLight4 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(M_NE))
                {
                    AOLight1 -= aoNums;
                    AOLight3 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(B_NW))
                {
                    AOLight4 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(B_N))
                {
                    AOLight3 -= aoNums;
                    AOLight4 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(B_NE))
                {
                    AOLight3 -= aoNums;
                }
                BuildFaceVertices(bufferType, ref vertexArray, ref in_IndexArray, BlockFaceDirection.ZIncreasing, BlockHelper.GetTexture(blockType, BlockFaceDirection.ZIncreasing), AOLight1, AOLight2, AOLight3, AOLight4);
            }

            // Z− face: AOLight1 is top −X, 2 top +X, 3 bottom −X, 4 bottom +X.
            if (!BlockHelper.IsLightSolidBlock(M_S) && blockType != M_S)
            {
                AOLight1 = 1f;
                AOLight2 = 1f;
                AOLight3 = 1f;
                AOLight4 = 1f;
                if (BlockHelper.IsLightSolidBlock(T_SW))
                {
                    AOLight1 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(T_S))
                {
                    AOLight1 -= aoNums;
                    AOLight2 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(T_SE))
                {
                    AOLight2 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(M_SW))
                {
                    AOLight1 -= aoNums;
                    AOLight3 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(M_SE))
                {
                    AOLight2 -= aoNums;
                    AOLight4 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(B_SW))
                {
                    AOLight3 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(B_S))
                {
                    AOLight3 -= aoNums;
                    AOLight4 -= aoNums;
                }
                if (BlockHelper.IsLightSolidBlock(B_SE))
                {
                    AOLight4 -= aoNums;
                }
                BuildFaceVertices(bufferType, ref vertexArray, ref in_IndexArray, BlockFaceDirection.ZDecreasing, BlockHelper.GetTexture(blockType, BlockFaceDirection.ZDecreasing), AOLight1, AOLight2, AOLight3, AOLight4);
            }
        }

        /// <summary>
        /// Reads the 26 cells around localX/Y/Z through BlockAt, which follows neighbour links
        /// across region edges, gives BedRock below the region and None above it, and None where a
        /// neighbour is absent.
        /// </summary>
        private void GetSurroundingBlocks(out BlockType M_S, out BlockType B_NW, out BlockType M_SE,
            out BlockType M_SW, out BlockType M_W, out BlockType M_E, out BlockType B_N, out BlockType B_S, out BlockType B_SW,
            out BlockType B_SE, out BlockType B_W, out BlockType B_NE, out BlockType B_E, out BlockType B_C, out BlockType M_NE,
            out BlockType T_N, out BlockType T_NW, out BlockType T_NE, out BlockType T_SE, out BlockType T_S, out BlockType M_N, out BlockType M_NW, 
            out BlockType T_C, out BlockType T_W, out BlockType T_SW, out BlockType T_E)
        {
            // The ±1 offsets are computed as int from the sbyte locals, so −1 at the low edge
            // reaches BlockAt as a real negative value.
            int yU = localY + 1;
            int zU = localZ + 1;
            int xU = localX + 1;
            int yD = localY - 1;
            int zD = localZ - 1;
            int xD = localX - 1;

            //TOP
            T_NW = BlockAt(xD, yU, zU);
            T_N = BlockAt(localX, yU, zU);
            T_NE = BlockAt(xU, yU, zU);
            T_W = BlockAt(xD, yU, localZ);
            T_C = BlockAt(localX, yU, localZ);
            T_E = BlockAt(xU, yU, localZ);
            T_SW = BlockAt(xD, yU, zD);
            T_S = BlockAt(localX, yU, zD);
            T_SE = BlockAt(xU, yU, zD);
            //MID
            M_NW = BlockAt(xD, localY, zU);
            M_N = BlockAt(localX, localY, zU);
            M_NE = BlockAt(xU, localY, zU);
            M_W = BlockAt(xD, localY, localZ);
            M_E = BlockAt(xU, localY, localZ);
            M_SW = BlockAt(xD, localY, zD);
            M_S = BlockAt(localX, localY, zD);
            M_SE = BlockAt(xU, localY, zD);
            //BOTTOM
            B_NW = BlockAt(xD, yD, zU);
            B_N = BlockAt(localX, yD, zU);
            B_NE = BlockAt(xU, yD, zU);
            B_W = BlockAt(xD, yD, localZ);
            B_C = BlockAt(localX, yD, localZ);
            B_E = BlockAt(xU, yD, localZ);
            B_SW = BlockAt(xD, yD, zD);
            B_S = BlockAt(localX, yD, zD);
            B_SE = BlockAt(xU, yD, zD);
        }

        /// <summary>
        /// Builds the vert/index data for each indevidual face of a Block,
        /// </summary>
        /// <remarks>Assumes the anchor position is correct BEFORE being called</remarks>
        private void BuildFaceVertices(ref List<VertexPositionColorTexture> vertexArray, ref List<ushort> in_IndexArray,
           Vector3 in_Pos, BlockTexture texture)
        {
            // Emits two vertical quads through the block centre: face 0 takes the X+ corners moved
            // 0.5 toward −X, a plane at x + 0.5001 spanning Z; face 1 takes the Z+ corners moved
            // 0.5 toward −Z, a plane at z + 0.5001 spanning X.
            for (int face = 0; face < 2; face++)
            {
                ushort vertexCount = 0;
                ushort indexCount = 0;

                // The index base comes from the solid counters, so the lists passed in need to be
                // the solid ones for the indices to line up.
                vertexCount = CurrentBlockVertexCounter;
                indexCount = CurrentBlockIndiceCounter;

                ushort BI = vertexCount;
                ushort BI1 = (ushort)(vertexCount + 1);
                ushort BI2 = (ushort)(vertexCount + 2);
                ushort BI3 = (ushort)(vertexCount + 3);

                // Both quads use the block's own light cell, with no face darkening or ambient
                // occlusion.
                BlockBright = LightingData[localX * MultiSize + localZ * Settings.RegionSizeY + localY];

                //now we have index 0, everything else is offset from there
                Vector3 Select1 = Vector3.Zero;
                Vector3 Select2 = Vector3.Zero;
                Vector3 Select3 = Vector3.Zero;
                Vector3 Select4 = Vector3.Zero;
                if (face == 0)
                {
                    Select1 += _1pXpYpZ + new Vector3(-0.5f, 0f, 0f);
                    Select2 += _2pXpYnZ + new Vector3(-0.5f, 0f, 0f);
                    Select3 += _3pXnYpZ + new Vector3(-0.5f, 0f, 0f);
                    Select4 += _4pXnYnZ + new Vector3(-0.5f, 0f, 0f);
                }
                else
                {
                    Select1 += _6nXpYpZ + new Vector3(0f, 0f, -0.5f);
                    Select2 += _1pXpYpZ + new Vector3(0f, 0f, -0.5f);
                    Select3 += _8nXnYpZ + new Vector3(0f, 0f, -0.5f);
                    Select4 += _3pXnYpZ + new Vector3(0f, 0f, -0.5f);
                }

                // Both quads take the X+ UV set (key texture * 6) whichever way they face.
                UVList = UVMappings[((int)texture * 6)];

                vertexArray.Add(new VertexPositionColorTexture(Select1, ref BlockBright, ref UVList[0]));
                vertexArray.Add(new VertexPositionColorTexture(Select2, ref BlockBright, ref UVList[1]));
                vertexArray.Add(new VertexPositionColorTexture(Select3, ref BlockBright, ref UVList[2]));
                vertexArray.Add(new VertexPositionColorTexture(Select4, ref BlockBright, ref UVList[5]));
                // Triangles are (0,1,2) and (2,1,3) from the base; with a base of 40 that is
                // 40,41,42,42,41,43, and the counters then move to 44 vertices and six more
                // indices.
                in_IndexArray.Add(BI);
                in_IndexArray.Add(BI1);
                in_IndexArray.Add(BI2);
                in_IndexArray.Add(BI2);
                in_IndexArray.Add(BI1);
                in_IndexArray.Add(BI3);

                vertexCount += 4;
                indexCount += 6;

                CurrentBlockVertexCounter = vertexCount;
                CurrentBlockIndiceCounter = indexCount;
            }
        }

        /// <summary>
        /// Builds the vert/index data for each indevidual face of a Block,
        /// </summary>
        /// <remarks>Assumes the anchor position is correct BEFORE being called</remarks>
        private void BuildFaceVertices(BufferType buffer, ref List<VertexPositionColorTexture> vertexArray, ref List<ushort> in_IndexArray,
            BlockFaceDirection faceDir, BlockTexture texture, float aoTL, float aoTR, float aoBL, float aoBR)
        {
            // Picks the counters for the target buffer, emits one quad for faceDir and writes the
            // advanced counters back to that same buffer's fields, so solid and translucent
            // geometry keep separate index bases.
            int index;
            ushort vertexCount = 0;
            ushort indexCount = 0;

            switch (buffer)
            {
                case BufferType.Solid:
                    vertexCount = CurrentBlockVertexCounter;
                    indexCount = CurrentBlockIndiceCounter;
                    break;
                case BufferType.Translucent:
                    vertexCount = CurrentBlockVertexCounterTRANSLUCENT;
                    indexCount = CurrentBlockIndiceCounterTRANSLUCENT;
                    break;
            }

            ushort BI = vertexCount;
            ushort BI1 = (ushort)(vertexCount + 1);
            ushort BI2 = (ushort)(vertexCount + 2);
            ushort BI3 = (ushort)(vertexCount + 3);

            // Each face samples light from the cell it faces: the adjacent cell in this region, or
            // at the border the matching edge cell of the neighbouring region.
            switch (faceDir)
            {
                case BlockFaceDirection.XIncreasing:
                    if (localX < Settings.RegionSizeXZ - 1)
                    {
                        BlockBright = LightingData[((localX + 1) * MultiSize) + (localZ * Settings.RegionSizeY) + localY];
                    }
                    else if (_E != null)
                    {
                        BlockBright = _E.LightingData[(localZ * Settings.RegionSizeY) + localY];
                    }
                    else
                    {
                        BlockBright = ERRORLIGHTING;
                    }
                    // Side faces lose 20 brightness, clamped at 0 as an int before the byte cast.
                    // Each corner is then base × shade, truncated: light 100 becomes 80, and a
                    // corner with one solid edge (0.74) gets 59.
                    BlockBright = (byte)Math.Max(0, BlockBright - 20);
                    byte quartLightBlockBrightTL = (byte)(BlockBright * aoTL);
                    byte quartLightBlockBrightTR = (byte)(BlockBright * aoTR);
                    byte quartLightBlockBrightBL = (byte)(BlockBright * aoBL);
                    byte quartLightBlockBrightBR = (byte)(BlockBright * aoBR);

                    index = 0;
                    // The UV offset matches faceDir's place in BuildUVMappings: X+ 0, X− 1, Y+ 2,
                    // Y− 3, Z+ 4, Z− 5.
                    UVList = UVMappings[((int)texture * 6 + index)];
                    // On this face the top +Z corner takes TR, top −Z TL, bottom +Z BR and bottom
                    // −Z BL, matching the shade order from BuildBlockVertices.
                    vertexArray.Add(new VertexPositionColorTexture(_1pXpYpZ, ref quartLightBlockBrightTR, ref UVList[0]));
                    vertexArray.Add(new VertexPositionColorTexture(_2pXpYnZ, ref quartLightBlockBrightTL, ref UVList[1]));
                    vertexArray.Add(new VertexPositionColorTexture(_3pXnYpZ, ref quartLightBlockBrightBR, ref UVList[2]));
                    vertexArray.Add(new VertexPositionColorTexture(_4pXnYnZ, ref quartLightBlockBrightBL, ref UVList[5]));
                    in_IndexArray.Add(BI);
                    in_IndexArray.Add(BI1);
                    in_IndexArray.Add(BI2);
                    in_IndexArray.Add(BI2);
                    in_IndexArray.Add(BI1);
                    in_IndexArray.Add(BI3);
                    break;
                case BlockFaceDirection.XDecreasing:
                    if (localX >= 1)
                    {
                        BlockBright = LightingData[((localX - 1) * MultiSize) + (localZ * Settings.RegionSizeY) + localY];
                    }
                    else if (_W != null)
                    {
                        // At the low X edge the west neighbour's last x slice at the same z and y
                        // is read.
                        BlockBright = _W.LightingData[((Settings.RegionSizeXZ - 1) * MultiSize) + (localZ * Settings.RegionSizeY) + localY];
                    }
                    else
                    {
                        BlockBright = ERRORLIGHTING;
                    }
                    BlockBright = (byte)Math.Max(0, BlockBright - 20);
                    byte quartLightBlockBrightTL1 = (byte)(BlockBright * aoTL);
                    byte quartLightBlockBrightTR1 = (byte)(BlockBright * aoTR);
                    byte quartLightBlockBrightBL1 = (byte)(BlockBright * aoBL);
                    byte quartLightBlockBrightBR1 = (byte)(BlockBright * aoBR);
                    index = 1;
                    UVList = UVMappings[((int)texture * 6 + index)];
                    vertexArray.Add(new VertexPositionColorTexture(_5nXpYnZ, ref quartLightBlockBrightTR1, ref UVList[0]));
                    vertexArray.Add(new VertexPositionColorTexture(_6nXpYpZ, ref quartLightBlockBrightTL1, ref UVList[1]));
                    vertexArray.Add(new VertexPositionColorTexture(_7nXnYnZ, ref quartLightBlockBrightBR1, ref UVList[5]));
                    vertexArray.Add(new VertexPositionColorTexture(_8nXnYpZ, ref quartLightBlockBrightBL1, ref UVList[2]));
                    in_IndexArray.Add(BI);
                    in_IndexArray.Add(BI1);
                    in_IndexArray.Add(BI2);
                    in_IndexArray.Add(BI2);
                    in_IndexArray.Add(BI1);
                    in_IndexArray.Add(BI3);
                    break;
                case BlockFaceDirection.YIncreasing:
                    // The top face reads the cell directly above and gets no darkening, so with
                    // equal light it is the brightest face.
                    BlockBright = LightingData[(localX * MultiSize) + (localZ * Settings.RegionSizeY) + localY + 1];
                    byte quartLightBlockBrightTL2 = (byte)(BlockBright * aoTL);
                    byte quartLightBlockBrightTR2 = (byte)(BlockBright * aoTR);
                    byte quartLightBlockBrightBL2 = (byte)(BlockBright * aoBL);
                    byte quartLightBlockBrightBR2 = (byte)(BlockBright * aoBR);

                    index = 2;
                    UVList = UVMappings[((int)texture * 6 + index)];
                    vertexArray.Add(new VertexPositionColorTexture(_6nXpYpZ, ref quartLightBlockBrightTL2, ref UVList[1]));
                    vertexArray.Add(new VertexPositionColorTexture(_5nXpYnZ, ref quartLightBlockBrightBL2, ref UVList[2]));
                    vertexArray.Add(new VertexPositionColorTexture(_1pXpYpZ, ref quartLightBlockBrightTR2, ref UVList[0]));
                    vertexArray.Add(new VertexPositionColorTexture(_2pXpYnZ, ref quartLightBlockBrightBR2, ref UVList[5]));
                    in_IndexArray.Add(BI);
                    in_IndexArray.Add(BI1);
                    in_IndexArray.Add(BI2);
                    in_IndexArray.Add(BI2);
                    in_IndexArray.Add(BI1);
                    in_IndexArray.Add(BI3);
                    break;
                case BlockFaceDirection.YDecreasing:
                    // Only at local (0,0,0) is this index negative; there a fixed 50 is used,
                    // which becomes 11 after the −39 below.
                    int belowIndex = (localX * MultiSize) + (localZ * Settings.RegionSizeY) + localY - 1;
                    if (belowIndex < 0)
                    {
                        BlockBright = 50;
                    }
                    else
                    {
                        BlockBright = LightingData[belowIndex];
                    }
                    // Bottom faces lose 39, more than the 20 taken from side faces.
                    BlockBright = (byte)Math.Max(0, BlockBright - 39);
                    byte quartLightBlockBrightTL3 = (byte)(BlockBright * aoTL);
                    byte quartLightBlockBrightTR3 = (byte)(BlockBright * aoTR);
                    byte quartLightBlockBrightBL3 = (byte)(BlockBright * aoBL);
                    byte quartLightBlockBrightBR3 = (byte)(BlockBright * aoBR);

                    index = 3;
                    UVList = UVMappings[((int)texture * 6 + index)];
                    vertexArray.Add(new VertexPositionColorTexture(_3pXnYpZ, ref quartLightBlockBrightTL3, ref UVList[0]));
                    vertexArray.Add(new VertexPositionColorTexture(_4pXnYnZ, ref quartLightBlockBrightBL3, ref UVList[1]));
                    vertexArray.Add(new VertexPositionColorTexture(_8nXnYpZ, ref quartLightBlockBrightTR3, ref UVList[2]));
                    vertexArray.Add(new VertexPositionColorTexture(_7nXnYnZ, ref quartLightBlockBrightBR3, ref UVList[5]));
                    in_IndexArray.Add(BI);
                    in_IndexArray.Add(BI1);
                    in_IndexArray.Add(BI2);
                    in_IndexArray.Add(BI2);
                    in_IndexArray.Add(BI1);
                    in_IndexArray.Add(BI3);
                    break;
                case BlockFaceDirection.ZIncreasing:
                    if (localZ < Settings.RegionSizeXZ - 1)
                    {
                        BlockBright = LightingData[(localX * MultiSize) + ((localZ + 1) * Settings.RegionSizeY) + localY];
                    }
                    else if (_N != null)
                    {
                        // At the high Z edge the north neighbour's z = 0 slice at the same x and y
                        // is read.
                        BlockBright = _N.LightingData[(localX * MultiSize) + (0 * Settings.RegionSizeY) + localY];
                    }
                    else
                    {
                        BlockBright = ERRORLIGHTING;
                    }
                    BlockBright = (byte)Math.Max(0, BlockBright - 20);
                    byte quartLightBlockBrightTL4 = (byte)(BlockBright * aoTL);
                    byte quartLightBlockBrightTR4 = (byte)(BlockBright * aoTR);
                    byte quartLightBlockBrightBL4 = (byte)(BlockBright * aoBL);
                    byte quartLightBlockBrightBR4 = (byte)(BlockBright * aoBR);

                    index = 4;
                    UVList = UVMappings[((int)texture * 6 + index)];
                    vertexArray.Add(new VertexPositionColorTexture(_6nXpYpZ, ref quartLightBlockBrightTR4, ref UVList[0]));
                    vertexArray.Add(new VertexPositionColorTexture(_1pXpYpZ, ref quartLightBlockBrightTL4, ref UVList[1]));
                    vertexArray.Add(new VertexPositionColorTexture(_8nXnYpZ, ref quartLightBlockBrightBR4, ref UVList[5]));
                    vertexArray.Add(new VertexPositionColorTexture(_3pXnYpZ, ref quartLightBlockBrightBL4, ref UVList[2]));
                    in_IndexArray.Add(BI);
                    in_IndexArray.Add(BI1);
                    in_IndexArray.Add(BI2);
                    in_IndexArray.Add(BI2);
                    in_IndexArray.Add(BI1);
                    in_IndexArray.Add(BI3);
                    break;
                case BlockFaceDirection.ZDecreasing:
                    if (localZ >= 1)
                    {
                        BlockBright = LightingData[(localX * MultiSize) + ((localZ - 1) * Settings.RegionSizeY) + localY];
                    }
                    else if (_S != null)
                    {
                        // At the low Z edge the south neighbour's last z slice at the same x and y
                        // is read.
                        BlockBright = _S.LightingData[(localX * MultiSize) + ((Settings.RegionSizeXZ - 1) * Settings.RegionSizeY) + localY];
                    }
                    else
                    {
                        BlockBright = ERRORLIGHTING;
                    }
                    BlockBright = (byte)Math.Max(0, BlockBright - 20);
                    byte quartLightBlockBrightTL5 = (byte)(BlockBright * aoTL);
                    byte quartLightBlockBrightTR5 = (byte)(BlockBright * aoTR);
                    byte quartLightBlockBrightBL5 = (byte)(BlockBright * aoBL);
                    byte quartLightBlockBrightBR5 = (byte)(BlockBright * aoBR);

                    index = 5;
                    UVList = UVMappings[((int)texture * 6 + index)];
                    vertexArray.Add(new VertexPositionColorTexture(_2pXpYnZ, ref quartLightBlockBrightTR5, ref UVList[0]));
                    vertexArray.Add(new VertexPositionColorTexture(_5nXpYnZ, ref quartLightBlockBrightTL5, ref UVList[1]));
                    vertexArray.Add(new VertexPositionColorTexture(_4pXnYnZ, ref quartLightBlockBrightBR5, ref UVList[2]));
                    vertexArray.Add(new VertexPositionColorTexture(_7nXnYnZ, ref quartLightBlockBrightBL5, ref UVList[5]));
                    in_IndexArray.Add(BI);
                    in_IndexArray.Add(BI1);
                    in_IndexArray.Add(BI2);
                    in_IndexArray.Add(BI2);
                    in_IndexArray.Add(BI1);
                    in_IndexArray.Add(BI3);
                    break;
            }
            // Every face adds four vertices and six indices to whichever counters were selected.
            vertexCount += 4;
            indexCount += 6;
            switch (buffer)
            {
                case BufferType.Solid:
                    CurrentBlockVertexCounter = vertexCount;
                    CurrentBlockIndiceCounter = indexCount;
                    break;
                case BufferType.Translucent:
                    CurrentBlockVertexCounterTRANSLUCENT = vertexCount;
                    CurrentBlockIndiceCounterTRANSLUCENT = indexCount;
                    break;
            }

        }

        /// <summary>
        /// Sets a block type at the location EXACTLY.
        /// </summary>
        public void AddBlock(int x, int y, int z, BlockType blockType)
        {
            // Types from ERROR upward are ignored: no cell changes, no edit is counted and no flag
            // is set.
            if (blockType >= BlockType.ERROR)
            {
                //we're out of bounds and need to blow it off, it might signify a wireblock switch
                return;
            }

            // Coordinates are not range-checked here, unlike RemoveBlock, so callers must pass
            // local values inside the region.
            int index = x * MultiSize + z * Settings.RegionSizeY + y;
            BlockData[index] = blockType; 

            // Each accepted call counts one unsaved edit. Water and Glass mark only the
            // translucent mesh dirty; every other type marks the solid mesh and physics dirty.
            CurrentUnsavedEditCount++;
            if (blockType == BlockType.Water || blockType == BlockType.Glass)
            {
                TranslucentVertsDirty = true;
            }
            else
            {
                SolidVertsDirty = true;
                PhysicsVertsDirty = true;
            }
        }

        /// <summary>
        /// Removes/sets to ID None at the posiiton relX, relY, and relZ (local to this Region)
        /// and returns whatever BlockType was removed.
        /// </summary>
        public BlockType RemoveBlock(int x, int y, int z)
        {
            // The edit is counted before the range checks, so an out-of-range call still raises
            // CurrentUnsavedEditCount while changing no cell and returning None.
            CurrentUnsavedEditCount++;

            if (y >= Settings.RegionSizeY || x >= Settings.RegionSizeXZ || z >= Settings.RegionSizeXZ)
            {
                //out of bounds
                return BlockType.None;
            }
            if (y < 0 || x < 0 || z < 0)
            {
                //out of bounds
                return BlockType.None;
            }
            int index = x * MultiSize + z * Settings.RegionSizeY + y;
            BlockType removedBlockType = BlockData[index];
            BlockData[index] = BlockType.None;
            // The flag follows the removed type: Water or Glass marks the translucent mesh,
            // anything else, None included, marks solid and physics.
            if (removedBlockType == BlockType.Water || removedBlockType == BlockType.Glass)
            {
                TranslucentVertsDirty = true;
            }
            else
            {
                SolidVertsDirty = true;
                PhysicsVertsDirty = true;
            }
            return removedBlockType;
        }

        #endregion

        #region Variables

        /// <summary>
        /// Corners of the block being meshed, written by SetPointsForBlockBuild and read by both
        /// face builders; after the ordinal, each name gives the p or n side on X, Y and Z.
        /// </summary>
        private Vector3 _1pXpYpZ;
        private Vector3 _2pXpYnZ;
        private Vector3 _3pXnYpZ;
        private Vector3 _4pXnYnZ;

        private Vector3 _5nXpYnZ;
        private Vector3 _6nXpYpZ;
        private Vector3 _7nXnYnZ;
        private Vector3 _8nXnYpZ;

        /// <summary>
        /// Local position of the block being meshed; the builders use it to index LightingData and
        /// GetSurroundingBlocks uses it as the centre.
        /// </summary>
        private sbyte localX;
        private sbyte localY;
        private sbyte localZ;

        /// <summary>
        /// Scratch brightness and UV set used within one face build; they carry nothing meaningful
        /// between calls.
        /// </summary>
        private byte BlockBright;
        private Vector2[] UVList;

        /// <summary>
        /// Far-side coordinates of the current block, its local position plus the block size on
        /// each axis.
        /// </summary>
        private float spfbPlusY;
        private float spfbPlusZ;
        private float spfbPlusX;

        private bool HasBuiltPoints;
        private static RenderMode CurrentRenderMode = RenderMode.Standard;
        public int TimesUsed;

        #endregion

        /// <summary>
        /// Keyed by texture * 6 + face index.
        /// </summary>
        public static Dictionary<Int32, Vector2[]> UVMappings;

        private bool _isInPool;

        public bool IsInPool
        {
            get { return _isInPool; }
            set { _isInPool = value; }
        }

        /// <summary>
        /// Width and depth are a little over 1 so neighbouring cubes overlap by 0.0001 on X and Z;
        /// height is exactly 1.
        /// </summary>
        private float BlockSize = 1.0001f;
        private float BlockSizeVertical = 1.0f;
        private Vector3 POneConst = new Vector3(0.3f, 0f, 0.3f);
        private Vector3 PTwoConst = new Vector3(-0.3f, 0f, -0.3f);
        private Vector3 PThrConst = new Vector3(0.3f, 0f, 0.3f);
        private Vector3 PFouConst = new Vector3(-0.3f, 0f, -0.3f);
        public int RecentVertCount = -1;
        public int RecentVertCountTRANSLUCENT = -1;
        public bool RenderLines = false;

        public int LightingFunctionCount = 0;
        public volatile bool AllocatedForRemoval;
        public volatile bool ShouldRemoveOrAddWorldOnSunburnRemove;

        //PHYSICS
        public volatile bool HasPhysicsBuilt;
        /// <summary>
        /// Volatile, so a read on any thread sees the latest write. The dirty flags are set by the
        /// edit methods and by ResetRegionFlags, and the vertex ones are cleared only by
        /// GetAndSwapBuffers after an upload.
        /// </summary>
        public volatile bool SolidVertsDirty;
        public volatile bool PhysicsVertsDirty;
        public volatile bool AsyncLightingDone;
        public volatile bool AsyncGeneratingDone;
        public volatile bool AsyncAwaitingPhysics;
        public volatile bool TranslucentVertsDirty;
        public volatile ProcessStage AsyncProcessStage;

        #region Transluent
        /// <summary>
        /// Translucent geometry (water in GenerateVerts) has its own lists, counters and buffer
        /// group, independent of the solid ones.
        /// </summary>
        public DynamicBufferGroup MyBufferGroupTRANSLUCENT;
        public List<VertexPositionColorTexture> RawVerticesTRANSLUCENT;
        public List<ushort> RawIndicesTRANSLUCENT;
        private ushort CurrentBlockVertexCounterTRANSLUCENT;
        private ushort CurrentBlockIndiceCounterTRANSLUCENT;
        #endregion

        /// <summary>
        /// Holds the solid buffers; GetAndSwapBuffers replaces its CurrentlyEditableBuffer when too
        /// small, and this reference is what the world's render list stores.
        /// </summary>
        public DoubleBufferGroupWrapper BufferGroup;

        public List<VertexPositionColorTexture> RawVertices;
        public List<ushort> RawIndices;
        /// <summary>
        /// Counters are ushort like the index list and give the index base for the next solid quad.
        /// </summary>
        private ushort CurrentBlockVertexCounter;
        private ushort CurrentBlockIndiceCounter;

        /// <summary>
        /// Stores what block is at each position.
        /// </summary>
        public BlockType[] BlockData;

        /// <summary>
        /// Lighting data for this region.
        /// </summary>
        public byte[] LightingData;

        /// <summary>
        /// The location of the TOP LEFT CORNER of this region.
        /// </summary>
        public RegionPoint RegionPosition;

        public List<WorldObjectBase> RegionObjects;

        /// <summary>
        /// Debugging Purposes.
        /// </summary>
        private StringBuilder RegionIDName;

        //N, S, W, E, NW, NE, SW, SE
        public Region _N, _S, _E, _W, _NE, _NW, _SE, _SW;

        public int RegionBatchID = -1;
        public int RegionID;
        public int RegionPoolID;
        /// <summary>
        /// With these defaults both height limits in CalculateHeightOptimizations stay off, and
        /// 9999 makes the bounding box cover the full height.
        /// </summary>
        private int LowestAirBlock = -9999;
        private int HighestSolidBlock = 9999;
        public Matrix worldMatrix;

        /// <summary>
        /// Edits since the last save: AddBlock, RemoveBlock and loading a version-1 file raise it,
        /// generation sets it to 1, and ResetAndReadyForPipeline zeroes it.
        /// </summary>
        public int CurrentUnsavedEditCount;
        private DateTime LastSavedTime;
        public BoundingBox RegionBoundingBox;
        public BoundingSphere RegionBoundingSphere;

        public bool SHOULDJUSTBUFFERFLIP;

        #region Constructors

        /// <summary>
        /// Clears All data in the BlockData array.
        /// </summary>
        public Region()
        {
            // The shared UV table is built before anything else; only the first region constructed
            // does the work.
            BuildUVMappings();
            TimesUsed = 0;

            RegionBatchID = -1;
            LowestAirBlock = -9999;
            HighestSolidBlock = 9999;

            RegionID = Settings.GetRegionID;
            RegionPoolID = Settings.GetRegionPoolID;

            BlockData = new BlockType[Settings.RegionSizeXZ * Settings.RegionSizeXZ *
                                      Settings.RegionSizeY];
            LightingData = new byte[Settings.RegionSizeXZ * Settings.RegionSizeXZ *
                                    Settings.RegionSizeY];

            // RegionObjects and RegionIDName must exist before ResetAndReadyForPipeline, which
            // clears the first and rewrites the second.
            RegionObjects = new List<WorldObjectBase>();

            RegionIDName = new StringBuilder("", 32);
            // The region starts at position (-999999, -999999) until ResetAndReadyForPipeline is
            // called with its real one.
            ResetAndReadyForPipeline(new RegionPoint(-999999, -999999));

            // Starting capacities keep the 4-to-6 ratio of vertices to indices per quad: 512
            // vertices to 768 indices is 128 quads.
            RawVertices = new List<VertexPositionColorTexture>(512);
            RawVerticesTRANSLUCENT = new List<VertexPositionColorTexture>(512);
            RawIndices = new List<ushort>(768);
            RawIndicesTRANSLUCENT = new List<ushort>(768);

            SetupConstructionSettings();
            AsyncProcessStage = ProcessStage.Unused;

            HasPhysicsBuilt = false;

            // The buffer wrapper is created last and given this region.
            BufferGroup = new DoubleBufferGroupWrapper(this);

            SHOULDJUSTBUFFERFLIP = false;
        }

        #endregion

        public RegionPoint Index
        {
            get { return RegionPosition; }
        }

        public RegionPoint Position
        {
            get { return RegionPosition; }
        }
        public void ResetPhysics()
        {
        }

        private void ResetAndRecalculateRegionBounds()
        {
            // With the default 9999 the box covers the full region volume; otherwise it reaches
            // one cell above HighestSolidBlock.
            if (HighestSolidBlock > Settings.RegionSizeY)
            {
                RegionBoundingBox = new BoundingBox(Position.ToVector3(),
                    Position.ToVector3() + Settings.RegionVolumeAsV3);
            }
            else
            {
                RegionBoundingBox = new BoundingBox(Position.ToVector3(),
                    Position.ToVector3() + new Vector3(Settings.RegionSizeXZ, HighestSolidBlock + 1, Settings.RegionSizeXZ));
            }
            // The sphere sits at the box centre with radius half the diagonal: RegionSizeXZ 16 and
            // HighestSolidBlock 9 give half extents (8,5,8) and radius √153 ≈ 12.37.
            RegionBoundingSphere = new BoundingSphere(RegionBoundingBox.Min +
                                                      (RegionBoundingBox.Max - RegionBoundingBox.Min) / 2, ((RegionBoundingBox.Max - RegionBoundingBox.Min) / 2).Length());
        }

        /// <summary>
        /// Takes the solid buffer group off the world's render list under that list's lock. With
        /// ShouldRemoveOrAddWorldOnSunburnRemove set it also resets every pipeline flag and drops
        /// the region from RegionsInMemory, then lets the buffer group detach itself.
        /// </summary>
        public void RemoveFromSunburn()
        {
            lock (World.GET.RegionsToRender)
            {
                World.GET.RegionsToRender.Remove(BufferGroup);
            }
            if (ShouldRemoveOrAddWorldOnSunburnRemove)
            {
                ResetRegionFlags();
                lock (World.GET.RegionsInMemory)
                {
                    World.GET.RegionsInMemory.Remove(RegionPosition);
                }
            }
            BufferGroup.RemoveFromSunburn();
        }

        public void ResetArrayData()
        {
            // Clears block types only; LightingData, objects and flags are left untouched.
            for (int i = 0, L = BlockData.Length; i < L; i++)
            {
                BlockData[i] = BlockType.None;
            }
        }

        /// <summary>
        /// Allows you to iterate through Region pooling but still set the correct
        /// ready-for-buffer flags.
        /// </summary>
        public void ResetAndReadyForPipeline(RegionPoint in_Position)
        {
            // Moves a pooled region to a new position and clears its per-position state: edit and
            // lighting counts, objects and the generated and lit flags. Block and light arrays,
            // neighbour links and mesh flags are left to other resets.
            RegionPosition = in_Position;
            AsyncGeneratingDone = AsyncLightingDone = false; // a pooled region's old state must not pass for the new one's
            CurrentUnsavedEditCount = LightingFunctionCount = 0;
            RegionObjects.Clear();

            SHOULDJUSTBUFFERFLIP = false;

            RegionIDName.Remove(0, RegionIDName.Length);
            RegionIDName.Append("Region : ");
            RegionIDName.Append(RegionID);
            RegionIDName.Append(" : ");
            // The name shows the position in region units: world position (32, −48) with
            // RegionSizeXZ 16 gives "X:2 Z:-3".
            Vector2 v2 = new Vector2(RegionPosition.X, RegionPosition.Z) / Settings.RegionSizeXZ;
            RegionIDName.Append("X:" + v2.X + " Z:" + v2.Y);
        }

        /// <summary>
        /// Returns the region to the AwaitingGenerate stage with every mesh and physics flag dirty
        /// and every completion flag false, and resets the buffer group.
        /// </summary>
        private void ResetRegionFlags()
        {
            SolidVertsDirty = true;
            HasPhysicsBuilt = false;
            PhysicsVertsDirty = true;
            AsyncLightingDone = false;
            AsyncGeneratingDone = false;
            AsyncAwaitingPhysics = false;
            TranslucentVertsDirty = true;
            AsyncProcessStage = ProcessStage.AwaitingGenerate;
            ShouldRemoveOrAddWorldOnSunburnRemove = false;
            BufferGroup.Reset();
            SHOULDJUSTBUFFERFLIP = false;
        }

        /// <summary>
        /// Unlinks this region from all eight neighbours in both directions. A neighbour's
        /// back-link is cleared only when it points to this region, so a link another region has
        /// taken over is kept.
        /// </summary>
        public void DetachFromNeighbours()
        {
            #region This Fancy Code allows us to set the neigbhours values of our neigbhours values to null (so that they wont hold a reference of this and block garbage collection of it)

            if (_N != null && _N._S == this)
            {
                _N._S = null;
            }
            _N = null;

            if (_S != null && _S._N == this)
            {
                _S._N = null;
            }
            _S = null;

            if (_E != null && _E._W == this)
            {
                _E._W = null;
            }
            _E = null;

            if (_W != null && _W._E == this)
            {
                _W._E = null;
            }
            _W = null;

            if (_NE != null && _NE._SW == this)
            {
                _NE._SW = null;
            }
            _NE = null;

            if (_NW != null && _NW._SE == this)
            {
                _NW._SE = null;
            }
            _NW = null;

            if (_SE != null && _SE._NW == this)
            {
                _SE._NW = null;
            }
            _SE = null;

            if (_SW != null && _SW._NE == this)
            {
                _SW._NE = null;
            }
            _SW = null;

            #endregion
        }

        /// <summary>
        /// Looks up the eight regions one region width away in RegionsInMemory and links each found
        /// one both ways: _N is +Z, _S −Z, _E +X, _W −X. For a region at (32,48) with width 16, _N
        /// is (32,64) and _SE is (48,32). A null lookup leaves that side's existing link as it was.
        /// </summary>
        public void ResetNeighbours()
        {
            Region region_N = World.GET.RegionsInMemory[new RegionPoint(RegionPosition.X, RegionPosition.Z + Settings.RegionSizeXZ)];
            if (region_N != null)
            {
                _N = region_N;
                region_N._S = this;
            }

            Region region_S = World.GET.RegionsInMemory[new RegionPoint(RegionPosition.X, RegionPosition.Z - Settings.RegionSizeXZ)];
            if (region_S != null)
            {
                _S = region_S;
                region_S._N = this;
            }

            Region region_E = World.GET.RegionsInMemory[new RegionPoint(RegionPosition.X + Settings.RegionSizeXZ, RegionPosition.Z)];
            if (region_E != null)
            {
                _E = region_E;
                region_E._W = this;
            }

            Region region_W = World.GET.RegionsInMemory[new RegionPoint(RegionPosition.X - Settings.RegionSizeXZ, RegionPosition.Z)];
            if (region_W != null)
            {
                _W = region_W;
                region_W._E = this;
            }

            Region region_NE = World.GET.RegionsInMemory[new RegionPoint(RegionPosition.X + Settings.RegionSizeXZ, RegionPosition.Z + Settings.RegionSizeXZ)];
            if (region_NE != null)
            {
                _NE = region_NE;
                region_NE._SW = this;
            }

            Region region_NW = World.GET.RegionsInMemory[new RegionPoint(RegionPosition.X - Settings.RegionSizeXZ, RegionPosition.Z + Settings.RegionSizeXZ)];
            if (region_NW != null)
            {
                _NW = region_NW;
                region_NW._SE = this;
            }

            Region region_SE = World.GET.RegionsInMemory[new RegionPoint(RegionPosition.X + Settings.RegionSizeXZ, RegionPosition.Z - Settings.RegionSizeXZ)];
            if (region_SE != null)
            {
                _SE = region_SE;
                region_SE._NW = this;
            }

            Region region_SW = World.GET.RegionsInMemory[new RegionPoint(RegionPosition.X - Settings.RegionSizeXZ, RegionPosition.Z - Settings.RegionSizeXZ)];
            if (region_SW != null)
            {
                _SW = region_SW;
                region_SW._NE = this;
            }
        }

        /// <summary>
        /// True only when all eight links are set.
        /// </summary>
        public bool HasAllNeighbours()
        {
            if (_N == null || _S == null || _E == null || _W == null || _NE == null || _NW == null || _SE == null || _SW == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// All eight neighbours must be linked and have finished generating; a single absent or
        /// unfinished one gives false.
        /// </summary>
        public bool HasAllNeighboursGenerated()
        {
            if (!HasAllNeighbours())
            {
                return false;
            }
            if (!_N.AsyncGeneratingDone || !_S.AsyncGeneratingDone || !_E.AsyncGeneratingDone || !_W.AsyncGeneratingDone ||
                !_NE.AsyncGeneratingDone || !_NW.AsyncGeneratingDone || !_SE.AsyncGeneratingDone || !_SW.AsyncGeneratingDone)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same test as HasAllNeighboursGenerated but on the lighting flag.
        /// </summary>
        private bool HasAllNeighboursLit()
        {
            if (!HasAllNeighbours())
            {
                return false;
            }
            if (!_N.AsyncLightingDone || !_S.AsyncLightingDone || !_E.AsyncLightingDone || !_W.AsyncLightingDone ||
                !_NE.AsyncLightingDone || !_NW.AsyncLightingDone || !_SE.AsyncLightingDone || !_SW.AsyncLightingDone)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// gets the block relavitve to the block calling this function at the point x, y, and z relavtively
        /// ie: BlockAt(-1, 0, 0) = the Block Type to the "left"
        /// if the block in question is out of this Region's bounds, it checks it's neighbours for the correct BlockType
        /// if neighbours are out of bounds, does nothing and returns
        /// </summary>
        public BlockType BlockAt(int relx, int rely, int relz)
        {
            try
            {

                // Heights below 0 read as BedRock and heights at or above RegionSizeY as None,
                // whatever x and z are.
                if (rely < 0)
                {
                    return BlockType.BedRock;
                }
                else if (rely >= Settings.RegionSizeY)
                {
                    return BlockType.None;
                }

                int x, z;
                // Inside the region the cell is read directly from this region's own data.
                if (relx >= 0 && relz >= 0 && relx < Settings.RegionSizeXZ && relz < Settings.RegionSizeXZ)
                {
                    x = relx * MultiSize;
                    z = relz * Settings.RegionSizeY;
                    return BlockData[x + z + rely];
                }

                int x_rel_val = relx;
                int z_rel_val = relz;

                Region toLook = null;

                // Outside the region each axis is mapped to the neighbour's near edge: any
                // negative value to RegionSizeXZ − 1, any value past the far side to 0. Only one
                // region's step is taken, so −5 reads the same cell as −1.
                if (relx < 0)
                {
                    x_rel_val = Settings.RegionSizeXZ - 1;
                }
                else if (relx > Settings.RegionSizeXZ - 1)
                {
                    x_rel_val = 0;
                }

                if (relz < 0)
                {
                    z_rel_val = Settings.RegionSizeXZ - 1;
                }
                else if (relz > Settings.RegionSizeXZ - 1)
                {
                    z_rel_val = 0;
                }

                // X Loc fact
                if (x_rel_val != relx)
                {
                    // Which axes changed picks the neighbour: X alone gives _E or _W, Z alone _N
                    // or _S, both a diagonal. Example: BlockAt(−1, 10, 16) maps to (15, 10, 0) in
                    // _NW.
                    if (x_rel_val == 0)
                    {
                        //X is correct
                        if (z_rel_val != relz)
                        {
                            if (z_rel_val == 0)
                            {
                                toLook = _NE;
                            }
                            else if (z_rel_val == Settings.RegionSizeXZ - 1)
                            {
                                toLook = _SE;
                            }
                        }
                        else
                        {
                            //X is Correct
                            toLook = _E;
                        }
                    }
                    else if (x_rel_val == Settings.RegionSizeXZ - 1)
                    {
                        //X is correct
                        if (z_rel_val != relz)
                        {
                            if (z_rel_val == 0)
                            {
                                toLook = _NW;
                            }
                            else if (z_rel_val == Settings.RegionSizeXZ - 1)
                            {
                                toLook = _SW;
                            }
                        }
                        else
                        {
                            //X is Correct
                            toLook = _W;
                        }
                    }
                }
                else if (z_rel_val != relz)
                {
                    //X is corrtect
                    if (z_rel_val == 0)
                    {
                        toLook = _N;
                    }
                    else if (z_rel_val == Settings.RegionSizeXZ - 1)
                    {
                        toLook = _S;
                    }
                }

                // An absent neighbour reads as None, and any exception, such as an index outside
                // BlockData, is caught and also gives None.
                if (toLook == null)
                {
                    return BlockType.None;
                }
                return toLook.BlockData[x_rel_val * MultiSize + z_rel_val * Settings.RegionSizeY + rely];
            }
            catch (Exception)
            {
                return BlockType.None;
            }

        }

        /// <summary>
        /// Returns TRUE if teh block at parameters is solid as calc'ed with BlockHelper
        /// </summary>
        public bool IsBlockSolidAtLocalPosition(int in_relX, int in_relY, int in_relZ)
        {
            // Uses the physics solidity test, not the light test used for face culling; cells
            // outside the region come through BlockAt.
            return BlockHelper.IsPhysicsSolidBlock(BlockAt(in_relX, in_relY, in_relZ));
        }

        /// <summary>
        /// Gets the sunlight for the block at this position.
        /// </summary>
        public byte LightAt(int relx, int rely, int relz)
        {
            try
            {
                //Above the highest block, no matter where wrt to the XZ, y = sun.
                if (rely < 0)
                {
                    // Outside the vertical range, with an absent neighbour or on any exception the
                    // result is 128; otherwise the lookup follows the same neighbour mapping as
                    // BlockAt.
                    return 128;
                }
                else if (rely >= Settings.RegionSizeY)
                {
                    return 128;
                }

                int x, z;
                if (relx >= 0 && relz >= 0 && relx < Settings.RegionSizeXZ && relz < Settings.RegionSizeXZ)
                {
                    x = relx * MultiSize;
                    z = relz * Settings.RegionSizeY;
                    return LightingData[x + z + rely];
                }
                int x_rel_val = relx;
                int z_rel_val = relz;

                Region toLook = null;

                if (relx < 0)
                {
                    x_rel_val = Settings.RegionSizeXZ - 1;
                }
                else if (relx > Settings.RegionSizeXZ - 1)
                {
                    x_rel_val = 0;
                }

                if (relz < 0)
                {
                    z_rel_val = Settings.RegionSizeXZ - 1;
                }
                else if (relz > Settings.RegionSizeXZ - 1)
                {
                    z_rel_val = 0;
                }

                // X Loc fact
                if (x_rel_val != relx)
                {
                    if (x_rel_val == 0)
                    {
                        //X is correct
                        if (z_rel_val != relz)
                        {
                            if (z_rel_val == 0)
                            {
                                toLook = _NE;
                            }
                            else if (z_rel_val == Settings.RegionSizeXZ - 1)
                            {
                                toLook = _SE;
                            }
                        }
                        else
                        {
                            //X is Correct
                            toLook = _E;
                        }
                    }
                    else if (x_rel_val == Settings.RegionSizeXZ - 1)
                    {
                        //X is correct
                        if (z_rel_val != relz)
                        {
                            if (z_rel_val == 0)
                            {
                                toLook = _NW;
                            }
                            else if (z_rel_val == Settings.RegionSizeXZ - 1)
                            {
                                toLook = _SW;
                            }
                        }
                        else
                        {
                            //X is Correct
                            toLook = _W;
                        }
                    }
                }
                else if (z_rel_val != relz)
                {
                    //X is corrtect
                    if (z_rel_val == 0)
                    {
                        toLook = _N;
                    }
                    else if (z_rel_val == Settings.RegionSizeXZ - 1)
                    {
                        toLook = _S;
                    }
                }

                if (toLook == null)
                {
                    return 128;
                }

                return toLook.LightingData[x_rel_val * MultiSize + z_rel_val * Settings.RegionSizeY + rely];
            }
            catch (Exception)
            {
                return 128;
            }
        }

        private void AddToPhysicsBuildQueue()
        {
            // The awaiting flag is set before the region is handed to the physics queue.
            AsyncAwaitingPhysics = true;
            PhysicsManager.GET.EnqueueRegionToBuild(this);
        }

        public void AddToSunburn()
        {
            // With SHOULDJUSTBUFFERFLIP set the render list is left alone. A pooled region only
            // has its scene objects nulled and returns before any world registration or counting.
            if (!SHOULDJUSTBUFFERFLIP)
            {
                lock (World.GET.RegionsToRender)
                {
                    World.GET.RegionsToRender.Add(BufferGroup);
                }
            }
            if (IsInPool)
            {
                BufferGroup.NullSceneObjects();
                return;
            }
            if (ShouldRemoveOrAddWorldOnSunburnRemove)
            {
                // The region is added to RegionsInMemory once and the flag cleared, so later calls
                // do not add it again.
                World.GET.RegionsInMemory.Add(RegionPosition, this);
                ShouldRemoveOrAddWorldOnSunburnRemove = false;
            }
            World.GET.RegionsAddedThisFrame++;
            BufferGroup.AddToSunburn();
        }

        public void PerlinGenerateBlockData()
        {
            // The generator writes straight into this region; bounds are then recomputed from the
            // height fields, and the edit count is set to 1 so fresh terrain counts as unsaved.
            MapGeneratorManager.SimpleGen.GenerateRegionDirectly(Settings.RegionSizeXZ, Settings.RegionSizeY,
                                                                 Settings.RegionSizeXZ,
                                                                 RegionPosition, this);

            ResetAndRecalculateRegionBounds();
            CurrentUnsavedEditCount = 1;
        }

        public void RecalculateBounds()
        {
            ResetAndRecalculateRegionBounds();
            // The world matrix moves the region to its X and Z with Y at 0, so mesh coordinates
            // stay local to the region.
            worldMatrix = Matrix.CreateTranslation(new Vector3(RegionPosition.X, 0, RegionPosition.Z));
            BufferGroup.HasSceneBeenBuiltOnce = true;
        }

        public bool Equals(Region other)
        {
            // Identity is RegionID alone, so two regions at the same position with different ids
            // are unequal; GetHashCode uses the same field.
            return RegionID == other.RegionID;
        }

        public override bool Equals(object obj)
        {
            bool toReturn = false;
            if (obj is Region)
            {
                toReturn = Equals((Region)obj);
            }
            return toReturn;
        }

        public override int GetHashCode()
        {
            return RegionID.GetHashCode();
        }

        public int CompareTo(Region other)
        {
            // Orders by squared XZ distance to the player, nearer first. The difference is
            // truncated to int, so distances less than 1 apart compare equal: 100.7 against 100.2
            // gives 0.
            Vector2 CurrentPos = new Vector2(Player.GET.Position.X, Player.GET.Position.Z);

            float value1 = Vector2.DistanceSquared(RegionPosition.ToVector2(), CurrentPos);
            float value2 = Vector2.DistanceSquared(other.RegionPosition.ToVector2(), CurrentPos);

            float difference = value1 - value2;

            return (int)(difference);
        }

        public override string ToString()
        {
            // Rebuilds the shared builder each call, so the text reflects the current ids and
            // buffer counters.
            RegionIDName.Remove(0, RegionIDName.Length);
            RegionIDName.Append("Region : ");
            RegionIDName.Append(RegionID);
            RegionIDName.Append(" : ");
            Vector2 v2 = new Vector2(RegionPosition.X, RegionPosition.Z) / Settings.RegionSizeXZ;
            RegionIDName.Append("X:" + v2.X + " Z:" + v2.Y);
            RegionIDName.Append(" : Batch ID ");
            RegionIDName.Append(RegionBatchID);
            RegionIDName.Append(" : RegionPool ID ");
            RegionIDName.Append(RegionPoolID);
            RegionIDName.Append(" : Clone Count ");
            RegionIDName.Append(TimesUsed);
            RegionIDName.Append(" : TimesAdded ");
            RegionIDName.Append(BufferGroup.TimesAddedToSunburn);
            RegionIDName.Append(" : TimesRemoved ");
            RegionIDName.Append(BufferGroup.TimesRemovedFromSunburn);
            if (BufferGroup.GetAreBothSONull)
            {
                RegionIDName.Append(" : SO Null ");
            }
            else
            {
                RegionIDName.Append(" : SO NOT Null ");
            }
            return RegionIDName.ToString();
        }

        public void Update(GameTime in_GameTime)
        {

        }
        public void Draw(GameTime in_GameTime)
        {
            // Only when RenderLines is set, a red box the size of the full region is queued at the
            // region's XZ centre.
            if (RenderLines)
            {
                g_LineManager.AddBox(new Vector3(RegionPosition.X + Settings.RegionSizeXZ / 2,
                (RegionBoundingBox.Max.Y - RegionBoundingBox.Min.Y) / 2,
                RegionPosition.Z + Settings.RegionSizeXZ / 2), new Vector3(Settings.RegionSizeXZ, Settings.RegionSizeY, Settings.RegionSizeXZ), Color.Red);
            }
        }

        //EDIT STUFF

        public void setBlock(byte x, byte y, byte z, BlockType in_Block)
        {
            // Writes the cell directly with no range check, no edit count and no dirty flag,
            // unlike AddBlock; a mesh rebuild has to be requested separately.
            int xb = x * MultiSize + z * Settings.RegionSizeY;
            BlockData[xb + y] = in_Block;
        }

        public bool outOfBounds(byte x, byte y, byte z)
        {
            // Tests against the static SIZE rather than Settings.
            return x < 0 || x >= SIZE.X || y < 0 || y >= SIZE.Y || z < 0 || z >= SIZE.Z;
        }

        //---------------------END REGION GENERATION STUFF--------------------------

        //---------------------START REGION FILE IO STUFF--------------------------

        public static string CurrentWorldSaveDirectory
        {
            // Joins the current world name and WorldSaveDirectory, giving name/World.
            get { return GameManager.GET.CurrentWorldSummary.GetCurrentWorldName + "/" + WorldSaveDirectory; }
        }

        /// <summary>
        /// Writes the given region's run-length encoded block data and contained object ids to the writer
        /// and returns the resulting stream length.
        /// </summary>
        public static long SaveRegion(BinaryWriter bw, RegionData in_RegionToSave)
        {
            // A region to save must be supplied; nothing is written for null.
            if (in_RegionToSave == null)
            {
                throw new Exception("No region to ovewrite, be sure to overwrite with one you wish to edit " +
                                    "before calling this function.");
            }

            // The layout matches LoadRegionDirectly: one version byte, per column a pair count and
            // its (type, length) pairs, then an int32 object count and each object's id and type.
            DataToSave[0] = SaveFileVersion;
            bw.Write(DataToSave, 0, 1);

            // runLength counts the current run including the cell being examined; it returns to 1
            // whenever a run is closed and after each column.
            int runLength = 1;
            int topY = Settings.RegionSizeY - 1;

            for (int x = 0; x < Settings.RegionSizeXZ; x++)
            {
                for (int z = 0; z < Settings.RegionSizeXZ; z++)
                {
                    int index = 0;
                    int xz = x * MultiSize + z * Settings.RegionSizeY;
                    // Each y is compared with y + 1 and a change closes the run ending at y. The
                    // loop stops before topY and the last run is written after it. Example: a
                    // column A, A, B writes (A,2) in the loop and (B,1) after, count 2.
                    for (int y = 0; y < topY; y++)
                    {
                        int xyz = xz + y;
                        if (in_RegionToSave.BlockData[xyz + 1] != in_RegionToSave.BlockData[xyz])
                        {
                            DataToSave[index] = (byte)in_RegionToSave.BlockData[xyz];
                            DataToSave[index + 1] = (byte)runLength;
                            index += 2;
                            runLength = 1;
                        }
                        else
                        {
                            runLength++;
                        }
                    }
                    // The last run always ends at the top cell, so it is written whether or not it
                    // changed.
                    DataToSave[index] = (byte)in_RegionToSave.BlockData[xz + topY];
                    DataToSave[index + 1] = (byte)runLength;
                    index += 2;
                    // The pair count is the packed byte count halved and is written ahead of the
                    // pairs, as the loader expects.
                    ArrayHack[0] = (byte)(index / 2);
                    bw.Write(ArrayHack, 0, 1);
                    bw.Write(DataToSave, 0, index);
                    runLength = 1;
                }
            }
            bw.Write(in_RegionToSave.ContainedObjectIDs.Length);

            // Each object adds its id and its type entry; the method then returns the whole
            // stream's length, which includes anything already written before this call.
            for (int i = 0; i < in_RegionToSave.ContainedObjectIDs.Length; i++)
            {
                bw.Write(in_RegionToSave.ContainedObjectIDs[i]);
                bw.Write(in_RegionToSave.ContainedObjectsTypes[i]);
            }

            //We're Done, huzzah!
            return bw.BaseStream.Length;
        }

        /// <summary>
        /// Asks each object to save itself, in list order; the region file itself is not touched
        /// here.
        /// </summary>
        public void SaveRegionObjects()
        {
            for (int i = 0; i < RegionObjects.Count; i++)
            {
                RegionObjects[i].SaveToFile();
            }
        }

        #endregion //---------------------END REGION FILE IO STUFF--------------------------
    }
}

/*
 * Holds one region's block array together with its position, usage and contained object lists. The
 * constructor allocates the array and takes an ID from Settings.GetRegionDataID. CopyInData and
 * CopyOutData move blocks between this array and a caller's array cell by cell, using the same X,
 * Z, Y layout as MapTools.Clear.
 */
using NortaLor.Source.Types;

namespace Craft_World.WorldEngine
{
    public class RegionData
    {
        public readonly int ID;

        /// <summary>
        /// Length RegionSizeXZ * RegionSizeXZ * RegionSizeY, indexed MultiSize*X + RegionSizeY*Z +
        /// Y.
        /// </summary>
        public BlockType[] BlockData;

        public RegionPoint RegionPosition;

        public RegionDataUsage Usage;

        /// <summary>
        /// CopyInData sets this to the caller's array itself, not a copy, so later changes made by
        /// the caller show here.
        /// </summary>
        public long[] ContainedObjectIDs;
        public int[] ContainedObjectsTypes;

        //strip manager variables
        public int StripID = -1;
        public RegionData(RegionDataUsage in_Usage)
        {
            Usage = in_Usage;
            BlockData = new BlockType[Settings.RegionSizeXZ * Settings.RegionSizeXZ * Settings.RegionSizeY];
            ID = Settings.GetRegionDataID;
        }

        /// <summary>
        /// DataToFill must hold at least as many elements as BlockData; cells are copied one by one
        /// into the existing array.
        /// </summary>
        public void CopyOutData(ref BlockType[] DataToFill)
        {
            for (int X = 0; X < Settings.RegionSizeXZ; X++)
            {
                for (int Z = 0; Z < Settings.RegionSizeXZ; Z++)
                {
                    int MultiXZ = Region.MultiSize * X + Z * Settings.RegionSizeY;
                    for (int Y = 0; Y < Settings.RegionSizeY; Y++)
                    {
                        int k = MultiXZ + Y;
                        DataToFill[k] = BlockData[k];
                    }
                }
            }
        }
        /// <summary>
        /// Stores the position and the object arrays, then overwrites the blocks cell by cell from
        /// DataToCopy, which must be at least as long as BlockData.
        /// </summary>
        public void CopyInData(ref BlockType[] DataToCopy, ref RegionPoint in_RegionPosition, long[] in_ContainedObjectIDs, int[] in_ContainedObjectsTypes)
        {
            ContainedObjectIDs = in_ContainedObjectIDs;
            ContainedObjectsTypes = in_ContainedObjectsTypes;
            RegionPosition = in_RegionPosition;
            for (int X = 0; X < Settings.RegionSizeXZ; X++)
            {
                for (int Z = 0; Z < Settings.RegionSizeXZ; Z++)
                {
                    int MultiXZ = Region.MultiSize * X + Z * Settings.RegionSizeY;
                    for (int Y = 0; Y < Settings.RegionSizeY; Y++)
                    {
                        int k = MultiXZ + Y;
                        BlockData[k] = DataToCopy[k];
                    }
                }
            }
        }
        public override string ToString()
        {
            return ("RegionData : " + ID);
        }
    }
}

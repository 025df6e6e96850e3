/*
 * A fixed 16x128x16 block store with one byte per block in a flat array, plus the chunk's
 * position. The index is x*2048 + z*128 + y, so y varies fastest and each vertical column is
 * contiguous. For example, (1,5,2) maps to 2048 + 256 + 5 = 2309.
 */
namespace Craftworld.Peldeza.world.chunk
{
    using System;
    using NORTALOR.MATH;
    using Microsoft.Xna.Framework;

    public class Chunk
    {
        public enum LIGHT_TYPE : int
        {
            BLOCK = 0x0,
            SUN = 0x1,
        }

        #region Fields/Properties

        private const int CHUNK_DIMENSION_X = 16;
        private const int CHUNK_DIMENSION_Y = 128;
        private const int CHUNK_DIMENSION_Z = 16;

        public static int chunkDimensionX
        {
            get {
                return CHUNK_DIMENSION_X;
            }
        }

        public static int chunkDimensionY
        {
            get {
                return CHUNK_DIMENSION_Y;
            }
        }

        public static int chunkDimensionZ
        {
            get {
                return CHUNK_DIMENSION_Z;
            }
        }

        /// <summary>
        /// Stride of one x slice: 16 * 128 = 2048.
        /// </summary>
        public const int MultiSize = CHUNK_DIMENSION_X * CHUNK_DIMENSION_Y;

        #endregion //Fields/Properties

        public Vector3 _position;
        public Byte[] _blocks;

        public Chunk()
        {
            // 16 * 16 * 128 = 32768 bytes, all zero at construction.
            _blocks = new Byte[chunkDimensionX * chunkDimensionZ * chunkDimensionY];
        }

        public Chunk(Vector3 position)
            : this()
        {
            _position = position;
        }

        /// <summary>
        /// Coordinates are not checked, so callers must keep x and z in 0–15 and y in 0–127. A y or
        /// z out of range lands on a neighbouring column rather than throwing.
        /// </summary>
        public virtual Byte getBlock(int x, int y, int z)
        {
            return _blocks[x * MultiSize + z * CHUNK_DIMENSION_Y + y];
        }

        public virtual void setBlock(int x, int y, int z, Byte type)
        {
            _blocks[x * MultiSize + z * CHUNK_DIMENSION_Y + y] = type;
        }
    }
}

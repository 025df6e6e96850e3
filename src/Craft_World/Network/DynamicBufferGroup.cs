using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using VertexPositionColorTexture = Craft_World.Vertex.VertexPositionColorTexture;

namespace Craft_World.Network
{
    /// <summary>
    /// A pooled vertex + index buffer pair holding one region's mesh (see RegionBufferManager).
    /// Sorts by size, smallest first, so the pool hands out the smallest buffer that fits.
    /// </summary>
    public class DynamicBufferGroup : IComparable<DynamicBufferGroup>
    {
        public DynamicVertexBuffer BufferVertices;
        public DynamicIndexBuffer BufferIndices;

        public int UsedVertexCount;
        public int UsedIndiceCount;
        public int UsedPrimitiveCount;

        public DynamicBufferGroup(ref DynamicVertexBuffer in_Vertices, ref DynamicIndexBuffer in_Indices)
        {
            BufferVertices = in_Vertices;
            BufferIndices = in_Indices;
        }

        /// <summary>
        /// How many vertices the buffer can hold.
        /// </summary>
        public int VerticeCount
        {
            get { return BufferVertices.VertexCount; }
        }

        public void SetData(ushort in_VertexCount, ushort in_IndiceCount, List<VertexPositionColorTexture> in_Vertices, List<ushort> in_Indices)
        {
            // Discard lets the GPU keep drawing the old contents while the new data goes to fresh
            // memory. Only the first in_VertexCount and in_IndiceCount elements are written, so
            // the counts must not exceed the list lengths or the buffer sizes.
            BufferVertices.SetData(in_Vertices.ToArray(), 0, in_VertexCount, SetDataOptions.Discard);
            BufferIndices.SetData(in_Indices.ToArray(), 0, in_IndiceCount, SetDataOptions.Discard);

            UsedVertexCount = in_VertexCount;
            UsedIndiceCount = in_IndiceCount;
            // Triangle list with three indices per primitive. Example: 36 indices give 12
            // triangles; any remainder is dropped.
            UsedPrimitiveCount = in_IndiceCount / 3;
        }

        /// <summary>
        /// Replaces both buffers with ones large enough for in_VertexCount vertices.
        /// </summary>
        public void Resize(int in_VertexCount)
        {
            // The device is read before ReleaseMemory disposes the old buffers.
            GraphicsDevice device = BufferVertices.GraphicsDevice;
            ReleaseMemory();

            BufferVertices = new DynamicVertexBuffer(device, typeof(VertexPositionColorTexture), in_VertexCount, BufferUsage.WriteOnly);
            // Index capacity is the vertex count times RegionBufferManager.BufferMulti, truncated.
            // Sixteen-bit indices can address at most 65535 vertices.
            BufferIndices = new DynamicIndexBuffer(device, IndexElementSize.SixteenBits, (int)(in_VertexCount * RegionBufferManager.BufferMulti), BufferUsage.WriteOnly);

            // Counts reset to zero; the new buffers hold nothing usable until the next SetData.
            UsedVertexCount = 0;
            UsedIndiceCount = 0;
            UsedPrimitiveCount = 0;
        }

        public void ReleaseMemory()
        {
            BufferVertices.Dispose();
            BufferIndices.Dispose();
        }

        /// <summary>
        /// Orders by vertex capacity only, so groups of equal capacity compare equal.
        /// </summary>
        public int CompareTo(DynamicBufferGroup other)
        {
            return VerticeCount.CompareTo(other.VerticeCount);
        }
    }
}

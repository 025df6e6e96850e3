/*
 * Pools pairs of dynamic vertex and index buffers for world regions through the shared GET
 * instance. Startup must run first, because WorldVertexBuffers is null until it fills the pool
 * with 100 groups. GetEmptyBufferGroup removes a group from the pool and tries three sources in
 * turn: a pooled group big enough for the request, then the group at the head of the list resized,
 * then a newly allocated pair. ReturnBufferGroup puts a group back for reuse, and
 * ReleaseAllFreeMemory frees only the groups that are currently pooled.
 */
namespace Craft_World.Network
{
    using NORTALOR.MATH;
    using NORTALOR.RENDERING_2D;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    using System.Collections.Generic;

    public enum BufferType : byte
    {
        Solid,
        Translucent
    }

    public class RegionBufferManager
    {
        public static RegionBufferManager GET = new RegionBufferManager();

        private const int DefaultBufferCount = 100;
        private const int DefaultBufferSizeMin = 1024;
        private const int DefaultBufferSizeMax = 5000;

        /// <summary>
        /// Index capacity per vertex; for example, 1000 vertices give (int)(1000 * 1.5001) = 1500
        /// indices.
        /// </summary>
        public const float BufferMulti = 1.5001f;
        /// <summary>
        /// Buffers created or resized for a request get roughly 1% more vertices than requested.
        /// </summary>
        public const float OverProvisioning = 1.01f;

        /// <summary>
        /// Counts groups ever created, both at startup and on demand. The next three counters
        /// record which path served each request.
        /// </summary>
        public int CurrentBufferCount = 0;
        public int GoodBuffersTaken = 0;
        public int EnlargedBuffersTaken = 0;
        public int NewBuffersTaken = 0;
        public int GetsSinceSort = 0;
        public List<DynamicBufferGroup> WorldVertexBuffers;

        public void Startup()
        {
            CurrentBufferCount = DefaultBufferCount;
            WorldVertexBuffers = new List<DynamicBufferGroup>();
            for (int i = 0; i < DefaultBufferCount; i++)
            {
                // Next's upper bound is exclusive, so startup sizes run from 1024 to 4999
                // vertices.
                var newSize = PeldezaMath.Rand.Next(DefaultBufferSizeMin, DefaultBufferSizeMax);

                DynamicVertexBuffer vert = new DynamicVertexBuffer(g_Camera2D.Device, typeof(Craft_World.Vertex.VertexPositionColorTexture), newSize, BufferUsage.WriteOnly);
                DynamicIndexBuffer ind = new DynamicIndexBuffer(g_Camera2D.Device, IndexElementSize.SixteenBits, (int)(newSize * BufferMulti), BufferUsage.WriteOnly);
                WorldVertexBuffers.Add(new DynamicBufferGroup(ref vert, ref ind));
            }
        }

        public DynamicBufferGroup GetEmptyBufferGroup(ushort in_DesiredVertexLength)
        {
            while (true)
            {
                // While the pool holds fewer than 100 groups, it is sorted on every request. Once
                // it is full, it is sorted only on every 151st request, which limits the cost of
                // sorting. The order comes from DynamicBufferGroup's own comparison.
                if (WorldVertexBuffers.Count < DefaultBufferCount)
                {
                    WorldVertexBuffers.Sort();
                    GetsSinceSort = 0;
                }
                else
                {
                    GetsSinceSort++;

                    if (GetsSinceSort > 150)
                    {
                        WorldVertexBuffers.Sort();
                        GetsSinceSort = 0;
                    }
                }

                DynamicBufferGroup resultBufferGroup;

                // Takes the first group in list order whose vertex capacity is at least the
                // request. The group leaves the pool, and its used counts are zeroed so that the
                // caller writes from the start.
                for (int i = 0; i < WorldVertexBuffers.Count; i++)
                {
                    if (WorldVertexBuffers[i] != null && WorldVertexBuffers[i].VerticeCount >= in_DesiredVertexLength)
                    {
                        GoodBuffersTaken++;

                        resultBufferGroup = WorldVertexBuffers[i];
                        WorldVertexBuffers.RemoveAt(i);

                        if (resultBufferGroup.BufferVertices.IsDisposed)
                        {
                            throw new Exception("Disposed vertex buffer attempted to be returned to region from region buffer manager.");
                        }

                        resultBufferGroup.UsedVertexCount = 0;
                        resultBufferGroup.UsedIndiceCount = 0;
                        resultBufferGroup.UsedPrimitiveCount = 0;
                        return resultBufferGroup;
                    }
                }

                // No pooled group is large enough, so the group at index 0 is resized to the
                // request plus headroom instead of allocating a new one.
                if (WorldVertexBuffers.Count > 0)
                {
                    EnlargedBuffersTaken++;

                    resultBufferGroup = WorldVertexBuffers[0];
                    WorldVertexBuffers.RemoveAt(0);

                    resultBufferGroup.Resize((int)(in_DesiredVertexLength * OverProvisioning));

                    if (resultBufferGroup.BufferVertices.IsDisposed)
                    {
                        throw new Exception("Disposed vertex buffer attempted to be returned to region from region buffer manager.");
                    }

                    resultBufferGroup.UsedVertexCount = 0;
                    resultBufferGroup.UsedIndiceCount = 0;
                    resultBufferGroup.UsedPrimitiveCount = 0;

                    return resultBufferGroup;
                }

                // The pool is empty. The counters are raised before the allocation and rolled back
                // in the catch if the device throws, so they count only buffers that exist, and
                // the exception still reaches the caller.
                CurrentBufferCount++;
                NewBuffersTaken++;

                var newSize = (int)(in_DesiredVertexLength * OverProvisioning);
                DynamicVertexBuffer vert;
                DynamicIndexBuffer ind;

                try
                {
                    vert = new DynamicVertexBuffer(g_Camera2D.Device, typeof(Craft_World.Vertex.VertexPositionColorTexture), newSize, BufferUsage.WriteOnly);
                    ind = new DynamicIndexBuffer(g_Camera2D.Device, IndexElementSize.SixteenBits, (int)(newSize * BufferMulti), BufferUsage.WriteOnly);
                }
                catch (Exception)
                {
                    CurrentBufferCount--;
                    NewBuffersTaken--;

                    throw;
                }

                return new DynamicBufferGroup(ref vert, ref ind);
            }
        }

        /// <summary>
        /// Null is ignored. A returned group is appended to the end and takes its sorted place at
        /// the next sort.
        /// </summary>
        public void ReturnBufferGroup(DynamicBufferGroup in_BufferGroup)
        {
            if (in_BufferGroup == null)
                return;

            WorldVertexBuffers.Add(in_BufferGroup);
        }

        /// <summary>
        /// Frees each pooled group, empties the list, then forces a garbage collection. Groups
        /// currently handed out are not in the list and are left alone.
        /// </summary>
        public void ReleaseAllFreeMemory()
        {
            while (WorldVertexBuffers.Count > 0)
            {
                WorldVertexBuffers[0].ReleaseMemory();
                WorldVertexBuffers.RemoveAt(0);
            }

            System.GC.Collect();
        }
    }
}

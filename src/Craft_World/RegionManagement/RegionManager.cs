/*
 * Maps region coordinates to regions and keeps a queue of spare Region objects for reuse. The
 * constructor fills the pool with one region per cell of a square that reaches RegionViewDistance
 * regions each way. Remove takes a region out of the map, queues it for saving, detaches and
 * resets it, and returns it to the pool. DequeRegionFromInternalPool hands a pooled region out
 * again, making a new one when the pool is empty. IsInPool is set on each region as it enters or
 * leaves the queue.
 */
using System.Collections.Concurrent;
using Craft_World.WorldEngine;
using Microsoft.Xna.Framework;
using NORTALOR.MATH;
using Microsoft.Xna.Framework.Content;

using NORTALOR.CONTENT;
using System.Collections.Generic;
using NortaLor.Source.Types;
using static Craft_World.WorldEngine.Settings;

namespace Craft_World.RegionManagement
{
    public class RegionManager : SafeDictionary<RegionPoint, Region>
    {
        /// <summary>
        /// Static, so each new RegionManager overwrites the count for all instances.
        /// </summary>
        private static int RegionPoolCount;

        private Queue<Region> RegionPool;

        public RegionManager()
        {
            // The side of the square is twice the view distance plus one; a view distance of 3
            // gives a side of 7 and 49 regions.
            RegionPoolCount = GameSettings.RegionViewDistance + GameSettings.RegionViewDistance + 1;
            RegionPoolCount *= RegionPoolCount;

            RegionPool = new Queue<Region>(RegionPoolCount);
            for (int i = 0; i < RegionPoolCount; i++)
            {
                var newRegion = new Region();
                newRegion.IsInPool = true;
                RegionPool.Enqueue(newRegion);
            }
        }

        /// <summary>
        /// Hides the base Remove only when called through a RegionManager reference. A missing key
        /// returns null without touching the pool; otherwise the returned region is already back in
        /// the pool and can be handed out again.
        /// </summary>
        public new Region Remove(RegionPoint in_Point)
        {
            Region value;
            TryRemove(in_Point, out value);
            if (value == null)
                return null;
            World.GET.RemoveFromPrelightQueue(value);
            World.GET.CueSaveRegion(value, 0);

            value.AsyncProcessStage = ProcessStage.JustUsed;

            value.DetachFromNeighbours();
            value.ResetPhysics();
            value.AllocatedForRemoval = false;
            RegionPool.Enqueue(value);
            value.IsInPool = true;
            return value;
        }

        public Region this[RegionPoint in_Key]
        {
            // Forwards the point's X and Z to the two-number indexer.
            get { return this[in_Key.X, in_Key.Z]; }
        }

        public Region this[int x, int z]
        {
            get
            {
                Region value;
                TryGetValue(new RegionPoint(x, z), out value);
                return value;
            }
        }

        /// <summary>
        /// Trys to add the input region, if one already exists in the old location, this method returns false.
        /// </summary>
        internal bool TryAdd(RegionPoint PossibleRegion, Region RegionToStreamIn)
        {
            // An existing entry is left in place and the new region is not stored.
            if (ContainsKey(PossibleRegion))
                return false;
            base[PossibleRegion] = RegionToStreamIn;
            return true;
        }

        /// <summary>
        /// This definition will NEVER return a NULL reference.
        /// </summary>
        public Region DequeRegionFromInternalPool()
        {
            Region result;
            // An empty pool gets a fresh region queued and then dequeued; the loop repeats while
            // the dequeued entry is null, which is why the result is never null.
            do
            {
                if (RegionPool.Count == 0)
                {
                    result = new Region();
                    result.IsInPool = true;
                    RegionPool.Enqueue(result);
                }
                result = RegionPool.Dequeue();
            }
            while (result == null);
            result.IsInPool = false;
            return result;
        }

        public int RegionPoolSize()
        {
            return RegionPool.Count;
        }
    }
}

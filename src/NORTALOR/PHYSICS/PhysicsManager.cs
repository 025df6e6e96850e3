using System.Collections.Generic;
using Craft_World.WorldEngine;

namespace NORTALOR.PHYSICS
{
    /// <summary>
    /// Queue of regions whose physics shapes are waiting to be built.
    /// </summary>
    public class PhysicsManager
    {
        public static PhysicsManager GET = new PhysicsManager();

        public readonly Queue<Region> RegionsToBuild = new Queue<Region>();

        public void EnqueueRegionToBuild(Region in_Region)
        {
            lock (RegionsToBuild)
            {
                // A region already waiting is not queued twice. Code that dequeues must lock the
                // same queue.
                if (!RegionsToBuild.Contains(in_Region))
                    RegionsToBuild.Enqueue(in_Region);
            }
        }
    }
}

/*
 * Pools reusable RegionData objects in a queue filled when the singleton is built. Taking from an
 * empty pool creates a new object instead of failing. The ThreadSafe pair locks on the queue; the
 * other pair does the same work without a lock.
 */
using System.Collections.Generic;

namespace Craft_World.WorldEngine
{
    public class RegionDataPool
    {
        #region Singleton
        /// <summary>
        /// Integer division sets the starting size: 1024 regions give 64 pooled objects.
        /// </summary>
        public static RegionDataPool GET = new RegionDataPool( Settings.MemoryMapRegionCount / 16 );
        #endregion //Singleton

        private RegionDataPool( int DataQueueSize )
        {
            for ( int i = 0; i < DataQueueSize; i++ )
            {
                DataQueue.Enqueue( ( new RegionData( RegionDataUsage.None ) ) );
            }
        }

        private readonly Queue<RegionData> DataQueue = new Queue<RegionData>();
        public RegionData GetARegionDataThreadSafe()
        {
            RegionData rData;
            lock ( DataQueue )
            {
                // The pool grows on demand, so after objects are returned it can hold more than it
                // started with.
                if ( DataQueue.Count == 0 )
                {
                    DataQueue.Enqueue( ( new RegionData( RegionDataUsage.None ) ) );
                }
                rData = DataQueue.Dequeue();
            }
            return rData;
        }

        /// <summary>
        /// The object is queued as it is, without being cleared, so the next taker gets its earlier
        /// contents; the ref argument itself is not changed.
        /// </summary>
        public void ReturnARegionDataThreadSafe( ref RegionData DataToReturn )
        {
            lock ( DataQueue )
            {
                DataQueue.Enqueue( DataToReturn );
            }
        }

        public RegionData GetARegionData()
        {
            if ( DataQueue.Count == 0 )
            {
                DataQueue.Enqueue( ( new RegionData( RegionDataUsage.None ) ) );
            }
            return DataQueue.Dequeue();
        }

        public void ReturnARegionData( ref RegionData DataToReturn )
        {
            DataQueue.Enqueue( DataToReturn );
        }

    }
}

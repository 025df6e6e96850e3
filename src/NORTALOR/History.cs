/*
 * A fixed-size buffer that keeps the newest value first: Push inserts at the front and drops the
 * oldest entry once the count passes the limit.
 */
using System.Collections.Generic;

namespace NORTALOR
{
    /// <summary>
    /// Keeps the last N values pushed, newest at [0].
    /// </summary>
    public class History<T>
    {
        private readonly List<T> Values;
        private readonly int MaxCount;

        public History(int in_MaxCount)
        {
            MaxCount = in_MaxCount;
            Values = new List<T>(in_MaxCount);
        }

        /// <summary>
        /// With a limit of 0, the value just inserted is the one removed, so the history stays
        /// empty.
        /// </summary>
        public void Push(T in_Value)
        {
            Values.Insert(0, in_Value);
            if (Values.Count > MaxCount)
            {
                Values.RemoveAt(Values.Count - 1);
            }
        }

        public int Count
        {
            get { return Values.Count; }
        }

        public T this[int in_Index]
        {
            get { return Values[in_Index]; }
        }
    }
}

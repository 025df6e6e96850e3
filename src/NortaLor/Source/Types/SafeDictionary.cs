using System.Collections.Concurrent;

namespace NortaLor.Source.Types
{
    /// <summary>
    /// A dictionary that the streaming worker can enumerate while the main thread adds to it.
    /// </summary>
    public class SafeDictionary<K, V> : ConcurrentDictionary<K, V>
    {
        public void Add(K in_Key, V in_Value)
        {
            // Setting through the indexer overwrites an existing key, where Dictionary.Add would
            // throw.
            this[in_Key] = in_Value;
        }
    }
}

using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// Marks an instance made from a pooled prefab: the prefab's name in PrefabPool, and whether the
    /// instance goes back to the pool instead of being destroyed.
    /// </summary>
    public partial class PrefabTag
    {
        public string PrefabName;
        public bool UsePool;

        /// <summary>
        /// Logs when a pooled instance is destroyed.
        /// </summary>
        public bool DebugFlag;
    }
}

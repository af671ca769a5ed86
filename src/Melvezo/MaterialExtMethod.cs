using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// Extension-method forms of the MaterialEx helpers.
    /// </summary>
    public static class MaterialExtMethod
    {
        /// <summary>
        /// Returns a pooled material to its pool; see MaterialEx.SafeDespawn.
        /// </summary>
        public static void SafeDespawn(this Material mat)
        {
            MaterialEx.SafeDespawn(mat);
        }
    }
}

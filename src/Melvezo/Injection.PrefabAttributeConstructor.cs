using System.Runtime.CompilerServices;

namespace Melvezo
{
    public partial class PrefabAttribute
    {
        /// <summary>
        /// An instance of the prefab, put under the object at parentPath and named instanceName
        /// (the prefab's name when null).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PrefabAttribute(string prefabName, string parentPath = null, string instanceName = null)
        {
            PrefabName = prefabName;
            ParentPath = parentPath;
            InstanceName = instanceName;
        }
    }
}

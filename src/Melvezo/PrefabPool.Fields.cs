using System.Collections.Generic;
using UnityEngine;

namespace Melvezo
{
    public partial class PrefabPool
    {
        private partial class Pool
        {
            /// <summary>
            /// The loaded prefab the instances are made from.
            /// </summary>
            public GameObject Prefab;

            /// <summary>
            /// Spare instances, inactive under the pool object.
            /// </summary>
            public List<GameObject> Instances;
        }

        private static GameObject poolObj;

        // Prefab instances injected by [Prefab] members, by id: spawned from a pool or instantiated.
        private static Dictionary<string, GameObject> spawnedPrefabs;
        private static Dictionary<string, GameObject> instantiatedPrefabs;
    }
}

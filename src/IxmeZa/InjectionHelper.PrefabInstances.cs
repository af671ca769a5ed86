using System.Collections.Generic;
using UnityEngine;

namespace IxmeZa
{
    public partial class InjectionHelper
    {
        // Prefab instances made by Fill, by instance name; Clear destroys or despawns them.
        private Dictionary<string, GameObject> prefabInstances = new Dictionary<string, GameObject>();
    }
}

/*
 * Logs destroyed pooled prefabs by full hierarchy path when DebugFlag is set.
 */
using UnityEngine;

namespace Melvezo
{
    public partial class PrefabTag : MonoBehaviour
    {
        void OnDestroy()
        {
            if (DebugFlag) Debug.Log("Pooled prefab destroyed: " + transform.GetFullName());
        }
    }
}

using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Melvezo
{
    public static class SceneExtMethod
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetHandle(this Scene s)
        {
            return s.GetHashCode();
        }

        /// <summary>
        /// The first T under the scene's root objects, inactive ones included; null when the scene
        /// has none.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T GetComponentInScene<T>(this Scene s) where T : Component
        {
            foreach (var root in s.GetRootGameObjects())
            {
                var component = root.GetComponentInChildren<T>(true);
                if (component != null)
                    return component;
            }
            return null;
        }
    }
}

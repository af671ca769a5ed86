using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// UnityEngine.Component 클래스를 확장하기 위한 유틸리티 메서드들 입니다.
    /// </summary>
    static public class ComponentEx
    {
        /// <summary>
        /// Destroy all components.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void DestroyAll<T>(this List<T> list) where T : Component
        {
            for (int i = 0; i < list.Count; i++)
            {
                var component = list[i];
                // The equality check skips entries that are null or already destroyed. Destroy is
                // deferred to the end of the frame, but the list is cleared right away, so no
                // references remain in it.
                if (component != null)
                    Object.Destroy(component);
            }

            // Only the components are removed; their game objects stay alive.
            list.Clear();
        }
    }
}

/*
 * Sets a renderer's sorting order from its world z times a multiplier, with the cast truncating
 * toward zero: z -1.25 with multiplier 10 gives -12.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    public static class RendererExtMethod
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetOrderFromZ(this Renderer renderer, float multiplier)
        {
            renderer.sortingOrder = (int)(renderer.transform.position.z * multiplier);
        }
    }
}

/*
 * Supplies an empty mask, a full mask with all 32 bits set, and an int mask built by ORing
 * together the given values.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public static class LayerMaskEx
{
    public static LayerMask Nothing
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return 0; }
    }

    public static LayerMask Everything
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return ~0; }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int GetMask(params int[] layerNumbers)
    {
        LayerMask mask = LayerMaskEx.Nothing;
        foreach (int number in layerNumbers)
        {
            // A -1 is skipped and every other value is ORed in as given, so GetMask(1, -1, 2)
            // yields 3.
            if (number != -1)
                mask |= number;
        }
        return mask;
    }
}

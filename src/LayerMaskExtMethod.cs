/*
 * Extension methods that invert a LayerMask, add or clear bits given layer names or int values,
 * and list the names of its set layers. The name overloads turn names into a bit mask with
 * LayerMask.GetMask and pass that mask as a single int to the int overloads. Those overloads
 * combine their values through LayerMaskEx.GetMask. A null array returns the mask unchanged.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class LayerMaskExtMethod
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static LayerMask Inverse(this LayerMask original)
    {
        return ~original;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static LayerMask Add(this LayerMask layerMask, params string[] layerNames)
    {
        if (layerNames == null)
            return layerMask;
        
        return layerMask.Add(LayerMask.GetMask(layerNames));
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static LayerMask Add(this LayerMask layerMask, params int[] layers)
    {
        if (layers == null)
            return layerMask;
        
        return layerMask | LayerMaskEx.GetMask(layers);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static LayerMask Remove(this LayerMask layerMask, params string[] layerNames)
    {
        if (layerNames == null)
            return layerMask;
        
        return layerMask.Remove(LayerMask.GetMask(layerNames));
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static LayerMask Remove(this LayerMask layerMask, params int[] layers)
    {
        if (layers == null)
            return layerMask;
        
        // By De Morgan this equals layerMask & ~bits, so mask 1011 with bits 0010 gives 1001.
        return ~(layerMask.Inverse() | LayerMaskEx.GetMask(layers));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string[] GetLayerNames(this LayerMask original)
    {
        List<string> names = new List<string>();

        // Checks all 32 bits in ascending layer order. Set bits whose layer has no name are left
        // out of the result.
        for (int i = 0; i < 32; ++i)
        {
            int shifted = 1 << i;
            if ((original & shifted) == shifted)
            {
                string layerName = LayerMask.LayerToName(i);
                if (!string.IsNullOrEmpty(layerName))
                {
                    names.Add(layerName);
                }
            }
        }

        return names.ToArray();
    }
}

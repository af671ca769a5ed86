/*
 * SetDirty accepts any Unity object and does nothing with it.
 */
using System;
using UnityEngine;

namespace Melvezo
{
    public static class EditorUtilityAccess
    {    
        static public void SetDirty(UnityEngine.Object target)
        {
        }
    }
}

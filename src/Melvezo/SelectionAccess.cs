/*
 * Contains reports false for every object, so nothing counts as selected.
 */
using System;
using UnityEngine;

namespace Melvezo
{
    public static class SelectionAccess
    {
        static public bool Contains(UnityEngine.Object obj)
        {        
            return false;
        }
    }
}

/*
 * Adds a KeyCode extension that tests whether a key falls in the contiguous enum range UpArrow
 * through LeftArrow.
 */
namespace IxmeZa
{
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public static class KeyCodeEx
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsArrowKey(this KeyCode keyCode)
        {
            return (int)KeyCode.UpArrow <= (int)keyCode && (int)keyCode <= (int)KeyCode.LeftArrow;
        }
    }
}

/*
 * Small generic helpers: Swap exchanges two variables through references, and GetVariableType
 * returns the static type T, not the runtime type.
 */
using System;

namespace Melvezo
{
    public class Util
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Util()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Swap<T>(ref T lhs, ref T rhs)
        {
            T t = lhs;
            lhs = rhs;
            rhs = t;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static System.Type GetVariableType<T>(T v)
        {
            // For an object variable holding a string, this returns typeof(object), where
            // v.GetType() would give string. A null v still works.
            return typeof(T);
        }

    }

}

/*
 * Holds a value of any IComparable T with no range check, because Clamp returns its input
 * unchanged and MinValue and MaxValue are ignored.
 */
using System;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    public class EnumVariable<T> : VariableBase<T> where T : IComparable
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EnumVariable()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EnumVariable(T value)
        {
            // Writes RawValue directly, so no ValueChanged handler runs at construction.
            RawValue = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Type EnumType()
        {
            return typeof(T);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override T Clamp(T value)
        {
            return value;
        }
    }
}

/*
 * A float VariableBase that defaults to the full float range. With range 0..1, a later Value = 5
 * is stored as 1, but the initial value itself is not clamped.
 */
using System.Runtime.CompilerServices;

namespace Melvezo
{
    public class FloatVariable : VariableBase<float>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FloatVariable() : base(float.MinValue, 0, float.MaxValue)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FloatVariable(float initialValue) : base(float.MinValue, initialValue, float.MaxValue)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FloatVariable(float minValue, float initialValue, float maxValue) : base(minValue, initialValue, maxValue)
        {
        }
    }
}

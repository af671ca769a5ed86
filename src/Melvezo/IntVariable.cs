/*
 * An int VariableBase that defaults to int.MinValue..int.MaxValue, where clamping never changes a
 * value. With range 1..10, setting Value = 0 stores 1, while the constructor's initial value is
 * kept unclamped.
 */
using System.Runtime.CompilerServices;

namespace Melvezo
{
    public class IntVariable : VariableBase<int>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IntVariable() : base(int.MinValue, 0, int.MaxValue)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IntVariable(int initialValue) : base(int.MinValue, initialValue, int.MaxValue)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IntVariable(int minValue, int initialValue, int maxValue) : base(minValue, initialValue, maxValue)
        {
        }
    }
}

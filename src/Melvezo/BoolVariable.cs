/*
 * A bool VariableBase whose range is false..true, so clamping never changes a value, plus a Toggle
 * that flips it.
 */
using System.Runtime.CompilerServices;

namespace Melvezo
{
    public class BoolVariable : VariableBase<bool>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BoolVariable() : base(false, false, true)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BoolVariable(bool initialValue) : base(false, initialValue, true)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Toggle()
        {
            // Goes through the Value setter, so ValueChanged fires.
            Value = !Value;

            return Value;
        }
    }
}

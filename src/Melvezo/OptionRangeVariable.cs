/*
 * A standalone clamped value holder for IComparable<T> types. A write to Value is clamped to
 * MinValue..MaxValue and ignored when nothing changes. Otherwise it is stored before ValueChanged
 * handlers run with the old and new values. The class mirrors VariableBase but does not derive
 * from it, and its Clamp is not virtual.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    public class OptionRangeVariable<T> where T : IComparable<T>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Action<T, T> _valueChanged = null;
        T _value;

        /// <summary>
        /// Public and mutable; changing a bound does not re-clamp the current value.
        /// </summary>
        public T MinValue;
        public T MaxValue;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public OptionRangeVariable(T minValue, T initialValue, T maxValue)
        {
            MinValue = minValue;
            // Stored without clamping or raising ValueChanged.
            _value = initialValue;
            MaxValue = maxValue;
        }

        public event Action<T, T> ValueChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                Action<T, T> originalEventValue;
                // Lock-free subscribe: build the combined delegate from a snapshot and install it
                // only if the field still holds that snapshot, retrying when another thread
                // changed it in between.
                Action<T, T> trackedEventValue = _valueChanged;
                do
                {
                    originalEventValue = trackedEventValue;
                    trackedEventValue = System.Threading.Interlocked.CompareExchange<Action<T, T>>(ref _valueChanged, (Action<T, T>)Delegate.Combine(originalEventValue, value), originalEventValue);
                }
                while (trackedEventValue != originalEventValue);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                Action<T, T> originalEventValue;
                Action<T, T> trackedEventValue = _valueChanged;
                do
                {
                    originalEventValue = trackedEventValue;
                    trackedEventValue = System.Threading.Interlocked.CompareExchange<Action<T, T>>(ref _valueChanged, (Action<T, T>)Delegate.Remove(originalEventValue, value), originalEventValue);
                }
                while (trackedEventValue != originalEventValue);
            }
        }

        public T Value
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _value;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                T clampedValue = Clamp(value);

                if (_value.Equals(clampedValue))
                    return;

                T oldValue;

                oldValue = _value;
                // Assigned before the handlers run, so a handler that reads Value already sees the
                // new value.
                _value = clampedValue;
                _valueChanged?.Invoke(oldValue, _value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public T Clamp(T value)
        {
            // With range 0..10, Clamp(-3) gives 0, Clamp(15) gives 10 and Clamp(4) gives 4; a
            // value equal to a bound returns that bound.
            if (MinValue.CompareTo(value) >= 0)
                return MinValue;
            if (value.CompareTo(MaxValue) >= 0)
                return MaxValue;

            return value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static implicit operator T(OptionRangeVariable<T> variable)
        {
            return variable._value;
        }
    }
}

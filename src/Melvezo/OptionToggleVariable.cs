/*
 * Stores a flag and exposes it as one of two T values: Value reads TrueValue when the flag is set
 * and FalseValue otherwise. Writing Value, writing ToggleValue and calling Toggle all end in the
 * ToggleValue setter. That setter raises ValueChanged with the old and new T values only when the
 * flag actually flips.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    public class OptionToggleVariable<T>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Action<T, T> _valueChanged = null;
        private bool _toggleValue = false;

        public T TrueValue;
        public T FalseValue;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public OptionToggleVariable(bool initial, T trueValue, T falseValue)
        {
            // Set before TrueValue and FalseValue are assigned; no handler can be subscribed yet,
            // so no event is raised.
            ToggleValue = initial;
            TrueValue = trueValue;
            FalseValue = falseValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public OptionToggleVariable(T initial, T trueValue, T falseValue)
        {
            // Any initial value not equal to trueValue starts the flag as false, even one that
            // also differs from falseValue.
            ToggleValue = initial.Equals(trueValue);
            TrueValue = trueValue;
            FalseValue = falseValue;
        }

        public event Action<T, T> ValueChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                Action<T, T> originalEventValue;
                // Same compare-and-swap retry loop as remove: combine with a snapshot and publish
                // only if the field is unchanged.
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

        public bool ToggleValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _toggleValue;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                T oldValue;

                if (_toggleValue.Equals(value))
                    return;

                // Captured through Value before the flag changes, so the event reports T values,
                // not bools. It fires even when TrueValue equals FalseValue.
                oldValue = Value;
                _toggleValue = value;
                _valueChanged?.Invoke(oldValue, Value);
            }
        }

        public T Value
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToggleValue ? TrueValue : FalseValue;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Anything other than TrueValue clears the flag. With TrueValue 60 and FalseValue
                // 30, setting 45 makes Value read 30.
                ToggleValue = TrueValue.Equals(value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Toggle()
        {
            ToggleValue = !ToggleValue;

            return _toggleValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static implicit operator T(OptionToggleVariable<T> toggle)
        {
            return toggle.Value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static implicit operator bool(OptionToggleVariable<T> toggle)
        {
            // Reads the flag, not Value, so the object can be used directly in a condition.
            return toggle._toggleValue;
        }
    }
}

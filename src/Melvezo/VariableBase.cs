/*
 * Provides the shared value holder behind the typed variables: a non-generic VariableBase root and
 * a generic VariableBase<T>. VariableBase<T> stores RawValue between public MinValue and MaxValue
 * bounds. A write to Value passes through the virtual Clamp and is dropped when the clamped result
 * equals the current value. Otherwise it updates RawValue and then notifies ValueChanged
 * subscribers with the old and new values.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    /// <summary>
    /// Carries no members; it gives every VariableBase&lt;T&gt; a common non-generic base type.
    /// </summary>
    public class VariableBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public VariableBase()
        {
        }
    }

    public class VariableBase<T> : VariableBase where T : IComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Action<T, T> _valueChanged = null;

        public T MinValue;
        public T MaxValue;
        /// <summary>
        /// Protected so subclasses can set it directly, which skips clamping and ValueChanged;
        /// EnumVariable's constructor does so.
        /// </summary>
        protected T RawValue;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected VariableBase()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected VariableBase(T minValue, T initialValue, T maxValue)
        {
            MinValue = minValue;
            // Stored as given; only later writes through Value are clamped.
            RawValue = initialValue;
            MaxValue = maxValue;
        }

        /// <summary>
        /// Private event holding the lock-free compare-and-swap subscription loop; the public
        /// ValueChanged below only forwards to it.
        /// </summary>
        private event Action<T, T> valueChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                Action<T, T> originalEventValue;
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

        public event Action<T, T> ValueChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                valueChanged += value;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                valueChanged -= value;
            }
        }

        public T Value
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return RawValue;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Virtual call, so a subclass override such as EnumVariable's pass-through decides
                // the stored value.
                T clampedValue = Clamp(value);

                if (RawValue.Equals(clampedValue))
                    return;

                T oldValue;

                oldValue = RawValue;
                RawValue = clampedValue;
                _valueChanged?.Invoke(oldValue, RawValue);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        virtual public T Clamp(T value)
        {
            // Strict comparisons: with range 0..100, Clamp(-5) returns 0, Clamp(250) returns 100,
            // and Clamp(100) returns its input.
            if (MinValue.CompareTo(value) > 0)
                return MinValue;

            if (value.CompareTo(MaxValue) > 0)
                return MaxValue;

            return value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void InvokeValueChanged(T oldValue, T newValue)
        {
            // Lets subclasses that wrote RawValue themselves notify the same subscribers as the
            // Value setter.
            _valueChanged?.Invoke(oldValue, newValue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static implicit operator T(VariableBase<T> variable)
        {
            return variable.RawValue;
        }
    }
}

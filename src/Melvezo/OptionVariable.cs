/*
 * Holds one value of type T and raises ValueChanged with the old and new values whenever an
 * assignment changes it, judged by the type's default equality; it also converts implicitly to T.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Melvezo
{
    public class OptionVariable<T>
    {
        T rawValue;

        public OptionVariable()
        {
            rawValue = default(T);
        }
        public OptionVariable(T value)
        {
            rawValue = value;
        }

        public T Value
        {
            get
            {
                return rawValue;
            }
            set
            {
                // Assigning an equal value raises no event. A null reference may be assigned
                // to clear the value.
                if (!EqualityComparer<T>.Default.Equals(value, rawValue))
                {
                    T oldValue = rawValue;
                    rawValue = value;

                    if (ValueChanged != null)
                    {
                        // Handlers run after the field is updated, so a handler that reads Value
                        // sees the new value.
                        ValueChanged(oldValue, rawValue);
                    }
                }
            }
        }

        public event Action<T, T> ValueChanged;

        /// <summary>
        /// The box must not be null, because the field is read from it directly.
        /// </summary>
        public static implicit operator T(OptionVariable<T> box)
        {
            return box.rawValue;
        }
    }
}

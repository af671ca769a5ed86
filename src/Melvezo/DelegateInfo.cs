using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    /// <summary>
    /// The receiver and method of a handler delegate, so a handler registered with one delegate
    /// instance can be found and unregistered with another one made from the same method.
    /// </summary>
    public struct DelegateInfo : IEquatable<DelegateInfo>
    {
        public static DelegateInfo Null { [MethodImpl(MethodImplOptions.NoInlining)] get { return default(DelegateInfo); } }

        public readonly object Target;
        public readonly MethodInfo Method;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DelegateInfo(Delegate dg)
        {
            Target = dg?.Target;
            Method = dg?.Method;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DelegateInfo(object target, MethodInfo method)
        {
            Target = target;
            Method = method;
        }

        public bool IsNull { [MethodImpl(MethodImplOptions.NoInlining)] get { return Method == null; } }

        /// <summary>
        /// Same receiver object (by reference) and same method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(DelegateInfo other)
        {
            return ReferenceEquals(Target, other.Target) && Method == other.Method;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object obj)
        {
            return obj is DelegateInfo other && Equals(other);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = Target == null ? 0 : RuntimeHelpers.GetHashCode(Target);
                return hash * -1521134295 + (Method == null ? 0 : Method.GetHashCode());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return Method == null ? "(null)" : Method.DeclaringType?.Name + "." + Method.Name;
        }
    }
}

/*
 * Adds an integer rank to EnumImpl values so they can be compared with <, <=, > and >=, each
 * operator comparing only the stored order numbers. Both operands must be of the same T. Two
 * values given the same order satisfy both <= and >=. A null operand throws NullReferenceException
 * when its order is read.
 */
using System.Runtime.CompilerServices;
using SilvervineServerEngine;

namespace EvtaRel
{
    public abstract class OrderedEnumImpl<T> : EnumImpl<T> where T : OrderedEnumImpl<T>
    {
        private readonly int order;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected OrderedEnumImpl(string name, int order) : base(name)
        {
            this.order = order;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator <(OrderedEnumImpl<T> x, OrderedEnumImpl<T> y)
        {
            return x.order < y.order;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator <=(OrderedEnumImpl<T> x, OrderedEnumImpl<T> y)
        {
            return x.order <= y.order;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator >(OrderedEnumImpl<T> x, OrderedEnumImpl<T> y)
        {
            return x.order > y.order;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator >=(OrderedEnumImpl<T> x, OrderedEnumImpl<T> y)
        {
            return x.order >= y.order;
        }
    }
}

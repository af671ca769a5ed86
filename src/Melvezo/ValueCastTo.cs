/*
 * Converts a value between types through a compiled checked-conversion lambda, built once per type
 * pair by Cache's static initializer and reused afterwards.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Melvezo
{
    public class ValueCastTo
    {
        protected static class Cache<TTo, TFrom>
        {
            public static readonly System.Func<TFrom, TTo> Caster = Get();

            private static System.Func<TFrom, TTo> Get()
            {
                ParameterExpression p = Expression.Parameter(typeof(TFrom), "from");
                // Checked: ValueCastTo<byte>.From(300) throws OverflowException; a pair with no
                // conversion fails while building, surfacing as TypeInitializationException.
                UnaryExpression c = Expression.ConvertChecked(p, typeof(TTo));
                return Expression.Lambda<System.Func<TFrom, TTo>>(c, p).Compile();
            }
        }
    }

    public class ValueCastTo<TTo> : ValueCastTo
    {
        public static TTo From<TFrom>(TFrom from)
        {
            return Cache<TTo, TFrom>.Caster(from);
        }
    }
}

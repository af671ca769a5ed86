/*
 * Wraps a class reference that is looked up by type on first read of Ref and then kept in Raw;
 * every operator reads through Ref.
 */
using System.Runtime.CompilerServices;

namespace Melvezo
{
    public struct DynRef<T> where T : class
    {
        public T Raw;

        public T Ref
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // A null lookup result leaves Raw null, so the next read looks up again.
                if (Raw == null)
                {
                    Raw = GameSystem.TypeCatalog.Find<T>(null);
                }
                return Raw;
            }
        }
        /// <summary>
        /// The operator receives a copy of the struct, so a value found here is cached only in that
        /// copy, not in the caller's variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static implicit operator T(DynRef<T> value)
        {
            return value.Ref;
        }

        /// <summary>
        /// Defining true and false lets a DynRef be used directly in if conditions and in
        /// &amp;&amp; or || expressions.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator true(DynRef<T> value)
        {
            return value.Ref != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator false(DynRef<T> value)
        {
            return value.Ref == null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator !(DynRef<T> value)
        {
            return value.Ref == null;
        }
    }
}

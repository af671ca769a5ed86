/*
 * Pooled spawning of resettable entities. One static Pool, declared in the non-generic base, is
 * shared by every EntityPool<T>. Spawn takes an instance from that pool, casts it to the
 * IResettableEntity interface whose arity matches the argument count, and calls Setup. Despawn
 * runs Cleanup and hands the instance back to the pool.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    public class EntityPool
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public EntityPool()
        {
        }

        /// <summary>
        /// Declared on the non-generic class, so a single Pool instance serves every closed
        /// EntityPool&lt;T&gt;.
        /// </summary>
        protected static Pool Pool = new Pool();
    }

    public class EntityPool<T> : EntityPool where T : class, IResettableEntityBase, new()
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public EntityPool()
        {
        }


        /// <summary>
        /// If T does not implement IResettableEntity, an error is logged and null is returned; the
        /// spawned instance is not handed back to the pool.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static T Spawn()
        {
            T e = Pool.Spawn<T>();

            var re = e as IResettableEntity;
            if (re == null)
            {
                Debug.LogError("EntityPool.Spawn(): Can't spawn with 0 argument: " + typeof(T));
                return null;
            }

            re.Setup();

            return e;
        }

        /// <summary>
        /// The argument-taking overloads follow the same pattern, checking
        /// IResettableEntity&lt;T1&gt;, &lt;T1, T2&gt; or &lt;T1, T2, T3&gt; before calling Setup.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static T Spawn<T1>(T1 arg1)
        {
            T e = Pool.Spawn<T>();

            var re = e as IResettableEntity<T1>;
            if (re == null)
            {
                Debug.LogError("EntityPool.Spawn(): Can't spawn with 1 argument: " + typeof(T));
                return null;
            }

            re.Setup(arg1);

            return e;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static T Spawn<T1, T2>(T1 arg1, T2 arg2)
        {
            T e = Pool.Spawn<T>();

            var re = e as IResettableEntity<T1, T2>;
            if (re == null)
            {
                Debug.LogError("EntityPool.Spawn(): Can't spawn with 2 argument: " + typeof(T));
                return null;
            }

            re.Setup(arg1, arg2);

            return e;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static T Spawn<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3)
        {
            T e = Pool.Spawn<T>();

            IResettableEntity<T1, T2, T3> re = e as IResettableEntity<T1, T2, T3>;
            if (re == null)
            {
                Debug.LogError("EntityPool.Spawn(): Can't spawn with 3 argument: " + typeof(T));
                return null;
            }

            re.Setup(arg1, arg2, arg3);

            return e;
        }
        
        /// <summary>
        /// Null is ignored. Cleanup runs before Despawn, so instances go back to the pool
        /// uninitialized and are set up again on their next Spawn.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Despawn(T e)
        {
            if (e == null)
                return;

            e.Cleanup();
            Pool.Despawn(e);
        }
        
        /// <summary>
        /// Same as the value overload, but it also sets the caller's variable to null so the
        /// despawned instance cannot be reached through it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Despawn(ref T e)
        {
            if (e == null)
                return;

            e.Cleanup();
            Pool.Despawn(e);
            e = null;
        }
    }
}

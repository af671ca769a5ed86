using System;
using System.Collections.Generic;
using System.Diagnostics;
using JetBrains.Annotations;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    //! A wise pool manager that supports spawn by type. You don't need to worry about the collision issue.
    public class Pool
    {
        /// <summary>
        /// Keyed by exact runtime type, because Despawn files objects under obj.GetType(). A
        /// derived instance lands in its own list and is never returned by Spawn of its base type.
        /// </summary>
        Dictionary<Type, List<object>> poolMap = new Dictionary<Type, List<object>>();

        //! Default constructor
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Pool() { }

        //! Get a free object from a pool, or a different single type objct create, always success
        /*!
            \param T type parameter
            \return T or null
        */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public T Spawn<T>()
            where T : class, new()
        {
            List<object> pool = poolMap.GetOrDefault(typeof(T));

            if (pool == null)
            {
                // Pre-allocate like 8 count, in order to avoid fragmentation
                pool = new List<object>(8);
                // The list is registered even on a miss, so a later Despawn of this type finds it.
                // A missing list and an empty one both lead to allocation below.
                poolMap.Add(typeof(T), pool);
            }

            if (pool.Count == 0)
                return new T();

            // A reused object keeps whatever state it had when despawned. Nothing here resets it,
            // so callers must reinitialize it.
            object obj = pool.RemoveLast<object>();
            // Every entry in this list was despawned with runtime type exactly T, so this cast
            // does not yield null.
            return obj as T;
        }

        //! Get a free object from a pool, success if capable
        /*!
            \param T type parameter
            \return T or null
        */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public T SpawnIfCapable<T>()
            where T : class
        {
            List<object> pool = poolMap.GetOrDefault(typeof(T));

            if (pool == null)
            {
                // Pre-allocate like 8 count, in order to avoid fragmentation
                pool = new List<object>(8);
                poolMap.Add(typeof(T), pool);
            }

            // Without a new() constraint nothing can be created, so an empty pool returns null and
            // callers must check for it.
            if (pool.Count == 0)
                return null;

            object obj = pool.RemoveLast<object>();
            return obj as T;
        }

        //! Spawn object by type, not type parameter.
        /*!
            \param t A type instance.
            \return A new instance of an object.
        */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Spawn(Type t)
        {
            List<object> pool = poolMap.GetOrDefault(t);

            if (pool == null)
            {
                // Pre-allocate like 8 count, in order to avoid fragmentation
                pool = new List<object>(8);
                poolMap.Add(t, pool);
            }

            // Activator.CreateInstance needs a public parameterless constructor on t and throws
            // otherwise. Abstract types and interfaces throw as well.
            if (pool.Count == 0)
                return Activator.CreateInstance(t);

            return pool.RemoveLast<object>();
        }

        //! Despawn object and push it into the Pool
        /*!
            \param obj object instance
        */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Despawn(object obj)
        {
            // obj must not be null, because GetType on null throws NullReferenceException before
            // anything is pooled.
            Type t = obj.GetType();

            List<object> pool = poolMap.GetOrDefault(t);

            if (pool == null)
            {
                pool = new List<object>(8);

                poolMap.Add(t, pool);
            }

            // Conditional("SUF_DEBUG") removes this call unless the symbol is defined. In other
            // builds a repeated Despawn stores the same object twice, and two later spawns return
            // the same instance.
            DebugCheckDuplication(pool, obj);

            pool.Add(obj);
        }
        //! Clear the Pool
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
            // Drops every list. Pooled objects become collectable if nothing else references them,
            // and later spawns allocate anew.
            poolMap.Clear();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [AssertionMethod, Conditional("SUF_DEBUG")]
        void DebugCheckDuplication(List<object> pool, object obj)
        {
            // Contains is a linear scan, so each checked Despawn costs time proportional to the
            // pool size.
            if (pool.Contains(obj))
                throw new Exception("Same object despawned again: " + obj.GetType());
        }
    }


    //! A strongly typed based object pool
    /*!
        \param T Must be a concrete type
    */    
    public class Pool<T>
        where T : class, new()
    {
        List<T> pool;

        //! Default constructor that initializes the list object to default
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Pool()
        {
            pool = new List<T>();
        }

        //! Constructor that specifies the capacity of the list object in advance.
        /*!
            \param capacity The capacity of the list object.
        */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Pool(int capacity)
        {
            pool = new List<T>(capacity);
        }

        //! Spawn an object from pool that is not being in use or new object
        /*!
            \return an object of instance T
        */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public T Spawn()
        {
            // An empty pool allocates instead of failing. There is no upper bound, so the list
            // grows to the largest number of objects despawned without a spawn in between.
            return pool.Count != 0 ? pool.RemoveLast<T>() : new T();
        }

        //! Despawn an object that is no longer used to be used latter
        /*!
            \param obj an object of instance T
        */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Despawn(T obj)
        {
            DebugCheckDuplication(obj);

            pool.Add(obj);
        }

        //! Clear the pool object entirly to be GC-ed more eagarly.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
            pool.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Conditional("SUF_DEBUG"), AssertionMethod]
        void DebugCheckDuplication(T obj)
        {
            if (pool.Contains(obj))
                throw new Exception("Same object despawned again: " + obj.GetType());
        }
    }


    //! Multi thread aware pool manager that supports spawn by type. You don't need to worry about the collision issue.
    public class SyncPool
    {
        Dictionary<Type, List<object>> syncPoolMap = new Dictionary<Type, List<object>>();

        //! Default constructor
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SyncPool()
        {
        }
        //! Get a free object from a pool, or a different single type objct create, always success
        /*!
            \param T type parameter
            \return T
        */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public T Spawn<T>()
            where T : class, new()
        {
            // Spawns, despawns and clears of every type serialize on this one private dictionary.
            // It is never reassigned, so every caller locks the same object.
            lock (syncPoolMap) // thread-safe
            {
                List<object> pool = syncPoolMap.GetOrDefault(typeof(T));

                if (pool == null)
                {
                    // Pre-allocate like 8 count, in order to avoid fragmentation
                    pool = new List<object>(8);
                    syncPoolMap.Add(typeof(T), pool);
                }

                if (pool.Count == 0)
                    return new T();

                object obj = pool.RemoveLast();
                return obj as T;
            }
        }

        //! Despawn a object
        /*!
            \param obj object instance
        */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Despawn(object obj)
        {
            lock (syncPoolMap) // thread-safe
            {
                var t = obj.GetType();

                List<object> pool = syncPoolMap.GetOrDefault(t);

                if (pool == null)
                {
                    pool = new List<object>(8);
                    syncPoolMap.Add(t, pool);
                }

                // Runs inside the lock, so the duplicate scan and the Add see the same list state.
                DebugCheckDuplication(pool, obj);

                pool.Add(obj);
            }
        }

        //! Clear the Pool
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
            lock (syncPoolMap) // thread-safe
            {
                syncPoolMap.Clear();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [AssertionMethod, Conditional("SUF_DEBUG")]
        void DebugCheckDuplication(List<object> pool, object obj)
        {
            if (pool.Contains(obj))
                throw new Exception("Same object despawned again: " + obj.GetType());
        }

    }


    //!  A strongly typed based multi thread aware object pool
    /*!
        \param T Must be a concrete type
    */
    public class SyncPool<T>
        where T : class, new()
    {
        List<T> pool;

        //! Default constructor that initializes the list object to default
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SyncPool()
        {
            pool = new List<T>();
        }
        //! Constructor that specifies the capacity of the list object in advance.
        /*!
            \param capacity The capacity of the list object.
        */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SyncPool(int capacity)
        {
            pool = new List<T>(capacity);
        }

        //! Spawn an object from pool that is not being in use or new object
        /*!
            \return an object of instance T
        */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public T Spawn()
        {
            // Locks on the list itself. Clear empties it in place rather than replacing it, so
            // every caller keeps locking the same object.
            lock (pool) // thread-safe
            {
                return pool.Count != 0 ? pool.RemoveLast<T>() : new T();
            }
        }

        //! Despawn an object that is no longer used to be used latter
        /*!
            \param obj an object of instance T
        */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Despawn(T obj)
        {
            lock (pool) // thread-safe
            {
                DebugCheckDuplication(obj);

                pool.Add(obj);
            }
        }

        //! Clear the pool object entirly to be GC-ed more eagarly.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
            lock(pool) // thread-safe
            {
                pool.Clear();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Conditional("SUF_DEBUG"), AssertionMethod]
        void DebugCheckDuplication(T obj)
        {
            if (pool.Contains(obj))
                throw new Exception("Same object despawned again: " + obj.GetType());
        }

    }
}

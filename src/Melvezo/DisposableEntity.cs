namespace Melvezo
{
    using System.Runtime.CompilerServices;
    using UnityEngine;

    /// <summary>
    /// Entity that can allocate system resource and must be properly deallocated before GC destroy it
    /// </summary>
    public abstract class DisposableEntity : EntityBase, IDisposableEntity
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected DisposableEntity()
        {
        }

        /// <summary>
        /// Interface method for initializing entity
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize()
        {
            // A second Initialize is refused and logged, so setup runs at most once per successful
            // initialize.
            if (this.IsInitialized)
            {
                UnityEngine.Debug.LogError("DisposableEntity.Initialize(): Already initialized: " + base.GetType().FullName );
                return;
            }

            // Injection happens before OnInitialize so the override can use injected members.
            EntitySystem.Inject(this);
            if (this.OnInitialize() == false)
            {
                // On failure the entity is cleaned up and uninjected but never registered, and
                // IsInitialized stays false, so Initialize may be tried again.
                this.OnCleanup();
                EntitySystem.Uninject(this);
                return;
            }

            // Only successfully initialized entities are registered, and the flag is set last.
            EntitySystem.Register(this);
            this.IsInitialized = true;
        }

        /// <summary>
        /// Virtual function for initializing entity
        /// Each entity should override this function and do initializing things which doesn't required any arguments
        /// </summary>
        /// <returns>True if initializing succeed</returns>
        protected abstract bool OnInitialize();
    }

    public abstract class DisposableEntity<T1> : EntityBase, IDisposableEntity<T1>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected DisposableEntity()
        {
        }

        /// <summary>
        /// See <see cref="IDisposableEntity.Initialize"/>
        /// </summary>
        /// <param name="arg1">See <see cref="IDisposableEntity.Initialize(T1)"/> </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize(T1 arg1)
        {
            if (this.IsInitialized)
            {
                UnityEngine.Debug.LogError("DisposableEntity.Initialize(): Already initialized: " + base.GetType().FullName );
                return;
            }

            EntitySystem.Inject(this);
            if (this.OnInitialize(arg1) == false)
            {
                this.OnCleanup();
                EntitySystem.Uninject(this);
                return;
            }

            EntitySystem.Register(this);
            this.IsInitialized = true;
        }

        /// <summary>
        /// Virtual function for initializing entity
        /// Each entity should override this function and do initializing things which doesn't required any arguments
        /// </summary>
        /// <returns>True if initializing succeed</returns>
        protected abstract bool OnInitialize(T1 arg1);
    }

    public abstract class DisposableEntity<T1, T2> : EntityBase, IDisposableEntity<T1, T2>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected DisposableEntity()
        {
        }

        /// <summary>
        /// See <see cref="IDisposableEntity.Initialize"/>
        /// </summary>
        /// <param name="arg1">See <see cref="IDisposableEntity.Initialize(T1,T2)"/> </param>
        /// <param name="arg2">See <see cref="IDisposableEntity.Initialize(T1,T2)"/> </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize(T1 arg1, T2 arg2)
        {
            if (this.IsInitialized)
            {
                UnityEngine.Debug.LogError("DisposableEntity.Initialize(): Already initialized: " + base.GetType().FullName );
                return;
            }

            EntitySystem.Inject(this);
            if (this.OnInitialize(arg1, arg2) == false)
            {
                this.OnCleanup();
                EntitySystem.Uninject(this);
                return;
            }

            EntitySystem.Register(this);
            this.IsInitialized = true;
        }

        /// <summary>
        /// Virtual function for initializing entity
        /// Each entity should override this function and do initializing things which doesn't required any arguments
        /// </summary>
        /// <returns>True if initializing succeed</returns>
        protected abstract bool OnInitialize(T1 arg1, T2 arg2);
    }

    public abstract class DisposableEntity<T1, T2, T3> : EntityBase, IDisposableEntity<T1, T2, T3>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected DisposableEntity()
        {
        }

        /// <summary>
        /// See <see cref="IDisposableEntity.Initialize"/>
        /// </summary>
        /// <param name="arg1">See <see cref="IDisposableEntity.Initialize(T1,T2,T3)"/> </param>
        /// <param name="arg2">See <see cref="IDisposableEntity.Initialize(T1,T2,T3)"/> </param>
        /// <param name="arg3">See <see cref="IDisposableEntity.Initialize(T1,T2,T3)"/> </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize(T1 arg1, T2 arg2, T3 arg3)
        {
            if (this.IsInitialized)
            {
                UnityEngine.Debug.LogError("DisposableEntity.Initialize(): Already initialized: " + base.GetType().FullName );
                return;
            }

            EntitySystem.Inject(this);
            if (this.OnInitialize(arg1, arg2, arg3) == false)
            {
                this.OnCleanup();
                EntitySystem.Uninject(this);
                return;
            }

            EntitySystem.Register(this);
            this.IsInitialized = true;
        }

        /// <summary>
        /// Virtual function for initializing entity
        /// Each entity should override this function and do initializing things which doesn't required any arguments
        /// </summary>
        /// <returns>True if initializing succeed</returns>
        protected abstract bool OnInitialize(T1 arg1, T2 arg2, T3 arg3);
    }
}

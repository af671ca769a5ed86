/*
 * Base class that gives every entity a sequential Id and an initialized flag, plus protected
 * begin, end and revoke helpers that subclasses call around their own initialization or setup.
 * Begin steps inject the entity into EntitySystem. End steps register it and set IsInitialized.
 * Revoke steps run OnCleanup and undo the injection without any registration. Cleanup tears down a
 * completed lifecycle only while IsInitialized is true. BeginSetup calls Cleanup first, so a
 * set-up entity can be set up again; BeginInitialize does not.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    public abstract class EntityBase
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool m_isInitialized;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int m_id;

        /// <summary>
        /// One counter shared by all subclasses, so Ids are unique across every entity type in the
        /// process.
        /// </summary>
        private static int s_id = 0;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected EntityBase()
        {
            // Pre-increment: the first entity moves s_id from 0 to 1 and gets Id 1, the next gets
            // Id 2.
            Id = s_id = s_id + 1;
        }


        //=================================================================
        // Property
        //=================================================================
        public bool IsInitialized
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_isInitialized; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected set { m_isInitialized = value; }
        }

        public int Id
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_id; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private set { m_id = value; }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void Update()
        {
        }

        /// <summary>
        /// Runs OnCleanup before Unregister and Uninject, and clears the flag last. Any later call
        /// returns immediately until the entity is initialized again.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void Cleanup()
        {
            if (IsInitialized == false)
                return;

            OnCleanup();

            EntitySystem.Unregister(this);
            EntitySystem.Uninject(this);

            IsInitialized = false;
        }

        protected abstract void OnCleanup();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void BeginInitialize()
        {
            EntitySystem.Inject(this);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void EndInitialize()
        {
            EntitySystem.Register(this);
            IsInitialized = true;
        }

        /// <summary>
        /// Used when initialization fails after BeginInitialize. Nothing was registered, so only
        /// Uninject is needed, and IsInitialized is left unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void RevokeInitialize()
        {
            OnCleanup();
            EntitySystem.Uninject(this);
        }

        /// <summary>
        /// Cleanup runs first to tear down a previous setup when IsInitialized is true, which lets
        /// a reused instance be set up again.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void BeginSetup()
        {
            Cleanup();
            EntitySystem.Inject(this);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void EndSetup()
        {
            EntitySystem.Register(this);
            IsInitialized = true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void RevokeSetup()
        {
            OnCleanup();
            EntitySystem.Uninject(this);
        }
    }
}

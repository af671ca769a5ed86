/*
 * Sets up state-machine parts in a fixed order and gives them a typed context. Setup first runs
 * Cleanup, then injects the part into EntitySystem and calls the subclass's OnSetup. Only if that
 * returns true is the part registered and marked initialized; otherwise OnCleanup runs, the
 * injection is undone and IsInitialized is left unchanged. FormalFSMPart<TContext> keeps the
 * object passed to SetContext as a TContext.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    public abstract class FormalFSMPartBase : FSMPartBase, IResettableEntity, IResettableEntityBase, IEntityBase
    {
        public abstract void SetContext(object context);

        protected abstract bool OnSetup();

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected FormalFSMPartBase() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Setup()
        {
            Cleanup();

            EntitySystem.Inject(this);
            if (OnSetup() == false)
            {
                OnCleanup();
                EntitySystem.Uninject(this);
                return;
            }
            EntitySystem.Register(this);
            IsInitialized = true;
        }
    }

    public abstract class FormalFSMPart<TContext> : FormalFSMPartBase where TContext : class
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TContext context = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected FormalFSMPart() { }

        public TContext Context
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => context;
            [MethodImpl(MethodImplOptions.NoInlining)]
            protected set => context = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetContext(object context)
        {
            // The as-cast stores null, rather than throwing, when the object is not a TContext.
            Context = context as TContext;
        }
    }
}

/*
 * Defines parts owned by an FSM: a field attribute for injecting them, a base that holds the
 * owning FSM, and four FSMPart variants taking zero to three setup arguments. Each Setup clears
 * earlier state, injects dependencies and runs the subclass's OnSetup. Only if that succeeds does
 * it register the part with EntitySystem and mark it initialized; otherwise it runs OnCleanup and
 * reverses the injection.
 */
using System;
using JetBrains.Annotations;

namespace Melvezo
{
    /// <summary>
    /// MeansImplicitUse tells JetBrains code analysis that marked fields are read and assigned from
    /// outside, so they aren't flagged as unused.
    /// </summary>
    [MeansImplicitUse(ImplicitUseKindFlags.Access | ImplicitUseKindFlags.Assign), AttributeUsage(AttributeTargets.Field)]
    public class FSMPartAttribute : PartAttribute
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public FSMPartAttribute() : this(null)
        {
        }

        /// <summary>
        /// The filter is handed to PartAttribute unchanged; the parameterless form passes null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public FSMPartAttribute(object filter) : base(filter)
        {
        }
    }

    public abstract class FSMPartBase : EntityBase
    {
        /// <summary>
        /// This is the owning state machine; nothing in these classes assigns it, so it is set from
        /// outside through Fsm.
        /// </summary>
        FSM m_Fsm;
        protected FSMPartBase()
        {
        }

        public FSM Fsm
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => m_Fsm;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set => m_Fsm = value;
        }
    }

    public abstract class FSMPart : FSMPartBase, IResettableEntity
    {
        protected FSMPart()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Setup()
        {
            // Cleanup runs first, so a part that is set up again drops its earlier state before it
            // is re-injected.
            Cleanup();

            EntitySystem.Inject(this);

            if (!OnSetup())
            {
                // On a failed setup the subclass tears down what OnSetup built and the injection
                // is reversed. The part is never registered, and IsInitialized isn't set here.
                OnCleanup();
                EntitySystem.Uninject(this);
                return;
            }

            EntitySystem.Register(this);
            IsInitialized = true;
        }

        protected abstract bool OnSetup();
    }

    /// <summary>
    /// This variant follows the same Setup sequence as FSMPart, with one argument passed through to
    /// OnSetup; the two- and three-argument variants below match it step for step.
    /// </summary>
    public abstract class FSMPart<T1> : FSMPartBase, IResettableEntity<T1>
    {
        protected FSMPart()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Setup(T1 arg1)
        {
            Cleanup();

            EntitySystem.Inject(this);

            if (!OnSetup(arg1))
            {
                OnCleanup();
                EntitySystem.Uninject(this);
                return;
            }

            EntitySystem.Register(this);
            IsInitialized = true;
        }

        protected abstract bool OnSetup(T1 arg1);
    }

    public abstract class FSMPart<T1, T2> : FSMPartBase, IResettableEntity<T1, T2>
    {
        protected FSMPart()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Setup(T1 arg1, T2 arg2)
        {
            Cleanup();

            EntitySystem.Inject(this);

            if (!OnSetup(arg1, arg2))
            {
                OnCleanup();
                EntitySystem.Uninject(this);
                return;
            }

            EntitySystem.Register(this);
            IsInitialized = true;
        }

        protected abstract bool OnSetup(T1 arg1, T2 arg2);
    }

    public abstract class FSMPart<T1, T2, T3> : FSMPartBase, IResettableEntity<T1, T2, T3>
    {
        protected FSMPart()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Setup(T1 arg1, T2 arg2, T3 arg3)
        {
            Cleanup();

            EntitySystem.Inject(this);

            if (!OnSetup(arg1, arg2, arg3))
            {
                OnCleanup();
                EntitySystem.Uninject(this);
                return;
            }

            EntitySystem.Register(this);
            IsInitialized = true;
        }

        protected abstract bool OnSetup(T1 arg1, T2 arg2, T3 arg3);
    }
}

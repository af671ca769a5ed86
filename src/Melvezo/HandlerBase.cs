/*
 * Adapts typed delegates to one untyped interface that takes a message object and returns a bool.
 * Each subclass binds its delegate in Setup, which returns false when the delegate is not the
 * expected type, and casts the message to T when called. RegularHandler calls an action and
 * ChainHandler passes the delegate's bool back. ChoreHandler starts coroutines through Chore and
 * keeps a list of them to skip, restart or cancel by scheme. ThreadedHandler hands the message to
 * the shared DispatcherThreadPool, which later calls back on a worker thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    public abstract class HandlerBase
    {
        public DelegateInfo DelegateInfo;
        public HandlerDesc Desc;
        /// <summary>
        /// Every Setup sets this back to false.
        /// </summary>
        public bool WillBeUnregistered;

        public abstract bool Setup(Delegate dg, HandlerDesc desc);
        /// <summary>
        /// Only ChainHandler returns a value from its delegate; the other handlers here always
        /// return false.
        /// </summary>
        public abstract bool Handle(object msg);
        public abstract string Dump();

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected HandlerBase()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Cleanup()
        {
            // Reuses Setup with a null delegate, so the typed cast yields null, the delegate is
            // dropped and Desc returns to its default.
            Setup(null, HandlerDesc.Default);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(DelegateInfo dgInfo, HandlerDesc desc)
        {
            // Matches on the delegate and on Desc's traits through TraitEquals rather than full
            // equality, so two registrations of one delegate with matching traits compare equal.
            return DelegateInfo.Equals(dgInfo) && Desc.TraitEquals(desc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(HandlerBase h)
        {
            return DelegateInfo.Equals(h.DelegateInfo) && Desc.TraitEquals(h.Desc);
        }
    }

    public class RegularHandler<T> : HandlerBase where T : MessageCore
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RegularHandler()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Setup(Delegate dg, HandlerDesc desc)
        {
            DelegateInfo = new DelegateInfo(dg);
            Desc = desc;
            WillBeUnregistered = false;
            // With as, a delegate of another signature gives null, and Setup reports the mismatch
            // by returning false.
            handler = dg as Action<T>;
            return handler != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Handle(object msg)
        {
            // A message that is not a T reaches the delegate as null.
            handler(msg as T);
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string Dump()
        {
            return handler.Method.DumpString() + " / " + Desc.Priority;
        }

        private Action<T> handler;
    }

    public class ChainHandler<T> : HandlerBase where T : MessageCore
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ChainHandler()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Setup(Delegate dg, HandlerDesc desc)
        {
            DelegateInfo = new DelegateInfo(dg);
            Desc = desc;
            WillBeUnregistered = false;
            handler = dg as Func<T, bool>;
            return handler != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Handle(object msg)
        {
            // The delegate's result is returned unchanged.
            return handler(msg as T);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string Dump()
        {
            return handler.Method.DumpString() + " / " + Desc.Priority;
        }

        private Func<T, bool> handler;
    }

    public class ChoreHandler<T> : HandlerBase where T : MessageCore
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ChoreHandler()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Setup(Delegate dg, HandlerDesc desc)
        {
            // Cleanup runs first so chores from the previous binding are cancelled or dropped
            // according to the old Desc.Scheme before Desc is overwritten.
            Cleanup();
            DelegateInfo = new DelegateInfo(dg);
            Desc = desc;
            WillBeUnregistered = false;
            handler = dg as Func<T, IEnumerator>;
            // Set even if the cast fails, so a later Cleanup still resets the fields.
            isInitialized = true;
            return handler != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Cleanup()
        {
            if (isInitialized == false)
            {
                return;
            }

            if (chores.Count > 0)
            {
                // Only managed schemes cancel running chores; for unmanaged ones the list is
                // cleared and the chores keep running.
                if (Desc.Scheme == ChoreScheme.SingleManaged ||
                    Desc.Scheme == ChoreScheme.SingleRebootManaged ||
                    Desc.Scheme == ChoreScheme.MultipleManaged)
                {
                    chores.CancelAll();
                }

                chores.Clear();
            }

            handler = null;
            DelegateInfo = DelegateInfo.Null;
            Desc = HandlerDesc.Default;
            isInitialized = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Handle(object msg)
        {
            // Single and reboot schemes keep at most one tracked chore, so the first entry is the
            // current one.
            var chore = chores.Count > 0 ? chores[0] : null;
            switch (Desc.Scheme)
            {
                // Not tracked, so Cleanup cannot cancel these chores.
                case ChoreScheme.Multiple:
                    Chore.Execute(handler(msg as T));
                    break;
                case ChoreScheme.MultipleManaged:
                    for (var i = 0; i < chores.Count; ++i)
                    {
                        var ccc = chores[i];
                        if (ccc.IsExecuting == false)
                        {
                            // Decrementing i makes the loop check index i again, since another
                            // element now sits there. For example, [A finished, B running]: A is
                            // removed at 0, i goes to -1 then 0, and B is checked.
                            chores.SwitchingRemoveAt(i--);
                        }
                    }

                    chores.Add(Chore.Execute(handler(msg as T)));
                    break;
                case ChoreScheme.Single:
                case ChoreScheme.SingleManaged:
                    // While the current chore runs, the new message is ignored.
                    if (chore != null)
                    {
                        if (chore.IsExecuting)
                        {
                            break;
                        }

                        chores.RemoveAt(0);
                    }

                    chores.Add(Chore.Execute(handler(msg as T)));
                    break;
                case ChoreScheme.SingleReboot:
                case ChoreScheme.SingleRebootManaged:
                    // Unlike Single, a running chore is cancelled and replaced by one for the new
                    // message.
                    if (chore != null)
                    {
                        if (chore.IsExecuting)
                        {
                            chore.Cancel();
                        }

                        chores.RemoveAt(0);
                    }

                    chores.Add(Chore.Execute(handler(msg as T)));
                    break;
                default:
                    Debug.LogError("ChoreDispatchHandler.Handle(): Can't reach here: " + typeof(T).FullName);
                    break;
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string Dump()
        {
            return handler.Method.DumpString() + " / " + Desc.Priority + " / " + Desc.Scheme;
        }

        private bool isInitialized;
        private List<Chore> chores = new List<Chore>();
        private Func<T, IEnumerator> handler;
    }

    public class ThreadedHandler<T> : HandlerBase, IThreadedHandler where T : MessageCore
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ThreadedHandler()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Setup(Delegate dg, HandlerDesc desc)
        {
            DelegateInfo = new DelegateInfo(dg);
            Desc = desc;
            WillBeUnregistered = false;
            handler = dg as Action<T>;
            return handler != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Handle(object msg)
        {
            // Runs on the calling thread and returns once the message is queued; the delegate runs
            // later on a pool worker through the explicit interface method below.
            GameSystem.DispatcherThreadPool.Handle(this, msg);
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string Dump()
        {
            return handler.Method.DumpString() + " / " + Desc.Priority + " / " + Desc.Scheme;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IThreadedHandler.Handle(object msg)
        {
            // Called on a pool worker thread, with the same as-cast to T as the other handlers.
            handler(msg as T);
        }

        private Action<T> handler;
    }
}

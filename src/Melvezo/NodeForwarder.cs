/*
 * Routes messages for a Unity component to a dispatcher chosen once per Setup. That dispatcher is
 * the one from the NodeForwardComponent on the same object if there is one, otherwise the global
 * GameSystem.Dispatcher. Setup must run before Dispatch or GetTargetNode. The lookup happens
 * lazily on first use and is then cached, and calling Setup again resets the cache.
 */
using System.Runtime.CompilerServices;

using UnityEngine;

namespace Melvezo
{
    public partial class NodeForwarder
    {
        private Component				owner;
        private bool					isCached;
        private Dispatcher				dispatcher;

        public bool IsInitialized
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return owner != null; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Setup(Component owner_)
        {
            owner		= owner_;
            // Clearing the flag makes the next call look up the forwarding component again, for
            // example for a new owner.
            isCached	= false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Dispatch(object receiver, MessageBase msg, object filter)
        {
            Dispatcher dispatcher = GetDispatcher();
            return dispatcher.Dispatch(receiver, msg, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Transform GetTargetNode(bool useCached = true)
        {
            // Called so that forwardCompo is looked up; the returned dispatcher is ignored.
            GetDispatcher();
            if (forwardCompo != null)
            {
                return forwardCompo.GetTargetNode(useCached);
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dispatcher GetDispatcher()
        {
            if (!IsInitialized)
            {
                Debug.LogError("NodeForwarder.GetDispatcher(): Not setuped. Invoke Setup() before use.");
                // This fallback is not stored in the cache, so it is returned on each call until
                // Setup runs.
                return GameSystem.Dispatcher;
            }

            if (!isCached)
            {
                forwardCompo = owner.GetComponent<NodeForwardComponent>();
                if (forwardCompo != null)
                {
                    dispatcher = forwardCompo.GetDispatcher(true);
                }
                else
                {
                    dispatcher = GameSystem.Dispatcher;
                }
                isCached = true;
            }
            return dispatcher;
        }
    }
} // namespace Melvezo

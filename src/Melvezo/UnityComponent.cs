/*
 * Gives a MonoBehaviour message handling by registering its methods with GameSystem's global
 * dispatcher and, if a DispatcherNodeComponent sits on the same object, with that node's
 * dispatcher. Dispatch and DispatchTo send through the node forwarder, while InnerDispatch sends
 * only to the local node. Registration runs once, from Awake or OnEnable, whichever comes first,
 * and is undone only in OnDestroy.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
	public partial class UnityComponent : MonoBehaviour
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Dispatch(MessageBase msg, object filter)
		{
			// A null receiver sends to all receivers; DispatchTo passes a specific one.
			return nodeForwarder.Dispatch(null, msg, filter);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool DispatchTo(object receiver, MessageBase msg, object filter)
		{
			return nodeForwarder.Dispatch(receiver, msg, filter);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool InnerDispatch(MessageBase msg, object filter)
		{
			if (this.nodeDispatcher == null)
			{
				Debug.LogWarning("UnityComponent.InnerDispatch(): No DispatcherNodeComponent exists: " + TransformExtMethod.GetFullName(transform));
				return false;
			}

			return nodeDispatcher.Dispatch(null, msg, filter);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void Awake()
		{
			Initialize();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnEnable()
		{
			// Initialize is called from both Awake and OnEnable, and the isInitialized flag makes
			// the second call do nothing. Disabling does not unregister, so re-enabling leaves the
			// registrations as they are.
			Initialize();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OnDestroy()
		{
			Cleanup();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Initialize()
		{
			if (this.isInitialized)
				return;

			GameSystem.Inject(this);

			DispatcherNodeComponent nodeComp = GetComponent<DispatcherNodeComponent>();
			if (nodeComp != null)
			{
				this.nodeDispatcher = nodeComp.Dispatcher;
			}

			if (this.nodeDispatcher != null)
			{
				// The node dispatcher is passed true and the global dispatcher false, and Cleanup
				// passes the same flags when unregistering.
				this.nodeDispatcher.RegisterMethods(this, null, true);
			}

			GameSystem.Dispatcher.RegisterMethods(this, null, false);
			this.nodeForwarder.Setup(this);

			this.isInitialized = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Cleanup()
		{
			if (!this.isInitialized)
				return;

			// When GameSystem.IsInitialized is false, unregistering and uninjecting are skipped,
			// but the flag is still reset.
			if (GameSystem.IsInitialized)
			{
				GameSystem.Dispatcher.UnregisterMethods(this, null, false);

				if (this.nodeDispatcher != null)
				{
					this.nodeDispatcher.UnregisterMethods(this, null, true);
				}

				GameSystem.Uninject(this);
			}

			this.isInitialized = false;
		}
	}
}

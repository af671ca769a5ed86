/*
 * Constructors that set up the message handlers of a wait on one, two or three message types, each
 * type with its own filter.
 */
using System.Runtime.CompilerServices;

namespace Melvezo {
	// The constructors that register the message handlers on the dispatcher of the Cord that waits.
	// Each handler is registered once: it is removed after its message arrives.

	public partial class WaitForMessage<T> {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public WaitForMessage(object filter, int priority) {
			// The single-type wait takes a caller-given priority and passes it through
			// HandlerDesc.From; the two- and three-type waits below register with
			// HandlerPriority.Default instead.
			Cord.GetCurrentDispatcher().RegisterHandler<T>(Handler, filter, HandlerDesc.From(priority, ChoreScheme.MultipleManaged, DispatchKind.Dispatch, true));
		}
	}

	public partial class WaitForMessages<T1, T2> {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public WaitForMessages(object filter1_, object filter2_) {
			filter1 = filter1_;
			filter2 = filter2_;
			// The dispatcher is kept in a field and is the one of the Cord current when the
			// constructor runs; the filters are kept in fields beside it.
			dispatcher = Cord.GetCurrentDispatcher();
			dispatcher.RegisterHandler<T1>(Handler1, filter1, HandlerPriority.Default, DispatchKind.Dispatch, true);
			dispatcher.RegisterHandler<T2>(Handler2, filter2, HandlerPriority.Default, DispatchKind.Dispatch, true);
		}
	}

	public partial class WaitForMessages<T1, T2, T3> {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public WaitForMessages(object filter1_, object filter2_, object filter3_) {
			filter1 = filter1_;
			filter2 = filter2_;
			filter3 = filter3_;
			dispatcher = Cord.GetCurrentDispatcher();
			dispatcher.RegisterHandler<T1>(Handler1, filter1, HandlerPriority.Default, DispatchKind.Dispatch, true);
			dispatcher.RegisterHandler<T2>(Handler2, filter2, HandlerPriority.Default, DispatchKind.Dispatch, true);
			dispatcher.RegisterHandler<T3>(Handler3, filter3, HandlerPriority.Default, DispatchKind.Dispatch, true);
		}
	}
}

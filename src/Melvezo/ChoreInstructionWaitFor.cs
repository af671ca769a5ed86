/*
 * Wait handlers are IEnumerator objects whose MoveNext returns true while waiting should go on and
 * false once it is done, and whose Current is always null. Some poll a source on each step: game
 * time, a WWW request, an AsyncOperation, or a set of signals. Others are finished by message
 * handlers that set a flag, which the next MoveNext reads. The multi-message waiters remove their
 * other handlers when one message arrives, so the first arrival decides the result. The pooled
 * timer puts itself back in a static pool once it reports done.
 */
using System.Runtime.CompilerServices;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Debug = UnityEngine.Debug;
using UnityEngine;

namespace Melvezo {
	//
	// base class of all wait operation handlers
	//
	public class WaitForEnumerator : IEnumerator {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public WaitForEnumerator() { }
		public object Current { [MethodImpl(MethodImplOptions.NoInlining)] get { return null; } }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool MoveNext() { return !Finished; }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Reset() { }

		protected bool Finished;
	}

	//
	// for Game.Second
	//
	public class WaitForGameSecond : IEnumerator {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public WaitForGameSecond(float delay) { expireTime = Time.time + delay; }
		public object Current { [MethodImpl(MethodImplOptions.NoInlining)] get { return null; } }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool MoveNext() { return Time.time < expireTime; }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Reset() { }
		float expireTime;
	}

	//
	// for Game.Second (without GC)
	//
	public class WaitForGameSecondPooled : IEnumerator {
		public object Current { [MethodImpl(MethodImplOptions.NoInlining)] get { return null; } }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool MoveNext() {
			// Despite its name, this local is true while the deadline has not been reached. When
			// it is false, the instance goes back to the pool before false is returned, so the
			// caller must not keep using it.
			bool finished = Time.time < ExpireTime;
			if (!finished) {
				pool.Despawn(this);
			}
			return finished;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Reset() { }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static WaitForGameSecondPooled Spawn(float delay) {
			WaitForGameSecondPooled value = pool.Spawn();
			// ExpireTime has to be set on every spawn because a pooled instance still holds its
			// previous deadline.
			value.ExpireTime = Time.time + delay;
			return value;
		}

		public float ExpireTime;

		/// <summary>
		/// A single static pool is shared by all instances of this type.
		/// </summary>
		static Pool<WaitForGameSecondPooled> pool = new Pool<WaitForGameSecondPooled>();
	}

	// 
	// for WWW with GC
	//
	public class WaitForWWW : IEnumerator {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public WaitForWWW(WWW www_) { www = www_; }
		public object Current { [MethodImpl(MethodImplOptions.NoInlining)] get { return null; } }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool MoveNext() { return !www.isDone; }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Reset() { }

		WWW www;
	}

	//
	// for single message
	//
	public partial class WaitForMessage<T> : WaitForEnumerator {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public WaitForMessage() : this(null, HandlerPriority.Default) { }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public WaitForMessage(object filter) : this(filter, HandlerPriority.Default) { }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public WaitForMessage(object filter, HandlerPriority priority) : this(filter, (int)priority) { }

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Handler(T msg) {
			// Msg is stored before Finished is set, so it is already valid when the next MoveNext
			// returns false.
			Msg = msg;
			Finished = true;
		}

		public T Msg;
	}

	//
	// for two messages
	//
	public partial class WaitForMessages<T1, T2> : WaitForEnumerator {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public WaitForMessages() : this(null, null) { }

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Handler1(T1 msg) {
			Msg1 = msg;
			Finished = true;
			// Removing the T2 handler keeps a later T2 message from also completing the wait. Only
			// the message that arrived first is stored, and the other field keeps its default
			// value.
			dispatcher.UnregisterHandler<T2>(Handler2, filter2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Handler2(T2 msg) {
			Msg2 = msg;
			Finished = true;
			dispatcher.UnregisterHandler<T1>(Handler1, filter1);
		}

		public T1 Msg1;
		public T2 Msg2;

		object filter1;
		object filter2;
		Dispatcher dispatcher;
	}

	//
	// for three messages
	//
	public partial class WaitForMessages<T1, T2, T3> : WaitForEnumerator {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public WaitForMessages() : this(null, null, null) { }

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Handler1(T1 msg) {
			Msg1 = msg;
			Finished = true;
			// The other two handlers are removed, so the first of the three message types to
			// arrive decides the result.
			dispatcher.UnregisterHandler<T2>(Handler2, filter2);
			dispatcher.UnregisterHandler<T3>(Handler3, filter3);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Handler2(T2 msg) {
			Msg2 = msg;
			Finished = true;
			dispatcher.UnregisterHandler<T1>(Handler1, filter1);
			dispatcher.UnregisterHandler<T3>(Handler3, filter3);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Handler3(T3 msg) {
			Msg3 = msg;
			Finished = true;
			dispatcher.UnregisterHandler<T1>(Handler1, filter1);
			dispatcher.UnregisterHandler<T2>(Handler2, filter2);
		}

		public T1 Msg1;
		public T2 Msg2;
		public T3 Msg3;

		object filter1;
		object filter2;
		object filter3;
		Dispatcher dispatcher;
	}

	//
	// for message group
	// 
	public class WaitForMessages : IEnumerator {
		public bool IsExpired { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Kind<T>(object filter = null, HandlerPriority priority = HandlerPriority.Default) {
			Kind<T>(filter, (int)priority);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Kind<T>(object filter, int priority) {
			Entry entry = new Entry();
			entry.Type = typeof(T);
			entry.Filter = filter;
			entry.Desc = HandlerDesc.From(priority, ChoreScheme.MultipleManaged, DispatchKind.Dispatch, true);
			entries.Add(entry);
			
			Dispatcher dispatcher = Cord.GetCurrentDispatcher();
			// Every kind shares the one Handler, and the same cast is used in UnregisterAll so
			// Unregister receives a matching delegate.
			dispatcher.Register(entry.Type, (Action<MessageCore>)Handler, filter, entry.Desc);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Expire(float period) {
			// A period of 0 turns expiry off, because MoveNext checks for expireTime > 0. For
			// example, Expire(3) at TimeEx.Time 5 gives 8, and the first MoveNext at or after time
			// 8 marks the wait as expired.
			expireTime = 0f == period ? 0f : TimeEx.Time + period;
		}

		public object Current { [MethodImpl(MethodImplOptions.NoInlining)] get { return null; } }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool MoveNext() {
			if (TimeEx.Time >= expireTime && expireTime > 0f) {
				finished = true;
				IsExpired = true;
				// Passing null excludes no type, so every registered kind is unregistered.
				UnregisterAll(null);
			}
			return !finished;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Reset() { }

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Handler(MessageCore msg) {
			Message = msg;
			finished = true;
			// GetType returns the runtime type, which matches an entry only if that kind was
			// registered with exactly that type.
			UnregisterAll(msg.GetType());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UnregisterAll(Type exceptType) {
			Dispatcher dispatcher = Cord.GetCurrentDispatcher();
			for (int ii = 0; ii < entries.Count; ii++) {
				// 메시지 감지의 성공으로 잡히면 MessageDispatch를 직접 호출한 상황이므로 타입을 기억해두고 동종의 핸들러는 지워서는 안된다.
				Entry entry = entries[ii];
				if (entry.Type == exceptType) {
					continue;
				}
				
				dispatcher.Unregister(entry.Type, (Action<MessageCore>)Handler, entry.Filter, entry.Desc);
			}
			// Skipped entries are dropped from the list as well, so a second call unregisters
			// nothing.
			entries.Clear();
		}

		public MessageCore Message;

		List<Entry> entries = new List<Entry>();

		struct Entry {
			public Type Type;
			public object Filter;
			public HandlerDesc Desc;
		}

		bool finished;
		float expireTime;
	}

	//
	// for async operation
	//
	public class WaitForAsyncOperation : IEnumerator {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public WaitForAsyncOperation(AsyncOperation operation_) { operation = operation_; }
		public object Current { [MethodImpl(MethodImplOptions.NoInlining)] get { return null; } }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool MoveNext() { return !operation.isDone; }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Reset() { }

		AsyncOperation operation;
	}

	//
	// for all signal
	//
	public class WaitForAll<TSignal> : WaitForEnumerator where TSignal : ChoreSignal {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public WaitForAll(List<TSignal> signals) { Signals = signals; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public WaitForAll(params TSignal[] signals) { Signals = signals.ToList(); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool MoveNext() {
			// The inherited Finished flag is not used here. An empty list returns false on the
			// first call, and the wait continues while any signal is not yet triggered.
			for (int ii = 0; ii < Signals.Count; ++ii) {
				TSignal signal = Signals[ii];
				if (!signal.IsTriggered)
					return true;
			}
			return false;
		}
		public List<TSignal> Signals;
	}
}

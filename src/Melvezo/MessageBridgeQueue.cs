using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Melvezo
{
	/// <summary>
	/// Thread-safe queue of bridge entries. Producers add under lockObj, and one consumer drains a
	/// whole batch with BeginDequeue/EndDequeue. Entry objects are recycled through pool.
	/// </summary>
	public class MessageBridgeQueue
	{
		/// <summary>
		/// Pooled record for one queued item. Fields left unset by an enqueue method stay at their
		/// Reset() values.
		/// </summary>
		public class Entry
		{
			public MessageBridge.Link Link;
			public object Receiver;
			public MessageCore Message;
			public object Filter;
			public object ReplyAs;		// connector용 딜리게이트, dispatch시에는 null

			public DispatchKind Kind;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void Reset()
			{
				Link = null;
				Receiver = null;
				Message = null;
				Filter = null;
				ReplyAs = null;
				// Dispatch is the resting kind, so a recycled entry starts as a plain dispatch.
				Kind = DispatchKind.Dispatch;
			}
		}

		object lockObj = new object();
		List<Entry> pool = new List<Entry>();
		List<Entry> entries = new List<Entry>();
		AutoResetEvent messageQueued = null;
		/// <summary>
		/// Set while the event is signaled and not yet consumed, so a burst of enqueues calls Set()
		/// only once.
		/// </summary>
		bool isEventSignaled = false;

		#region Worker Thread
		/// <summary> DoEvents의 디스패치 후 리셋. </summary>
		List<Entry> lastFrameEntries = new List<Entry>();

		public int Count		// meaningless, just for debug
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { lock (lockObj) { return entries.Count; } }
		}

		/// <summary>
		/// Enqueue for receiver. Will be dispatch to receiver. And if the receiver replies(Reply()), the sender will take that.
		/// <para>You shouldn't pass any other receivers who don't hold internal message assignment.</para>
		/// <para>You may need replyAs overloading for default connector bypassing.</para>
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EnqueueDispatch(MessageBridge.Link link, object receiver, MessageBase msg, object filter = null)
		{
			lock (lockObj)
			{
				// Spawn touches pool without its own lock, so it must only be called inside
				// lockObj.
				Entry entry = Spawn();
				entry.Link = link;
				entry.Receiver = receiver;
				entry.Message = msg;
				entry.Filter = filter;
				entry.Kind = DispatchKind.Dispatch;
				entries.Add(entry);
				// Signals inside the lock, so the flag and the event stay consistent with the
				// entry just added.
				Signal();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EnqueueRequest(MessageBridge.Link link, RequestBase req, object replyAs, object filter = null)
		{
			lock (lockObj)
			{
				Entry entry = Spawn();
				entry.Link = link;
				entry.Message = req;
				entry.Filter = filter;
				entry.ReplyAs = replyAs;
				entry.Kind = DispatchKind.Request;
				entries.Add(entry);
				Signal();
			}
		}

		/// <summary>
		/// Enqueue reply. The receiver should know sender, generally, because previously it created the request for the sender.
		/// </summary>
		/// <param name="link">sender.Link</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EnqueueReply(MessageBridge.Link link, RequestBase req)
		{
			lock (lockObj)
			{
				Entry entry = Spawn();
				entry.Link = link;
				entry.Message = req;
				entry.Kind = DispatchKind.Reply;
				entries.Add(entry);
				Signal();
			}
		}

		/// <summary>
		/// 사용 처리 중일 때에는 BeginDequeue 시점에 결산된다.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<Entry> BeginDequeue()
		{
			lock (lockObj)
			{
				// Swapping lists keeps the lock held only briefly. Producers then fill the
				// now-empty list while the caller walks the returned batch without locking.
				Util.Swap(ref this.entries, ref this.lastFrameEntries);
			}

			// The returned list belongs to the caller until EndDequeue. Call BeginDequeue again
			// only after EndDequeue, or the swap hands back a list that still holds entries.
			return this.lastFrameEntries;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EndDequeue()
		{
			if (lastFrameEntries.Count <= 0)
				return;

			// Entries are reset before going back to the pool, so pooled entries hold no
			// references to links, receivers or messages.
			for (int i = 0; i < lastFrameEntries.Count; i++)
				lastFrameEntries[i].Reset();

			lock (lockObj)
				pool.AddRange(lastFrameEntries);
			// Clearing outside the lock is fine because only the consumer touches lastFrameEntries
			// between Begin and End.
			lastFrameEntries.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Clear()
		{
			lock (lockObj)
			{
				pool.Clear();
				entries.Clear();
				lastFrameEntries.Clear();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetQueueEvent(AutoResetEvent evt)
		{
			lock (lockObj)
			{
				this.messageQueued = evt;
				// Clears the flag so the first enqueue after this always signals the new event.
				this.isEventSignaled = false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void WaitQueueEvent(int millisecondsTimeout)
		{
			if (messageQueued != null)
			{
				// The timeout only bounds the wait. Callers still have to check BeginDequeue for
				// work, whether it was signaled or not.
				messageQueued.WaitOne(millisecondsTimeout);

				lock (lockObj)
					this.isEventSignaled = false;
			}
		}

		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		Entry Spawn()
		{
			return (pool.Count > 0) ? pool.RemoveLast() : new Entry();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void Signal()
		{
			if (messageQueued != null)
			{
				if (isEventSignaled == false)
				{
					messageQueued.Set();
					isEventSignaled = true;
				}
			}
		}
	}
}

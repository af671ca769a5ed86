/*
 * Holds message dispatches, requests and replies until a target time, then hands them to a
 * Dispatcher in time order. Each enqueue overload fills a record from GameSystem.Pool with only
 * the fields its kind needs. It then inserts the record into a priority queue keyed by target
 * time; the float overloads first turn the delay into an absolute time through
 * TimeEx.TimeAfterDelay. DispatchAll is called repeatedly to drain every due entry, route it by
 * Kind, and reset and return its record to the pool. MillisecondsUntilNext tells a caller how long
 * it can wait before that call has work, and Cancel removes entries by message using the shared
 * matchPredicate and matchTarget fields.
 */
namespace Melvezo
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public class DelayedMessageQueue
    {
        /// <summary>
        /// One pending entry. Dispatch uses Receiver, Message and Filter; Request adds ReplyHandler
        /// or ReplyAs; Reply uses only Message.
        /// </summary>
        private class DispatchArguments
        {
            public DateTime TargetTime;

            public object Receiver;

            public MessageCore Message;

            public object Filter;

            public Delegate ReplyHandler;

            public object ReplyAs;

            public DispatchKind Kind;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Reset()
            {
                Message = null;
                Receiver = null;
                Filter = null;
                ReplyHandler = null;
                ReplyAs = null;
                Kind = DispatchKind.Dispatch;
            }
        }

        /// <summary>
        /// The head is the entry due soonest, which lets DispatchAll stop at the first entry not
        /// yet due.
        /// </summary>
        private PriorityQueue<DateTime, DispatchArguments> queue;

        /// <summary>
        /// Built once in the constructor so Cancel allocates no delegate per call; it reads
        /// matchTarget, which is set only while Cancel runs.
        /// </summary>
        private Predicate<KeyValuePair<DateTime, DispatchArguments>> matchPredicate;

        private MessageCore matchTarget;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DelayedMessageQueue()
        {
            queue = new PriorityQueue<DateTime, DispatchArguments>();
            matchPredicate = MessageMatch;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnqueueDispatch(float delay, object receiver, MessageBase msg, object filter = null)
        {
            EnqueueDispatch(TimeEx.TimeAfterDelay(delay), receiver, msg, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnqueueDispatch(DateTime targetTime, object receiver, MessageBase msg, object filter = null)
        {
            var r = GameSystem.Pool.Spawn<DispatchArguments>();
            r.TargetTime = targetTime;
            r.Receiver = receiver;
            r.Message = msg;
            r.Filter = filter;
            r.Kind = DispatchKind.Dispatch;
            // Keyed by the same time stored in the record, so queue order agrees with the
            // TargetTime check in DispatchAll.
            queue.Enqueue(r.TargetTime, r);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnqueueRequestWithHandler(float delay, object receiver, RequestBase req, Delegate replyHandler, object filter = null)
        {
            EnqueueRequestWithHandler(TimeEx.TimeAfterDelay(delay), receiver, req, replyHandler, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnqueueRequestWithHandler(DateTime targetTime, object receiver, RequestBase req, Delegate replyHandler, object filter = null)
        {
            var r = GameSystem.Pool.Spawn<DispatchArguments>();
            r.TargetTime = targetTime;
            r.Receiver = receiver;
            r.Message = req;
            r.Filter = filter;
            // A non-null handler is what makes DispatchAll call RequestWithHandler instead of
            // Request.
            r.ReplyHandler = replyHandler;
            r.Kind = DispatchKind.Request;
            queue.Enqueue(r.TargetTime, r);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnqueueRequest(float delay, object receiver, RequestBase req, object replyAs, object filter = null)
        {
            EnqueueRequest(TimeEx.TimeAfterDelay(delay), receiver, req, replyAs, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnqueueRequest(DateTime targetTime, object receiver, RequestBase req, object replyAs, object filter = null)
        {
            var r = GameSystem.Pool.Spawn<DispatchArguments>();
            r.TargetTime = targetTime;
            r.Receiver = receiver;
            r.Message = req;
            r.Filter = filter;
            // No ReplyHandler is set here, so DispatchAll routes this entry to dispatcher.Request
            // with ReplyAs.
            r.ReplyAs = replyAs;
            r.Kind = DispatchKind.Request;
            queue.Enqueue(r.TargetTime, r);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnqueueReply(float delay, RequestBase req)
        {
            EnqueueReply(TimeEx.TimeAfterDelay(delay), req);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnqueueReply(DateTime targetTime, RequestBase req)
        {
            var r = GameSystem.Pool.Spawn<DispatchArguments>();
            r.TargetTime = targetTime;
            r.Message = req;
            // Receiver and Filter stay unset because DispatchAll passes only the request to
            // dispatcher.Reply.
            r.Kind = DispatchKind.Reply;
            queue.Enqueue(r.TargetTime, r);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Cancel(MessageCore msg)
        {
            matchTarget = msg;
            while (queue.Remove(matchPredicate)) ;
            // Cleared so the field stops referencing the cancelled message.
            matchTarget = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DispatchAll(Dispatcher dispatcher)
        {
            // Taken once, so an entry whose target time is after this snapshot waits for the next
            // call even if it comes due while the loop runs.
            var now = DateTime.Now;
            while (0 < queue.Count)
            {
                var item = queue.PeekValue();
                // Only a strictly later time stops the loop; an entry due exactly now is
                // dispatched.
                if (item.TargetTime > now)
                    break;
                // Taken off before dispatch, so a handler that cancels its own message or enqueues
                // an entry due earlier cannot make the removal hit a different entry.
                queue.Dequeue();
                try
                {
                    // Message is stored as MessageCore and cast back with as; the enqueue overload
                    // that was used decides which type it holds.
                    switch (item.Kind)
                    {
                        case DispatchKind.Request:
                            if (item.ReplyHandler != null)
                                dispatcher.RequestWithHandler(item.Message as RequestBase, item.ReplyHandler, item.Filter);
                            else
                                dispatcher.Request(item.Message as RequestBase, item.ReplyAs, item.Filter);
                            break;
                        case DispatchKind.Reply:
                            dispatcher.Reply(item.Message as RequestBase);
                            break;
                        case DispatchKind.Dispatch:
                            dispatcher.Dispatch(item.Receiver, item.Message as MessageBase, item.Filter);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Catching per entry logs a failing dispatch through Unity and lets the
                    // remaining due entries still run.
                    Debug.LogException(ex);
                }
                finally
                {
                    // Runs even when dispatch throws, so each dequeued record is cleared and
                    // returned to the pool.
                    item.Reset();
                    GameSystem.Pool.Despawn(item);
                }
            }
        }

        /// <summary>
        /// Milliseconds until the earliest entry is due (0 when it is due already), or -1 when the
        /// queue is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int MillisecondsUntilNext()
        {
            if (queue.Count == 0)
                return -1;
            // Rounded up so a caller sleeping this long does not wake just before the entry is
            // due: 2.3 ms left gives 3.
            var ms = Math.Ceiling((queue.PeekKey() - DateTime.Now).TotalMilliseconds);
            // An overdue entry gives a negative value, clamped to 0; a wait beyond int.MaxValue
            // milliseconds is clamped so the cast cannot overflow.
            return (int)Math.Min(Math.Max(ms, 0), int.MaxValue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
            // Drops all pending entries without dispatching any of them.
            queue.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool MessageMatch(KeyValuePair<DateTime, DispatchArguments> item)
        {
            // Reads matchTarget instead of taking the message as an argument, so one cached
            // delegate serves every Cancel call.
            return item.Value.Message == matchTarget;
        }
    }
}

/*
 * Defines message, query and request base types that pack a success bit, a channel-closed bit, a
 * dispatch kind, a tracker id and a request id into one 32-bit FlagValue. Each send, query,
 * request or reply call reaches its target through the static Dispatcher, DelayedQueue or Queue
 * properties. Those properties choose either the global GameSystem instances or those of the
 * current Cord, depending on FrameworkOption.CordAwareDispatch. The success variants write the
 * success bit right before handing themselves off, so the result travels inside the flags. A small
 * extension class maps message directions and tests their bits.
 */
using System;
using System.Runtime.CompilerServices;

namespace Melvezo {
    /// <summary>
    /// Shared state for every message kind: all flag properties read and write the single FlagValue
    /// field, so changing one field must keep the bits of the others.
    /// </summary>
    public class MessageCore
    {
        /// <summary>
        /// Matches the four bits TrackerIdMask reserves, which hold the values 0 through 15.
        /// </summary>
        public const int TRACKER_ID_COUNT = 16;

        [System.Flags]
        public enum Flag : uint {
            Success = 0x80000000u,
            ChannelClosed = 0x40000000u,
            DispatchKindMask = 0x30000000u,
            TrackerIdMask = 0x0F000000u,
            RequestIdMask = 0x00FFFFFFu
        }

        //
        // flags
        //

        [RequestReply]
        public Flag FlagValue;

        /// <summary>
        /// Excluded from serialization, so a filter stored here is not carried in the serialized
        /// form of the message.
        /// </summary>
        [NonSerialized]
        public object Filter;

        public bool FlagSuccess {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return GetFlag(Flag.Success);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                SetFlag(Flag.Success, value);
            }
        }

        public bool ChannelClosed {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return GetFlag(Flag.ChannelClosed);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                SetFlag(Flag.ChannelClosed, value);
            }
        }

        public DispatchKind FlagKind {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                // Isolates bits 29-28 and shifts them down, giving a kind index from 0 to 3, e.g.
                // 0x20000000 gives 2.
                return (DispatchKind)(((uint)FlagValue & 0x30000000u) >> 28);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                // Keeps the success, closed, tracker and request bits and ORs the kind in at bit
                // 28, replacing whatever kind was stored before.
                FlagValue = (Flag)(((uint)FlagValue & (uint)(Flag.Success | Flag.ChannelClosed | Flag.TrackerIdMask | Flag.RequestIdMask)) | (uint)value << 28);
            }
        }

        public int FlagTrackerId {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                // Masks bits 27-24 and shifts right by 24, e.g. 0x0B000000 gives tracker id 11.
                return ((int)((uint)FlagValue & 0x0F000000u) >> 24);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                // Clears the old tracker bits while keeping success, closed, kind and request id,
                // then ORs the new value in at bit 24.
                FlagValue = (Flag)(((uint)FlagValue & (uint)(Flag.Success | Flag.ChannelClosed | Flag.DispatchKindMask | Flag.RequestIdMask)) | (uint)((value & 31) << 24));
            }
        }

        public int FlagRequestId {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                // The low 24 bits are the request id, so the result is always between 0 and
                // 16777215.
                return (int)((uint)FlagValue & 0x00FFFFFFu);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                // Out-of-range ids are truncated to 24 bits rather than rejected, e.g. 0x1000001
                // is stored as 1. The upper flag fields are kept unchanged.
                FlagValue = (Flag)(((uint)FlagValue & (uint)(Flag.Success | Flag.ChannelClosed | Flag.DispatchKindMask | Flag.TrackerIdMask)) | (uint)(value & (int)Flag.RequestIdMask));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetChannelClosed() {
            FlagSuccess = false;
            ChannelClosed = true;
        }

        //
        // Request id
        //

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetNextRequestId(int id) {
            // Wraps at 24 bits so the next id always fits the request id field: 0xFFFFFF becomes
            // 0x1000000, which masks to 0.
            return (id + 1) & (int)Flag.RequestIdMask;
        }

        //
        // flags
        //

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DispatchKind ExtractFlagKind(int flag) {
            // Static counterpart of FlagKind for a raw flag word that is not attached to a message
            // object, e.g. 0x20000005 gives kind 2.
            return (DispatchKind)((flag & (int)Flag.DispatchKindMask) >> 28);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetFlag(Flag flag, bool on) {
            // Setting ORs in every bit of the given mask, and clearing ANDs with its complement.
            // All other bits stay untouched.
            FlagValue = (Flag)(on ? ((uint)FlagValue | (uint)flag) : ((uint)FlagValue & ~(uint)flag));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool GetFlag(Flag flag) {
            // True if any bit of the given mask is set. With a single-bit flag, that is the same
            // as testing that bit.
            return (FlagValue & flag) != 0;
        }

        protected static Dispatcher Dispatcher {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                // Resolved again on every access, so changing FrameworkOption.CordAwareDispatch or
                // the current Cord changes the target of later calls.
                return !FrameworkOption.CordAwareDispatch ? GameSystem.Dispatcher : CordExtMethod.GetDispatcher(Cord.Current);
            }
        }

        protected static DelayedMessageQueue DelayedQueue {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return !FrameworkOption.CordAwareDispatch ? GameSystem.DelayedMessageQueue : CordExtMethod.GetDelayedQueue(Cord.Current);
            }
        }

        protected static MessageBridgeQueue Queue {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return !FrameworkOption.CordAwareDispatch ? GameSystem.Queue : CordExtMethod.GetQueue(Cord.Current);
            }
        }
    }

    /// <summary>
    /// Fire-and-forget messages. Each method passes itself plus an optional receiver and filter to
    /// the immediate dispatcher, the delayed queue or the bridge queue.
    /// </summary>
    public class MessageBase : MessageCore
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Dispatch(object filter = null)
        {
            // Passes null as the receiver. DispatchTo differs only by passing the given receiver.
            return Dispatcher.Dispatch(null, this, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DispatchTo(object receiver, object filter = null)
        {
            return Dispatcher.Dispatch(receiver, this, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DelayedDispatch(float delay, object filter = null)
        {
            // The delay overloads take a relative float delay, and the DateTime overloads take an
            // absolute target time. Both hand the same message instance to the delayed queue.
            DelayedQueue.EnqueueDispatch(delay, null, this, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DelayedDispatch(DateTime targetTime, object filter = null)
        {
            DelayedQueue.EnqueueDispatch(targetTime, null, this, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DelayedDispatchTo(float delay, object receiver, object filter = null)
        {
            DelayedQueue.EnqueueDispatch(delay, receiver, this, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DelayedDispatchTo(DateTime targetTime, object receiver, object filter = null)
        {
            DelayedQueue.EnqueueDispatch(targetTime, receiver, this, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnqueueDispatch(object filter = null)
        {
            // Only the immediate Dispatch methods return a result. The queued forms return
            // nothing, so no outcome from the queue is visible to the caller.
            Queue.EnqueueDispatch(null, null, this, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnqueueDispatchTo(object receiver, object filter = null)
        {
            Queue.EnqueueDispatch(null, receiver, this, filter);
        }
    }

    public class SuccessMessageBase : MessageBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DispatchResult(bool success, object filter = null)
        {
            // Written before the hand-off so that whoever receives the message reads the result in
            // FlagSuccess.
            Success = success;
            return Dispatcher.Dispatch(null, this, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DelayedDispatchResult(bool success, float delay, object filter = null)
        {
            Success = success;
            DelayedQueue.EnqueueDispatch(delay, null, this, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DelayedDispatchResult(bool success, DateTime targetTime, object filter = null)
        {
            Success = success;
            DelayedQueue.EnqueueDispatch(targetTime, null, this, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnqueueDispatchResult(bool success, object filter = null)
        {
            Success = success;
            Queue.EnqueueDispatch(null, null, this, filter);
        }

        /// <summary>
        /// Exposes bit 31 of FlagValue under a public name, shared with MessageCore.FlagSuccess.
        /// </summary>
        public bool Success {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return FlagSuccess;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                FlagSuccess = value;
            }
        }
    }

    /// <summary>
    /// Queries go only through the immediate dispatcher and have no delayed or queued form.
    /// </summary>
    public class QueryBase : MessageCore
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Query(object filter = null)
        {
            return Dispatcher.Query(null, this, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool QueryTo(object receiver, object filter = null)
        {
            return Dispatcher.Query(receiver, this, filter);
        }
    }

    public class RequestBase : MessageCore
    {
        /// <summary>
        /// Excluded from serialization and not assigned in this class.
        /// </summary>
        [NonSerialized]
        public object ReplyAs;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Request<T>(Action<T> replyHandler, object filter = null) where T : RequestBase
        {
            // The as-cast yields null when this object is not a T, and that null is what the
            // dispatcher receives.
            return Dispatcher.Request<T>(this as T, replyHandler, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Request(object replyAs, object filter = null)
        {
            return Dispatcher.Request(this, replyAs, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DelayedRequest<T>(float delay, Action<T> replyHandler, object filter = null) where T : RequestBase
        {
            // The delayed forms pass null as the receiver, matching the immediate Request
            // overloads, which take no receiver.
            DelayedQueue.EnqueueRequestWithHandler(delay, null, this, replyHandler, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DelayedRequest(float delay, object replayAs, object filter = null)
        {
            DelayedQueue.EnqueueRequest(delay, null, this, replayAs, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DelayedRequest<T>(DateTime targetTime, Action<T> replyHandler, object filter = null) where T : RequestBase
        {
            DelayedQueue.EnqueueRequestWithHandler(targetTime, null, this, replyHandler, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DelayedRequest(DateTime targetTime, object replyAs, object filter = null)
        {
            DelayedQueue.EnqueueRequest(targetTime, null, this, replyAs, filter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Reply()
        {
            // Sends this same instance back as the reply, so any fields or flags set on it before
            // the call form the reply content.
            return Dispatcher.Reply(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DelayedReply(float delay)
        {
            DelayedQueue.EnqueueReply(delay, this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DelayedReply(DateTime targetTime)
        {
            DelayedQueue.EnqueueReply(targetTime, this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnqueueReply()
        {
            Queue.EnqueueReply(null, this);
        }
    }

    public class SuccessRequestBase : RequestBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ReplyResult(bool success)
        {
            // The success bit is set first so the reply carries the result to the requester's
            // handler.
            Success = success;
            return Dispatcher.Reply(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DelayedReplyResult(bool success, float delay)
        {
            Success = success;
            DelayedQueue.EnqueueReply(delay, this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DelayedReplyResult(bool success, DateTime targetTime)
        {
            Success = success;
            DelayedQueue.EnqueueReply(targetTime, this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnqueueReplyResult(bool success)
        {
            Success = success;
            Queue.EnqueueReply(null, this);
        }

        /// <summary>
        /// Same bit 31 accessor as SuccessMessageBase.Success, defined again here because this
        /// class derives from RequestBase.
        /// </summary>
        public bool Success {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return FlagSuccess;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                FlagSuccess = value;
            }
        }
    }

    public static class MessageDirectionUtil
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageDirection ToOpposite(this MessageDirection dir)
        {
            // Only ToClient and ToServer have an opposite. Any other value, such as Both, logs a
            // warning and comes back as Both.
            if (dir == MessageDirection.ToClient)
                return MessageDirection.ToServer;
            if (dir == MessageDirection.ToServer)
                return MessageDirection.ToClient;

            Trace.Warning("MessageDirectionUtil.ToOpposite(): No Opposite direction for Both");
            return MessageDirection.Both;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasToClient(this MessageDirection dir)
        {
            // A bitwise test, so it is true for any value whose bits overlap ToClient, not only
            // for ToClient itself.
            return (dir & MessageDirection.ToClient) != 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasToServer(this MessageDirection dir)
        {
            return (dir & MessageDirection.ToServer) != 0;
        }
    }
}

/*
 * Tracks requests passing through one side of a channel so they can be restored or answered when
 * the channel closes. Each initialized tracker takes a unique id from a static pool shared by all
 * instances; until Initialize runs, Id is the reserved 0. Before an outgoing request is stamped
 * with that id, its previous tracker id and ReplyAs are saved. Incoming requests get a fresh
 * request id recorded in a two-way map. The End methods undo this for one request, while the
 * SendBackAll methods answer every still-tracked request as channel-closed.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    public class ChannelTracker
    {
        //-----------------------------------------------------
        //
        // Fields
        //
        //-----------------------------------------------------

        // public properties & fields
        bool isInitialized;
        int id;

        public bool IsInitialized
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return isInitialized; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { isInitialized = value; }
        }


        public int Id
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return id; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { id = value; }
        }


        // private / internal  fields

        static object trackerIdLock;
        /// <summary>
        /// Has one slot per tracker id, shared by every instance under trackerIdLock; a true entry
        /// means the id is taken.
        /// </summary>
        static List<bool> trackerIdUsed;

        /// <summary>
        /// Maps each outgoing request instance to the state saved for it.
        /// </summary>
        Dictionary<RequestBase, Info> outReqToInfo = new Dictionary<RequestBase, Info>();
        /// <summary>
        /// Maps each incoming request by the id this tracker assigned to it; replies are looked up
        /// through the id they carry back in FlagRequestId.
        /// </summary>
        BiDictionary<int, RequestBase> idToInReq = new BiDictionary<int, RequestBase>();
        int lastRequestId;


        //-----------------------------------------------------
        //
        // Static part
        //
        //-----------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        static ChannelTracker()
        {
            trackerIdLock = new object();
            trackerIdUsed = new List<bool>();
            // The pool size comes from MessageCore.TRACKER_ID_COUNT, and slot 0 is never handed
            // out, so at most one fewer trackers can hold an id at once.
            trackerIdUsed.Fill(MessageCore.TRACKER_ID_COUNT);

            // 0 is reserved for uninitialized channels
            trackerIdUsed[0] = true;
        }


        //-----------------------------------------------------
        //
        // Public methods
        //
        //-----------------------------------------------------

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize()
        {
            // The guard makes a second call keep the current id instead of taking another slot
            // from the pool.
            if (IsInitialized ==false)
            {
                Id = AcquireTrackerId();

                lastRequestId = 0;

                IsInitialized = true;
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Cleanup()
        {
            if (IsInitialized)
            {
                outReqToInfo.Clear();

                // Returning the id lets another tracker acquire it. Id is then reset to 0, so
                // IsTracking no longer matches messages stamped with the old id.
                ReleaseTrackerId(Id);
                // Incoming requests in idToInReq are dropped here as well.
                idToInReq.Clear();
                Id = 0;
            }

            IsInitialized = false;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsTracking(MessageCore msg)
        {
            // Matches when the message's FlagTrackerId equals this tracker's Id, the value
            // BeginOutTracking writes.
            return msg.FlagTrackerId == Id;
        }


        //-----------------------------------------------------
        //
        // Outgoing Channel Tracking
        //
        //-----------------------------------------------------

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BeginOutTracking(RequestBase req)
        {
            // Info must be captured before the next line overwrites FlagTrackerId; otherwise
            // Restore would put back this tracker's own id.
            outReqToInfo[req] = Info.Reserve(req);

            req.FlagTrackerId = Id;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool EndOutTracking(RequestBase req)
        {
            // Returns false for a request this tracker never began or has already ended, leaving
            // that request unchanged.
            if (outReqToInfo.TryGetValue(req, out var info) == false)
            {
                return false;
            }

            info.Restore(req);
            outReqToInfo.Remove(req);

            return true;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BeginInTracking(RequestBase req)
        {
            // Each id comes from MessageCore.GetNextRequestId applied to the last one issued; the
            // chain starts again from 0 after Initialize.
            var reqId = NewRequestId();

            req.FlagRequestId = reqId;
            idToInReq.Add(reqId, req);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public RequestBase EndInTracking(RequestBase req)
        {
            // The lookup uses the request id the reply carries, so req can be a different object
            // from the one stored. The stored original is returned, or null when the id is
            // unknown.
            var origReq = idToInReq.ToSecondOrDefault(req.FlagRequestId);
            if (origReq != null)
            {
                idToInReq.RemoveFirst(req.FlagRequestId);
            }

            return origReq;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendBackAllOutRequests(MessageBridgeQueue queue, MessageBridge.Link link)
        {
            // Each request first gets back its saved tracker id and ReplyAs, then is marked closed
            // and queued as a reply on the given link. The map is cleared only after the loop,
            // since it cannot be changed during the foreach.
            foreach (var kvp in outReqToInfo)
            {
                var req = kvp.Key;
                var info = kvp.Value;

                // Restore
                info.Restore(req);

                // Set channel closed
                req.SetChannelClosed();

                // Enqueue reply
                queue.EnqueueReply(link, req);
            }

            outReqToInfo.Clear();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendBackAllInRequests()
        {
            // Incoming requests are marked closed and answered directly with Reply, and the map is
            // emptied once the loop ends.
            foreach (var kvp in idToInReq)
            {
                var req = kvp.Value;

                // Set channel closed
                req.SetChannelClosed();

                // Reply
                req.Reply();
            }

            idToInReq.Clear();
        }


        //-----------------------------------------------------
        //
        // Private methods
        //
        //-----------------------------------------------------

        [MethodImpl(MethodImplOptions.NoInlining)]
        static int AcquireTrackerId()
        {
            lock (trackerIdLock)
            {
                // The scan starts at 1 and takes the lowest free id; for example, with ids 0, 1
                // and 3 taken, it returns 2.
                for (int i = 1; i < trackerIdUsed.Count; ++i)
                {
                    if (trackerIdUsed[i] == true) continue;

                    trackerIdUsed[i] = true;
                    return i;
                }
            }

            // This is reached only when no slot from 1 upward is free. It returns 0, the reserved
            // value that no tracker owns.
            Debug.LogError($"ChannelTracker.AcquireTrackerId(): No more TrackerId available.");
            return 0;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ReleaseTrackerId(int trackerId)
        {
            lock (trackerIdLock)
            {
                // An out-of-range id, including the reserved 0, or an id that is not currently
                // taken only logs an error and leaves the pool unchanged.
                if (trackerId <= 0 || trackerIdUsed.Count <= trackerId)
                {
                    Debug.LogError($"ChannelTracker.ReleaseTrackerId(): Invalid TrackerId: {trackerId}");
                    return;
                }

                if (trackerIdUsed[trackerId] == false)
                {
                    Debug.LogError($"ChannelTracker.ReleaseTrackerId(): TrackerId not acquired: {trackerId}");
                    return;
                }

                trackerIdUsed[trackerId] = false;
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        int NewRequestId()
        {
            return lastRequestId = MessageCore.GetNextRequestId(lastRequestId);
        }


        //-----------------------------------------------------
        //
        // Info
        //
        //-----------------------------------------------------
        struct Info
        {
            /// <summary>
            /// Holds the FlagTrackerId and ReplyAs a request had when outgoing tracking began;
            /// Restore writes both values back onto the request.
            /// </summary>
            int trackerId;
            object replyAs;


            [MethodImpl(MethodImplOptions.NoInlining)]
            public static Info Reserve(RequestBase req)
            {
                Info info = new Info();

                info.trackerId = req.FlagTrackerId;
                info.replyAs   = req.ReplyAs;
                
                return info;
            }


            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Restore(RequestBase req)
            {
                req.FlagTrackerId = trackerId;
                req.ReplyAs       = replyAs;
            }
        }
    }
}

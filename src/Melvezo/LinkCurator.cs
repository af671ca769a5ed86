/*
 * Bridges one side of a message link. Local messages, requests and replies whose protocol
 * direction leaves this cord are forwarded into the counterpart cord's queue, and entries taken
 * from that queue are dispatched, requested or replied on the local dispatcher. Initialize must
 * run first, since it resolves the counter queue and dispatcher and registers the handlers.
 * Cleanup unregisters them before sending outstanding requests back over the link. One channel
 * tracker, shared by all paths, keeps incoming traffic from being forwarded back and pairs
 * requests made here with their replies.
 */
using System;
using UnityEngine.Assertions;

namespace Melvezo
{
    public class LinkCurator
    {
        MessageBridge.Link link;
        Cord curCord;

        ChannelTracker tracker = new ChannelTracker();

        MessageBridgeQueue counterQueue;
        Dispatcher dispatcher;

        public void Initialize(MessageBridge.Link link_, Cord curCord_)
        {
            curCord = curCord_;

            link = link_;
            Cord counterCord = link.GetCounterCord(curCord);
            counterQueue = counterCord.GetQueue();

            dispatcher = curCord.GetDispatcher();
            tracker.Initialize();

            Register();
        }

        public void Cleanup()
        {
            Unregister();
            tracker.SendBackAllOutRequests(counterQueue, link);
            tracker.Cleanup();
        }

        public void Dispatch(MessageBridgeQueue.Entry e)
        {
            if (e.Kind == DispatchKind.Dispatch)
            {
                var msg = e.Message as MessageBase;
                // MessageHandler drops whatever the tracker reports as tracked, so stamping this
                // tracker's id ties an incoming message to this curator before it is dispatched
                // locally.
                msg.FlagTrackerId = tracker.Id;
                dispatcher.Dispatch(null, msg, e.Filter);
            }
            else
            {
                var msg = e.Message as RequestBase;
                // Any kind other than Dispatch or Request is treated as a reply to a request this
                // side forwarded earlier.
                if (e.Kind != DispatchKind.Request)
                {
                    dispatcher.Reply(msg);
                }
                else
                {
                    // The request is tracked before it is issued, and this curator is passed as
                    // the reply target, matching the filter ReplyHandler is registered with.
                    tracker.BeginOutTracking(msg as RequestBase);
                    dispatcher.Request(msg, this, msg.Filter);
                }
            }
        }

        void Register()
        {
            MessageDirection dir;
            // The client side sends ClientToServer traffic and the other side ServerToClient; for
            // example, an entry marked only ClientToServer gets a handler on the client cord and
            // none on the server cord.
            if (link.Client == curCord)
            {
                dir = MessageDirection.ClientToServer;
            }
            else
            {
                dir = MessageDirection.ServerToClient;
            }
            MessageDirection oppDir = MessageDirectionUtil.ToOpposite(dir);

            foreach (var item in link.Protocol.IdToEntry)
            {
                var entry = item.Value;

                Type type = entry.Type;

                // link를 Filter로 사용하면 굉장히 많은 데이터를 참조하게 되므로 ProtocolFilter를 사용하도록 한다.
                object filter = entry.Filter ?? link.ProtocolFilter;

                if (!entry.IsRequest)
                {
                    // 한쪽 방향만 사용할 수도 있기 때문에 딱 맞게 걸러준다.
                    if ((dir & entry.Direction) != 0)
                    {
                        dispatcher.Register(type, new Action<MessageCore>(MessageHandler), filter);
                    }

                    continue;
                }

                // A request going this side's way is forwarded by RequestHandler; one going the
                // opposite way arrives from the counterpart, so only its reply, filtered on this
                // curator, is caught here.
                if ((dir & entry.Direction) != 0)     //.. 정방향 확인
                {
                    dispatcher.Register(type, new Action<MessageCore>(RequestHandler), filter, HandlerPriority.Default, ChoreScheme.MultipleManaged, DispatchKind.Request);
                }
                if ((oppDir & entry.Direction) != 0)  //.. 역방향 확인
                {
                    dispatcher.Register(type, new Action<MessageCore>(ReplyHandler), this, HandlerPriority.Default, ChoreScheme.MultipleManaged, DispatchKind.Reply);
                }
            }
        }

        /// <summary>
        /// Mirrors Register with the same types, delegates, filters and options so each
        /// registration is matched; a change to one must be made in the other.
        /// </summary>
        void Unregister()
        {
            MessageDirection dir;
            if (link.Client == curCord)
            {
                dir = MessageDirection.ClientToServer;
            }
            else
            {
                dir = MessageDirection.ServerToClient;
            }
            MessageDirection oppDir = MessageDirectionUtil.ToOpposite(dir);

            foreach (var item in link.Protocol.IdToEntry)
            {
                var entry = item.Value;

                Type type = entry.Type;
                object filter = entry.Filter ?? link.ProtocolFilter;

                if (!entry.IsRequest)
                {
                    // 한쪽 방향만 사용할 수도 있기 때문에 딱 맞게 걸러준다.
                    if ((dir & entry.Direction) != 0)
                    {
                        dispatcher.Unregister(type, new Action<MessageCore>(MessageHandler), filter);
                    }

                    continue;
                }

                // 네트워커 메시지가 다르게 사용될 수 있으므로 Reply와 Request 핸들러가 모두 제거되도록 처리해준다.
                if ((dir & entry.Direction) != 0)     // 정방향 확인
                {
                    dispatcher.Unregister(type, new Action<MessageCore>(RequestHandler), filter, HandlerPriority.Default, ChoreScheme.MultipleManaged, DispatchKind.Request);
                }
                if ((oppDir & entry.Direction) != 0)  // 역방향 확인
                {
                    dispatcher.Unregister(type, new Action<MessageCore>(ReplyHandler), this, HandlerPriority.Default, ChoreScheme.MultipleManaged, DispatchKind.Reply);
                }
            }
        }

        void MessageHandler(MessageCore msg)
        {
            // Tracked messages are dropped, which keeps traffic dispatched from the counter queue
            // from looping back to it.
            if (tracker.IsTracking(msg))
            {
                return;
            }

            counterQueue.EnqueueDispatch(link, null, msg as MessageBase, msg.Filter);
        }

        void RequestHandler(MessageCore msg)
        {
            var req = msg as RequestBase;

            if (tracker.IsTracking(req))
            {
                return;
            }

            counterQueue.EnqueueRequest(link, req, req.ReplyAs, req.Filter);
        }

        void ReplyHandler(MessageCore msg)
        {
            var reply = msg as RequestBase;

            if (tracker.IsTracking(reply))
            {
                // EndOutTracking reports whether a matching request was still outstanding; only
                // then is the reply queued to the counterpart, and untracked replies are ignored
                // without a log.
                bool isEnded = tracker.EndOutTracking(reply);
                if (isEnded)
                {
                    counterQueue.EnqueueReply(link, reply);
                }
                else
                {
                    UnityEngine.Debug.LogError("LinkCurator.ReplyHandler(): No such request before: " + reply);
                }
            }
        }
    }
}

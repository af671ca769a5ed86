/*
 * Connects one IChannel to the game-wide dispatcher for a given message protocol. Messages and
 * requests raised locally are turned into packets and sent out, and packets arriving on the
 * channel are turned back into messages that are dispatched, requested or replied locally.
 * Initialize must run first; Activate then registers the handlers and starts a version exchange,
 * and no traffic passes in either direction until FinishVersionCheck sets IsActivated. Outgoing
 * requests travel with a fresh token as their filter, recorded in tokenToEntry so the peer's reply
 * can be matched. Requests from the peer are held in reqToEntry until the local reply goes back,
 * and both kinds of record are drawn from one shared pool.
 */
using System;
using System.Collections.Generic;

namespace Melvezo
{
	public class ChannelGate
	{
		public MessageProtocol Protocol;
		public MessageDirection Direction;
		public MessageDirection CounterDirection;

		public IChannel Channel;
		public bool IsActivated { get; private set; }

		/// <summary>
		/// Outgoing requests, keyed by the token each one was sent with; Channel_Received looks
		/// replies up here.
		/// </summary>
		Dictionary<TokenFilter, RequestEntry> tokenToEntry = new Dictionary<TokenFilter, RequestEntry>();
		/// <summary>
		/// Requests received from the peer, keyed by the request object, waiting for the local
		/// reply that ReplyHandler forwards.
		/// </summary>
		Dictionary<RequestBase, RequestEntry> reqToEntry = new Dictionary<RequestBase, RequestEntry>();
		/// <summary>
		/// Recycled RequestEntry objects shared by both tables: spawning takes the last one, and
		/// despawning adds it back.
		/// </summary>
		List<RequestEntry> entryPool = new List<RequestEntry>();
		TokenFilterBag tokenBag = new TokenFilterBag();
		/// <summary>
		/// Set only while this gate itself hands a received message to the dispatcher. The outgoing
		/// handlers see it and return, unless it is the reply to a pending peer request, so a
		/// message that came off the channel is not sent straight back out on it.
		/// </summary>
		bool isDispatching;
	
		/// <summary>
		/// Both is rejected because CounterDirection has to be the one opposite direction; in that
		/// case false is returned and no field is changed.
		/// </summary>
		public bool Initialize(MessageProtocol protocol, MessageDirection dir)
		{
			if (dir == MessageDirection.Both)
			{
				UnityEngine.Debug.LogError("ChannelGate.Activate(): dir can't be Both.");
				return false;
			}

			Protocol = protocol;
			Direction = dir;

            // For example, ToClient gives ToServer. Any other value, ToServer included, gives
            // ToClient.
            CounterDirection = (Direction == MessageDirection.ToClient ? MessageDirection.ToServer : MessageDirection.ToClient);

			return true;
		}

		public void Activate(IChannel channel)
		{
			if (channel.IsConnected == false)
			{ 
				UnityEngine.Debug.LogError("ChannelGate.Activate(): Channel is closed: " + channel.Name);
				return;
			}

			Channel = channel;
			// IsActivated stays false until the version exchange succeeds; until then the outgoing
			// handlers drop messages and received packets go to ResponseVersionCheck.
			IsActivated = false;
			isDispatching = false;

			// Each direction starts its tokens from a different seed.
			tokenBag.SetSeed(Direction == MessageDirection.ToClient ? 0 : Int32.MinValue);
			// Drops records left from an earlier activation before any new ones are made.
			ClearRemainedRequest();

			RegisterProtocolHandler();
			InitiateVersionCheck();
		}

		public void Deactivate()
		{
			// Deactivating is dispatched while Channel is still set, so its listeners receive the
			// channel being closed.
			var deactivating = new Deactivating();
			deactivating.Channel = Channel;
			deactivating.Dispatch(Channel.Name);

			// Each pending outgoing request is marked channel-closed, given back its original
			// filter and replied, before the records are cleared.
			ResponseToChannelRequest();
			UnregisterProtocolHandler();

			ClearRemainedRequest();

			isDispatching = false;
			IsActivated = false;

			// Channel is cleared last because every step above still uses it.
			Channel = null;
		}

		void ClearRemainedRequest()
		{
			foreach (var kv in tokenToEntry)
				DespawnRequestingEntry(kv.Value);
			tokenToEntry.Clear();

			foreach (var kv in reqToEntry)
				DespawnReplyginEntry(kv.Value);
			reqToEntry.Clear();
		}

		void RegisterProtocolHandler()
		{
			foreach (var kv in Protocol.IdToEntry)
			{
				var entry = kv.Value;
				var type = entry.Type;

				// An entry whose filter equals Filter.Override is registered under this channel's
				// name; any other filter, null included, is used as it is.
				var filter = (entry.Filter != null && entry.Filter.Equals(Filter.Override) == true ? Channel.Name : entry.Filter);

				// Requests get RequestHandler when the entry's direction shares a bit with
				// Direction, and ReplyHandler when it shares a bit with CounterDirection. An entry
				// covering both directions gets both.
				if (entry.IsRequest == false)
				{
                    GameSystem.Dispatcher.Register(type, new Action<MessageCore>(MessageHandler), filter, HandlerPriority.Default, ChoreScheme.MultipleManaged, DispatchKind.Dispatch);

					continue;
				}

				if ((Direction & entry.Direction) != 0)
                    GameSystem.Dispatcher.Register(type, new Action<MessageCore>(RequestHandler), filter, HandlerPriority.Default, ChoreScheme.MultipleManaged, DispatchKind.Request);

				if ((CounterDirection & entry.Direction) == 0)
					continue;

                GameSystem.Dispatcher.Register(type, new Action<MessageCore>(ReplyHandler), filter, HandlerPriority.Default, ChoreScheme.MultipleManaged, DispatchKind.Reply);
			}

			// An Unregistered message for this channel's name makes the gate deactivate itself.
			GameSystem.Dispatcher.Register(typeof(ChannelMaster.Unregistered), new Action<ChannelMaster.Unregistered>(ClosedMessageHandler), Channel.Name,
				HandlerPriority.Default, ChoreScheme.MultipleManaged, DispatchKind.Dispatch);

			Channel.Received += Channel_Received;
		}

		void UnregisterProtocolHandler()
		{
			GameSystem.Dispatcher.Unregister(typeof(ChannelMaster.Unregistered), new Action<ChannelMaster.Unregistered>(ClosedMessageHandler), Channel.Name,
				HandlerPriority.Default, ChoreScheme.MultipleManaged, DispatchKind.Dispatch);

			Channel.Received -= Channel_Received;

			// Works out the same filter and arguments as RegisterProtocolHandler, so each
			// Unregister call matches the Register call made for that entry.
			foreach (var kv in Protocol.IdToEntry)
			{
				var entry = kv.Value;
				var type = entry.Type;

				object filter;
				if (entry.Filter != null)
					filter = entry.Filter.Equals(Filter.Override) == true ? Channel.Name : entry.Filter;
				else
					filter = entry.Filter;

				if (entry.IsRequest == false)
				{
					GameSystem.Dispatcher.Unregister(type, new Action<MessageCore>(MessageHandler), filter, HandlerPriority.Default, ChoreScheme.MultipleManaged, DispatchKind.Dispatch);

					continue;
				}

				if ((Direction & entry.Direction) != 0)
					GameSystem.Dispatcher.Unregister(type, new Action<MessageCore>(RequestHandler), filter, HandlerPriority.Default, ChoreScheme.MultipleManaged, DispatchKind.Request);

				if ((CounterDirection & entry.Direction) == 0)
					continue;
						
				GameSystem.Dispatcher.Unregister(type, new Action<MessageCore>(ReplyHandler), filter, HandlerPriority.Default, ChoreScheme.MultipleManaged, DispatchKind.Reply);
			}
		}

		void MessageHandler(MessageCore msg)
		{
			if (isDispatching)
				return;

			if (IsActivated == false)
				return;

			// A null packet means the protocol could not encode the message, so it is logged and
			// not sent.
			var packet = Protocol.ToPacket(msg);
			if (packet == null)
			{
				UnityEngine.Debug.LogError("ChannelGate.MessageHandler(): Fail to make packet: " + msg.GetType().Name);
				return;
			}
	
			Channel.Send(packet);
		}

		void ClosedMessageHandler(ChannelMaster.Unregistered msg)
		{
			Deactivate();
		}
	
		void RequestHandler(MessageCore msg)
		{
			if (isDispatching)
				return;

			if (IsActivated == false)
				return;

			var req = msg as RequestBase;
			// The token replaces the request's filter on the wire and is stored with the original
			// filter. The peer's answer carries the token back, which lets Channel_Received match
			// it.
			var entry = SpawnRequestingEntry(req);
			tokenToEntry.Add(entry.Token, entry);

			req.Filter = entry.Token;

			var packet = Protocol.ToPacket(req);
			if (packet == null)
			{
				UnityEngine.Debug.LogError("ChannelGate.RequestHandler(): Fail to make packet: " + req.GetType().Name);
				return;
			}
		
			Channel.Send(packet);
		}

		void ReplyHandler(MessageCore msg)
		{
			// During this gate's own dispatch, only replies to requests recorded in reqToEntry get
			// through. For example, a local reply made inside the Dispatcher.Request call below
			// still passes, even though isDispatching is true.
			if (isDispatching && ((msg as RequestBase) == null || reqToEntry.ContainsKey(msg as RequestBase) == false))
				return;

			if (IsActivated == false)
				return;

			var req = msg as RequestBase;
			var entry = reqToEntry.GetOrDefault(req);
			if (entry == null)
			{
				UnityEngine.Debug.LogError("ChannelGate.ReplyHandler(): Unknown Request: " + req.GetType().Name);
				return;
			}
			
			// Puts back the peer's own filter, its token, so the peer can match the reply.
			req.Filter = entry.OriginalFilter;

			var packet = Protocol.ToPacket(req);
			if (packet == null)
			{
				UnityEngine.Debug.LogError("ChannelGate.RequestHandler(): Fail to make packet: " + req.GetType().Name);
				return;
			}
				
			Channel.Send(packet);

			// The peer's request is answered, so its record goes back to the pool.
			reqToEntry.Remove(req);
			DespawnReplyginEntry(entry);
		}

		void Channel_Received(Packet packet)
		{
			MessageCore msg = Protocol.ToMessage(packet);
			if (msg == null)
				return;

			// Before activation, every decoded message is handled as part of the version exchange.
			if (IsActivated == false)
			{
				ResponseVersionCheck(msg);
				return;
			}

			// Override-filter message types are dispatched under the channel name, and all others
			// under their own filter.
			object filter = (Protocol.IsOverrideFilter(msg.GetType()) == true ? Channel.Name : msg.Filter);
			var req = msg as RequestBase;
			if (req != null)
			{
				var token = req.Filter as TokenFilter;
				if (token != null)
				{
					// A token found here means the packet is the peer's answer to one of this
					// gate's outgoing requests. It is replied locally under the original filter,
					// and then the token and the record are freed.
					var respond = tokenToEntry.GetOrDefault(token);
					if (respond != null)
					{
						req.Filter = respond.OriginalFilter;

						isDispatching = true;
			                    
						GameSystem.Dispatcher.Reply(req);
			                    
						isDispatching = false;

						tokenToEntry.Remove(respond.Token);
						DespawnRequestingEntry(respond);
						return;
					}
				}

				// Any other request is new from the peer. It is recorded so that ReplyHandler can
				// send the local answer back on the channel.
				var entry = SpawnReplyingEntry(req);
				reqToEntry.Add(entry.Req, entry);

				isDispatching = true;
			                    
				GameSystem.Dispatcher.Request(entry.Req, this, filter);
			                    
				isDispatching = false;
			}
			else
			{
				isDispatching = true;

				GameSystem.Dispatcher.Dispatch(null, msg as MessageBase, filter);

				isDispatching = false;
			}
		}

		void InitiateVersionCheck()
		{
			// Only the ToClient side opens the exchange; the ToServer side waits for a Version
			// message and answers it.
			if( Direction != MessageDirection.ToClient )
                return;

			var ver = Protocol.GetVersionMessage();
			var packet = Protocol.ToPacket(ver);
			Channel.Send(packet);
		}

		void ResponseVersionCheck(MessageCore msg)
		{
			if (Direction == MessageDirection.ToClient)
			{
				// On the ToClient side, a first message that is not a VersionResponse fails the
				// check.
				var response = msg as MessageProtocol.VersionResponse;
				if (response == null)
				{
                    FinishVersionCheck(false);
					return;
				}

                FinishVersionCheck(response.Accepted);
			}
			else if (Direction == MessageDirection.ToServer)
			{
				var ver = msg as MessageProtocol.Version;
				if (ver == null)
				{
					FinishVersionCheck(false);
					return;
				}

				var res = Protocol.GetVersionResponseMessage(ver);
				var packet = Protocol.ToPacket(res);
				Channel.Send(packet);
				// The server side finishes with the same Accepted value it sent, so both ends
				// reach the same result.
				FinishVersionCheck(res.Accepted);
			}
		}

		void FinishVersionCheck(bool success)
		{
			IsActivated = success;

		    var activated = new Activated();
		    activated.Success = success;
		    activated.Channel = this.Channel;
		    activated.Dispatch(Channel.Name);            


            // On failure the channel is closed after Activated has been dispatched with Success
            // false.
            if (success == false) 
            {
                Channel.Close(true);
            }
		}
		
		void ResponseToChannelRequest()
		{
			foreach (var kv in tokenToEntry)
			{
				var entry = kv.Value;
				var req = entry.Req;
					
				if (req == null)
					continue;

				req.SetChannelClosed();
				req.Filter = entry.OriginalFilter;
				req.Reply();
			}
		}
		
		RequestEntry SpawnRequestingEntry(RequestBase req)
		{
			var entry = (entryPool.Count > 0 ? entryPool.RemoveLast() : new RequestEntry());
			entry.Req = req;
			entry.OriginalFilter = req.Filter;
			entry.Token = tokenBag.SpawnNew();
			
			return entry;
		}
		
		void DespawnRequestingEntry(RequestEntry entry)
		{
			entry.Req = null;
			// Returns the token to the bag it was spawned from.
			tokenBag.Despawn(entry.Token);
			entry.OriginalFilter = null;
			entry.Token = null;
			
			entryPool.Add(entry);
		}
		
		RequestEntry SpawnReplyingEntry(RequestBase req)
		{
			var entry = (entryPool.Count > 0 ? entryPool.RemoveLast() : new RequestEntry());
			entry.Req = req;
			entry.OriginalFilter = req.Filter;
			// Here the token is the peer's filter, not one from tokenBag, and it is null if that
			// filter is not a TokenFilter. That is why DespawnReplyginEntry returns it through
			// ChannelMaster.
			entry.Token = req.Filter as TokenFilter;
			
			return entry;
		}
		
		void DespawnReplyginEntry(RequestEntry entry)
		{
			var token = entry.Token;
			GameSystem.ChannelMaster.DespawnToken(token);

			entry.Req = null;
			entry.OriginalFilter = null;
			entry.Token = null;
			
			entryPool.Add(entry);
		}
		
		public class Activated : MessageBase
		{
		    public bool Success;
		    public IChannel Channel;
		}
		
		public class Deactivating : MessageBase
		{
		    public IChannel Channel;
		}
		
		/// <summary>
		/// Pairs a request with the filter it had before the gate changed it, and the token that
		/// identifies it on the channel.
		/// </summary>
		class RequestEntry
		{
			public RequestBase Req;
			public object OriginalFilter;
			public TokenFilter Token;
		}
	}
}

// Stands in for the server engine's server side: sessions over the wire format of Connection.cs, RPC routing, and users' documents with their patches.
//
// A stand-in game server registers one handler per "<Category>_<Method>" and runs the host on a loopback port:
//     var host = new GameServerHost("ProjectMV");
//     host.Register("Account_SetProfileImage", (session, arg) => { ...; return new { userPatch = doc.TakePatch() }; });
//     host.Start("127.0.0.1", 7801);
// Game-logic frames from the client are UTF-8 "<Name>:<json>:<sn>:<hash>"; the reply is "<Name>:<json of the handler's result>:<sn>",
// or "LogicError:{\"msg\":...}:<sn>" when the handler throws LogicErrorException. Pushes are "InboxMsg:<json>:0".
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.Server
{
    /// <summary>Answers one RPC: gets the Arg as JSON, returns the Ret object (serialized with Newtonsoft).</summary>
    public delegate object RpcHandler(ServerSession session, JObject arg);

    /// <summary>Answers an RPC that has no handler; name is "&lt;Category&gt;_&lt;Method&gt;".</summary>
    public delegate object FallbackHandler(ServerSession session, string name, JObject arg);

    /// <summary>Thrown by a handler to answer the request with LogicError {msg}.</summary>
    public class LogicErrorException : Exception
    {
        public LogicErrorException(string msg) : base(msg)
        {
        }
    }

    /// <summary>One client connection (and its session, which outlives a broken socket until repaired).</summary>
    public class ServerSession
    {
        private readonly object writeLock = new object();
        internal NetworkStream Stream;

        public long SessionId { get; internal set; }
        public string GameName { get; internal set; }
        public Dictionary<string, string> LoginParameters { get; internal set; } = new Dictionary<string, string>();
        public bool IsConnected => Stream != null;

        /// <summary>Whatever the game server keeps for this session (e.g. the logged-in user).</summary>
        public object UserState { get; set; }

        internal void Send(FrameKind kind, byte[] payload)
        {
            lock (writeLock)
            {
                var stream = Stream;
                if (stream == null) return;
                try
                {
                    WireFormat.WriteFrame(stream, kind, payload);
                }
                catch (Exception)
                {
                    Stream = null;
                }
            }
        }

        internal void SendText(string text) => Send(FrameKind.GameLogic, Encoding.UTF8.GetBytes(text));

        /// <summary>Sends a server push (e.g. name "InboxMsg" with an InboxMsg object).</summary>
        public void Push(string name, object message)
        {
            SendText(name + ":" + JsonConvert.SerializeObject(message) + ":0");
        }

        /// <summary>Ends the session: the client gets KickedByServer(reason, detail).</summary>
        public void Kick(KickReason reason, Dictionary<string, string> detail = null)
        {
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new KickMessage { Reason = (int)reason, Detail = detail ?? new Dictionary<string, string>() }));
            Send(FrameKind.Kick, bytes);
            lock (writeLock)
            {
                try { Stream?.Dispose(); } catch (Exception) { }
                Stream = null;
            }
        }
    }

    /// <summary>Listens on a TCP endpoint, handshakes sessions and routes their game-logic messages to handlers.</summary>
    public class GameServerHost : IDisposable
    {
        private readonly Dictionary<string, RpcHandler> handlers = new Dictionary<string, RpcHandler>();
        private readonly ConcurrentDictionary<long, ServerSession> sessions = new ConcurrentDictionary<long, ServerSession>();
        private readonly object dispatchLock = new object();
        private TcpListener listener;
        private long nextSessionId;
        private volatile bool running;

        public string GameName { get; }
        public int Port { get; private set; }

        /// <summary>Decides a handshake; default: Success when the game name matches.</summary>
        public Func<HelloMessage, HandshakeResultCode> Authenticate { get; set; }

        /// <summary>Answers a name without a handler; default: an empty object (all fields of the Ret left default).</summary>
        public FallbackHandler Fallback { get; set; }

        /// <summary>Where the host's log lines go (default Console).</summary>
        public Action<string> Log { get; set; } = Console.WriteLine;

        public event Action<ServerSession> SessionOpened;
        public event Action<ServerSession> SessionClosed;

        public GameServerHost(string gameName)
        {
            GameName = gameName;
            Authenticate = hello => hello.GameName == GameName ? HandshakeResultCode.Success : HandshakeResultCode.GameNameMismatch;
            Fallback = (session, name, arg) => new JObject();
        }

        public IEnumerable<ServerSession> Sessions => sessions.Values;

        /// <summary>Sets the handler of "<Category>_<Method>".</summary>
        public void Register(string name, RpcHandler handler)
        {
            handlers[name] = handler;
        }

        public bool IsRegistered(string name) => handlers.ContainsKey(name);

        /// <summary>Starts listening (port 0: any free port, see Port) and accepting on a background thread.</summary>
        public void Start(string host = "127.0.0.1", int port = 0)
        {
            listener = new TcpListener(IPAddress.Parse(host), port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            running = true;
            new Thread(AcceptLoop) { IsBackground = true, Name = "GameServerHost.Accept" }.Start();
            Log("GameServer: listening on " + host + ":" + Port);
        }

        public void Stop()
        {
            running = false;
            try { listener?.Stop(); } catch (Exception) { }
            foreach (var session in sessions.Values)
            {
                try { session.Stream?.Dispose(); } catch (Exception) { }
                session.Stream = null;
            }
        }

        public void Dispose() => Stop();

        private void AcceptLoop()
        {
            while (running)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    if (!running) return;
                    continue;
                }
                client.NoDelay = true;
                new Thread(() => Serve(client)) { IsBackground = true, Name = "GameServerHost.Session" }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            ServerSession session = null;
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    if (!WireFormat.TryReadFrame(stream, out var kind, out var payload) || kind != FrameKind.Hello)
                    {
                        WireFormat.WriteJsonFrame(stream, FrameKind.Welcome, new WelcomeMessage { Result = (int)HandshakeResultCode.ProtocolError });
                        return;
                    }
                    var hello = WireFormat.ParseJson<HelloMessage>(payload) ?? new HelloMessage();
                    var result = Authenticate(hello);
                    if (result == HandshakeResultCode.Success && hello.SessionId != 0)
                    {
                        if (!sessions.TryGetValue(hello.SessionId, out session)) result = HandshakeResultCode.SessionNotFound;
                    }
                    if (result != HandshakeResultCode.Success)
                    {
                        WireFormat.WriteJsonFrame(stream, FrameKind.Welcome, new WelcomeMessage { Result = (int)result });
                        Log("GameServer: handshake refused (" + result + ")");
                        return;
                    }
                    bool repaired = session != null;
                    if (!repaired)
                    {
                        session = new ServerSession { SessionId = Interlocked.Increment(ref nextSessionId) };
                        sessions[session.SessionId] = session;
                    }
                    session.GameName = hello.GameName;
                    session.LoginParameters = hello.LoginParameters ?? new Dictionary<string, string>();
                    session.Stream = stream;
                    session.Send(FrameKind.Welcome, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new WelcomeMessage { Result = 0, SessionId = session.SessionId })));
                    Log("GameServer: session " + session.SessionId + (repaired ? " repaired" : " opened"));
                    if (!repaired) SessionOpened?.Invoke(session);

                    while (WireFormat.TryReadFrame(stream, out kind, out payload))
                    {
                        if (kind == FrameKind.Bye)
                        {
                            sessions.TryRemove(session.SessionId, out _);
                            SessionClosed?.Invoke(session);
                            session.Stream = null;
                            return;
                        }
                        if (kind == FrameKind.GameLogic)
                            Handle(session, Encoding.UTF8.GetString(payload));
                    }
                }
                catch (Exception e)
                {
                    Log("GameServer: connection ended: " + e.GetBaseException().Message);
                }
                if (session != null && session.Stream != null) session.Stream = null; // kept for a repair
            }
        }

        /// <summary>Splits "<Name>:<json>:<sn>[:<hash>]".</summary>
        public static bool TryParseRequest(string text, out string name, out string json, out int sn)
        {
            name = json = null;
            sn = 0;
            int first = text.IndexOf(':');
            if (first <= 0) return false;
            name = text.Substring(0, first);
            var rest = text.Substring(first + 1);
            // The JSON is an object: it ends at the last "}:"; after it come the sn and maybe the hash.
            int end = rest.LastIndexOf("}:", StringComparison.Ordinal);
            if (end < 0) return false;
            json = rest.Substring(0, end + 1);
            var tail = rest.Substring(end + 2).Split(':');
            return int.TryParse(tail[0], out sn);
        }

        private void Handle(ServerSession session, string text)
        {
            if (!TryParseRequest(text, out var name, out var json, out var sn))
            {
                Log("GameServer: bad request: " + text);
                return;
            }
            string reply;
            lock (dispatchLock)
            {
                try
                {
                    var arg = string.IsNullOrEmpty(json) ? new JObject() : JObject.Parse(json);
                    object ret;
                    if (handlers.TryGetValue(name, out var handler))
                    {
                        ret = handler(session, arg);
                    }
                    else
                    {
                        Log("GameServer: no handler for " + name + "; answering the fallback");
                        ret = Fallback(session, name, arg);
                    }
                    ret = ret ?? new JObject();
                    reply = name + ":" + JsonConvert.SerializeObject(ret) + ":" + sn;
                }
                catch (LogicErrorException e)
                {
                    reply = "LogicError:" + JsonConvert.SerializeObject(new { msg = e.Message }) + ":" + sn;
                }
                catch (Exception e)
                {
                    Log("GameServer: " + name + " failed: " + e);
                    reply = "LogicError:" + JsonConvert.SerializeObject(new { msg = "INTERNAL_ERROR" }) + ":" + sn;
                }
            }
            session.SendText(reply);
        }
    }
}

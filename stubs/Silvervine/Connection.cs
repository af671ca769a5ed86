// Stands in for the server engine's client connection: a TCP connection to the game server carrying game-logic frames.
//
// Wire format (both directions): frames of
//     [length: int32, big-endian = 1 + payload length] [kind: 1 byte] [payload: length-1 bytes]   (length <= 16 MiB)
// kinds:
//     1 Hello     client -> server  UTF-8 JSON {"GameName": string, "LoginParameters": {string: string}, "SessionId": long}
//                                   SessionId 0 asks for a new session; a former id asks to repair that session.
//     2 Welcome   server -> client  UTF-8 JSON {"Result": int (HandshakeResultCode, 0 = Success), "SessionId": long}
//     3 GameLogic both ways         the bytes of one game-logic message as they are (the client's RPC layer puts UTF-8
//                                   text "<Name>:<json>:<sn>[:<hash>]" in them; the engine doesn't look inside)
//     4 Kick      server -> client  UTF-8 JSON {"Reason": int (KickReason), "Detail": {string: string}}; the server closes next
//     5 Bye       client -> server  empty: the client closes the session on purpose
// A session: connect (ConnectTimeoutMS per attempt, endpoints of ServerEndpoint in turn), Hello, Welcome; then GameLogic
// frames until either side closes. If the socket breaks after a handshake the connection repairs the session: it connects
// again and sends Hello with the former SessionId; game-logic messages enqueued meanwhile are sent after the repair.
// All callbacks run on the thread that calls PerformIO (the game's main loop), never on the socket threads.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Silvervine.Collection;

namespace SilvervineServerEngine
{
    /// <summary>Outcome of a handshake (or of a session repair).</summary>
    public enum HandshakeResultCode
    {
        Success = 0,
        ConnectFailed = 1,
        Timeout = 2,
        ProtocolError = 3,
        GameNameMismatch = 4,
        Rejected = 5,
        SessionNotFound = 6,
        ServerFull = 7,
    }

    /// <summary>Why the server ended a session.</summary>
    public enum KickReason
    {
        Unknown = 0,
        DuplicateLogin = 1,
        ServerShutdown = 2,
        ProtocolError = 3,
        Banned = 4,
        IdleTimeout = 5,
        ByAdministrator = 6,
    }

    /// <summary>What a Connection reports; called from Connection.PerformIO.</summary>
    public interface IConnectionCallback
    {
        void DebugLog(LogLevel level, string message);
        void HandshakeSucceeded(long sessionId);
        void HandshakeFailed(HandshakeResultCode code);
        void KickedByServer(KickReason reason, Dictionary<string, string> detail);
        void ReceivedGameLogicMessageFromServer(ArraySegment<byte> data);
        void SessionRepairStarted();
        void SessionRepairSucceeded(long newSessionId);
        void SessionRepairFailed(HandshakeResultCode code);
    }

    /// <summary>Frame kinds of the wire format (see the top of Connection.cs).</summary>
    public enum FrameKind : byte
    {
        Hello = 1,
        Welcome = 2,
        GameLogic = 3,
        Kick = 4,
        Bye = 5,
    }

    public class HelloMessage
    {
        public string GameName;
        public Dictionary<string, string> LoginParameters = new Dictionary<string, string>();
        public long SessionId;
    }

    public class WelcomeMessage
    {
        public int Result;
        public long SessionId;
    }

    public class KickMessage
    {
        public int Reason;
        public Dictionary<string, string> Detail = new Dictionary<string, string>();
    }

    /// <summary>Reads and writes frames of the wire format; the game-server stand-in uses it too.</summary>
    public static class WireFormat
    {
        public const int MaxFrameLength = 16 * 1024 * 1024;

        public static void WriteFrame(Stream stream, FrameKind kind, byte[] payload)
        {
            payload = payload ?? Array.Empty<byte>();
            var frame = new byte[5 + payload.Length];
            int length = 1 + payload.Length;
            frame[0] = (byte)(length >> 24);
            frame[1] = (byte)(length >> 16);
            frame[2] = (byte)(length >> 8);
            frame[3] = (byte)length;
            frame[4] = (byte)kind;
            Buffer.BlockCopy(payload, 0, frame, 5, payload.Length);
            stream.Write(frame, 0, frame.Length);
            stream.Flush();
        }

        public static void WriteJsonFrame(Stream stream, FrameKind kind, object message)
        {
            WriteFrame(stream, kind, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message)));
        }

        /// <summary>Reads one frame; false when the stream ended cleanly before it. Throws IOException on a cut frame.</summary>
        public static bool TryReadFrame(Stream stream, out FrameKind kind, out byte[] payload)
        {
            kind = 0;
            payload = null;
            var header = new byte[5];
            int got = ReadFully(stream, header, 0, 4);
            if (got == 0) return false;
            if (got < 4) throw new IOException("프레임 길이가 잘렸습니다.");
            int length = (header[0] << 24) | (header[1] << 16) | (header[2] << 8) | header[3];
            if (length < 1 || length > MaxFrameLength) throw new IOException("잘못된 프레임 길이: " + length);
            if (ReadFully(stream, header, 4, 1) < 1) throw new IOException("프레임이 잘렸습니다.");
            kind = (FrameKind)header[4];
            payload = new byte[length - 1];
            if (ReadFully(stream, payload, 0, payload.Length) < payload.Length) throw new IOException("프레임이 잘렸습니다.");
            return true;
        }

        public static T ParseJson<T>(byte[] payload)
        {
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(payload));
        }

        private static int ReadFully(Stream stream, byte[] buffer, int offset, int count)
        {
            int total = 0;
            while (total < count)
            {
                int n = stream.Read(buffer, offset + total, count - total);
                if (n <= 0) break;
                total += n;
            }
            return total;
        }
    }

    /// <summary>
    /// The client's connection to a game server: connects and handshakes on a background thread as soon as it is made,
    /// then carries game-logic messages. Nothing is sent or reported until PerformIO is called (once per frame).
    /// </summary>
    public class Connection : IDisposable
    {
        public enum State
        {
            /// <summary>Not connected: never, closed, kicked, or the handshake failed.</summary>
            Closed = 0,
            Connecting = 1,
            Handshaking = 2,
            /// <summary>The session is established; messages flow (Ready and Opened name the same state).</summary>
            Idle = 3,
            Ready = Idle,
            Opened = Idle,
            /// <summary>The socket broke after a handshake; reconnecting to the same session (RetrySessionRepair after a failure).</summary>
            SessionRepair = 4,
        }

        private readonly ConnectionArgument argument;
        private readonly IConnectionCallback callback;
        private readonly string[] endpoints;
        private readonly int[] timeouts;
        private readonly ConcurrentQueue<Action> events = new ConcurrentQueue<Action>();
        private readonly Queue<byte[]> outbound = new Queue<byte[]>();
        private readonly object socketLock = new object();

        private TcpClient client;
        private NetworkStream stream;
        private int generation;
        private bool workerRunning;
        private bool disposed;

        public State CurrentState { get; private set; }
        public long SessionId { get; private set; }

        public Connection(ConnectionArgument argument, IConnectionCallback callback)
        {
            this.argument = argument ?? throw new ArgumentNullException(nameof(argument));
            this.callback = callback ?? throw new ArgumentNullException(nameof(callback));
            endpoints = (argument.ServerEndpoint ?? string.Empty)
                .Split(new[] { '\n', ' ', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            timeouts = argument.ConnectTimeoutMS != null && argument.ConnectTimeoutMS.Length > 0 ? argument.ConnectTimeoutMS : new[] { 5000 };
            CurrentState = State.Connecting;
            StartWorker(0);
        }

        /// <summary>Queues one game-logic message; sent by PerformIO while the session is established.</summary>
        public void EnqueueGameLogicMessageToServer(byte[] payload)
        {
            if (payload == null) throw new ArgumentNullException(nameof(payload));
            outbound.Enqueue(payload);
        }

        /// <summary>Reports what the socket threads found (callbacks run here) and sends the queued messages.</summary>
        public void PerformIO()
        {
            while (events.TryDequeue(out var action))
                action();

            if (CurrentState != State.Idle) return;
            while (outbound.Count > 0)
            {
                var payload = outbound.Peek();
                try
                {
                    lock (socketLock)
                        WireFormat.WriteFrame(stream, FrameKind.GameLogic, payload);
                }
                catch (Exception e)
                {
                    OnBroken(generation, e.Message);
                    return;
                }
                outbound.Dequeue();
            }
        }

        /// <summary>After a failed repair: tries the repair once more.</summary>
        public void RetrySessionRepair()
        {
            if (CurrentState != State.SessionRepair || workerRunning) return;
            callback.SessionRepairStarted();
            StartWorker(SessionId);
        }

        /// <summary>Ends the session on purpose (Bye); no repair follows.</summary>
        public void Close()
        {
            generation++;
            lock (socketLock)
            {
                try
                {
                    if (stream != null && CurrentState == State.Idle) WireFormat.WriteFrame(stream, FrameKind.Bye, null);
                }
                catch (Exception)
                {
                }
                CloseSocket();
            }
            CurrentState = State.Closed;
        }

        public void Dispose()
        {
            disposed = true;
            Close();
        }

        private void CloseSocket()
        {
            try { stream?.Dispose(); } catch (Exception) { }
            try { client?.Dispose(); } catch (Exception) { }
            stream = null;
            client = null;
        }

        private void Post(int gen, Action action)
        {
            events.Enqueue(() =>
            {
                if (gen == generation && !disposed) action();
            });
        }

        private void StartWorker(long repairSessionId)
        {
            int gen = ++generation;
            workerRunning = true;
            var thread = new Thread(() => Work(gen, repairSessionId)) { IsBackground = true, Name = "SilvervineConnection" };
            thread.Start();
        }

        // Background: connect, handshake, then read frames until the socket ends.
        private void Work(int gen, long repairSessionId)
        {
            bool repair = repairSessionId != 0;
            TcpClient tcp = null;
            NetworkStream netStream = null;
            HandshakeResultCode failure = HandshakeResultCode.ConnectFailed;

            for (int attempt = 0; attempt < timeouts.Length && endpoints.Length > 0 && tcp == null; attempt++)
            {
                var endpoint = endpoints[attempt % endpoints.Length];
                int colon = endpoint.LastIndexOf(':');
                if (colon <= 0 || !int.TryParse(endpoint.Substring(colon + 1), out int port))
                {
                    Post(gen, () => callback.DebugLog(LogLevel.Error, "Connection: bad endpoint '" + endpoint + "'"));
                    continue;
                }
                var host = endpoint.Substring(0, colon).Trim('[', ']');
                var candidate = new TcpClient { NoDelay = true };
                try
                {
                    var connect = candidate.ConnectAsync(host, port);
                    if (!connect.Wait(timeouts[attempt]))
                    {
                        failure = HandshakeResultCode.Timeout;
                        candidate.Dispose();
                        continue;
                    }
                    connect.GetAwaiter().GetResult();
                    netStream = candidate.GetStream();
                    netStream.ReadTimeout = Math.Max(timeouts[attempt], 1000);
                    Post(gen, () => { CurrentState = repair ? State.SessionRepair : State.Handshaking; callback.DebugLog(LogLevel.Info, "Connection: connected to " + endpoint); });
                    var hello = new HelloMessage { GameName = argument.GameName, SessionId = repairSessionId };
                    if (argument.LoginParameters != null) hello.LoginParameters = new Dictionary<string, string>(argument.LoginParameters);
                    WireFormat.WriteJsonFrame(netStream, FrameKind.Hello, hello);
                    if (!WireFormat.TryReadFrame(netStream, out var kind, out var payload) || kind != FrameKind.Welcome)
                    {
                        failure = HandshakeResultCode.ProtocolError;
                        candidate.Dispose();
                        netStream = null;
                        break;
                    }
                    var welcome = WireFormat.ParseJson<WelcomeMessage>(payload);
                    if (welcome == null || welcome.Result != (int)HandshakeResultCode.Success)
                    {
                        failure = welcome == null ? HandshakeResultCode.ProtocolError : (HandshakeResultCode)welcome.Result;
                        candidate.Dispose();
                        netStream = null;
                        break;
                    }
                    netStream.ReadTimeout = Timeout.Infinite;
                    tcp = candidate;
                    long sessionId = welcome.SessionId;
                    Post(gen, () =>
                    {
                        lock (socketLock)
                        {
                            CloseSocket();
                            client = tcp;
                            stream = netStream;
                        }
                        SessionId = sessionId;
                        CurrentState = State.Idle;
                        workerRunning = false;
                        if (repair) callback.SessionRepairSucceeded(sessionId);
                        else callback.HandshakeSucceeded(sessionId);
                    });
                }
                catch (Exception e)
                {
                    failure = e is IOException && e.InnerException is SocketException se && se.SocketErrorCode == SocketError.TimedOut
                        ? HandshakeResultCode.Timeout : HandshakeResultCode.ConnectFailed;
                    candidate.Dispose();
                    netStream = null;
                    var text = e.GetBaseException().Message;
                    Post(gen, () => callback.DebugLog(LogLevel.Warning, "Connection: " + endpoint + " failed: " + text));
                    // A refused connect returns at once: give a server that is starting a moment before the next attempt.
                    Thread.Sleep(250);
                }
            }

            if (tcp == null)
            {
                var code = failure;
                Post(gen, () =>
                {
                    workerRunning = false;
                    if (repair)
                    {
                        CurrentState = State.SessionRepair;
                        callback.SessionRepairFailed(code);
                    }
                    else
                    {
                        CurrentState = State.Closed;
                        callback.HandshakeFailed(code);
                    }
                });
                return;
            }

            // Reading until the end of the session.
            try
            {
                while (WireFormat.TryReadFrame(netStream, out var kind, out var payload))
                {
                    switch (kind)
                    {
                        case FrameKind.GameLogic:
                            var data = new ArraySegment<byte>(payload);
                            Post(gen, () => callback.ReceivedGameLogicMessageFromServer(data));
                            break;
                        case FrameKind.Kick:
                            var kick = WireFormat.ParseJson<KickMessage>(payload) ?? new KickMessage();
                            Post(gen, () =>
                            {
                                generation++;
                                lock (socketLock) CloseSocket();
                                CurrentState = State.Closed;
                                callback.KickedByServer((KickReason)kick.Reason, kick.Detail ?? new Dictionary<string, string>());
                            });
                            return;
                        default:
                            var unexpected = kind;
                            Post(gen, () => callback.DebugLog(LogLevel.Warning, "Connection: unexpected frame " + unexpected));
                            break;
                    }
                }
                Post(gen, () => OnBroken(gen, "closed by server"));
            }
            catch (Exception e)
            {
                var text = e.GetBaseException().Message;
                Post(gen, () => OnBroken(gen, text));
            }
        }

        // On the PerformIO thread: the established socket broke; repair the session.
        private void OnBroken(int gen, string why)
        {
            if (gen != generation || CurrentState != State.Idle) return;
            lock (socketLock) CloseSocket();
            callback.DebugLog(LogLevel.Warning, "Connection: session " + SessionId + " broken (" + why + ")");
            CurrentState = State.SessionRepair;
            callback.SessionRepairStarted();
            StartWorker(SessionId);
        }
    }
}

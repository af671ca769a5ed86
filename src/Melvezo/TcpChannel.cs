/*
 * Frames packets over a TcpClient with asynchronous reads and writes. Each body is preceded by a
 * four-byte int header that holds either the body length or a negative close or heartbeat signal.
 * Initialize registers the channel with the current channel master and starts a read loop in which
 * ReadHeader and ReadBody hand off to each other through their completion handlers. Socket
 * callbacks and Update share all state under lockObj: finished reads go to receivedPackets and
 * finished writes to sentPackets, and Update swaps these into buffers and dispatches them to
 * Received outside the lock. The state runs from Opened through Closing or the graceful states to
 * Closed, where Update frees the client and unregisters the channel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Melvezo
{
    public class TcpChannel : IChannel
    {
        /// <summary>
        /// Signals are written where a length header would go. They are negative, so they cannot be
        /// mistaken for a body length, which must be between 0 and MAX_PACKET_LENGTH.
        /// </summary>
        private enum Signal
        {
            Close = -1,
            HeartBeat = -2,
        }

        /// <summary>
        /// Closed is both the starting state and the final one. Closing drops the connection at the
        /// next Update, while ClosingGracefully waits for the close signal to finish writing and
        /// then becomes ClosedGracefully.
        /// </summary>
        private enum State
        {
            Closed = 0,
            Opened,
            Closing,
            ClosingGracefully,
            ClosedGracefully,
        }

        /// <summary>
        /// These are in the units of TimeEx.Time. With the defaults, a heartbeat goes out after 3
        /// units without sending, and the channel closes after 9 units without receiving.
        /// </summary>
        public const float DEFAULT_HEARTBEAT_PERIOD = 3.0f;
        public const float DEFAULT_HEARTBEAT_THRESHOLD = 9.0f;
        // Largest body a header may announce; a longer one closes the channel, as a negative one does.
        public const int MAX_PACKET_LENGTH = 16 * Constant.MEGA;

        /// <summary>
        /// These four-byte headers are built once and shared by every channel; they are only ever
        /// read as write sources.
        /// </summary>
        private static byte[] closeSignalBytes = BitConverter.GetBytes((int)Signal.Close);
        private static byte[] heartBeatSignalBytes = BitConverter.GetBytes((int)Signal.HeartBeat);

        /// <summary>
        /// The socket completion callbacks and Update both change the fields below, so each of them
        /// takes this lock first.
        /// </summary>
        private object lockObj = new object();
        private State curState;
        /// <summary>
        /// headerValue holds the decoded header and then serves as the expected body size.
        /// bufferReadCount counts the bytes received into whichever buffer is currently being
        /// filled.
        /// </summary>
        private int headerValue;
        private byte[] headerBuffer = new byte[4];
        private int bufferReadCount;
        private Packet currentPacket;
        private byte[] bodyBuffer;
        /// <summary>
        /// sendingPackets keeps packets whose writes are still in flight so CleanupResources can
        /// return them to the pool. The sent and received lists each pair with a buffer that
        /// RetrievePackets swaps in.
        /// </summary>
        private List<Packet> sendingPackets = new List<Packet>();
        private List<Packet> sentPackets = new List<Packet>();
        private List<Packet> sentPacketsBuffer = new List<Packet>();
        private List<Packet> receivedPackets = new List<Packet>();
        private List<Packet> receivedPacketBuffer = new List<Packet>();
        /// <summary>
        /// Set by the header handler when a heartbeat arrives, and cleared by Update once it has
        /// refreshed LastReceivedTime.
        /// </summary>
        private bool heartBeated;


        #region Public Field

        public string Name { get; private set; }

        #endregion


        #region Public Property

        public bool IsConnected { get { return curState == State.Opened; } }

        /// <summary>
        /// Closed counts as neither connected nor closing.
        /// </summary>
        public bool IsClosing
        {
            get
            {
                return curState == State.Closing|| 
                       curState == State.ClosingGracefully|| 
                       curState == State.ClosedGracefully;
            }
        }

        public TcpClient TcpClient { get; private set; }
        /// <summary>
        /// These dereference TcpClient, so they cannot be used after CleanupResources has set it to
        /// null.
        /// </summary>
        public NetworkStream Stream { get { return TcpClient.GetStream(); } }
        public Socket Socket { get { return TcpClient.Client; } }
        public EndPoint Remote { get { return Socket.RemoteEndPoint; } }

        public bool UseHeartBeat { get; set; }
        public float HeartBeatPeriod { get; set; }
        public float HeartBeatThreshold { get; set; }
        public float LastSentTime { get; private set; }
        public float LastReceivedTime { get; private set; }

        public string ClosingReason { get; private set; }

        #endregion


        #region Public Method

        public bool Initialize(string id, TcpClient tcpClient, bool useHeartBeat = true)
        {
            Name = id;

            UseHeartBeat = useHeartBeat ;

            HeartBeatPeriod = DEFAULT_HEARTBEAT_PERIOD;
            HeartBeatThreshold = DEFAULT_HEARTBEAT_THRESHOLD;

            // On failure the state stays Closed and nothing is registered, so Send refuses and
            // Close returns at once.
            if (tcpClient.Connected == false) { return false; }

            Cord.GetCurrentChannelMaster().Register(this);

            curState = State.Opened;

            TcpClient = tcpClient;

            float now = TimeEx.Time;
            LastReceivedTime = now;
            LastSentTime = now;

            ClosingReason = string.Empty;

            // Must run after TcpClient is assigned, because Stream reads it.
            ReadHeader();

            return true;
        }

        public bool Send(Packet packet)
        {
            lock (lockObj)
            {
                if (IsConnected == false)
                {
                    UnityEngine.Debug.LogWarning("TcpChannel.Send(): Not Connected");
                    return false;
                }

                try
                {
                    LastSentTime = TimeEx.Time;

                    // The header carries the body length. A 100-byte packet, for example, has its
                    // header bytes queued first, followed by 100 bytes of Buffer.
                    int totalSize = (int)packet.Length;
                    packet.SetHeader(totalSize);

                    var headerData = packet.HeaderData;
                    Stream.BeginWrite(headerData, 0, headerData.Length, Handler_WriteHeader, packet);

                    // The packet stays here until Handler_WriteBody moves it to sentPackets, so a
                    // close in between still returns it to the pool.
                    sendingPackets.Add(packet);

                    Stream.BeginWrite(packet.Buffer, 0, totalSize, Handler_WriteBody, packet);
                }
                catch (Exception e)
                {
                    // Any write failure switches to Closing, and the next Update tears the channel
                    // down.
                    SwitchToClosing(e);
                    return false;
                }
            }

            return true;
        }

        public Action<Packet> Received { get; set; }

        public void Close(bool gracefully = true)
        {
            lock (lockObj)
            {
                // A second Close during Closing or after Closed does nothing. A graceful call made
                // while already in a graceful state also changes nothing.
                if (curState == State.Closed) { return; }
                if (curState == State.Closing) { return; }

                // A non-graceful close sends nothing; the next Update frees the client.
                if (gracefully == false)
                {
                    curState = State.Closing;
                    return;
                }

                try
                {
                    if (curState == State.Opened) { SendCloseSignal(); }
                }
                catch (Exception e)
                {
                    SwitchToClosing(e);
                }
            }
        }

        public bool UpdateRequired { get { return true; } }

        public void Update()
        {
            lock (lockObj)
            {
                switch (curState)
                {
                    case State.Opened:
                        float now = TimeEx.Time;
                        if (UseHeartBeat)
                        {
                            // Any received packet or heartbeat since the last Update counts as
                            // proof of life. For example, with the last receipt at 10 and a
                            // threshold of 9, the channel closes at the first Update after 19.
                            if (receivedPackets.Count > 0 || heartBeated)
                            {
                                LastReceivedTime = now;
                                heartBeated = false;
                            }

                            if (LastReceivedTime + HeartBeatThreshold < now)
                            {
                                ClosingReason = "No Heartbeat";
                                // Packets already received are still swapped out, so they get
                                // dispatched before the client is closed.
                                RetrievePackets();
                                CleanupResources();
                                curState = State.Closed;
                                break;
                            }
                            else if (LastSentTime + HeartBeatPeriod < now)
                            {
                                SendHeartBeatSignal();
                                LastSentTime = now;
                            }
                        }

                        // In the Opened state, swapping happens on every Update whether heartbeats
                        // are on or not.
                        RetrievePackets();
                        break;
                    case State.Closing:
                        RetrievePackets();
                        CleanupResources();
                        curState = State.Closed;
                        break;
                    case State.ClosingGracefully:
                        RetrievePackets();
                        break;
                    case State.ClosedGracefully:
                        RetrievePackets();
                        CleanupResources();
                        curState = State.Closed;
                        break;
                }
            }

            // Dispatch runs outside the lock, so Received handlers do not hold lockObj and may
            // call Send or Close.
            DispatchPackets();

            if (curState == State.Closed)
            {
                Cord.GetCurrentChannelMaster().Unregister(this);
            }
        }
        #endregion


        #region Private Method

        private void Handler_WriteHeader(IAsyncResult ar)
        {
            lock (lockObj)
            {
                try
                {
                    // Once the state leaves Opened, late completions are ignored and the stream is
                    // left alone.
                    if (IsConnected == false) { return; }
                    Stream.EndWrite(ar);
                }
                catch (Exception e)
                {
                    SwitchToClosing(e);
                }
            }
        }

        private void Handler_WriteBody(IAsyncResult ar)
        {
            lock (lockObj)
            {
                try
                {
                    if (IsConnected == false) { return; }
                    Stream.EndWrite(ar);
                    // AsyncState is the packet that Send passed to BeginWrite for the body.
                    var packet = ar.AsyncState as Packet;
                    sendingPackets.SwitchingRemove(packet);
                    sentPackets.Add(packet);
                }
                catch (Exception e)
                {
                    SwitchToClosing(e);
                }
            }
        }

        private void Handler_ReadHeader(IAsyncResult ar)
        {
            lock (lockObj)
            {
                try
                {
                    if (IsConnected == false) { return; }

                    int readCount = Stream.EndRead(ar);

                    // A zero-byte read means the remote side has shut down. The current stack is
                    // recorded as the reason.
                    if (readCount == 0) // Shuts down
                    {
                        curState = State.Closing;
                        RecordCloseReason();
                        return;
                    }

                    bufferReadCount += readCount;

                    // Reads can return fewer bytes than asked for. If 3 of the 4 header bytes have
                    // arrived, 1 more is requested at offset 3, and the handler runs again.
                    if (bufferReadCount < 4)
                    {
                        Stream.BeginRead(headerBuffer, bufferReadCount, 4 - bufferReadCount, Handler_ReadHeader, null);
                        return;
                    }

                    headerValue = BitConverter.ToInt32(headerBuffer, 0);

                    if (headerValue == (int)Signal.Close)
                    {
                        // After the peer's close signal no further read is started, and the next
                        // Update cleans up.
                        curState = State.ClosedGracefully;
                        return;
                    }

                    if (headerValue == (int)Signal.HeartBeat)
                    {
                        heartBeated = true;
                        // A heartbeat has no body, so the loop goes straight back to reading a
                        // header.
                        ReadHeader();
                        return;
                    }

                    // A length outside the range 0 to MAX_PACKET_LENGTH closes the channel, with
                    // the value given as the reason.
                    if (headerValue < 0 || headerValue > MAX_PACKET_LENGTH)
                    {
                        curState = State.Closing;
                        RecordCloseReason("Invalid packet length: " + headerValue);
                        return;
                    }

                    ReadBody();
                }
                catch (Exception e)
                {
                    SwitchToClosing(e);
                }
            }
        }

        private void Handler_ReadBody(IAsyncResult ar)
        {
            lock (lockObj)
            {
                try
                {
                    if (IsConnected == false) { return; }

                    int readCount = Stream.EndRead(ar);

                    if (readCount == 0) // Shuts down
                    {
                        curState = State.Closing;
                        RecordCloseReason();
                        return;
                    }

                    bufferReadCount += readCount;

                    // Same partial-read loop as the header. For a 500-byte body with 200 bytes
                    // received so far, the next read asks for 300 bytes at offset 200.
                    if (bufferReadCount < headerValue)
                    {
                        Stream.BeginRead(bodyBuffer, bufferReadCount, headerValue - bufferReadCount, Handler_ReadBody, null);
                        return;
                    }

                    // Ownership of the filled packet passes to receivedPackets, and from there to
                    // Update's dispatch.
                    receivedPackets.Add(currentPacket);
                    currentPacket = null;

                    ReadHeader();
                }
                catch (Exception e)
                {
                    SwitchToClosing(e);
                }
            }
        }

        private void Handler_WriteHeartBeatSignal(IAsyncResult ar)
        {
            lock (lockObj)
            {
                try
                {
                    if (IsConnected == false) { return; }

                    Stream.EndWrite(ar);
                }
                catch (Exception e)
                {
                    SwitchToClosing(e);
                }
            }
        }

        private void Handler_WriteCloseSignal(IAsyncResult ar)
        {
            lock (lockObj)
            {
                try
                {
                    // By this point IsConnected is already false, so the check is on
                    // ClosingGracefully instead; any other state means the channel was closed some
                    // other way meanwhile.
                    if (curState != State.ClosingGracefully) { return; }

                    Stream.EndWrite(ar);
                    // Reaching ClosedGracefully lets the next Update close the client.
                    curState = State.ClosedGracefully;
                }
                catch (Exception e)
                {
                    SwitchToClosing(e);
                }
            }
        }

        /// <summary>
        /// Called only from Update under the lock. It closes the socket and returns any partly read
        /// packet and any unsent packets to the pool.
        /// </summary>
        private void CleanupResources()
        {
            if (TcpClient != null)
            {
                TcpClient.Close();
                TcpClient = null;
            }

            if (currentPacket != null)
            {
                GameSystem.PacketPool.Despawn(currentPacket);
                currentPacket = null;
            }

            GameSystem.PacketPool.Despawn(sendingPackets);
        }

        private void ReadHeader()
        {
            // Resets the shared counter because it served the previous body read.
            bufferReadCount = 0;
            headerValue = 0;

            Stream.BeginRead(headerBuffer, 0, 4, Handler_ReadHeader, null);
        }

        private void ReadBody()
        {
            int totalSize = headerValue;

            bufferReadCount = 0;
            // The body is read straight into the pooled packet's own buffer, sized to the header
            // value.
            currentPacket = GameSystem.PacketPool.Spawn(totalSize);
            currentPacket.SetLength(totalSize);
            bodyBuffer = currentPacket.Buffer;

            Stream.BeginRead(bodyBuffer, 0, totalSize, Handler_ReadBody, null);
        }

        private void SendHeartBeatSignal()
        {
            Stream.BeginWrite(heartBeatSignalBytes, 0, heartBeatSignalBytes.Length, Handler_WriteHeartBeatSignal, null);
        }

        private void SendCloseSignal()
        {
            curState = State.ClosingGracefully;
            Stream.BeginWrite(closeSignalBytes, 0, closeSignalBytes.Length, Handler_WriteCloseSignal, null);
        }

        /// <summary>
        /// Swaps in the lists the callbacks filled and hands the lists that were just dispatched
        /// back to the callbacks. Because it runs under the lock, callbacks cannot add packets
        /// during the exchange.
        /// </summary>
        private void RetrievePackets()
        {
            Util.Swap(ref receivedPackets, ref receivedPacketBuffer);
            Util.Swap(ref sentPackets, ref sentPacketsBuffer);
        }

        private void DispatchPackets()
        {
            if (Received != null)
            {
                for (int i = 0; i < receivedPacketBuffer.Count; ++i)
                {
                    Received(receivedPacketBuffer[i]);
                }
            }

            // Every dispatched packet and every fully sent packet goes back to the pool after
            // Received returns, so handlers must not keep a reference to the packet.
            GameSystem.PacketPool.Despawn(receivedPacketBuffer);
            GameSystem.PacketPool.Despawn(sentPacketsBuffer);
        }

        private void SwitchToClosing(Exception e)
        {
            UnityEngine.Debug.LogException(e);
            // The stack trace, not the message, becomes ClosingReason.
            ClosingReason = e.StackTrace;
            curState = State.Closing;
        }

        /// <summary>
        /// With no text given, the caller's current stack trace is stored so the log shows where
        /// the close was decided.
        /// </summary>
        private void RecordCloseReason(string stackTrace = null)
        {
            if (stackTrace == null)
            {
                stackTrace = new StackTrace().ToString();
            }

            ClosingReason = stackTrace;
        }

        /// <summary>
        /// Formats the length and then each byte in decimal followed by a space; for example, bytes
        /// 1 and 2 produce "2: 1 2 ".
        /// </summary>
        private string DumpString(byte[] data)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(data.Length + ": ");

            for (int i = 0; i < data.Length; ++i)
            {
                byte b = data[i];
                sb.Append(b);
                sb.Append(' ');
            }

            return sb.ToString();
        }
        #endregion
    }
}

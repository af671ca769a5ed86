/*
 * Wraps an already connected TcpClient as a message channel in which every packet travels as a
 * 4-byte length header followed by that many body bytes. Reading is a chain of async callbacks: a
 * header read leads to a body read into a pooled packet, which is queued, and then the next header
 * read starts. I/O callbacks and the main-thread Update share the state and packet lists under one
 * lock. Update swaps the filled lists for spare ones, hands received packets to Received outside
 * the lock, and returns packets to the pool. A header of -1 is a close signal that drives the
 * graceful-close states, while errors or end of stream switch to Closing, after which Update
 * releases the socket and unregisters.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace Melvezo
{
    public class PipeChannel : IChannel
    {
        /// <summary>
        /// Reads and writes proceed only while Opened. ClosingGracefully means our close signal is
        /// being written, and ClosedGracefully means a close signal was written or received.
        /// Closing marks an abrupt close. Update moves ClosedGracefully and Closing on to Closed.
        /// </summary>
        private enum State
        {
            Closed,
            Opened,
            Closing,
            ClosingGracefully,
            ClosedGracefully
        }

        private enum Signal
        {
            /// <summary>
            /// Sent in place of a length header, so a reader can tell it apart from real lengths,
            /// which must be zero or more.
            /// </summary>
            Close = -1
        }

        // fields
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string id_;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private TcpClient tcpClient_;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string closingReason_;

        // signals
        private static byte[] closeSignalBytes = BitConverter.GetBytes((int)Signal.Close);

        // instance members
        private object lockObj = new object();
        /// <summary>
        /// Written only while lockObj is held, by I/O callbacks on pool threads and by Update and
        /// Close on the caller's thread.
        /// </summary>
        private State curState;

        /// <summary>
        /// Holds the parsed length of the body currently being read and is reset to 0 by ReadHeader
        /// before each new header.
        /// </summary>
        private int headerValue;
        private byte[] headerBuffer = new byte[4];

        /// <summary>
        /// Shared by the header and body phases, and reset by ReadHeader and ReadBody at the start
        /// of each phase.
        /// </summary>
        private int bufferReadCount;
        private Packet currentPacket;

        private byte[] bodyBuffer;

        /// <summary>
        /// Holds packets whose body write has not completed, so CleanupResources can return them to
        /// the pool if the channel closes first.
        /// </summary>
        private List<Packet> sendingPackets = new List<Packet>();
        /// <summary>
        /// I/O callbacks fill sentPackets and receivedPackets. Update swaps them with the Buffer
        /// lists and consumes those after releasing the lock.
        /// </summary>
        private List<Packet> sentPackets = new List<Packet>();
        private List<Packet> sentPacketsBuffer = new List<Packet>();
        private List<Packet> receivedPackets = new List<Packet>();
        private List<Packet> receivedPacketBuffer = new List<Packet>();

        public string Name
        {
            get => this.id_;
            private set => this.id_ = value;
        }

        public bool IsConnected => this.curState == State.Opened;

        public bool IsClosing => this.curState == State.Closing ||
            this.curState == State.ClosingGracefully ||
            this.curState == State.ClosedGracefully;

        public TcpClient TcpClient
        {
            get => this.tcpClient_;
            private set => this.tcpClient_ = value;
        }

        /// <summary>
        /// All three go through TcpClient, so they throw once CleanupResources has set it to null.
        /// </summary>
        public NetworkStream Stream => this.TcpClient.GetStream();

        public Socket Socket => this.TcpClient.Client;

        public EndPoint Remote => this.Socket.RemoteEndPoint;

        public string ClosingReason
        {
            get => this.closingReason_;
            private set => this.closingReason_ = value;
        }

        /// <summary>
        /// The id is stored even when the client is not connected and false is returned.
        /// Registration and the first header read happen only for a connected client. Received can
        /// be set after this call, because incoming packets are queued until Update dispatches
        /// them.
        /// </summary>
        public bool Initialize(string id, TcpClient tcpClient, bool useHeartBeat = true)
        {
            this.Name = id;

            if (!tcpClient.Connected)
                return false;

            Cord.GetCurrentChannelMaster().Register(this);

            this.curState = State.Opened;
            this.TcpClient = tcpClient;
            this.ClosingReason = string.Empty;

            this.ReadHeader();

            return true;
        }

        /// <summary>
        /// Both writes are started inside the lock, so one packet's header and body are queued back
        /// to back relative to other Send calls. Returns false when not Opened or when starting a
        /// write throws, and in the second case the channel is switched to Closing.
        /// </summary>
        public bool Send(Packet packet)
        {
            lock (this.lockObj)
            {
                if (!this.IsConnected)
                {
                    Debug.LogWarning("TcpChannel.Send(): Not Connected");
                    return false;
                }

                try
                {
                    // This size becomes the header value that the receiver checks against
                    // TcpChannel.MAX_PACKET_LENGTH.
                    var size = (int)packet.Length;
                    packet.SetHeader(size);

                    var bytes = packet.HeaderData;
                    this.Stream.BeginWrite(bytes, 0, bytes.Length, new AsyncCallback(this.Handler_WriteHeader), packet);
                    // Added between the two writes so the packet is tracked before its body write
                    // can complete and remove it.
                    this.sendingPackets.Add(packet);
                    this.Stream.BeginWrite(packet.Buffer, 0, size, new AsyncCallback(this.Handler_WriteBody), packet);
                }
                catch (Exception e)
                {
                    this.SwitchToClosing(e);
                    return false;
                }
            }

            return true;
        }

        public Action<Packet> Received { get; set; }

        /// <summary>
        /// Does nothing when already Closed or Closing. A non-graceful call only marks Closing and
        /// leaves cleanup to Update. A graceful call sends the close signal only from Opened, so it
        /// has no effect once a graceful close is under way.
        /// </summary>
        public void Close(bool gracefully = true)
        {
            lock (this.lockObj)
            {
                try
                {
                    if (this.curState == State.Closed)
                        return;

                    if (this.curState == State.Closing)
                        return;

                    if (gracefully == false)
                    {
                        this.curState = State.Closing;
                        return;
                    }

                    if (this.curState == State.Opened)
                    {
                        this.SendCloseSignal();
                    }
                }
                catch (Exception e)
                {
                    this.SwitchToClosing(e);
                }
            }
        }

        public bool UpdateRequired => true;

        /// <summary>
        /// Must be called repeatedly, as UpdateRequired reports. Under the lock it swaps the packet
        /// lists and, from Closing or ClosedGracefully, releases the socket and pooled packets and
        /// sets Closed. Dispatch runs after the lock is released, so Received handlers never block
        /// the I/O callbacks.
        /// </summary>
        public void Update()
        {
            PipeChannel.State state;

            lock (this.lockObj)
            {
                state = this.curState;

                switch (state)
                {
                    // Reads stop here because IsConnected is false, but packets queued before the
                    // state change are still delivered.
                    case State.ClosingGracefully: //state == awaiting FIN 
                        this.RetrievePackets();
                        break;
                    case State.ClosedGracefully:
                        this.RetrievePackets();
                        this.CleanupResources();
                        this.curState = State.Closed;
                        break;
                    case State.Closing:
                        this.RetrievePackets();
                        this.CleanupResources();
                        this.curState = State.Closed;
                        break;
                    case State.Closed:
                        break;
                    case State.Opened:
                        this.RetrievePackets();
                        break;
                }
            }

            // Each received packet goes back to the pool right after Received returns, so a
            // handler should not keep a reference to it.
            this.DispatchPackets();
            if (this.curState == State.Closed)
                Cord.GetCurrentChannelMaster().Unregister(this);
        }

        #region Read/Write handlers
        /// <summary>
        /// Skips EndWrite when the channel has already left Opened.
        /// </summary>
        private void Handler_WriteHeader(IAsyncResult ar)
        {
            lock (this.lockObj)
            {
                try
                {
                    if (this.IsConnected == false)
                        return;

                    this.Stream.EndWrite(ar);
                }
                catch (Exception e)
                {
                    this.SwitchToClosing(e);
                }
            }
        }

        /// <summary>
        /// On completion the packet moves from sendingPackets to sentPackets, and the next Update
        /// returns it to the pool. Once Send succeeds, the channel owns the packet.
        /// </summary>
        private void Handler_WriteBody(IAsyncResult ar)
        {
            lock (this.lockObj)
            {
                try
                {
                    if (this.IsConnected == false)
                        return;

                    this.Stream.EndWrite(ar);

                    Packet packet = ar.AsyncState as Packet;
                    this.sendingPackets.SwitchingRemove(packet);
                    this.sentPackets.Add(packet);
                }
                catch (Exception e)
                {
                    this.SwitchToClosing(e);
                }
            }
        }

        /// <summary>
        /// A read may return fewer than 4 bytes, so the rest is requested at offset
        /// bufferReadCount. For example, a first read of 1 byte is followed by a read of 3 bytes at
        /// offset 1. A result of 0 bytes means the remote end closed the stream.
        /// </summary>
        private void Handler_ReadHeader(IAsyncResult ar)
        {
            lock (this.lockObj)
            {
                try
                {
                    if (this.IsConnected == false)
                        return;

                    var nr = this.Stream.EndRead(ar);
                    if (0 == nr)
                    {
                        this.curState = State.Closing; // goto closing.
                        this.RecordCloseReason();
                        return;
                    }

                    this.bufferReadCount += nr;
                    if (this.bufferReadCount < 4)
                    {
                        this.Stream.BeginRead(this.headerBuffer, this.bufferReadCount, 4 - this.bufferReadCount,
                            new AsyncCallback(this.Handler_ReadHeader), null);
                        return;
                    }

                    this.headerValue = BitConverter.ToInt32(this.headerBuffer, 0);
                    if (this.headerValue == (int)Signal.Close)
                    {
                        // No further read is issued, and the next Update closes the socket.
                        this.curState = State.ClosedGracefully;

                        return;
                    }

                    // Once a length falls outside 0..MAX_PACKET_LENGTH, the stream can no longer
                    // be split into packets, so the channel closes with the value recorded.
                    if (this.headerValue < 0 || this.headerValue > TcpChannel.MAX_PACKET_LENGTH)
                    {
                        this.curState = State.Closing;
                        this.RecordCloseReason("Invalid packet length: " + this.headerValue);
                        return;
                    }

                    this.ReadBody();
                }
                catch (Exception e)
                {
                    this.SwitchToClosing(e);
                }
            }
        }

        /// <summary>
        /// Accumulates headerValue bytes in the same way as the header. For example, with a header
        /// of 100 and a first read of 60, the next read asks for 40 bytes at offset 60. A complete
        /// packet is queued for Update, and the next header read starts.
        /// </summary>
        private void Handler_ReadBody(IAsyncResult ar)
        {
            lock (this.lockObj)
            {
                try
                {
                    if (this.IsConnected == false)
                        return;

                    var nr = this.Stream.EndRead(ar);
                    if (0 == nr)
                    {
                        this.curState = State.Closing; // goto closing.
                        this.RecordCloseReason();
                        return;
                    }

                    this.bufferReadCount += nr;
                    if (this.bufferReadCount < this.headerValue)
                    {
                        this.Stream.BeginRead(this.bodyBuffer, this.bufferReadCount, this.headerValue - this.bufferReadCount,
                            new AsyncCallback(this.Handler_ReadBody), null);
                        return;
                    }

                    this.receivedPackets.Add(this.currentPacket);
                    this.currentPacket = null;

                    this.ReadHeader();
                }
                catch (Exception e)
                {
                    this.SwitchToClosing(e);
                }
            }
        }

        /// <summary>
        /// Completes only if the channel is still ClosingGracefully. Moving to ClosedGracefully
        /// lets the next Update close the socket.
        /// </summary>
        private void Handler_WriteCloseSignal(IAsyncResult ar)
        {
            lock (this.lockObj)
            {
                try
                {
                    if (this.curState != State.ClosingGracefully)
                        return;

                    this.Stream.EndWrite(ar);
                    this.curState = State.ClosedGracefully; // goto closed.
                }
                catch (Exception e)
                {
                    this.SwitchToClosing(e);
                }
            }
        }
        #endregion // Read/Write handlers

        /// <summary>
        /// Closes and drops the client, then returns the partly read packet and any unsent packets
        /// to the pool. Sent and received lists are handled by Update's swap and dispatch.
        /// </summary>
        private void CleanupResources()
        {
            if (this.TcpClient != null)
            {
                this.TcpClient.Close();
                this.TcpClient = null;
            }

            if (this.currentPacket != null)
            {
                GameSystem.PacketPool.Despawn(this.currentPacket);
                this.currentPacket = null;
            }

            GameSystem.PacketPool.Despawn(this.sendingPackets);
        }

        private void ReadHeader()
        {
            // These resets are needed because the body phase leaves both values set.
            this.bufferReadCount = 0;
            this.headerValue = 0;
            this.Stream.BeginRead(this.headerBuffer, 0, 4, new AsyncCallback(this.Handler_ReadHeader), null);
        }

        /// <summary>
        /// Reads straight into the buffer of a pooled packet sized to the header. The
        /// do/while(false) body runs exactly once.
        /// </summary>
        private void ReadBody()
        {
            var bodyLength = this.headerValue;
            do
            {
                this.bufferReadCount = 0;
                this.currentPacket = GameSystem.PacketPool.Spawn(bodyLength);
                this.currentPacket.SetLength(bodyLength);
                this.bodyBuffer = this.currentPacket.Buffer;
                this.Stream.BeginRead(this.bodyBuffer, 0, bodyLength,
                    new AsyncCallback(this.Handler_ReadBody), null);
            } while (false);
        }

        private void SendCloseSignal()
        {
            // Set before the write starts so Handler_WriteCloseSignal's state check passes, and so
            // the read and write callbacks stop as IsConnected turns false.
            this.curState = State.ClosingGracefully;
            this.Stream.BeginWrite(closeSignalBytes, 0, closeSignalBytes.Length,
                new AsyncCallback(this.Handler_WriteCloseSignal), null);
        }

        /// <summary>
        /// Gives the I/O callbacks fresh lists to append to while Update consumes the filled ones.
        /// </summary>
        private void RetrievePackets()
        {
            Util.Swap(ref this.receivedPackets, ref this.receivedPacketBuffer);
            Util.Swap(ref this.sentPackets, ref this.sentPacketsBuffer);
        }

        private void DispatchPackets()
        {
            if (this.Received != null)
            {
                for (var i = 0; i < this.receivedPacketBuffer.Count; ++i)
                    this.Received(this.receivedPacketBuffer[i]);
            }

            // Received and sent packets go back to the pool whether or not a Received handler is
            // set.
            GameSystem.PacketPool.Despawn(this.receivedPacketBuffer);
            GameSystem.PacketPool.Despawn(this.sentPacketsBuffer);
        }

        /// <summary>
        /// Stores the exception's stack trace as ClosingReason for later inspection.
        /// </summary>
        private void SwitchToClosing(Exception e)
        {
            UnityEngine.Debug.LogException(e);
            this.curState = State.Closing;
            this.ClosingReason = e.StackTrace;
        }

        /// <summary>
        /// With no argument it captures the current call stack. A given text, such as the
        /// invalid-length message, is stored as is.
        /// </summary>
        private void RecordCloseReason(string stackTrace = null)
        {
            if (null == stackTrace)
            {
                var st = new System.Diagnostics.StackTrace();
                stackTrace = st.ToString();
            }

            this.ClosingReason = stackTrace;
        }

        /// <summary>
        /// Formats the byte count followed by each byte in decimal, each followed by a space. For
        /// example, {1, 255} gives "2: 1 255 ".
        /// </summary>
        private string DumpString(byte[] data)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append(data.Length.ToString() + ": ");

            for (var i = 0; i < data.Length; ++i)
            {
                var c = data[i];
                sb.Append(c);
                sb.Append(' ');
            }

            return sb.ToString();
        }
    }
}

/*
 * Opens a TCP server on the machine's first resolved address and turns each accepted connection
 * into a named TcpChannel, announced through Cord messages. Listen starts ListenChore, which
 * resolves the host, starts the TcpListener and arms an async accept. Handler_Accepted runs on a
 * thread-pool thread, queues each TcpClient into clients under lockObj and re-arms the next
 * accept. Update, on the module's own tick, swaps that queue into clientsBuffer, wraps each client
 * in a channel and dispatches Connected. Stop tears down the listener and any still-queued clients
 * and dispatches Closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

namespace Melvezo
{
    public class TcpChannelListener : Module
    {
        // 서버로 동작함에 필요한 인스턴스를 포함하고 있는 Context Object.

        // Accept 동작 중 불확실한 시점에 ListenerName이 필요해질까봐 서버 동작이 수행되는 ln에서는
        // Cord.Current에 의존하지 않고 curCord에 의존하도록 한다.
        Cord curCord;

        // TCP Accept 작업은 FPS에 따라 delay가 생기는 문제가 있다.
        // 이를 해결하기 위해 별도의 Chore를 사용하여 Accept Block문제를 해결하였다.
        Chore listenChore;
        /// <summary>
        /// Guards tcpListener and clients, which both the accept callback thread and Update/Stop
        /// touch.
        /// </summary>
        object lockObj = new object();

        TcpListener tcpListener;
        /// <summary>
        /// Set by the accept callback when clients gains an entry and cleared when RetrieveClients
        /// swaps the lists; RetrieveClients reads it without the lock as a cheap early-out.
        /// </summary>
        bool isConnected = false;

        // IChannel Naming을 위한 Sequence
        static int seq = 0;

        /// <summary>
        /// Handler_Accepted fills clients and Update reads clientsBuffer; RetrieveClients swaps the
        /// two instances, so clientsBuffer must be empty again before the next swap, which Update
        /// ensures by clearing it.
        /// </summary>
        List<TcpClient> clients = new List<TcpClient>();
        List<TcpClient> clientsBuffer = new List<TcpClient>();

        /// <summary>
        /// One Connected instance is reused for every dispatch; Update clears its Channel
        /// afterwards so the shared message does not keep the last channel referenced.
        /// </summary>
        Connected connectedMsg = new Connected();

        public class Listening : MessageBase
        { public bool Success; }

        public class Connected : MessageBase
        { public string ListenerName; public TcpChannel Channel; }

        public class Closed : MessageBase
        { public string ListenerName; }

        public class KickCall : MessageBase
        { public string ChannelId; }

        /// <summary>
        /// True from Listen until ListenChore finishes, whether it succeeds or fails, or until Stop
        /// cancels it.
        /// </summary>
        public bool IsOpening => !(listenChore == null);

        /// <summary>
        /// Is Listening until someone calls Stop().
        /// </summary>
        public bool IsListening { get; private set; } = false;
        public string ListenerName { get; private set; }

        /// <summary>
        /// Specified Port Number
        /// </summary>
        public int Port { get; private set; } = 0;

        /// <summary>
        /// Computer's name this listener is running on. It could differ from the machine name this app runs on.
        /// </summary>
        public string HostName { get; private set; }

        /// <summary>
        /// This computer's local ip address
        /// </summary>
        public IPAddress Address { get; private set; }

        /// <summary>
        /// Used when Listen() is called (TRUE by default)
        /// </summary>
        public bool UseHeartBeat { get; set; } = false;


        /// <summary>
        /// Captures the owning Cord; Listen refuses to run while it is null, and the KickCall
        /// handler uses it to reach the ChannelMaster.
        /// </summary>
        public override void OnRegistered() 
        {
            curCord = Cord.Current;
        }

        public override void Update()
        {
            while (true)
            {
                // Non-blockable
                RetrieveClients();

                for (int j = 0; j < clientsBuffer.Count; ++j)
                {
                    // Create/Initialize a Channel and Dispatch Connected Message
                    TcpClient tcp = clientsBuffer[j];

                    TcpChannel channel = new TcpChannel();
                    // Names are the listener name plus a zero-padded counter, e.g. ListenerName
                    // "Lobby" with seq 7 gives "Lobby-00007"; seq is static, so the counter is
                    // shared by every listener instance, and DisconnectAll relies on this prefix.
                    string channelName = string.Format("{0}-{1:D5}", ListenerName, seq++);
                    channel.Initialize(channelName, tcp, UseHeartBeat);

                    connectedMsg.ListenerName = ListenerName;
                    connectedMsg.Channel = channel;
                    Cord.Dispatch(connectedMsg, ListenerName);
                }

                // Leaves the buffer empty for the next swap in RetrieveClients.
                clientsBuffer.Clear();
                connectedMsg.Channel = null;
                return;
            }
        }

        public override void OnUnregistering()
        {
            Stop();
            curCord = null;
        }

        /// <summary>
        /// Checks run in order: a pending open, an active listen, missing registration, empty name,
        /// non-positive port; any failure logs and returns without changing state. On success the
        /// properties are set before the chore starts, and the outcome arrives later as a Listening
        /// message. The useHeartBeat argument defaults to true and overwrites UseHeartBeat.
        /// </summary>
        public void Listen(string name, int port, bool useHeartBeat = true)
        {
            if (IsOpening)
            {
                Debug.LogError("TcpChannelListener.Listen(): Already Opening.");
                return;
            }
            
            if (IsListening)
            {
                Debug.LogError("TcpChannelListener.Listen(): Already Listening.");
                return;
            }

            if (curCord == null)
            {
                Debug.LogError("TcpChannelListener.Listen(): Register module first.");
                return;
            }

            if (name.IsNullOrEmpty())
            {
                Debug.LogError("TcpChannelListener.Listen(): ListenerName Invalid: " + name);
                return;
            }

            if (port <= 0)
            {
                Debug.LogError("TcpChannelListener.Listen(): Port Invalid: " + port);
                return;
            }

            ListenerName = name;
            Port = port;
            UseHeartBeat = useHeartBeat;
            listenChore = Chore.Execute(ListenChore);
        }

        public void Stop()
        {
            // Closed Message는 실제 Thread의 정지에는 관계없이 즉시 발송한다.

            // Listen() not called
            if (!IsOpening && !IsListening)
                return;

            // Cancel Chore
            if (IsOpening)
            {
                // While ListenChore is still pending, Stop only cancels it and returns; no Closed
                // message is sent and IsListening stays false.
                listenChore.Cancel();
                listenChore = null;
                return;
            }

            // Listen()
            lock (lockObj)
            {
                // Done under lockObj so Handler_Accepted, which takes the same lock, then sees
                // tcpListener as null and stops re-arming accepts.
                if (tcpListener != null)
                {
                    tcpListener.Stop();
                    tcpListener = null;
                }

                // Kill All
                for (int i = 0; i < clients.Count; ++i)
                    clients[i].Close();

                // Clear
                clients.Clear();
            }

            // Closed is dispatched right away, independent of the accept thread; only connections
            // still waiting in clients were closed above, while channels already handed out by
            // Update stay open.
            Closed msg = new Closed();
            msg.ListenerName = ListenerName;
            Cord.Dispatch(msg, msg.ListenerName);
            IsListening = false;
        }

        /// <summary>
        /// Calls Close(false) on every channel in the current ChannelMaster whose name starts with
        /// ListenerName, the prefix Update gives the channels it creates.
        /// </summary>
        public void DisconnectAll()
        {
            // 이 Listener에 의해 생성된 IChannel을 고른다, 강제로


            ChannelMaster master = Cord.GetCurrentChannelMaster();
            List<IChannel> all = master.AllChannels;  
         
            for (int i = 0; i < all.Count; ++i)
            {
                IChannel ic = all[i];

                // Is from this listener?
                if (!ic.Name.StartsWith(ListenerName))
                    continue;

                ic.Close(false);
            }
        }


        /// <summary>
        /// Runs as a Chore so DNS resolution and listener start do not block the frame. It yields
        /// on hcb until the host lookup completes, then in one try block binds to the first
        /// resolved address and arms the first accept. Any exception there, such as a lookup
        /// failure, an empty address list or a port in use, is logged and leaves success false.
        /// Either way IsOpening becomes false and a Listening message carries the result.
        /// </summary>
        IEnumerator ListenChore()
        {
            HostName = Dns.GetHostName();

            bool success = false;
            
            // 1. Get LocalIP asynchronously
            ChoreSignalAsyncCallback hcb = WaitFor.AsyncCallback();
            Dns.BeginGetHostEntry(HostName, (AsyncCallback)hcb, null);
            yield return hcb;

            try
            {
                IPHostEntry hostEntry = Dns.EndGetHostEntry(hcb.Result);

                // Only the first entry is used, so the bound interface follows the resolver's
                // ordering.
                this.Address = hostEntry.AddressList[0];

                tcpListener = new TcpListener(this.Address, this.Port);
                tcpListener.Start();

                // 2. Begin TCP Listening Loop
                tcpListener.BeginAcceptTcpClient(Handler_Accepted, null);

                success = true;
            }
            catch (Exception exc)
            {
                Debug.LogException(exc);
            }

            this.IsListening = success;
            this.listenChore = null;
            this.isConnected = false;
            
            // 3. Dispatch Open result
            Listening msg = new Listening();
            msg.Success = success;
            Cord.Dispatch(msg, ListenerName);
        }

        /// <summary>
        /// Runs on a thread-pool thread for each completed accept. Holding lockObj, it returns
        /// early once Stop has nulled tcpListener, which ends the accept chain; otherwise it queues
        /// the client, flags isConnected and re-arms. Every path that keeps listening calls
        /// BeginAcceptTcpClient again, since each call accepts only one connection.
        /// </summary>
        void Handler_Accepted(IAsyncResult ar)
        {
            lock (lockObj)
            {
                try
                {
                    if (tcpListener == null)
                        return;

                    // Throws on a transient accept error; the catch below logs it and arms the next
                    // accept.
                    TcpClient tcp = tcpListener.EndAcceptTcpClient(ar);
                    
                    // A missing or already disconnected client is closed and skipped, but
                    // accepting continues.
                    if (tcp == null || !tcp.Connected)
                    {
                        Debug.LogError("TcpChannelListener.Handler_Accepted(): FAIL: ");
                        if (tcp != null)
                            tcp.Close();
                        tcpListener.BeginAcceptTcpClient(Handler_Accepted, null);
                        return;
                    }

                    // Queueing
                    this.isConnected = true;
                    clients.Add(tcp);

                    // Next accept
                    tcpListener.BeginAcceptTcpClient(Handler_Accepted, null);
                }
                catch (Exception exc)
                {
                    Debug.LogException(exc);
                    if (tcpListener != null)
                    {
                        try { tcpListener.BeginAcceptTcpClient(Handler_Accepted, null); }
                        catch (Exception exc2) { Debug.LogException(exc2); }
                    }
                }
            }
        }

        /// <summary>
        /// Finds a single channel by id through the registered Cord's ChannelMaster and closes it
        /// with Close(true), unlike DisconnectAll's Close(false); an unknown id is logged and
        /// ignored.
        /// </summary>
        [Handler]
        void Handler(KickCall call)
        {
            // Find TcpChannel by ChannelId
            ChannelMaster master = curCord.GetChannelMaster();
            IChannel channel = master.Find(call.ChannelId);

            if (channel == null)
            {
                Debug.LogError("TcpChannelListener.Handler(KickCall): No such Channel: " + call.ChannelId);
                return;
            }
            
            channel.Close(true);
        }

        // clients[] -> clientsBuffer[] 이동은 thread-safe한 방식으로 이루어지며
        // 가비지 할당없이 진행된다.
        void RetrieveClients()
        {
            // Fast path: nothing has been queued since the last swap.
            if (!isConnected)
                return;

            lock (lockObj)
            {
                // Swapping references moves all queued clients to Update in one step and reuses
                // both lists, so nothing is allocated per frame.
                Util.Swap(ref clients, ref clientsBuffer);
                isConnected = false;
            }
        }

        /// <summary>
        /// Performs a blocking DNS lookup and logs HostName followed by each resolved address, as
        /// "HostName / addr1 / addr2"; it depends on HostName having been set by ListenChore.
        /// </summary>
        void DumpLocalAddresses()
        {
            // Network 정보
            IPHostEntry host = Dns.GetHostEntry(HostName);
            StringBuilder sb = new StringBuilder();

            sb.Append(HostName);

            for (int i = 0; i < host.AddressList.Length; ++i)
            {
                sb.Append(" / ");
                sb.Append(host.AddressList[i]);
            }

            Debug.Log(sb);
        }
    }
}

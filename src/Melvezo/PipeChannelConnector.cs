/*
 * Starts one asynchronous TCP connection to ServerName:TargetPort inside a chore and reports the
 * outcome by dispatching a Connected message to TargetId. A non-null connectChore marks an attempt
 * in progress, so only one attempt runs at a time. On success, the TcpClient is handed to a new
 * TcpChannel, and the field is cleared so Cleanup will not close it. Cancel and Cleanup act only
 * while an attempt is in progress.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using UnityEngine;

namespace Melvezo
{
    public class PipeChannelConnector
    {
        public string ServerName;
        public int TargetPort;
        public string TargetId;

        TcpChannel m_Channel;
        TcpClient tcpClient;
        Chore connectChore;

        public class Connected : MessageBase
        {
            public bool Success;
            public TcpChannel Channel;
            public string ErrorMessage;
        }

        /// <summary>
        /// Stays true from InitiateConnect until ConnectChore finishes or Cleanup runs.
        /// </summary>
        public bool IsConnecting { get { return connectChore != null; } }
        public TcpChannel Channel { get { return m_Channel; } private set { m_Channel = value; } }

        public bool InitiateConnect()
        {
            return InitiateConnect(ServerName, TargetPort, TargetId);
        }

        public bool InitiateConnect(string serverName, int port, string id)
        {
            if (IsConnecting)
            {
                Debug.LogWarning("TcpChannelConnector.InitiateConnect(): Already trying to connect");
                return false;
            }

            // The fields are stored before the chore is created because ConnectChore reads them
            // rather than taking parameters.
            ServerName = serverName;
            TargetPort = port;
            TargetId = id;

            connectChore = Chore.Create(ConnectChore);
            connectChore.Execute();

            return true;
        }

        public void Cancel()
        {
            Cleanup();
        }

        public void Cleanup()
        {
            // After a finished attempt, connectChore is null, so this leaves an established
            // Channel untouched.
            if (connectChore != null)
            {
                connectChore.Reset();
                connectChore = null;

                if (tcpClient != null)
                {
                    tcpClient.Close();
                    tcpClient = null;
                }

                Channel = null;
            }
        }

        IEnumerator ConnectChore()
        {
            Channel = null;
            tcpClient = new TcpClient();
            var connect = WaitFor.AsyncCallback();

            try {
                // A failure here is logged and reported as an unsuccessful Connected message, and
                // connectChore is cleared so a later attempt can start.
                tcpClient.BeginConnect(ServerName, TargetPort, connect, null);
            }
            catch (Exception e) {
                Debug.LogException(e);
                tcpClient.Close();
                tcpClient = null;
                var failed = new Connected();
                failed.Success = false;
                failed.ErrorMessage = e.Message;
                failed.Channel = null;
                Cord.Dispatch(failed, TargetId);
                connectChore = null;
                yield break;
            }

            // Suspends the chore until the BeginConnect callback fires.
            yield return connect;

            string errorMessage = null;
            // An EndConnect exception only records its message; success is decided below by
            // tcpClient.Connected.
            try {
                tcpClient.EndConnect(connect.Result);
            }
            catch (Exception e) {
                errorMessage = e.Message;
            }

            if (tcpClient.Connected)
            {
                Channel = new TcpChannel();
                Channel.Initialize(TargetId, tcpClient, useHeartBeat: true);
                // The channel now owns the client, so the field is dropped to keep Cleanup from
                // closing a live connection.
                tcpClient = null;
            }

            var connected = new Connected();
            // Success is derived solely from whether a channel was built.
            connected.Success = (Channel != null);
            connected.ErrorMessage = errorMessage;
            connected.Channel = Channel;
            Cord.Dispatch(connected, TargetId);

            // Clearing this lets IsConnecting report false and permits a new InitiateConnect.
            connectChore = null;
        }
    }
}

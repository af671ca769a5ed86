/*
 * Opens one outgoing TCP connection at a time and reports the outcome as a Connected message
 * dispatched through Cord under TargetId. InitiateConnect stores the target and runs ConnectChore
 * as a Chore. The chore begins an asynchronous connect, waits on the callback, and wraps a
 * connected client in a TcpChannel. Cleanup resets a pending chore and closes the half-open
 * client.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using UnityEngine;

namespace Melvezo
{
    public class TcpChannelConnector
    {
        public string TargetHost;
        public int TargetPort;
        public string TargetId;
        public bool UseHeartBeat = true;

        /// <summary>
        /// True from InitiateConnect until ConnectChore dispatches a result or Cleanup runs.
        /// </summary>
        public bool IsConnecting { get { return connectChore != null; } }

        public TcpChannel Channel { get; private set; }

        TcpClient tcpClient;
        Chore connectChore;

        public bool InitiateConnect()
        {
            return InitiateConnect(TargetHost, TargetPort, TargetId, UseHeartBeat);
        }

        public bool InitiateConnect(string host, int port, string id, bool useHeartBeat = true)
        {
            // A second call while an attempt is pending returns false and leaves the stored target
            // fields unchanged.
            if (connectChore != null)
            {
                Debug.LogWarning("TcpChannelConnector.InitiateConnect(): Already trying to connect");
                return false;
            }

            TargetHost = host;
            TargetPort = port;
            TargetId = id;
            UseHeartBeat = useHeartBeat;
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
            // Acts only while an attempt is pending. After a finished attempt it returns early, so
            // a Channel set on success is kept.
            if (connectChore == null)
            {
                return;
            }

            connectChore.Reset();
            connectChore = null;
            if (tcpClient != null)
            {
                tcpClient.Close();
                tcpClient = null;
            }

            Channel = null;
        }

        private IEnumerator ConnectChore()
        {
            tcpClient = new TcpClient();
            ChoreSignalAsyncCallback callback = WaitFor.AsyncCallback();
            try
            {
                // If BeginConnect throws, for example on a bad host or port, a failed Connected is
                // dispatched at once without waiting.
                tcpClient.BeginConnect(TargetHost, TargetPort, callback, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                tcpClient.Close();
                tcpClient = null;
                var failedResult = new Connected();
                failedResult.Success = false;
                failedResult.ErrorMessage = e.Message;
                Cord.Dispatch(failedResult, TargetId);
                connectChore = null;
                yield break;
            }

            yield return callback;

            string errorMessage = null;
            try
            {
                // EndConnect errors are captured, not rethrown. Success is judged by
                // tcpClient.Connected, so a failure gives Success false with this message.
                tcpClient.EndConnect(callback.Result);
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
            }

            if (tcpClient.Connected)
            {
                Channel = new TcpChannel();
                Channel.Initialize(TargetId, tcpClient, UseHeartBeat);
                // The socket now belongs to the channel, and nulling the field keeps Cleanup from
                // closing it.
                tcpClient = null;
            }
            else
            {
                Channel = null;
            }

            var connectResult = new Connected();
            connectResult.Success = Channel != null;
            connectResult.ErrorMessage = errorMessage;
            connectResult.Channel = Channel;
            Cord.Dispatch(connectResult, TargetId);
            // Cleared after dispatch, so IsConnecting is still true while Connected handlers run.
            connectChore = null;
        }

        /// <summary>
        /// On failure Channel is null and Success is false.
        /// </summary>
        public class Connected : MessageBase
        {
            public bool Success;
            public TcpChannel Channel;
            public string ErrorMessage;
        }
    }
}

/*
 * Connects the game to the editor command server over TCP and tracks the state of the link. Open
 * starts an asynchronous connect. The connect result, the gate activation result and the channel's
 * unregistration each arrive as messages on the handlers tagged "EditorCommandServer", which is
 * the tag Open passes to the connector. A successful connect hands the channel to the gate, and
 * only a successful activation sends out the first refresh and list calls.
 */
using UnityEngine;

/////////////////////////////////////////////////////////////////////////////
/// 
/// EditorCommandClient 
///
/////////////////////////////////////////////////////////////////////////////

namespace Melvezo
{
	public class EditorCommandClient : Module
	{
        /// <summary>
        /// Reads the gate instead of the channel, so an open channel alone does not make this true.
        /// </summary>
        public bool IsConnected { get { return gate.IsActivated; } }

        TcpChannelConnector connector = new TcpChannelConnector();
        TcpChannel channel;
        ChannelGate gate = new ChannelGate();
        
        public override void OnRegistered()
        {   
            // The game is the client end: the server's gate opens the version check.
            gate.Initialize(new EditorCommandProtocol(), MessageDirection.ClientToServer);
        }

        public override void OnUnregistering()
        {
            Close();
        }

        public void Open(string serverIp, int port = EditorCommandProtocol.DEFAULT_PORT)
        {
            connector.InitiateConnect(serverIp, port, "EditorCommandServer", true);
        }

        public void Close()
        {   
            if (channel != null)
            {
                channel.Close(true);
                channel = null;
            }

            // The cancel also covers a connect that is still in progress, when channel is still
            // null.
            connector.Cancel();
        }

        [Handler("EditorCommandServer")]
        void Handler_TcpChannelConnector_Connected(TcpChannelConnector.Connected msg)
        {
            if (!msg.Success)
            {
                Debug.LogError("EditorCommandClient.Handler_TcpChannelConnector_Connected(): Failed to connect server: " + msg.ErrorMessage);
                return;
            }

            // The channel is kept so that Close can shut it later.
            channel = msg.Channel;

            // activate protocol
            gate.Activate(channel);
        }

        [Handler("EditorCommandServer")]
        void Handler_ChannelGate_Activated(ChannelGate.Activated msg)
        {
            if (!msg.Success)
            {
                Debug.LogError("EditorCommandClient.Handler_ChannelGate_Activated(): Failed to activate ChannelGate");
                return;
            }

            // initial refresh
            new DevCommandManager.RefreshCall().Dispatch();
            new Watcher.ListCall().Dispatch();
        }

        [Handler("EditorCommandServer")]
        void Handler_ChannelMaster_Closed(ChannelMaster.Unregistered msg)
        {
            Debug.Log("EditorCommandClient: Server disconnected.");

            // The channel is only dropped here, not closed, because it has already been
            // unregistered. The cancel stops any connect that is still pending.
            channel = null;
            connector.Cancel();
        }
	}
}

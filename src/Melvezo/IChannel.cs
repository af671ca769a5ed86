/*
 * Named packet channel: Send reports success, Received holds the incoming callback, and Close may
 * be graceful or not.
 */
using System;

namespace Melvezo
{
    public interface IChannel
    {
        string Name { get; }
        bool IsConnected { get; }

        bool Send(Packet packet);
        Action<Packet> Received { get; set; }

        void Close(bool gracefully = true);

        bool UpdateRequired { get; }
        void Update();
    }
}

using System;

namespace Melvezo
{
    /// <summary>
    /// Bit flags; Both sets both direction bits, 1 | 2 = 3.
    /// </summary>
    [Flags]
    public enum MessageDirection
    {
        None = 0,
        ToClient = 1 << 0,
        ToServer = 1 << 1,
        Both = (ToClient | ToServer),
        // Names for a link's direction as seen from the client side.
        ClientToServer = ToServer,
        ServerToClient = ToClient,
    }
}

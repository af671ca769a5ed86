/*
 * Bit flags: Request is 1, Reply is 2, and Both is 3, combining them.
 */
using System;

namespace Melvezo
{
    [Flags]
    public enum RequestDirection
    {
        Request = 1 << 0,
        Reply = 1 << 1,
        Both = (Request | Reply),
    }
}

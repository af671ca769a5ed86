/*
 * Clock sources; Default is an alias for UnityFrameTime, value 1.
 */
using System;

namespace Melvezo
{
    public enum ClockType
    {
        UnityRealtime,
        UnityFrameTime,
        UnityFixedFrameTime,
        DateTime,
        Default = UnityFrameTime,
    }
}

/*
 * Reads basic PVP room info: the argument is empty, and the return holds one PVPRoomInfo field
 * with no constructor, the same type that resuming a duel returns.
 */
using System.Runtime.CompilerServices;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
public class PVPRoom_GetPVPRoomBasicInfo
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public PVPRoom_GetPVPRoomBasicInfo()
    {
    }

    public class Arg : IJsonMessage
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Arg()
        {
        }
    }

    public class Ret : IJsonMessage
    {
        public PVPRoomInfo roomInfo;
    }
}

} // namespace ZenviRen.Protocol

/*
 * Resumes a PVP room duel: the argument is empty, and the return pairs room info with the duel
 * serialized as a string.
 */
using System.Runtime.CompilerServices;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
public class PVPRoom_ResumeDuel
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public PVPRoom_ResumeDuel()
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
        public string serializedDuel;
    }
}

} // namespace ZenviRen.Protocol

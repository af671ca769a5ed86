/*
 * Defines the messages for conceding a PVP room duel; both are empty, so no reason or state
 * travels either way, and the reply only acknowledges the call.
 */
using System.Runtime.CompilerServices;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
public class PVPRoom_Concede
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public PVPRoom_Concede()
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
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Ret()
        {
        }
    }
}

} // namespace ZenviRen.Protocol

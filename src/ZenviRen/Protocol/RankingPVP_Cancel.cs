/*
 * Defines two empty messages for cancelling a ranking PVP request; like the arena and instant
 * cancel messages, neither the argument nor the return has any field.
 */
using System.Runtime.CompilerServices;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
public class RankingPVP_Cancel
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public RankingPVP_Cancel()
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

/*
 * Defines two empty messages for confirming a ranking PVP match; each constructor is marked
 * NoInlining, and the exchange carries no data.
 */
using System.Runtime.CompilerServices;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
public class RankingPVP_Confirm
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public RankingPVP_Confirm()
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

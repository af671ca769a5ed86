/*
 * Asks whether the user is waiting in the ranking PVP queue; the argument is empty and the return
 * holds one non-nullable bool, so it cannot report an unknown state.
 */
using System.Runtime.CompilerServices;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
public class RankingPVP_IsInQueue
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public RankingPVP_IsInQueue()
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
        public bool inQueue;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Ret(
            bool inQueue
            )
        {
            this.inQueue = inQueue;

        }
    }
}

} // namespace ZenviRen.Protocol

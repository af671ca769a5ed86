/*
 * Claims the ranking arena reward: the argument is empty, and the return holds a user document
 * patch with no constructor, so it stays null unless assigned.
 */
using System.Runtime.CompilerServices;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
public class RankingArena_ReceiveReward
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public RankingArena_ReceiveReward()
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
        public DocumentPatch userPatch;
    }
}

} // namespace ZenviRen.Protocol

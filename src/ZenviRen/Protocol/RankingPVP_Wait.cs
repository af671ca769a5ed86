/*
 * Queues for a ranking PVP match: the argument picks a deck by index, and the return carries a
 * user document patch, which its constructor stores without a null check.
 */
using System.Runtime.CompilerServices;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
public class RankingPVP_Wait
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public RankingPVP_Wait()
    {
    }

    public class Arg : IJsonMessage
    {
        /// <summary>
        /// Not range-checked here.
        /// </summary>
        public int deckIndex;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Arg(
            int deckIndex
            )
        {
            this.deckIndex = deckIndex;

        }
    }

    public class Ret : IJsonMessage
    {
        public DocumentPatch userPatch;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Ret(
            DocumentPatch userPatch
            )
        {
            this.userPatch = userPatch;

        }
    }
}

} // namespace ZenviRen.Protocol

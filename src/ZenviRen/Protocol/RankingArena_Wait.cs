/*
 * Queues for a ranking arena match: the argument selects a deck by index, and the return carries a
 * user document patch that, unlike the finish-duel returns, is not asserted.
 */
using System.Runtime.CompilerServices;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
public class RankingArena_Wait
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public RankingArena_Wait()
    {
    }

    public class Arg : IJsonMessage
    {
        /// <summary>
        /// No range check in this code.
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

/*
 * Ends a ranking PVP duel: the argument carries a duel finish record, and the return sends back a
 * user document patch with an optional server result, the same shape as the instant and arena
 * finish messages.
 */
using System.Runtime.CompilerServices;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
public class RankingPVP_FinishDuel
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public RankingPVP_FinishDuel()
    {
    }

    public class Arg : IJsonMessage
    {
        public DuelFinishRecord finishRecord;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Arg(
            DuelFinishRecord finishRecord
            )
        {
            this.finishRecord = finishRecord;

        }
    }

    public class Ret : IJsonMessage
    {
        public DocumentPatch userPatch;
        public PVPResult? serverResult;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Ret(
            DocumentPatch userPatch,
            PVPResult? serverResult
            )
        {
            this.userPatch = userPatch;
            this.serverResult = serverResult;

            // The assert runs after both fields are assigned; a null serverResult is accepted.
            Assert.IsNotNull(userPatch,
                             $"must not be null: userPatch {nameof(DocumentPatch)}");
        }
    }
}

} // namespace ZenviRen.Protocol

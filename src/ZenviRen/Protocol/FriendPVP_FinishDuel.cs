/*
 * Holds the two message types for finishing a friend duel: an empty argument, and a return that
 * bundles table resyncs, a patch to the user document and an optional server result. Both
 * implement IJsonMessage, and the outer class only groups them.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
public class FriendPVP_FinishDuel
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public FriendPVP_FinishDuel()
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
        public List<DocumentTableResync> resyncList;
        public DocumentPatch userPatch;
        public PVPResult? serverResult;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Ret(
            List<DocumentTableResync> resyncList,
            DocumentPatch userPatch,
            PVPResult? serverResult
            )
        {
            this.resyncList = resyncList;
            this.userPatch = userPatch;
            this.serverResult = serverResult;

            // Only the two reference arguments are asserted; serverResult may be null and is not
            // checked.
            Assert.IsNotNull(resyncList,
                             "must not be null: resyncList List<DocumentTableResync>");
            Assert.IsNotNull(userPatch,
                             $"must not be null: userPatch {nameof(DocumentPatch)}");
        }
    }
}

} // namespace ZenviRen.Protocol

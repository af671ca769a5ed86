/*
 * Ends a friendly duel by asking the friend-PVP server endpoint to finish it, then calls success
 * or failed from the reply; the clientResult argument is not sent.
 */
using ZenviRen.Protocol;
using MVTCG.Network;
using System;

namespace ZenviRen
{
    internal class FriendPvpModule : PvpModule
    {
        public override void Finish(PVPResult clientResult, Action success, Action failed)
        {
            RPCModule rpc = Melvezo.GameSystem.FindModule<RPCModule>();

            rpc.FriendPVP.FinishDuelAsync(
                result =>
                {
                    success();
                },
                result =>
                {
                    // failed runs before the error is logged, so the log follows whatever the
                    // caller's callback does.
                    failed();
                    Melvezo.Trace.Error("FinishDuelAsync is Failed:" + result.msg);
                });
        }
    }
}

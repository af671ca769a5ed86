/*
 * Ends a random-match duel by sending a finish record built from the current duel to the
 * instant-PVP endpoint, then calls success or failed from the reply. The clientResult argument is
 * not used.
 */
using ZenviRen.DuelScene;
using ZenviRen.Protocol;
using MVTCG.Network;
using System;

namespace ZenviRen
{
    /// <summary>
    /// 서버와 통신하여 한 수씩 전진시키는 듀얼 스테이지
    /// </summary>
    internal class RandomPvpModule : PvpModule
    {
        public override void Finish(PVPResult clientResult, Action success, Action failed)
        {
            RPCModule rpc = Melvezo.GameSystem.FindModule<RPCModule>();

            rpc.InstantPVP.FinishDuelAsync(
                DuelEx.CreateFinishRecord(Duel),
                result =>
                {
                    success();
                },
                result =>
                {
                    failed();
                    Melvezo.Trace.Error("FinishDuelAsync is Failed:" + result.msg);
                });
        }
    }
}

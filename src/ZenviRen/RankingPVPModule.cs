/*
 * Reports the end of a ranked PvP duel. It first records the last result locally. It then sends a
 * finish record built from the duel to one of two server endpoints. The ranking arena endpoint is
 * used when RankingArenaModule.IsLastTier is true, and the ranking PvP endpoint otherwise. Each
 * path calls success or failed from its server callback.
 */
using System;
using ZenviRen.DuelScene;
using ZenviRen.Protocol;
using EvtaRel.Duel;
using Melvezo;
using MVTCG.Network;

namespace ZenviRen
{
    class RankingPVPModule : PvpModule
    {
        public override void Finish(PVPResult clientResult, Action success, Action failed)
        {
            DuelSceneEndModule module = GameSystem.FindModule<DuelSceneEndModule>();
            // Recorded before either server call, so it is kept even when the call fails.
            module.RecordLastPvpResult();
            
            var rankingArena = GameSystem.FindModule<RankingArenaModule>();

            // 랭킹전 타이어에 도달한 경우는 예전 방식 그대로
            if (rankingArena.IsLastTier() == true)
            {
                var rpcModule = GameSystem.FindModule<RPCModule>();
                rpcModule.RankingArena.FinishDuelAsync(
                    DuelEx.CreateFinishRecord(Duel),
                    result => success(),
                    (result) =>
                    {
                        failed();
                        Trace.Error("FinishDuelAsync is Failed:" + result.msg);
                    }
                );                
                // Returning here keeps the ranking PvP finish call below from also being sent.
                return;
            }
            
            var rpcModule2 = GameSystem.FindModule<RPCModule>();
            rpcModule2.RankingPVP.FinishDuelAsync(
                DuelEx.CreateFinishRecord(Duel), 
                result => success(),
                (result) =>
                {
                    // failed runs before the error is logged, the same order as in the arena
                    // branch.
                    failed();
                    Trace.Error("FinishDuelAsync is Failed:" + result.msg);
                }
            );
        }
    }
}

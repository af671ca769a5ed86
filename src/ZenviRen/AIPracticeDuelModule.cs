/*
 * Finishes an AI practice duel by sending the client result and a finish record built from the
 * duel to the RPC module's Story service.
 */
using System;

using ZenviRen.Protocol;

using EvtaRel.Duel;

using Melvezo;

using UnityEngine;

namespace ZenviRen
{
    class AIPracticeDuelModule : ScenarioDuelModule
    {
        public override void Finish(PVPResult clientResult, Action success, Action failed)
        {
            Debug.Log("PVEEnd");
            var rpc = GameSystem.FindModule<MVTCG.Network.RPCModule>();
            rpc.Story.FinishAIPracticeAsync(
                clientResult,
                ZenviRen.DuelScene.DuelEx.CreateFinishRecord(Duel),
                result =>
                {
                    success();
                },
                result =>
                {
                    // On failure the server's message is logged before the caller's failed
                    // callback runs.
                    Trace.Error("FinishAIPracticeAsync is Failed:" + result.msg);
                    failed();
                }
            );
        }
    }
}

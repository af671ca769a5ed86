/*
 * Runs a ranked duel against the AI in which the server holds the duel state. Each local duel
 * action is forwarded to the server room as its action name plus a JSON body. StartDuel sends its
 * start action through the same AddDuelAction path, and the gate there lets that action through
 * before the duel has started. Finish reports the result through the ranking PvP finish call.
 */
using System;
using ZenviRen.DuelScene;
using ZenviRen.Protocol;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using Melvezo;
using JetBrains.Annotations;
using MVTCG.Network;
using Newtonsoft.Json;

namespace ZenviRen
{
    class RankingPVEModule : ServerPveModule
    {
        public override void StartDuel()
        {
            var action = new DuelActionStartDuel(Duel.MyPlayerNo);
            AddDuelAction(action);
        }

        public override void AddDuelAction(IDuelAction action)
        {
            if (Duel == null)
                return;

            if (Duel.IsDuelEnd)
                return;

            // Actions are dropped silently when there is no duel or the duel has ended; before the
            // DuelStarted flag is set, only DuelActionStartDuel passes, so it is the action that
            // opens the duel.
            if (Duel.HasFlag(DuelFlag.DuelStarted) == false &&
                            action is DuelActionStartDuel == false)
                return;
            
            var actionString = action.GetActionName();
            var jsonAction = JsonConvert.SerializeObject(action);

            var rpcModule = GameSystem.FindModule<RPCModule>();
            // The success callback does nothing; a failure is only logged and the action is not
            // resent.
            rpcModule.PVPRoom.AddDuelActionAsync(actionString, jsonAction, result =>
            {
            },
                result =>
                {
                    Trace.Error("AddDuelActionAsync is Failed:" + result.msg);
                });
        }

        public override void Finish(PVPResult clientResult, Action success, Action failed)
        {
            DuelSceneEndModule module = GameSystem.FindModule<DuelSceneEndModule>();
            // The last result is recorded locally before the server call, so it is stored whether
            // or not that call succeeds.
            module.RecordLastPvpResult();
            
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule.RankingPVP.FinishDuelAsync(
                DuelEx.CreateFinishRecord(Duel), 
                result => success(),
                (result) =>
                {
                    // failed runs before the error is logged.
                    failed();
                    Trace.Error("FinishDuelAsync is Failed:" + result.msg);
                }
            );
        }
    }
}

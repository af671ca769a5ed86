/*
 * Starts and finishes a duel on top of a server PvE base. Starting queues a start-duel action for
 * the local player. Finishing reports the client result and a finish record to the Challenge
 * service as an Advanced challenge.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Mail;

using ZenviRen;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.DuelScene;
using ZenviRen.Protocol;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.AI;

using Melvezo;

using Sirenix.OdinInspector;

using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Networking;

namespace ZenviRen
{
    class ArenaDuelModule : ServerPveModule
    {
        public override void StartDuel()
        {
            // The action gets the local player's number from the duel and goes through the base's
            // AddDuelAction.
            DuelActionStartDuel act = new DuelActionStartDuel(this.Duel.MyPlayerNo);
            AddDuelAction(act);
        }
        
        public override void Finish(PVPResult clientResult, Action success, Action failed)
        {
            var rpc = GameSystem.FindModule<MVTCG.Network.RPCModule>();
            // Unlike the AI practice finish, this goes through the Challenge service with the
            // Advanced type; on failure it logs the server message, then calls failed.
            rpc.Challenge.FinishDuelAsync(
                ChallengeType.Advanced, clientResult, ZenviRen.DuelScene.DuelEx.CreateFinishRecord(Duel),
                result =>
                {
                    success();
                },
                result =>
                {
                    Trace.Error("FinishDuelAsync is Failed:" + result.msg);
                    failed();
                });
        }
    }
}

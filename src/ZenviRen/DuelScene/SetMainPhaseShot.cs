/*
 * Puts the given player into the main phase through the SetPhaseShot base and queues an
 * after-card-use update message for that player.
 */
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using ZenviRen.Data;
using UnityEngine;
using ZenviRen.Presentation;
using EvtaRel.Duel.Execution;
using Melvezo;

namespace ZenviRen.DuelScene
{
    public class SetMainPhaseShot : SetPhaseShot
    {
        public SetMainPhaseShot(PlayerNo playerNo, float delay = 0f)
            : base(playerNo, Phase.MainPhase)
        {
            // Queued at whatever duration the base constructor reached.
            messages.Add(duration, new DuelSceneMainModule.UpdateAfterUseCardMessage()
            {
                PlayerNo = playerNo
            });
        }
    }
}

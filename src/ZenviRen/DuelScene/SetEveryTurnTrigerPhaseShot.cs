/*
 * Sets the every-turn trigger phase for the given player through the SetPhaseShot base, then
 * lengthens the shot by the optional delay.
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
    public class SetEveryTurnTrigerPhaseShot : SetPhaseShot
    {
        public SetEveryTurnTrigerPhaseShot(PlayerNo playerNo, float delay = 0f)
            : base(playerNo, Phase.EveryTurnTriggerPhase)
        {
            duration += delay;
        }
    }
}

/*
 * Builds a leader combat shot whose start is shifted by the gap between the trigger's
 * "AttackStartTime" and its total duration.
 */
using ZenviRen.Data;
using EvtaRel.Duel;
using Melvezo;
using System.Collections.Generic;

namespace ZenviRen.DuelScene
{
    public class AbominationAttackTriggerShot : CombatTriggerShotBase
    {
        public AbominationAttackTriggerShot(TriggerPresentationData trigger, Slot from, List<Leader> targets)
            : base(from, targets)
        {
            float curDuration = trigger.Duration;
            // Adds AttackStartTime minus Duration to the running duration: with Duration 2.0 and
            // AttackStartTime 1.2, the duration moves back by 0.8.
            duration += trigger.TriggerTiming["AttackStartTime"] - curDuration;
        }

        protected override CombatPresentationData GetCombatPresentationData()
        {
            return GetData(CombatDataType.Leader);
        }
    }
}

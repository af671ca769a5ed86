/*
 * Starts with a ThunderBall message for all targets at the current duration. Each nested execution
 * of the trigger is then turned into its own shot and merged into this one, starting from the
 * trigger's "HitStartTime". The executions list is cleared afterward.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;
using System.Collections.Generic;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 트리거 연출 + 공격 선언 연출
    /// </summary>
    public class ThunderBallTriggerShot : CombatTriggerShotBase
    {
        public ThunderBallTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, TriggerExecution execution, Duel duel)
            : base(from, targets, hitBlink: true)
        {
            messages.Add(duration, new ThunderBallTriggerMessage { Trigger = trigger, From = from, Targets = targets });

            float hitStartTime = trigger.TriggerTiming["HitStartTime"];
            foreach (var e in execution.Executions)
            {
                // hitStartTime is passed by ref, so any change made for one execution carries over
                // to the start of the next.
                MakeShotAndMerge(e, duel, ref hitStartTime);
            }
            // Clearing empties the list on the passed execution object itself, not on a copy.
            execution.Executions.Clear();
        }

        protected override CombatPresentationData GetCombatPresentationData()
        {
            return GetData(CombatDataType.Character);
        }
    }
}

/*
 * Lays out a two-stage Phalanx Virus sequence on a timeline starting at zero: a hit on the center
 * slot, then an optional spread to further targets. Shots for the hp-setting executions are looked
 * up through QueryShot and merged in at hit times from the trigger's timing table, and the center
 * character's removal is scheduled when the caller reports it dead.
 */
using EvtaRel.Duel.Execution;
using System.Collections.Generic;
using ZenviRen.Presentation;
using UnityEngine;
using ZenviRen.Data;
using EvtaRel;
using Melvezo;

namespace ZenviRen.DuelScene
{
    public class PhalanxVirusTriggerShot : UnrolledShotBase
    {
        public PhalanxVirusTriggerShot(TriggerPresentationData trigger, Slot centerTarget, List<Slot> targets, bool isCenterDead, SetCharacterHp firstSetHpExecution, TriggerExecution execution, EvtaRel.Duel.Duel duel) :
        base(trigger)
        {
            var timing = trigger.TriggerTiming;
            var startTime = 0f;

            messages.Add(startTime, new PhalanxVirusTriggerMessage
            {
                Trigger = trigger,
                Targets = new List<Slot> { centerTarget }
            });

            var firstQuery = new PresentationShotFactoryBase.QueryShot(firstSetHpExecution, duel);
            // Merged only when the query succeeds; otherwise the first hit has no hp sub-shot.
            if (firstQuery.Query())
            {
                Merge(firstQuery.Shot, timing["FirstHitStartTime"]);
            }

            if (isCenterDead)
            {
                messages.Add(timing["FirstDeadStartTime"], new RemoveCharacterMessage
                {
                    CardID = firstSetHpExecution.CardId,
                    SlotEnum = centerTarget.SlotEnum
                });
            }

            // With no follow-up executions there is no spread stage, and the shot ends at
            // FirstDeadStartTime.
            if (execution.Executions.Count > 0)
            {
                messages.Add(timing["SecondHitStartTime"], new PhalanxVirusTriggerMessage
                {
                    Trigger = trigger,
                    Targets = targets,
                });

                foreach (var item in execution.Executions)
                {
                    var query = new PresentationShotFactoryBase.QueryShot(item, duel);
                    if (query.Query())
                    {
                        // Every spread execution is merged at the same SecondHitStartTime, so the
                        // spread targets are hit together.
                        Merge(query.Shot, timing["SecondHitStartTime"]);
                    }

                }
                duration += timing["SecondDeadStartTime"];
            }
            else
            {
                duration += timing["FirstDeadStartTime"];
            }
        }
    }
}

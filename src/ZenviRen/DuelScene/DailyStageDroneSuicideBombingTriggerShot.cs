/*
 * Queues a groggy effect on the source and, at the same duration, a bombing message whose targets
 * are leaders rather than slots, then advances duration by the trigger length.
 */
using System.Collections.Generic;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class DailyStageDroneSuicideBombingTriggerMessage : TriggerPresentationMessageBase
    {
        /// <summary>
        /// Carries the leader targets; the shot leaves the inherited slot Targets field unset.
        /// </summary>
        public List<Leader> LeaderTargets;

    }

    public class DailyStageDroneSuicideBombingShot : TriggerShotBase
    {
        public DailyStageDroneSuicideBombingShot(TriggerPresentationData trigger, Slot from, List<Leader> targets)
        {
            messages.Add(duration, new TriggerGroggyEffect
            {
                From = from,
                Trigger = trigger,
            });
            messages.Add(duration, new DailyStageDroneSuicideBombingTriggerMessage
            {
                From = from,
                LeaderTargets = targets,
                Trigger = trigger,
            });
            duration += trigger.Duration;
        }
    }
}

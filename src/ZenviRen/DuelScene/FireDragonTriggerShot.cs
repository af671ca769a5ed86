/*
 * Queues a start effect that flashes the targets and waits HitStartTime. It then queues a
 * BreatheFireMessage from the from slot to all targets.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class FireDragonTriggerShot : TriggerShotBase
    {
        public FireDragonTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            this.messages.Add(this.duration, new TriggerStartEffect
            {
                From = @from,
                Trigger = trigger,
                HitBlinkList = targets
            });

            this.duration += trigger.TriggerTiming["HitStartTime"];

            this.messages.Add(this.duration, new BreatheFireMessage
            {
                From = @from,
                Trigger = trigger,
                Targets = targets
            });

            // The tail grows linearly with target count and has no extra pad. EachTargetDelay 0.15
            // with four targets adds 0.6, and an empty list adds nothing.
            this.duration += targets.Count * trigger.TriggerTiming["EachTargetDelay"];
        }
    }
}

/*
 * Builds the Hellstorm trigger shot: the start effect and the Hellstorm message with its targets
 * are queued together.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    public class HellstormTriggerShot : TriggerShotBase
    {
        public HellstormTriggerShot(
            TriggerPresentationData trigger,
            Slot from,
            List<Slot> targets)
        {
            var timings = trigger.TriggerTiming;
            this.messages.Add(this.duration, new TriggerStartEffect() { From = from, Trigger = trigger });
            this.messages.Add(this.duration, new HellstormTriggerMessage() { From = from, Trigger = trigger, Targets = targets});
            // The shot lasts HitStartTime plus a fixed 0.1, for example 0.5 gives 0.6.
            duration += timings["HitStartTime"] + 0.1f;
        }
    }
}

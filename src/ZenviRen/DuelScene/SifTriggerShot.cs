/*
 * Builds the Sif trigger shot: the start effect, which blinks the targets, and the Sif message are
 * queued together.
 */
using System.Collections.Generic;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    public class SifTriggerShot : TriggerShotBase
    {
        public SifTriggerShot(
            Data.TriggerPresentationData trigger,
            Slot from,
            List<Slot> targets)
        {
            var timings = trigger.TriggerTiming;
            this.messages.Add(this.duration, new TriggerStartEffect() { From = from, HitBlinkList = targets, Trigger = trigger });
            this.messages.Add(this.duration, new SifTriggerMessage() { From = from, Trigger = trigger, Targets = targets });
            // The length grows with the target count, for example HitStartTime 0.5, HitDelay 0.2
            // and three targets give 0.5+0.6+0.1=1.2.
            duration += timings["HitStartTime"] + (timings["HitDelay"] * targets.Count) + 0.1f;
        }
    }
}

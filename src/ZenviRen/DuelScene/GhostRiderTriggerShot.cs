/*
 * Builds the GhostRider trigger shot: the start effect and the GhostRider message, with its origin
 * slot and reverse flag, are queued together.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    public class GhostRiderTriggerShot : TriggerShotBase
    {
        public GhostRiderTriggerShot(
            TriggerPresentationData trigger,
            Slot from,
            List<Slot> targets,
            Slot originSlot,
            bool reverse = false)
        {
            var timings = trigger.TriggerTiming;
            this.messages.Add(this.duration, new TriggerStartEffect() { From = from, Trigger = trigger, HitBlinkList = targets });
            this.messages.Add(this.duration, new GhostRiderTriggerMessage(){ From = from, Trigger = trigger, Targets = targets, OriginSlot = originSlot, Reverse = reverse });
            // The shot lasts HitStartTime plus LastHitAfterDelay, for example 0.6 and 0.4 give
            // 1.0.
            duration += timings["HitStartTime"];
            duration += timings["LastHitAfterDelay"];
        }
    }
}

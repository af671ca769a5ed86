/*
 * Builds the Hela trigger shot: a start effect and the Hela message with leader targets are queued
 * together, lasting LeaderHitStartTime.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    public class HelaTriggerShot : TriggerShotBase
    {
        public HelaTriggerShot(
            TriggerPresentationData trigger,
            Slot from,
            List<Leader> targets)
        {
            var timings = trigger.TriggerTiming;
            // This start effect carries only From, with no trigger data.
            this.messages.Add(this.duration, new TriggerStartEffect() { From = from });
            this.messages.Add(this.duration, new HelaTriggerMessage() { From = from, Trigger = trigger, LeaderTargets = targets });
            duration += timings["LeaderHitStartTime"];
        }
    }
}

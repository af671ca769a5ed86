/*
 * Builds the AntMan trigger shot: a start effect that blinks the targets and the AntMan message
 * are both queued at the shot's starting duration. The duration then grows by the sum of the
 * trigger's scale, up, down and return timings.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class AntManTriggerShot : TriggerShotBase
    {
        public AntManTriggerShot(
            TriggerPresentationData trigger,
            Slot from,
            List<Slot> targets)
        {
            var timings = trigger.TriggerTiming;
            this.messages.Add(this.duration, new TriggerStartEffect() { From = from, Trigger = trigger, HitBlinkList = targets });
            this.messages.Add(this.duration, new AntManTriggerMessage() { From = from, Targets = targets, Trigger = trigger });
            // Both messages share the start time, so only these three sums set how long the shot
            // lasts.
            duration += timings["EffectStartTime"] + timings["ScaleDuration"] + timings["ScaleHoldTime"];
            duration += timings["UpDuration"] + timings["UpHoldTime"] + timings["DownDuration"] + timings["DownHoldTime"];
            duration += timings["ReturnScaleDuration"];
        }
    }
}

/*
 * Builds the RegenerativeSpore trigger shot with no source slot: a start effect and the trigger
 * message are queued together, lasting HealStartTime.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    public class RegenerativeSporeTriggerShot : TriggerShotBase
    {
        public RegenerativeSporeTriggerShot(
            TriggerPresentationData trigger,
            List<Slot> targets)
        {
            var timings = trigger.TriggerTiming;
            // Targets go in EffectBlinkList, not HitBlinkList.
            this.messages.Add(this.duration, new TriggerStartEffect() { Trigger = trigger, EffectBlinkList = targets });
            this.messages.Add(this.duration, new RegenerativeSporeTriggerMessage() { Targets = targets, Trigger = trigger });
            duration += timings["HealStartTime"];
        }
    }
}

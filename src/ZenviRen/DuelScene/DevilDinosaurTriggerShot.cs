/*
 * Queues the start effect, with hit blinks on every target, and the trigger message at the same
 * moment. The shot then lasts HitStartTime from the trigger's timing plus 0.1.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class DevilDinosaurTriggerMessage : TriggerPresentationMessageBase
    {
    }

    public class DevilDinosaurTriggerShot : TriggerShotBase
    {
        public DevilDinosaurTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            Dictionary<string, float> timing = trigger.TriggerTiming;

            messages.Add(duration, new TriggerStartEffect {From = from, HitBlinkList = targets, Trigger = trigger});

            messages.Add(duration,
                new DevilDinosaurTriggerMessage {From = from, Trigger = trigger, Targets = targets});

            // A missing HitStartTime key throws here rather than defaulting to zero.
            duration += timing["HitStartTime"] + 0.1f;
        }
    }
}

/*
 * Queues the start effect, with hit blinks, and the trigger message together. The length covers
 * the first hit plus a delay for each further target.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class UmarTriggerMessage : TriggerPresentationMessageBase
    {
    }

    public class UmarTriggerShot : TriggerShotBase
    {
        public UmarTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            Dictionary<string, float> timing = trigger.TriggerTiming;

            messages.Add(duration, new TriggerStartEffect {From = from, HitBlinkList = targets, Trigger = trigger});

            messages.Add(duration,
                new UmarTriggerMessage {From = from, Trigger = trigger, Targets = targets});

            // With HitStartTime 0.4, EachTargetDelay 0.2 and three targets, this adds 0.4 + 0.4 +
            // 0.1 = 0.9. An empty list makes the delay term negative.
            duration += timing["HitStartTime"] + timing["EachTargetDelay"] * (targets.Count - 1) + 0.1f;
        }
    }
}

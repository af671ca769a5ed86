/*
 * Queues a start effect that uses effect blinks, not hit blinks, on the targets, together with the
 * trigger message. The shot lasts IncreseStatusStartTime.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class FandralTriggerMessage : TriggerPresentationMessageBase
    {
    }

    public class FandralTriggerShot : TriggerShotBase
    {
        public FandralTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            Dictionary<string, float> timing = trigger.TriggerTiming;

            messages.Add(duration, new TriggerStartEffect {From = from, EffectBlinkList = targets, Trigger = trigger});

            messages.Add(duration,
                new FandralTriggerMessage {From = from, Trigger = trigger, Targets = targets});

            // The key must match its spelling in the timing table, or the indexer throws.
            duration += timing["IncreseStatusStartTime"];
        }
    }
}

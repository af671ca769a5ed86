/*
 * Queues the start effect, with hit blinks on all targets, and the trigger message at the same
 * moment. The shot lasts the trigger's Duration.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class WaspTriggerMessage : TriggerPresentationMessageBase
    {
    }

    public class WaspTriggerShot : TriggerShotBase
    {
        public WaspTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            // The timing table is read here, but the shot's length below comes from
            // `trigger.Duration`.
            Dictionary<string, float> timing = trigger.TriggerTiming;

            messages.Add(duration, new TriggerStartEffect {From = from, HitBlinkList = targets, Trigger = trigger});

            messages.Add(duration,
                new WaspTriggerMessage {From = from, Trigger = trigger, Targets = targets});

            duration += trigger.Duration;
        }
    }
}

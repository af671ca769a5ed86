/*
 * Queues the start effect, with hit blinks on all targets, and the trigger message at the same
 * moment. The shot then runs a fixed 3, whatever the trigger's timing table holds.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class GreenGoblinNormanOsbornTriggerMessage : TriggerPresentationMessageBase
    {
    }

    public class
        GreenGoblinNormanOsbornTriggerShot : TriggerShotBase
    {
        public GreenGoblinNormanOsbornTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            Dictionary<string, float> timing = trigger.TriggerTiming;

            messages.Add(duration, new TriggerStartEffect {From = from, HitBlinkList = targets, Trigger = trigger});

            messages.Add(duration,
                new GreenGoblinNormanOsbornTriggerMessage {From = from, Trigger = trigger, Targets = targets});

            // This length is constant and does not follow the trigger's own timing values.
            duration += 3f;
        }
    }
}

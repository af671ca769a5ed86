/*
 * Queues the start effect, with hit blinks on all targets, and the trigger message at one moment.
 * The shot's length is ShakeStartTime plus 0.1, so it ends just after the shake begins.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class DoctorVoodooJerichoDrummTriggerMessage : TriggerPresentationMessageBase
    {
    }

    public class DoctorVoodooJerichoDrummTriggerShot : TriggerShotBase
    {
        public DoctorVoodooJerichoDrummTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            Dictionary<string, float> timing = trigger.TriggerTiming;

            messages.Add(duration, new TriggerStartEffect {From = from, HitBlinkList = targets, Trigger = trigger});

            messages.Add(duration,
                new DoctorVoodooJerichoDrummTriggerMessage {From = from, Trigger = trigger, Targets = targets});

            // If ShakeStartTime is missing from the timing table, the indexer throws.
            duration += timing["ShakeStartTime"] + 0.1f;
        }
    }
}

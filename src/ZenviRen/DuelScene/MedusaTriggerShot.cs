/*
 * Queues the start effect, with hit blinks on the targets, and the trigger message together, then
 * runs a fixed 1.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class MedusaTriggerMessage : TriggerPresentationMessageBase
    {
    }

    public class MedusaTriggerShot : TriggerShotBase
    {
        public MedusaTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            messages.Add(duration, new TriggerStartEffect {From = from, HitBlinkList = targets, Trigger = trigger});

            messages.Add(duration, new MedusaTriggerMessage {From = from, Targets = targets, Trigger = trigger});
            // This fixed length ignores the trigger's timing table.
            duration += 1;
        }
    }
}

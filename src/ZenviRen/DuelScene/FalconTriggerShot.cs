/*
 * Queues the start effect, with hit blinks, and the trigger message together. The shot lasts the
 * sum of an up phase, a down phase and a disappear phase, plus 0.1.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class FalconTriggerMessage : TriggerPresentationMessageBase
    {
    }

    public class FalconTriggerShot : TriggerShotBase
    {
        public FalconTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            Dictionary<string, float> timing = trigger.TriggerTiming;

            messages.Add(duration, new TriggerStartEffect {From = from, HitBlinkList = targets, Trigger = trigger});

            messages.Add(duration,
                new FalconTriggerMessage {From = from, Trigger = trigger, Targets = targets});

            // Both phases begin with UpStartTime, so it is counted twice. With every timing value
            // at 0.2, the total is 0.6 + 0.6 + 0.2 + 0.1 = 1.5.
            duration += timing["UpStartTime"] + timing["UpDuration"] + timing["UpHoldDuration"];
            duration += timing["UpStartTime"] + timing["DownDuration"] + timing["DownHoldDuration"];
            duration += timing["DisappearDuration"];
            duration += 0.1f;
        }
    }
}

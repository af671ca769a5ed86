/*
 * Queues the start effect and the trigger message together. The length covers a float-and-return
 * phase plus a per-target effect phase.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class MoonDragonTriggerMessage : TriggerPresentationMessageBase
    {
    }

    public class MoonDragonTriggerShot : TriggerShotBase
    {
        public MoonDragonTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            Dictionary<string, float> timing = trigger.TriggerTiming;

            messages.Add(duration, new TriggerStartEffect {From = from, HitBlinkList = targets, Trigger = trigger});

            messages.Add(duration,
                new MoonDragonTriggerMessage {From = from, Trigger = trigger, Targets = targets});
            duration += timing["FloatingDuration"] + timing["FloatingHoldDelay"] + timing["ReturnDuration"];
            // With EffectStartTime 0.2, EachTargetDelay 0.1 and three targets, the second part
            // adds 0.5 on top of the floating sum.
            duration += timing["EffectStartTime"] + targets.Count * timing["EachTargetDelay"];
        }
    }
}

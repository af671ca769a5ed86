/*
 * Queues a hit-blink start effect and the chain message together, with no source slot. The shot's
 * length grows with the number of targets.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class ChainLightningTriggerMessage : TriggerPresentationMessageBase
    {
    }

    public class ChainLightningTriggerShot : TriggerShotBase
    {
        public ChainLightningTriggerShot(TriggerPresentationData trigger, List<Slot> targets)
        {
            Dictionary<string, float> timing = trigger.TriggerTiming;

            messages.Add(duration, new TriggerStartEffect {HitBlinkList = targets, Trigger = trigger});

            messages.Add(duration, new ChainLightningTriggerMessage {Trigger = trigger, Targets = targets});
            // With EffectStartTime 0.3, EachTargetDelay 0.2, three targets and EndDelay 0.5, the
            // shot adds 0.3 + 0.6 + 0.5 = 1.4.
            duration += timing["EffectStartTime"] + timing["EachTargetDelay"] * targets.Count + timing["EndDelay"];
        }
    }
}

/*
 * Blinks the targets at once, with no trigger on the start effect, then sends the hit message 0.6
 * later. The total is 0.9.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class SimpleHitTriggerShot : TriggerShotBase
    {
        public SimpleHitTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            // Trigger is left null here, and the trigger data travels only on the later hit
            // message.
            messages.Add(duration, new TriggerStartEffect {From = from, HitBlinkList = targets, Trigger = null});

            duration += 0.6f;

            messages.Add(duration, new SimpleHitMessage {From = from, Targets = targets, Trigger = trigger});

            duration += 0.3f;
        }
    }
}

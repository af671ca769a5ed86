/*
 * Queues a start effect with no blink list and the trigger message at the same moment. The shot
 * lasts the trigger's own Duration.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class KingpinTriggerMessage : TriggerPresentationMessageBase
    {
    }

    public class KingpinTriggerShot : TriggerShotBase
    {
        public KingpinTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            // No blink list is set, so no target blink is requested at the start.
            messages.Add(duration, new TriggerStartEffect {From = from, Trigger = trigger});
            messages.Add(duration, new KingpinTriggerMessage {From = from, Targets = targets, Trigger = trigger});
            duration += trigger.Duration;
        }
    }
}

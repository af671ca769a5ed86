/*
 * Queues a start effect that hit-blinks the targets and the arrow message, which carries the
 * source card name, at the current offset.
 */
using System.Collections.Generic;
using ZenviRen.Presentation;
using UnityEngine;
using ZenviRen.Data;
using Melvezo;

namespace ZenviRen.DuelScene
{
    public class SharpshootersArrowTriggerShot : TriggerShotBase
    {
        public SharpshootersArrowTriggerShot(TriggerPresentationData trigger, List<Slot> targets, string sourceName) :
            base(trigger)
        {
            var timing = trigger.TriggerTiming;
            messages.Add(duration, new TriggerStartEffect
            {
                HitBlinkList = targets,
                Trigger = trigger,
            });
            messages.Add(duration, new SharpshootersArrowTriggerMessage
            {
                Targets = targets,
                Trigger = trigger,
				SourceCardName = sourceName
            });
            // ArrowDelay is optional, so start 0.4 and flight 0.6 with no delay add 0.4 + 0.6 + 0
            // + 0.1 = 1.1.
            duration += timing["ArrowStartTime"] + timing["ArrowDuration"] + timing.GetOrDefault("ArrowDelay", 0.0f) + 0.1f;
        }
    }
}

/*
 * Same arrow timing as the Sharpshooter's Arrow shot: a hit-blink start effect and a Target Locked
 * message carrying the source card name, both at the current offset.
 */
using System.Collections.Generic;
using ZenviRen.Presentation;
using UnityEngine;
using ZenviRen.Data;
using Melvezo;

namespace ZenviRen.DuelScene
{
    public class TargetLockedTriggerShot : TriggerShotBase
    {
        public TargetLockedTriggerShot(TriggerPresentationData trigger, List<Slot> targets, string sourceName) :
            base(trigger)
        {
            var timing = trigger.TriggerTiming;
            messages.Add(duration, new TriggerStartEffect
            {
                HitBlinkList = targets,
                Trigger = trigger,
            });
            messages.Add(duration, new TargetLockedTriggerMessage
            {
                Targets = targets,
                Trigger = trigger,
				SourceCardName = sourceName
            });
            // Without an ArrowDelay entry the delay counts as 0; a further 0.1 is added after the
            // arrow.
            duration += timing["ArrowStartTime"] + timing["ArrowDuration"] + timing.GetOrDefault("ArrowDelay", 0.0f) + 0.1f;
        }
    }
}

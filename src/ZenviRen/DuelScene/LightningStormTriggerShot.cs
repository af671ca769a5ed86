/*
 * Queues a hit-blink start effect and the storm message with no source slot. The shot lasts the
 * trigger's Duration.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class LightningStormTriggerMessage : TriggerPresentationMessageBase
    {
        /// <summary>
        /// The grouped targets, keyed by int, are passed through exactly as the caller supplied
        /// them.
        /// </summary>
        public Dictionary<int, List<Slot>> SortedTargets;
    }

    public class LightningStormTriggerShot : TriggerShotBase
    {
        public LightningStormTriggerShot(TriggerPresentationData trigger, List<Slot> targets,
            Dictionary<int, List<Slot>> sortedTargets)
        {
            messages.Add(duration, new TriggerStartEffect {HitBlinkList = targets, Trigger = trigger});

            // Targets and SortedTargets both travel on the message, so the flat list and the
            // grouping stay side by side.
            messages.Add(duration, new LightningStormTriggerMessage {Trigger = trigger, Targets = targets, SortedTargets = sortedTargets});
            duration += trigger.Duration;
        }
    }
}

/*
 * Queues only the start effect, with hit blinks on the targets, and then runs a fixed 0.8.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class ShroudMaximillianTriggerShot : TriggerShotBase
    {
        public ShroudMaximillianTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            messages.Add(duration, new TriggerStartEffect {From = from, HitBlinkList = targets, Trigger = trigger});
            // There is no trigger-specific message, so this constant alone sets the shot's length.
            duration += 0.8f;
        }
    }
}

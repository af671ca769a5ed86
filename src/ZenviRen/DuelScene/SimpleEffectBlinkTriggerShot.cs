/*
 * Plays the trigger's start effect, then 0.6 later blinks the targets. The total is 0.8, or 0.6
 * with no targets.
 */
using System.Collections.Generic;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class SimpleEffectBlinkTriggerShot : TriggerShotBase
    {
        public SimpleEffectBlinkTriggerShot(ZenviRen.Data.TriggerPresentationData trigger, Slot from,
            List<Slot> targets)
        {
            messages.Add(duration, new TriggerStartEffect {From = from, Trigger = trigger});

            duration += 0.6f;

            // An empty target list skips the blink and its extra 0.2.
            if (targets.Count == 0)
                return;

            // This second start effect has no Trigger set, so it only carries the blink list.
            messages.Add(duration, new TriggerStartEffect {EffectBlinkList = targets});

            duration += 0.2f;
        }
    }
}

/*
 * Queues a start effect that hit-blinks the targets and the Pumpkin Bomb message at the current
 * offset, sizing the shot by bomb count.
 */
using System.Collections.Generic;
using ZenviRen.Presentation;
using UnityEngine;
using ZenviRen.Data;
using Melvezo;

namespace ZenviRen.DuelScene
{
    public class PumpkinBombDeliveryTriggerShot : TriggerShotBase
    {
        public PumpkinBombDeliveryTriggerShot(TriggerPresentationData trigger, List<Slot> targets) :
            base(trigger)
        {
            var timing = trigger.TriggerTiming;
            messages.Add(duration, new TriggerStartEffect
            {
                HitBlinkList = targets,
                Trigger = trigger,
            });
            messages.Add(duration, new PumpkinBombDeliveryTriggerMessage
            {
                Trigger = trigger,
                Targets = targets
            });
            // Bombs are staggered per target: start 0.3, delay 0.2, bomb 0.5 and four targets add
            // 0.3 + 0.8 + 0.5 + 0.1 = 1.7.
            duration += timing["EffectStartTime"] + timing["EachBombDelay"] * targets.Count + timing["BombDuration"] + 0.1f;
        }
    }
}

/*
 * Queues a start effect from the source that hit-blinks the targets, plus the Punisher message, at
 * the current offset.
 */
using EvtaRel.Duel.Execution;
using System.Collections.Generic;
using ZenviRen.Presentation;
using UnityEngine;
using ZenviRen.Data;
using Melvezo;

namespace ZenviRen.DuelScene
{
    public class PunisherTriggerShot : TriggerShotBase
    {
        public PunisherTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets) :
            base(trigger)
        {
            var timing = trigger.TriggerTiming;
            messages.Add(duration, new TriggerStartEffect
            {
                From = from,
                HitBlinkList = targets,
                Trigger = trigger,
            });
            messages.Add(duration, new PunisherTriggerMessage
            {
                Trigger = trigger,
                From = from,
                Targets = targets,
            });
            // With ShotStartTime 0.2, EachTargetDelay 0.1, three targets and BulletDuration 0.4,
            // the shot grows by 0.2 + 0.3 + 0.5 = 1.0.
            duration += timing["ShotStartTime"];
            // Per-target delay is optional; when absent it counts as 0 and target count stops
            // affecting length.
            duration += timing.GetOrDefault("EachTargetDelay", 0.0f) * targets.Count;
            duration += timing["BulletDuration"] + 0.1f;
        }
    }
}

/*
 * Builds the Asgardian Herbs presentation: a start effect that blinks the target slots and the
 * trigger's own message, both queued at time zero, with the shot's length extended by the
 * TotalDuration timing entry.
 */
using ZenviRen.Animation;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel.Execution;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ZenviRen.DuelScene
{
    /// <summary>
    ///토르와 로키의 공격력이 한번만 2배가 된다.
    /// </summary>
    public class AsgardianHerbsTriggerShot : TriggerShotBase
    {
        public AsgardianHerbsTriggerShot(TriggerPresentationData trigger, List<Slot> targets) :
            base(trigger)
        {
            var timing = trigger.TriggerTiming;
            // Unlike most shots here, these messages start at zero rather than at the current
            // duration.
            var startTime = 0f;

            messages.Add(startTime, new TriggerStartEffect
            {
                EffectBlinkList = targets,
                Trigger = trigger,

            });
            messages.Add(startTime, new AsgardianHerbsTriggerMessage
            {
                Trigger = trigger,
                Targets = targets,
            });
            duration += timing["TotalDuration"];
        }
    }
}

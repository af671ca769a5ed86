/*
 * Queues only the Guide to the Afterlife message for the targets, with no start effect, at the
 * current offset.
 */
using EvtaRel.Duel.Execution;
using System.Collections.Generic;
using ZenviRen.Presentation;
using UnityEngine;
using ZenviRen.Data;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    /// <summary>
    ///죽음으로 가는 안내자
    /// </summary>
    public class GuideToTheAfterlifeTriggerShot : TriggerShotBase
    {
        public GuideToTheAfterlifeTriggerShot(TriggerPresentationData trigger, List<Slot> targets) :
           base(trigger)
        {
            var timing = trigger.TriggerTiming;
            messages.Add(duration, new GuideToTheAfterlifeTriggerMessage
            {
                Trigger = trigger,
                Targets = targets,
            });

            // The shot is lengthened only up to the DeathStartTime timing entry, not by
            // trigger.Duration.
            duration += timing["DeathStartTime"];
        }
    }
}

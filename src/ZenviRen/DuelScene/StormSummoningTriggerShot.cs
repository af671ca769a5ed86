/*
 * Queues only the Storm Summoning message for the targets at the current offset, with no separate
 * start effect, and extends the shot by the trigger's configured Duration.
 */
using EvtaRel.Duel.Execution;
using System.Collections.Generic;
using ZenviRen.Presentation;
using UnityEngine;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 태풍 트리거
    /// </summary>
    public class StormSummoningTriggerShot : TriggerShotBase
    {
        public StormSummoningTriggerShot(TriggerPresentationData trigger, List<Slot> targets) :
            base(trigger)
        {
            messages.Add(duration, new StormSummoningTriggerMessage
            {
                Targets = targets,
                Trigger = trigger
            });
            duration += trigger.Duration;
        }
    }
}

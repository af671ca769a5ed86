/*
 * Schedules a single trigger start effect from the source slot at the shot's current time, then
 * lengthens the shot by the trigger's duration.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;
using UnityEngine;

namespace ZenviRen.DuelScene {
    public class AbominationBuffTriggerShot:TriggerShotBase {
        
        public AbominationBuffTriggerShot(TriggerPresentationData trigger, Slot from)
        {
            messages.Add(duration, new TriggerStartEffect { From = from, Trigger = trigger });
            duration += trigger.Duration;
        }

    }
}

/*
 * Plays Night Nurse's nearby heal. The generic start effect on the source and the heal message
 * with the target slots are queued at the same moment, then the shot grows by the trigger's full
 * duration.
 */
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;
using System.Collections.Generic;
using Slot = ZenviRen.DuelScene.Slot;

namespace ZenviRen.Presentation
{
    public class NightNurseHealNearbyTriggerShot : TriggerShotBase
    {
        public NightNurseHealNearbyTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            messages.Add(duration, new TriggerStartEffect()
            {
                From = from,
                Trigger = trigger,
            });

            // The targets appear only in this message; the start effect gets no blink list.
            messages.Add(duration, new NightNurseHealNearbyTriggerMessage()
            {
                From = from,
                Trigger = trigger,
                Targets = targets,
            });

            duration += trigger.Duration;
        }
    }
}

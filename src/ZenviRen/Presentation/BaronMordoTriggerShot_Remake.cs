/*
 * Plays the Baron Mordo trigger by queuing three messages at the same moment. They are the generic
 * start effect on the source slot, a leader start effect that blinks the targeted leaders, and the
 * Mordo message with the trigger's timing and prefab tables. The shot then grows by
 * trigger.Duration.
 */
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;
using System.Collections.Generic;
using Leader = ZenviRen.DuelScene.Leader;
using Slot = ZenviRen.DuelScene.Slot;

namespace ZenviRen.Presentation
{

    public class BaronMordoTriggerShot_Remake : TriggerShotBase
    {
        public BaronMordoTriggerShot_Remake(TriggerPresentationData trigger, Slot from, List<Leader> targets)
        {
            messages.Add(duration, new TriggerStartEffect()
            {
                From = from,
                Trigger = trigger,
            });

            messages.Add(duration, new TriggerStartLeaderEffect()
            {
                Trigger = trigger,
                HitBlinkList = targets,
            });

            // Timing and Prefab share the trigger's own dictionaries rather than copies.
            messages.Add(duration, new BaronMordoTriggerMessage_Remake()
            {
                From = from,
                LeaderTargets = targets,
                Prefab = trigger.TriggerPrefab,
                Timing = trigger.TriggerTiming,
            });

            duration += trigger.Duration;
        }

    }
}

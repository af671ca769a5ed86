/*
 * Plays the second stage of the subjugation trigger, with its timings taken relative to
 * ChangeAttackHpStartTime, where the first stage stopped.
 */
using System.Collections.Generic;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    public class MentalSubjugationDamageTriggerMsg : TriggerPresentationMessageBase
    {
        public float FormerDuration;
    }

    public class MentalSubjugationDamageTriggerShot : TriggerShotBase
    {
        public MentalSubjugationDamageTriggerShot(TriggerPresentationData trigger, List<Slot> targets)
        {
            var formerDuration = trigger.TriggerTiming["ChangeAttackHpStartTime"];
            // Rebases the blink time: with NextBlinkStartTime 1.5 and ChangeAttackHpStartTime 1.0
            // the blink is keyed at 0.5, used directly as the key rather than added to duration.
            var nextwhiteBlinkStartSec = trigger.TriggerTiming["NextBlinkStartTime"] - formerDuration;
            messages.Add(nextwhiteBlinkStartSec, new TriggerStartEffect
            {
                HitBlinkList = targets,
                Trigger = trigger,
            });

            messages.Add(duration, new MentalSubjugationDamageTriggerMsg
            {
                Targets = targets,
                Trigger = trigger,
                FormerDuration = formerDuration
            });

            // Adds only the remaining length, for example 3.0 minus 1.0 gives 2.0.
            duration += trigger.Duration - formerDuration;
        }
    }
}

/*
 * Plays the first stage of a two-part trigger: a hit-blink start effect and a stage message, both
 * at the current duration.
 */
using System.Collections.Generic;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    public class MentalSubjugationChangeAttackHpTriggerMsg : TriggerPresentationMessageBase
    {
    }

    public class MentalSubjugationChangeAttackHpTriggerShot : TriggerShotBase
    {
        public MentalSubjugationChangeAttackHpTriggerShot(TriggerPresentationData trigger, List<Slot> targets)
        {
            messages.Add(duration, new TriggerStartEffect
            {
                HitBlinkList = targets,
                Trigger = trigger,
            });
            messages.Add(duration, new MentalSubjugationChangeAttackHpTriggerMsg
            {
                Targets = targets,
                Trigger = trigger
            });
            // Advances only to ChangeAttackHpStartTime, not the full Duration; the damage stage
            // subtracts that same value, so with the same trigger data the two stages together
            // span Duration.
            duration += trigger.TriggerTiming["ChangeAttackHpStartTime"];
        }
    }
}

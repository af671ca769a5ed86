/*
 * Schedules the start effect, which blinks the targets, together with the poison message at the
 * current time. It then extends the shot by the trigger duration; nothing else is merged.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    public class ScorpionPoisonTriggerShot : TriggerShotBase
    {
        public ScorpionPoisonTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            messages.Add(duration, new TriggerStartEffect
            {
                From = from,
                HitBlinkList = targets, Trigger = trigger
            });

            messages.Add(duration, new ScorpionPoisonTriggerMessage
            {
                From = from, Targets = targets, Trigger = trigger
            });

            duration += trigger.Duration;
        }
    }
}

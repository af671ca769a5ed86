/*
 * Queues a hit-blink start effect and the trigger message, then sets the shot's length from
 * per-target timings instead of trigger.Duration.
 */
using System.Collections.Generic;
using System.Linq;
using PresentationShotFactory = ZenviRen.DuelScene.PresentationShotFactoryBase;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    public class ShouLaoTriggerMessage : TriggerPresentationMessageBase
    {
    }

    public class ShouLaoTriggerShot : TriggerShotBase
    {
        public ShouLaoTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
        {
            messages.Add(duration, new TriggerStartEffect
            {
                From = from,
                Trigger = trigger,
                HitBlinkList = targets,
            });
            messages.Add(duration, new ShouLaoTriggerMessage
            {
                From = from,
                Trigger = trigger,
                Targets = targets,
            });
            var timing = trigger.TriggerTiming;
            // Length grows with each target after the first: with FireStartTime 0.5, HitDelay 0.2,
            // EachTargetDelay 0.1 and three targets this adds 0.9, and LastHitAfterDelay follows.
            // With no targets the count term subtracts one EachTargetDelay.
            duration += timing["FireStartTime"] + timing["HitDelay"] + timing["EachTargetDelay"] * (targets.Count - 1);
            duration += timing["LastHitAfterDelay"];
        }
    }
}

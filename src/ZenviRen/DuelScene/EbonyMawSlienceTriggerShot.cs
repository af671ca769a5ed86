/*
 * Queues a hit-blink start effect and a silence trigger message, then queries each condition
 * execution and merges every shot whose query passes at the trigger's SlienceStartTime offset.
 * Duration advances by the full trigger length afterwards.
 */
using System.Collections.Generic;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class EbonyMawSlienceTriggerMessage : TriggerPresentationMessageBase
    {
    }

    public class EbonyMawSlienceTriggerShot : TriggerShotBase
    {
        public EbonyMawSlienceTriggerShot(Slot from, List<Slot> targets, TriggerPresentationData trigger,
            List<ConditionTriggerExecution> ctes, Duel duel)
        {
            messages.Add(duration, new TriggerStartEffect
            {
                From = from,
                HitBlinkList = targets,
            });
            messages.Add(duration, new EbonyMawSlienceTriggerMessage
            {
                From = from,
                Targets = targets,
                Trigger = trigger,
            });

            var delay = trigger.TriggerTiming["SlienceStartTime"];
            foreach (var item in ctes)
            {
                var query = new PresentationShotFactoryBase.QueryShot(item, duel);
                // Conditions whose query fails are skipped, so with none passing only the two
                // effects remain.
                if (!query.Query(null)) continue;
                Merge(query.Shot, delay);
            }

            duration += trigger.Duration;
        }
    }
}

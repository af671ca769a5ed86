/*
 * Plays one beam trigger; the first beam also gets a hit-blink start effect and keys its message
 * later. The execution's steps are merged from a local delay, while duration advances by the
 * trigger's full length.
 */
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using System.Collections.Generic;
using PresentationShotFactory = ZenviRen.DuelScene.PresentationShotFactoryBase;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class ShuriBeamTriggerMessage : TriggerPresentationMessageBase
    {
        public bool IsFirst;
    }

    public class ShuriBeamTriggerShot : TriggerShotBase
    {
        public ShuriBeamTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, bool isFirst, TriggerExecution exec, Duel duel)
        {
            if (isFirst)
            {
                messages.Add(duration, new TriggerStartEffect
                {
                    From = from,
                    HitBlinkList = targets,
                    Trigger = trigger,
                });
            }

            // The first beam keys its message at EffectStartTime, later beams at 0; the value is
            // an absolute key, not added to duration.
            var delay = (!isFirst) ? 0f : trigger.TriggerTiming["EffectStartTime"];
            messages.Add(delay, new ShuriBeamTriggerMessage
            {
                From = from,
                Targets = targets,
                Trigger = trigger,
                IsFirst = isFirst
            });

            foreach (var item in exec.Executions)
            {
                // The steps advance the local delay by ref, not duration, so they leave the shot's
                // length unchanged.
                MakeShotAndMerge(item, duel, ref delay);
            }
            exec.Executions.Clear();

            duration += trigger.Duration;
        }
    }
}

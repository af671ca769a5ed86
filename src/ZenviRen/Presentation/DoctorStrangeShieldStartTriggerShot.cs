/*
 * Starts Doctor Strange's shield. The start effect with target blinks and the shield start message
 * are queued together, then one merged shot follows per condition trigger execution, timed from
 * ShieldStartTime. Finally trigger.Duration is added to the shot.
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
    public class DoctorStrangeShieldStartTriggerShot : TriggerShotBase
    {
        public DoctorStrangeShieldStartTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, List<ConditionTriggerExecution> ctes, Duel duel)
        {
            messages.Add(duration, new TriggerStartEffect()
            {
                From = from,
                Trigger = trigger,
                EffectBlinkList = targets,
            });

            messages.Add(duration, new DoctorStrangeShieldStartTriggerMessage()
            {
                From = from,
                Trigger = trigger,
                Targets = targets
            });
            // The timing is a local passed by ref, separate from the shot's duration. An empty
            // ctes list merges nothing.
            float showTiming = trigger.TriggerTiming["ShieldStartTime"];
            foreach (ConditionTriggerExecution cte in ctes)
            {
                MakeShotAndMerge(cte, duel, ref showTiming);
            }

            duration += trigger.Duration;
        }
    }
}

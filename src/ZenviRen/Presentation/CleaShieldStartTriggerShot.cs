/*
 * Starts Clea's shield. The start effect blinking the targets and the shield start message are
 * queued together. Each condition trigger execution is then made into a shot and merged in, timed
 * from the trigger's ShieldStartTime, and the shot grows by trigger.Duration.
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
    public class CleaShieldStartTriggerShot : TriggerShotBase
    {
        public CleaShieldStartTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, List<ConditionTriggerExecution> ctes, Duel duel)
        {
            messages.Add(duration, new TriggerStartEffect()
            {
                From = from,
                Trigger = trigger,
                EffectBlinkList = targets,
            });

            messages.Add(duration, new CleaShieldStartTriggerMessage()
            {
                From = from,
                Trigger = trigger,
                Targets = targets
            });
            // showTiming is passed by ref, so a change one merge makes carries over to the next. A
            // missing ShieldStartTime key throws.
            float showTiming = trigger.TriggerTiming["ShieldStartTime"];
            foreach (ConditionTriggerExecution cte in ctes)
            {
                MakeShotAndMerge(cte, duel, ref showTiming);
            }

            duration += trigger.Duration;
        }
    }
}

/*
 * Extends the base melee trigger shot in three ways. A knock-out trigger adds a groggy effect at
 * the current duration, and each hit queues a ManApe message for the struck target. The trigger's
 * "PostDelay" becomes extra delay after the attack.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class ManApeMeleeAttackTriggerShot : BaseMeleeAttackTriggerShot
    {
        public ManApeMeleeAttackTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, TriggerExecution triggerExecution, MeleeAttackType type) : base(trigger, from, targets, triggerExecution, type)
        {
            if (triggerExecution.TriggerType == EvtaRel.Data.TriggerType.KnockOut)
            {
                messages.Add(duration, new TriggerGroggyEffect { Trigger = trigger, From = from });
            }

            // The lambda's duration parameter hides the field, so the message is placed at the
            // time the base passes in, not at the running duration.
            OnHit = (target, duration) =>
            {
                messages.Add(duration, new ManApeTriggerMessage { From = from, Trigger = trigger, Target = target });
            };

            // The indexer requires a "PostDelay" entry in the trigger timing table.
            AdditionalPostDelay = trigger.TriggerTiming["PostDelay"];
        }
    }
}

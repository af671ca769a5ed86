/*
 * Hooks two callbacks into the base melee trigger shot. At the backstep it queues a message
 * holding the target's world position, the trigger's prefab and timing tables, and the attacker.
 * At each hit it queues an on-hit message for that target.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class MsGalleniaAttackSideTriggerShot : BaseMeleeAttackTriggerShot
    {
        public MsGalleniaAttackSideTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, TriggerExecution triggerExecution, MeleeAttackType type) : base(trigger, from, targets, triggerExecution, type)
        {
            OnBackstep = (target, duration) =>
            {
                // The position is copied as a Vector3 when the callback runs, so later movement of
                // the target does not change the stored value.
                messages.Add(duration, new MsGalleniaAttackSideTriggerMessage { TargetPosition = target.transform.position, Prefab = trigger.TriggerPrefab, Timing = trigger.TriggerTiming, From = from });
            };

            OnHit = (target, duration) =>
            {
                messages.Add(duration, new MsGalleniaAttackSideOnHitTriggerMessage { Trigger = trigger, Target = target });
            };
        }
    }
}

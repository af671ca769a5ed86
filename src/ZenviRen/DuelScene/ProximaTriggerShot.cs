/*
 * Queues the trigger start effect and a Proxima message that carries every target, both at the
 * current duration. The running duration is then advanced by the trigger's "AttackStartTime"
 * before the character combat timeline. Targets blink on hit.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class ProximaTriggerShot : CombatTriggerShotBase
    {
        public ProximaTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets)
            : base(from, targets, hitBlink: true)
        {
            messages.Add(duration, new TriggerStartEffect { From = from, Trigger = trigger });
            messages.Add(duration, new ProximaTriggerMessage { From = from, Targets = targets, Trigger = trigger });
            duration += trigger.TriggerTiming["AttackStartTime"];
        }

        protected override CombatPresentationData GetCombatPresentationData()
        {
            return GetData(CombatDataType.Character);
        }
    }
}

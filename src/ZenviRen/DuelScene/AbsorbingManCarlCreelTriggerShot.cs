/*
 * Builds the presentation timeline for a melee trigger that strikes each target in turn with the
 * source card's sword attack. The constructor adds timed messages at the current `duration`, then
 * moves `duration` forward so that later messages land after the earlier motion. Per target it
 * queues the melee attack, then the trigger hit once backstep and advance have played, then the
 * return. With two targets, AttackStartTime 0.5, backstep 0.2, advance 0.3 and return 0.4, the
 * attacks start at 0.5 and 1.4, and the hits land at 1.0 and 1.9.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    public class AbsorbingManTriggerMessage : TriggerPresentationMessageBase
    {
    }

    public class
        AbsorbingManCarlCreelTriggerShot : TriggerShotBase
    {
        public AbsorbingManCarlCreelTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets,
            string fromName, int fromId)
        {
            Dictionary<string, float> timing = trigger.TriggerTiming;
            // The sword attack data comes from the source card's presentation data, looked up by
            // `fromName`, so each card keeps its own motion timings.
            CharacterCommon common = CardDataRepository.GetCardPresentationData(fromName).Common;
            MeleeAttack attack = common.MeleeData.GetData(MeleeAttackType.Sword);
            messages.Add(duration, new TriggerStartEffect {From = from, EffectBlinkList = targets, Trigger = trigger});
            // Every timing key is read through the dictionary indexer, so a missing key throws
            // rather than defaulting to zero.
            duration += timing["AttackStartTime"];

            for (int i = 0; i < targets.Count; i++)
            {
                Slot target = targets[i];
                CharacterMeleeAttackMessage attackMessage = new CharacterMeleeAttackMessage
                {
                    CardID = fromId,
                    PresentationData = attack,
                    TargetSlotEnum = (int) target.SlotEnum,
                    ShowRedBlink = false
                };
                
                messages.Add(duration, attackMessage);
                // The trigger hit is placed where the strike connects, after the backstep and the
                // advance.
                duration += attack.Backstep.BackstepDuration;
                duration += attack.Advance.AdvanceDuration;
                messages.Add(duration,
                    new AbsorbingManTriggerMessage {From = from, Target = target, Trigger = trigger});
                // After the last target the shot waits FloatingMsgDelay instead of a return. An
                // empty list queues only the start effect and adds AttackStartTime.
                if (i == targets.Count - 1)
                    duration += timing["FloatingMsgDelay"];
                else
                    duration += attack.Return.ReturnDuration;
            }
        }
    }
}

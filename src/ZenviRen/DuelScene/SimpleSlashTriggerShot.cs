/*
 * Runs a sword slash through each target in turn, switching the effect direction from one hit to
 * the next and reporting each hit time to an optional callback. Two start effects are queued
 * together. The first has hit blinks and no trigger, and the second has effect blinks and carries
 * the trigger. Each target then gets an attack, a hit after backstep and advance, and a gap made
 * of the return (or 0.1 for the last) plus HitDelay.
 */
using System;
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    public class SimpleSlashTriggerMessage : TriggerPresentationMessageBase
    {
        /// <summary>
        /// Passed straight to the hit message. It is false for the first target and flips for each
        /// one after it.
        /// </summary>
        public bool ReverseEffect;
    }

    public class SimpleSlashTriggerShot : TriggerShotBase
    {
        public SimpleSlashTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, string fromName,
            int fromId, Action<Slot, float> onHitAction = null)
        {
            messages.Add(duration, new TriggerStartEffect {From = from, HitBlinkList = targets, Trigger = null});

            MeleeAttackType attackType = MeleeAttackType.Sword;

            // The attack type is fixed to sword, and the attack data is looked up from the source
            // card's presentation data.
            MeleeAttack attack = CardDataRepository.GetCardPresentationData(fromName).Common.MeleeData
                .GetData(attackType);

            Dictionary<string, float> timing = trigger.TriggerTiming;

            messages.Add(duration, new TriggerStartEffect {From = from, EffectBlinkList = targets, Trigger = trigger});

            duration += timing["AttackStartTime"];

            bool isReverse = false;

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

                duration += attack.Backstep.BackstepDuration;

                duration += attack.Advance.AdvanceDuration;


                messages.Add(duration,
                    new SimpleSlashTriggerMessage {From = from, Target = target, Trigger = trigger, ReverseEffect = isReverse});

                // The callback receives the hit time, taken after backstep and advance. A null
                // callback is skipped.
                onHitAction?.Invoke(target, duration);

                // With three targets the flags run false, true, false.
                isReverse = !isReverse;

                if (i == targets.Count - 1)
                    duration += 0.1f;
                else
                    duration += attack.Return.ReturnDuration;

                // HitDelay is also added after the last target. With AttackStartTime 0.5, backstep
                // 0.2, advance 0.3, return 0.4 and HitDelay 0.1, two targets hit at 1.0 and 2.0
                // and end at 2.2.
                duration += timing["HitDelay"];
            }
        }
    }
}

/*
 * Builds the Stick trigger shot: after the start effect and AttackStartTime, the source card makes
 * one sword melee attack per target, and a Stick message is timed for each hit.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using DG.Tweening;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    public class StickTriggerShot : TriggerShotBase
    {
        public StickTriggerShot(
            TriggerPresentationData trigger,
            Slot from,
            List<Slot> targets,
            int fromId,
            string fromName)
        {
			var cardData = CardDataRepository.GetCardPresentationData(fromName);

            var commonData = cardData.Common;
            var meleeAttackData = commonData.MeleeData.GetData(MeleeAttackType.Sword, false);

            var timings = trigger.TriggerTiming;
            this.messages.Add(this.duration, new TriggerStartEffect() { From = from, Trigger = trigger, HitBlinkList = targets });
            duration += timings["AttackStartTime"];

            // Each target's message comes after backstep and advance. The full return time is
            // added between targets, but only 0.1 after the last. With no targets, the shot ends
            // at AttackStartTime.
            for (int i = 0; i < targets.Count; ++i)
            {
                var meleeAttackMessage = new CharacterMeleeAttackMessage()
                {
                    CardID = fromId,
                    PresentationData = meleeAttackData,
                    TargetSlotEnum = (int)targets[i].SlotEnum,
                    ShowRedBlink = false, 
                };

                messages.Add(duration, meleeAttackMessage);
                duration += meleeAttackData.Backstep.BackstepDuration;
                duration += meleeAttackData.Advance.AdvanceDuration;

                this.messages.Add(duration, new StickTriggerMessage() { From = from, Target = targets[i], Trigger = trigger });

                // Example with AttackStartTime 1, backstep 0.2, advance 0.3, return 0.4 and two
                // targets: the hits fall at 1.5 and 2.4, and the shot ends at 2.5.
                if (i == (targets.Count - 1))
                    duration += 0.1f;
                else
                    duration += meleeAttackData.Return.ReturnDuration;
            }
        }
    }
}

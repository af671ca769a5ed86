/*
 * Builds the Elektra trigger shot. A hit blink without trigger data and a trigger start effect are
 * queued first, then the pre message after EffectStartTime, followed by BlackDuration. Each target
 * then gets a sword melee attack from the source card's melee data and a slash message once
 * backstep and advance have passed. A hit callback, if given, fires at that time, and the return
 * time plus HitDelay follows. The post message and a second BlackDuration close the shot.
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
    public class ElektraTriggerShot : TriggerShotBase
    {
        public ElektraTriggerShot(
            TriggerPresentationData trigger,
            Slot from,
            List<Slot> targets,
            string fromName,
            int fromId,
            System.Action<Slot, float> onHitAction = null)
        {
            this.messages.Add(this.duration, new TriggerStartEffect() { From = from, HitBlinkList = targets, Trigger = null });

            var meleeType = MeleeAttackType.Sword;
            var cardData = CardDataRepository.GetCardPresentationData(fromName);
            var commonData = cardData.Common;
            // Uses the source card's sword melee data; its backstep, advance and return durations
            // set the length of each target's step.
            var meleeAttackData = commonData.MeleeData.GetData(meleeType, false);

            var timings = trigger.TriggerTiming;
            this.messages.Add(this.duration, new TriggerStartEffect() { From = from, EffectBlinkList = targets, Trigger = trigger });
            duration += timings["EffectStartTime"];
            this.messages.Add(this.duration, new ElecktraPreTriggerMessage() { From = from, Trigger = trigger });
            duration += timings["BlackDuration"];

            var reverseEffect = false;
            for (int i = 0; i < targets.Count; ++i)
            {
                var target = targets[i];

                var meleeAttackMessage = new CharacterMeleeAttackMessage()
                {
                    CardID = fromId,
                    PresentationData = meleeAttackData,
                    TargetSlotEnum = (int)target.SlotEnum,
                    ShowRedBlink = false, 
                };

                messages.Add(duration, meleeAttackMessage);
                duration += meleeAttackData.Backstep.BackstepDuration;
                duration += meleeAttackData.Advance.AdvanceDuration;

                // The slash comes once the attacker has stepped back and advanced; for example,
                // backstep 0.2 and advance 0.3 put it 0.5 after the attack message.
                this.messages.Add(duration, new SimpleSlashTriggerMessage() { From = from, Target = target, Trigger = trigger, ReverseEffect = reverseEffect });

                if (onHitAction != null)
                {
                    // The callback receives the target and the slash's time within this shot.
                    onHitAction(target, duration);
                }
                // ReverseEffect alternates per target: false, true, false, and so on.
                reverseEffect = !reverseEffect;

                duration += meleeAttackData.Return.ReturnDuration;
                duration += timings["HitDelay"];
            }

            // With no targets, the post message follows the pre message after one BlackDuration.
            this.messages.Add(this.duration, new ElecktraPostTriggerMessage() { From = from, Trigger = trigger });
            duration += timings["BlackDuration"];
        }
    }
}

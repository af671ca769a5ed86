using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    public class SimpleMeleeAttackTriggerMessage : TriggerPresentationMessageBase
    {
    }

    public class SimpleMeleeAttackTriggerShot : TriggerShotBase
    {
        /// <summary>
        /// Builds a melee trigger timeline that attacks each target in turn with the given melee
        /// type. It is shaped like the sword-only shot, but ends the last target with a fixed 0.1
        /// instead of a timing key.
        /// </summary>
        public SimpleMeleeAttackTriggerShot(ZenviRen.Data.TriggerPresentationData trigger, Slot from,
            List<Slot> targets, int fromId, string fromName, MeleeAttackType type)
        {
            CharacterCommon common = CardDataRepository.GetCardPresentationData(fromName).Common;
            // The attack data is chosen by `type` from the source card's melee data, looked up by
            // name.
            MeleeAttack attack = common.MeleeData
                .GetData(type);

            Dictionary<string, float> timing = trigger.TriggerTiming;

            messages.Add(duration, new TriggerStartEffect {From = from, HitBlinkList = targets, Trigger = trigger});

            // Every attack waits AttackStartTime after the start effect. With no targets, the shot
            // is only this wait.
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

                // Backstep and advance are added before the hit message, so the hit lines up with
                // the moment of contact.
                duration += attack.Backstep.BackstepDuration;

                duration += attack.Advance.AdvanceDuration;


                messages.Add(duration, new SimpleMeleeAttackTriggerMessage {From = from, Target = target, Trigger = trigger});

                // With return 0.4, two targets and AttackStartTime 0.5, backstep 0.2 and advance
                // 0.3, the hits land at 1.0 and 1.9, and the shot ends at 2.0.
                if (i == targets.Count - 1)
                    duration += 0.1f;
                else
                    duration += attack.Return.ReturnDuration;
            }
        }
    }
}

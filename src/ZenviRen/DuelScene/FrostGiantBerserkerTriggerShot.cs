/*
 * Plays a start effect, waits for EffectStartTime, then runs one melee attack per target in
 * sequence. Each attack is paired with a trigger message whose delays line up with the attack's
 * backstep and advance phases. The melee timing comes from the Default card presentation's Default
 * melee data and is read once for all targets. Each target's messages sit later than the previous
 * target's, so the attacks play one after another.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    public class FrostGiantBerserkerTriggerMessage : TriggerPresentationMessageBase
    {
        /// <summary>
        /// Delay from the message's offset to the slash, equal to the melee backstep duration.
        /// </summary>
        public float SlashStartDelay;
        /// <summary>
        /// Delay from the message's offset to the hit effect, equal to backstep plus advance.
        /// </summary>
        public float HitEffectStartDelay;
    }
    
    public class FrostGiantBerserkerTriggerShot : TriggerShotBase
    {
        public FrostGiantBerserkerTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, int fromId)
        {
            var meleeAttack = CardDataRepository.GetCardPresentationData("Default").Common.MeleeData.GetData(MeleeAttackType.Default);
            
            var timing = trigger.TriggerTiming;
            messages.Add(
                duration,
                new TriggerStartEffect
                {
                    From = from,
                    Trigger = trigger,
                    HitBlinkList = targets,
                }
            );
            
            duration += timing["EffectStartTime"];
            
            foreach (var target in targets)
            {
                messages.Add(
                    duration,
                    new FrostGiantBerserkerTriggerMessage
                    {
                        From = from,
                        Trigger = trigger,
                        Target = target,
                        SlashStartDelay = meleeAttack.Backstep.BackstepDuration,
                        HitEffectStartDelay = meleeAttack.Backstep.BackstepDuration + meleeAttack.Advance.AdvanceDuration,
                    }
                );
                // 攻撃モーション
                messages.Add(
                    duration,
                    new CharacterMeleeAttackMessage
                    {
                        CardID = fromId,
                        PresentationData = meleeAttack,
                        TargetSlotEnum = (int)target.SlotEnum,
                        ShowRedBlink = false,
                    }
                );
                
                // Each target takes backstep + advance + return + 0.2s. E.g. 0.2 + 0.3 + 0.25 +
                // 0.2 = 0.95, so three targets start at E, E+0.95 and E+1.9 after EffectStartTime
                // E. With no targets, the shot ends at EffectStartTime.
                duration += meleeAttack.Backstep.BackstepDuration;
                duration += meleeAttack.Advance.AdvanceDuration;
                duration += meleeAttack.Return.ReturnDuration;
                duration += 0.2f;
            }
        }
    }
}

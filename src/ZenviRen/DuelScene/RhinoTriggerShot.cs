/*
 * Stages a melee charge in three steps. First, a start effect and a pre-presentation message play
 * at the beginning. Next, the attacker's Default melee attack plays at AttackStartTime. Finally,
 * the main trigger message plays once the backstep and advance phases are done. targetSlot is both
 * the melee target and FirstTarget on both messages, while targets drives the blinks and the main
 * message.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    public class RhinoPrePresentationTriggerMessage : TriggerPresentationMessageBase { }
    
    public class RhinoTriggerMessage : TriggerPresentationMessageBase { }
    
    public class RhinoTriggerShot : TriggerShotBase
    {
        public RhinoTriggerShot(TriggerPresentationData trigger, Slot from, int fromId, List<Slot> targets, Slot targetSlot)
        {
            // 攻撃モーション
            var meleeAttack = CardDataRepository.GetCardPresentationData("Default").Common.MeleeData.GetData(MeleeAttackType.Default);
            // Built up front but queued only after duration has advanced by AttackStartTime.
            var characterMeleeAttackMessage = new CharacterMeleeAttackMessage
            {
                CardID = fromId,
                PresentationData = meleeAttack,
                TargetSlotEnum = (int)targetSlot.SlotEnum,
                ShowRedBlink = false,
            };
            
            
            var rhinoPrePresentationTriggerMessage = new RhinoPrePresentationTriggerMessage
            {
                From = from,
                Trigger = trigger,
                FirstTarget = targetSlot,
            };
            
            // 上向きのエフェクトはアプローチ前に置いておく
            messages.Add(
                duration,
                new TriggerStartEffect
                {
                    From = from,
                    Trigger = trigger,
                    HitBlinkList = targets,
                }
            );
            messages.Add(duration, rhinoPrePresentationTriggerMessage);
            
            duration += trigger.TriggerTiming["AttackStartTime"];
            
            messages.Add(duration, characterMeleeAttackMessage);
            
            // E.g. AttackStartTime 0.4, backstep 0.2, advance 0.3: the melee starts at 0.4,
            // RhinoTriggerMessage at 0.9, and after the fixed 1.0s tail below the shot is 1.9s
            // long.
            duration += meleeAttack.Backstep.BackstepDuration + meleeAttack.Advance.AdvanceDuration;
            
            var rhinoTriggerMessage = new RhinoTriggerMessage
            {
                From = from,
                Trigger = trigger,
                Targets = targets,
                FirstTarget = targetSlot,
            };
            
            messages.Add(duration, rhinoTriggerMessage);
            
            duration += 1.0f;
        }
    }
}

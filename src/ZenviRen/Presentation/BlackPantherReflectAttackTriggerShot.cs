/*
 * Plays Black Panther's reflected attack. It queues the reflection start, then, after
 * AttackStartTime, a melee attack built from the character's default melee data with its return
 * wait set to WaitDuration. The attack's hit callback dispatches the attack trigger message.
 */
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;
using System.Collections.Generic;
using UnityEngine;
using Leader = ZenviRen.DuelScene.Leader;
using Slot = ZenviRen.DuelScene.Slot;

namespace ZenviRen.Presentation
{
    using static ZenviRen.Data.DB;
    public class BlackPantherReflectAttackTriggerShot : TriggerShotBase
    {
        public BlackPantherReflectAttackTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, List<Leader> leaderTargets, int fromID, string fromName)
        {
            var timing = trigger.TriggerTiming;

            messages.Add(duration, new BlackPanterStartReflectionMessage()
            {
                From = from,
                Trigger = trigger
            });
            CharacterCommon CO = CardDataRepository.GetCardPresentationData(fromName).Common;
            // Edits go to what Clone returns, not to the object held in MeleeData.
            var atk = CO.MeleeData.GetData(MeleeAttackType.Default, false).Clone();
            var returnType = atk.Return.GetType();
            // ReturnWaitDuration is set by reflection on the runtime type of Return. That property
            // must exist, or pInfo is null and SetValue throws.
            var pInfo = returnType.GetProperty("ReturnWaitDuration");
            float waitDuration = timing["WaitDuration"];
            pInfo.SetValue(atk.Return, waitDuration);
            duration += timing["AttackStartTime"];

            // Slot code: the first target slot, -1 if only leaders are targeted, and 0 if both
            // lists are empty.
            int slotEnum = 0;
            if (targets.Count > 0)
            {
                slotEnum = (int)targets[0].SlotEnum;
            }
            else if(leaderTargets.Count > 0)
            {
                slotEnum = -1;
            }
            // Not queued itself. OnHitAction dispatches it when the attack hits.
            var onAttackMessage = new BlackPantherReflectAttackTriggerMessage()
            {
                From = from,
                Targets = targets,
                LeaderTargets = leaderTargets,
                Trigger = trigger,
                MeleeAttack = atk
            };

            messages.Add(duration, new CharacterMeleeAttackMessage()
            {
                CardID = fromID,
                PresentationData = atk,
                TargetSlotEnum = slotEnum,
                OnHitAction = () => { onAttackMessage.Dispatch(); },
                ShowRedBlink = false
            });
            // With backstep 0.2, advance 0.25, wait 0.5 and return 0.3, the shot grows by 1.25
            // after the attack start.
            duration += atk.Backstep.BackstepDuration;
            duration += atk.Advance.AdvanceDuration;
            duration += atk.Return.ReturnWaitDuration;
            duration += atk.Return.ReturnDuration;
        }
    }
}

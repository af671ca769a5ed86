/*
 * Builds the DoctorStrange trigger shot as one timeline. The start effect comes first, then a
 * message with the target slots and, for each appearing slot condition, its resource count. After
 * SlotEndTime, every disappear execution is merged in, and after the rest of the trigger's
 * duration, every appear execution.
 */
using System.Collections.Generic;
using ZenviRen.UI;
using EvtaRel.Duel.Execution;
using UnityEngine;
using ZenviRen.Data;
using Melvezo;
using ZenviRen.Presentation;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    public class DoctorStrangeTriggerShot : UnrolledShotBase
    {
        public DoctorStrangeTriggerShot(
            TriggerPresentationData trigger,
            Slot from,
            List<Slot> targets,
            List<IExecution> disappearList,
            List<IExecution> appearList,
            EvtaRel.Duel.Duel duel)
        {
            var timings = trigger.TriggerTiming;

            var blm = Melvezo.GameSystem.FindModule<BattlefieldModule>();

            this.messages.Add(this.duration, new TriggerStartEffect() { From = from, Trigger = trigger });

            var inTargets = new HashSet<Slot>();
            var outTargets = new Dictionary<Slot, int>();

            foreach (var n in targets)
            {
                inTargets.Add(n);
            }

            foreach (var appear in appearList)
            {
                if(appear is SetSlotCondition slot)
                {
                    // Reads the resource from the duel's battlefield state, while the key in
                    // outTargets is the BattlefieldModule's slot for the same SlotEnum.
                    int addCount = duel.Battlefield.GetSlot(slot.SlotEnum).GetResource();

                    // Slots with zero or negative resource are left out of OutTargets.
                    if (addCount > 0)
                    {
                        outTargets.AddOrUpdate(blm.GetSlot(slot.SlotEnum), addCount);
                    }
                }
            }

            this.messages.Add(this.duration, new DoctorStrangeTriggerMessage()
            {
                Trigger = trigger,
                From = from,
                InTargets = inTargets,
                OutTargets = outTargets
            }
            );

            duration += timings["SlotEndTime"];

            foreach(var disappear in disappearList)
            {
                MakeShotAndMerge(disappear, duel, ref duration);
            }

            // Subtracts SlotEndTime again, so appear executions begin trigger.Duration plus 0.8
            // after the message, plus any time the disappear merges added. Example: with Duration
            // 2 and SlotEndTime 0.5, and disappear merges adding 1, appear starts at
            // 0.5+1+2+0.8-0.5=3.8.
            duration += trigger.Duration + 0.8f - timings["SlotEndTime"];

            foreach (var appear in appearList)
            {
                MakeShotAndMerge(appear, duel, ref duration);
            }
        }
    }
}

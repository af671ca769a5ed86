/*
 * Builds slot conditions from string-keyed parameters and produces the execution lists that attach
 * or detach them. Create reads the optional duration, then picks a concrete condition from the
 * Condition parameter. The other two methods put a condition's own add or remove executions around
 * the Set or Remove execution for a slot.
 */
using System;
using System.Collections.Generic;
using EvtaRel.Data;
using EvtaRel.Duel.Execution;
using Random = System.Random;

namespace EvtaRel.Duel
{
    public static class SlotConditionFactory
    {
        public static SlotCondition Create(Duel duel, int sourceId, int conditionId, Dictionary<string, string> parameters)
        {
            // A missing Duration key and a value of 0 both end as null. int.Parse throws on text
            // that is not an integer.
            int? duration = null;
            if (parameters.ContainsKey(ParamType.Duration.ToString()))
            {
                duration = int.Parse(parameters[ParamType.Duration.ToString()]);
                if (duration == 0)
                {
                    duration = null;	//無限
                }
            }
            // Condition is required, since indexing a missing key throws KeyNotFoundException. An
            // unrecognised value falls through to return null.
            string condition = parameters[ParamType.Condition.ToString()];
            switch (condition)
            {
                case "SupplyBox":
                    int[] enhanceValues = {int.Parse(parameters[ParamType.HpEnhance.ToString()]), int.Parse(parameters[ParamType.AttackEnhance.ToString()])};
                    {
                        Array values = Enum.GetValues(typeof(SupplyBox.BoxType));
                        {
                            Random rand = new Random();
                            // One random index picks both the box type and the value at that
                            // position in enhanceValues. Index 0 pairs with HpEnhance and index 1
                            // with AttackEnhance.
                            int randIndex = rand.Next(values.Length);
                            return new SupplyBox(sourceId, conditionId, (SupplyBox.BoxType) randIndex, enhanceValues[randIndex]);
                        }
                    }
                case "DamageOverTimeSlotCondntion":
                    {
                        int damage = int.Parse(parameters[ParamType.Damage.ToString()]);
                        return new DamageOverTimeSlotCondition(sourceId, conditionId, duration, damage, SlotFloorEffect.Flame);
                    }
                case "SlotShieldCondition":
                    return new SlotShieldCondition(sourceId, conditionId, duration);
                case "HealOverTimeSlotCondntion":
                    {
                        int healValue = int.Parse(parameters[ParamType.HpEnhance.ToString()]);
                        return new HealOverTimeSlotCondition(sourceId, conditionId, duration, healValue);
                    }
                case "BombTrapCondition":
                    {
                        int randomMinDamage = int.Parse(parameters[ParamType.RandomMinDamage.ToString()]);
                        int randomMaxDamage = int.Parse(parameters[ParamType.RandomMaxDamage.ToString()]);
                        Random r = new Random();
                        // Random.Next excludes its upper bound, hence the +1: with min 3 and max 5
                        // the damage is 3, 4 or 5.
                        int damage = r.Next(randomMinDamage, randomMaxDamage + 1);
                        return new BombTrapCondition(sourceId, conditionId, damage);
                    }
            }

            return null;
        }

        public static List<IExecution> CreateRemoveSlotConditionExecutions(Duel duel, SlotEnum slotEnum, int conditionId)
        {
            List<IExecution> executionList = new List<IExecution>();
            Slot targetSlot = duel.Battlefield.GetSlot(slotEnum);
            SlotCondition targetSlotCondition = targetSlot.FindConditionById(conditionId);
            if (targetSlotCondition != null)
            {
                // The condition's own removal executions are queued before the
                // RemoveSlotCondition. An id not found on the slot yields an empty list.
                executionList.AddRange(targetSlotCondition.ProcessRemoveCondition(duel, slotEnum));
                executionList.Add(new RemoveSlotCondition(slotEnum, conditionId));
            }

            return executionList;
        }

        public static List<IExecution> CreateSetSlotConditionExecution(Duel duel, SlotEnum slotEnum, SlotCondition slotCondition)
        {
            List<IExecution> executionList = new List<IExecution>();
            // The order here is reversed from removal: the SetSlotCondition comes first, then the
            // condition's add executions.
            executionList.Add(new SetSlotCondition(slotEnum, slotCondition));
            executionList.AddRange(slotCondition.ProcessAddCondition(duel, slotEnum));
            return executionList;
        }
    }
}

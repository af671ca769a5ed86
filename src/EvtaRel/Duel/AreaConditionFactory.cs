/*
 * Turns a string parameter map into one of six AreaCondition types, and wraps adding or removing a
 * condition into ordered lists of IExecution. Create picks the type from the Condition parameter
 * and parses that type's own fields, while the two list builders place the SetAreaCondition or
 * RemoveAreaCondition step around the results of the condition's ProcessAddCondition or
 * ProcessRemoveCondition.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using EvtaRel.Data;
using EvtaRel.Duel.Execution;
using Melvezo;

namespace EvtaRel.Duel
{
    /// <summary>
    /// AreaCondition 생성을 담당하는 팩토리 클래스
    /// 파라메터 추가에 대한 처럼으로 한 곳에서 관리하기 위함
    /// </summary>
    public static class AreaConditionFactory
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AreaCondition Create(
            Duel duel,
            int sourceId,
            int conditionId,
            TargetInfo target,
            Dictionary<string, string> parameters)
        {

            int? duration = null;

            // A Duration of 0 is treated the same as no Duration; non-numeric text makes
            // Int32.Parse throw.
            if (parameters.ContainsKey(ParamType.Duration.ToString()))
            {
                duration = Int32.Parse(parameters[ParamType.Duration.ToString()]);

                if (duration.Value == 0)
                {
                    duration = null;
                }
            }

            // The Condition key is required; a missing key throws KeyNotFoundException from the
            // dictionary indexer.
            string condition = parameters[ParamType.Condition.ToString()];

            switch (condition)
            {
                case "NotNeighborAttackEnhance":
                {
                    int attackEnhance = Int32.Parse(parameters[ParamType.AttackEnhance.ToString()]);
                    // CharacterId.Value throws InvalidOperationException when the target has no
                    // character id, so the three neighbor cases need a character target.
                    return new NotNeighborAttackEnhance(sourceId, conditionId, target.CharacterId.Value, attackEnhance);
                }
                case "NeighborAttackEnhance":
                {
                    int attackEnhance = Int32.Parse(parameters[ParamType.AttackEnhance.ToString()]);
                    return new NeighborAttackEnhance(sourceId, conditionId, target.CharacterId.Value, attackEnhance);
                }
                case "NeighborDamageAreaCondition":
                {
                    int damage = Int32.Parse(parameters[ParamType.Damage.ToString()]);
                    return new NeighborDamageAreaCondition(sourceId, conditionId, target.CharacterId.Value, damage);
                }
                case "IronManBlackGoldAreaCondition":
                {
                    AttackedType attackedType =
                        EnumEx.Parse<AttackedType>(parameters[ParamType.AttackedType.ToString()]);
                    string targetPlayer = parameters[ParamType.TargetPlayer.ToString()];
                    return new IronManBlackGoldAreaCondition(sourceId, conditionId, attackedType, targetPlayer);
                }
                case "AttackEnhanceMarkAreaCondition":
                {
                    // Boolean.Parse accepts only true or false here; these two mark cases pass
                    // sourceId where the neighbor cases pass the target's character id.
                    bool isIncrease = Boolean.Parse(parameters[ParamType.IsIncrease.ToString()].ToLower());
                    return new AttackEnhanceMarkAreaCondition(sourceId, conditionId, sourceId, isIncrease);
                }
                case "HpEnhanceMarkAreaCondition":
                {
                    bool isIncrease = Boolean.Parse(parameters[ParamType.IsIncrease.ToString()].ToLower());
                    return new HpEnhanceMarkAreaCondition(sourceId, conditionId, sourceId, isIncrease);
                }
            }

            // An unrecognized condition name returns null, and CreateSetConditionExecution calls
            // condition.ProcessAddCondition, so callers must check the result first.
            return null;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> CreateSetConditionExecution(
            Duel duel,
            AreaCondition condition)
        {
            // SetAreaCondition comes first so that registration precedes the add effects the
            // condition returns for the current duel.
            List<IExecution> retVal = new List<IExecution>();
            //condition 등록
            retVal.Add(new SetAreaCondition(condition));
            //condition 조건에 맞게 실행
            retVal.AddRange(condition.ProcessAddCondition(duel));
            return retVal;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IExecution> CreateRemoveAreaConditionByConditionId(
            Duel duel,
            int conditionId)
        {
            List<IExecution> retVal = new List<IExecution>();
            
            AreaCondition condition = duel.Battlefield.FindAreaConditionByConditionId(conditionId);
            
            // Remove effects are gathered while the condition is still registered, and
            // RemoveAreaCondition is added after them, so it comes last in the list.
            retVal.AddRange(condition.ProcessRemoveCondition(duel));
            retVal.Add(new RemoveAreaCondition(conditionId));
            
            return retVal;
        }
    }
}

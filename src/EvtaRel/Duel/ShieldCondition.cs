/*
 * Puts a one-shot shield on a character. While attached it sets the damage of the next attack to 0
 * and then removes itself. It also removes itself at the end-turn begin phase of its holder's
 * owner's turn. Attaching first removes any shield already found on the character, so the new one
 * replaces it. The add and recover hooks only emit an Add trigger, and removal only emits a Remove
 * trigger; the blocking itself happens in ProcessAttacked.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel
{
    public class ShieldCondition : Condition
    {
        public ShieldCondition(int sourceCardId, int conditionId, int? duration) : base(sourceCardId, conditionId, duration)
        {
        }

        public override List<IExecution> ProcessAddCondition(Duel duel, int id)
        {
            var executions = new List<IExecution>();
            
            Character character = duel.Battlefield.FindCharacter(id);
            // If a shield is found, its removal executions are placed before the new shield's Add
            // trigger in the list.
            ShieldCondition shieldCondition = character.GetCondition<ShieldCondition>();
            if (shieldCondition != null)
            {
                // 重複しない場合でもシールド状態の場合は上書きする。
                executions.AddRange(ConditionFactory.CreateRemoveConditionExecution(duel, id, shieldCondition));
            }
            
            executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceCardId, ConditionId, id,
                ConditionStatus.Add));

            return executions;
        }

        public override List<IExecution> ProcessAttacked(Duel duel, int id, int? attackerId, AttackedType attackedType, ref int damage)
        {
            var executions = new List<IExecution>();

            // Because damage is ref, the caller's variable becomes 0 when this returns.
            damage = 0;
            
            //　シールドの効果はシールド１つにつき１回のみ
            executions.AddRange(ConditionFactory.CreateRemoveConditionExecution(duel, id, this));
            
            return executions;
        }
        
        public override List<IExecution> ProcessEndTurnBeginPhase(Duel duel, int id)
        {
            var executions = new List<IExecution>();
            // The card description is looked up by the character id, not by SourceCardId, so
            // expiry follows the owner of the shielded character.
            CardDesc cardDesc = duel.FindCardDesc(id);
            if (duel.TurnSide == cardDesc.Owner)
            {
                executions.AddRange(ConditionFactory.CreateRemoveConditionExecution(duel, id, this));
            }

            return executions;
        }

        public override List<IExecution> ProcessRemoveCondition(Duel duel, int id)
        {
            var executions = new List<IExecution>();
            executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceCardId, ConditionId, id,
                ConditionStatus.Remove));

            return executions;
        }

        public override List<IExecution> ProcessRecoverCondition(Duel duel, int id)
        {
            var executions = new List<IExecution>();
            // Recovering only re-emits the Add trigger; no other state changes here.
            executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceCardId, ConditionId, id,
                ConditionStatus.Add));

            return executions;
        }

        public override object Clone()
        {
            var shield = new ShieldCondition(SourceCardId, ConditionId, Duration);
            // ElapsedTurn is carried over, so the copy keeps the turns already counted.
            shield.ElapsedTurn = ElapsedTurn;

            return shield;
        }
    }
}

/*
 * Area conditions whose range is measured from the slot of one card on the field, MainTargetId,
 * and which grant an attack bonus to friendly characters inside that range.
 * EnhanceBySourcePosition turns duel events (condition added, character entering, character
 * moving) into calls to the per-target UpdateAreaCondition, which subclasses implement.
 * EnhanceAttackBySourcePosition compares IsInside with EffectCardList to emit add or remove steps.
 * The two concrete classes differ only in whether inside means a neighbouring or a
 * non-neighbouring slot. EffectCardList is not changed directly here; the emitted
 * SetAreaConditionEffectCharacter steps carry the card id and the new in-or-out flag.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel
{
    public abstract class EnhanceBySourcePosition:AreaCondition
    {
        [JsonProperty]
        public readonly int MainTargetId;
        protected EnhanceBySourcePosition(int sourceId, int conditionId, int mainTargetId)
            : base(sourceId, conditionId, new List<SlotEnum>(), null)
        {
            MainTargetId = mainTargetId;
        }

        public override List<IExecution> ProcessAddCondition(Duel duel)
        {
            var executions = new List<IExecution>();
            // If the card named by MainTargetId has no slot on the battlefield, nothing is
            // evaluated and an empty list is returned.
            var sourceSlot = duel.Battlefield.FindSlot(MainTargetId);
            if (sourceSlot != null)
            {
                // Every character is passed, including the one in sourceSlot itself; the concrete
                // IsInside overrides reject the source slot.
                duel.Battlefield.ForEachCharacter((slot, character) =>
                    {
                        var targetId = character.CardId;
                        executions.AddRange(UpdateAreaCondition(duel, sourceSlot, slot, targetId));
                    }
                );
            }
            return executions;
        }

        public override List<IExecution> ProcessCharacterEnter(Duel duel, int targetId)
        {
            var executions=new List<IExecution>();
            var sourceSlot = duel.Battlefield.FindSlot(MainTargetId);
            var targetSlot = duel.Battlefield.FindSlot(targetId);
            // Both the source and the entering card must have slots; otherwise the entering card
            // is not evaluated.
            if (sourceSlot != null && targetSlot != null)
            {
                executions.AddRange(UpdateAreaCondition(duel, sourceSlot, targetSlot, targetId));
            }
            return executions;
        }

        public override List<IExecution> ProcessCharacterMove(Duel duel, int targetId, SlotEnum afterSlotEnum)
        {
            var executions=new List<IExecution>();
            var afterSlot = duel.Battlefield.GetSlot(afterSlotEnum);
            var targetCharacter = duel.Battlefield.FindCharacter(targetId);
            // A mover that is not found as a character on the battlefield yields no steps.
            if (targetCharacter == null)
            {
                return executions;
            }
            // When the source itself moves, every other character is re-checked against the
            // source's new slot, so cards can both gain and lose the bonus in one call. When any
            // other card moves, only that card is checked, against the source's current slot.
            if (targetId == MainTargetId)
            {
                var nextSlot = duel.Battlefield.GetSlot(afterSlotEnum);
                duel.Battlefield.ForEachCharacter((slot, character) =>
                {
                    if (character.CardId != MainTargetId)
                    {
                        executions.AddRange(UpdateAreaCondition(duel, nextSlot, slot, character.CardId));
                    }
                }
                );
            }
            else
            {
                var sourceSlot = duel.Battlefield.FindSlot(MainTargetId);
                if (sourceSlot != null)
                {
                    executions.AddRange(UpdateAreaCondition(duel, sourceSlot, afterSlot, targetId));
                }
            }
            return executions;
        }
    
        /// <summary>
        /// Re-checks every occupied character slot against the source's current slot, walking
        /// GetCharacterSlots; like ProcessAddCondition it returns an empty list when the source has
        /// no slot.
        /// </summary>
        public List<IExecution> UpdateAreaCondition(Duel duel)
        {
            var executions=new List<IExecution>();
            var sourceSlot = duel.Battlefield.FindSlot(MainTargetId);
            if (sourceSlot != null)
            {
                var characterSlots = duel.Battlefield.GetCharacterSlots();
                foreach (var slot in characterSlots)
                {
                    executions.AddRange(UpdateAreaCondition(duel, sourceSlot, slot, slot.GetCharacter().CardId));
                }
            }
            return executions;
        }
    
        public abstract List<IExecution> UpdateAreaCondition(Duel duel, Slot sourceSlot,Slot targetSlot,int targetCardId);

        public abstract override bool IsInside(Duel duel, Slot sourceSlot, Slot slot, int targetId);
    }

    public abstract class EnhanceAttackBySourcePosition : EnhanceBySourcePosition
    {
        [JsonProperty]
        protected readonly int AttackEnhance;
        protected EnhanceAttackBySourcePosition(int sourceId, int conditionId, int mainTargetId, int attackEnhance)
            : base(sourceId, conditionId, mainTargetId)
        {
            this.AttackEnhance = attackEnhance;
        }

        public override List<IExecution> UpdateAreaCondition(Duel duel, Slot sourceSlot, Slot targetSlot, int targetCardId)
        {
            var executions=new List<IExecution>();
            // The paired checks make the update idempotent: a listed card that is still inside, or
            // an unlisted card that is outside, gets no steps. Example with AttackEnhance 3: a
            // card moving inside gets a trigger Add, +3 attack and a true flag; moving out later
            // gets Remove, -3 and a false flag, so its attack returns to its earlier value.
            if (IsInside(duel, sourceSlot, targetSlot, targetCardId) && !EffectCardList.Contains(targetCardId))
            {
                executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceCardId, ConditionId, targetCardId, ConditionStatus.Add));
                executions.AddRange(DuelCalculator.CreateAttackEnhanceExecutions(duel, targetCardId, AttackEnhance,true));
                executions.Add(new SetAreaConditionEffectCharacter(ConditionId, targetCardId,true));
            }
            else if (!IsInside(duel, sourceSlot, targetSlot, targetCardId) && EffectCardList.Contains(targetCardId))
            {
                executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceCardId, ConditionId, targetCardId, ConditionStatus.Remove));
                executions.AddRange(DuelCalculator.CreateAttackEnhanceExecutions(duel, targetCardId, -AttackEnhance, true));
                executions.Add(new SetAreaConditionEffectCharacter(ConditionId, targetCardId,false));
            }
            return executions;
        }

        public override List<IExecution> ProcessRemoveCondition(Duel duel)
        {
            var executions = new List<IExecution>();
            // Each affected card gets the same three steps as leaving the range, undoing the
            // AttackEnhance bonus and clearing its flag.
            foreach (var cardId in EffectCardList)
            {
                var targetCard = duel.Battlefield.FindCharacter(cardId);
                // Cards that are already dead or no longer on the field are skipped, so no
                // removal step is produced for them.
                if (targetCard == null || targetCard.GetHp() <= 0)
                {
                    continue;
                }
                executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceCardId, ConditionId, cardId, ConditionStatus.Remove));
                executions.AddRange(DuelCalculator.CreateAttackEnhanceExecutions(duel, cardId, -AttackEnhance, true));
                executions.Add(new SetAreaConditionEffectCharacter(ConditionId, cardId,false));
            }
            return executions;
        }

    }

    /// <summary>
    /// 隣接通常攻撃強化（含詠唱者（前衛））  
    /// </summary>

    public class NeighborAttackEnhance : EnhanceAttackBySourcePosition
    {
        public NeighborAttackEnhance(int sourceId, int conditionId, int mainTargetId, int attackEnhance)
            : base(sourceId, conditionId, mainTargetId, attackEnhance)
        {
        }

        public override bool IsInside(Duel duel, Slot sourceSlot, Slot slot, int targetId)
        {
            // Both cards must share a controller, and the target slot must differ from the source
            // slot, so enemy cards and the source card itself are never inside.
            var sourceCard = duel.FindCardDesc(MainTargetId);
            var targetCard = duel.FindCardDesc(targetId);
            if (sourceCard.Controller == targetCard.Controller && sourceSlot != slot)
            {
                return sourceSlot.IsNeighborSlot(slot);
            }
            return false;
        }

        public override object Clone()
        {
            // Unlike the base Clone, the copy gets its own copy of EffectCardList, so later
            // changes to either list do not affect the other.
            var ret=new NeighborAttackEnhance(this.SourceCardId, this.ConditionId, this.MainTargetId, this.AttackEnhance);
            ret.ElapsedTurn = this.ElapsedTurn;
            ret.EffectCardList = new List<int>(this.EffectCardList);
            return ret;
        }
    }

    /// <summary>
    /// 非隣接通常攻撃強化（含詠唱者（前衛））  
    /// </summary>

    public class NotNeighborAttackEnhance : EnhanceAttackBySourcePosition
    {
        public NotNeighborAttackEnhance(int sourceId, int conditionId, int mainTargetId, int attackEnhance)
            : base(sourceId, conditionId, mainTargetId, attackEnhance)
        {
        }

        public override bool IsInside(Duel duel, Slot sourceSlot, Slot slot, int targetId)
        {
            var sourceCard = duel.FindCardDesc(MainTargetId);
            var targetCard = duel.FindCardDesc(targetId);
            if (sourceCard.Controller == targetCard.Controller && sourceSlot != slot)
            {
                // The only difference from NeighborAttackEnhance: friendly cards in any other slot
                // that is not a neighbour are inside.
                return !sourceSlot.IsNeighborSlot(slot);
            }
            return false;
        }

        public override object Clone()
        {
            var ret=new NotNeighborAttackEnhance(this.SourceCardId, this.ConditionId, this.MainTargetId, this.AttackEnhance);
            ret.ElapsedTurn = this.ElapsedTurn;
            // A separate list copy, as in NeighborAttackEnhance, keeps the original and the clone
            // from sharing affected-card state.
            ret.EffectCardList = new List<int>(this.EffectCardList);
            return ret;
        }
    }
}

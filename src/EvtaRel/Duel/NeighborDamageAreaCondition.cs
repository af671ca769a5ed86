/*
 * Damages the main target and every tracked neighbour of the source slot at the start of each of
 * the source owner's turns. UpdateAreaCondition tracks cards of either controller in slots next to
 * the source through SetAreaConditionEffectCharacter executions. ProcessTurnBeginPhase then emits
 * a trigger and damage executions of the fixed amount for MainTargetId and for each card in
 * EffectCardList still on the battlefield. On removal, tracked cards that are still alive get a
 * Remove trigger and are unflagged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

using UnityEngine;

using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel {
    /// <summary>
    /// 決められた対象の隣接スロットにキャラクスカードを足した状態の時、その対象はダメージを受け、
    /// 残存し続ける限り、対象のターン開始フェイズ毎にダメージを受ける
    /// </summary>
	public class NeighborDamageAreaCondition : EnhanceBySourcePosition
	{
		[JsonProperty]
		private readonly int damage;


		public NeighborDamageAreaCondition(int sourceId, int conditionId,
			int mainTargetId, int damage) : base(sourceId, conditionId, mainTargetId)
		{
			this.damage = damage;
		}


		public override List<IExecution> UpdateAreaCondition(Duel duel, Slot sourceSlot, Slot targetSlot, int targetCardId)
		{
			List<IExecution> executions = new List<IExecution>();

			// Executions are emitted only on entry or exit, so a card that has not moved adds
			// nothing.
			if(IsInside(duel, sourceSlot, targetSlot, targetCardId) == true &&
				EffectCardList.Contains(targetCardId) == false) {
				executions.Add(new SetAreaConditionEffectCharacter(ConditionId, targetCardId, true));
			}
			else if(IsInside(duel, sourceSlot, targetSlot, targetCardId) == false &&
				EffectCardList.Contains(targetCardId) == true) {
				executions.Add(new SetAreaConditionEffectCharacter(ConditionId, targetCardId, false));
			}

			return executions;
		}


		public override List<IExecution> ProcessRemoveCondition(Duel duel)
		{
			List<IExecution> executions = new List<IExecution>();

			foreach(int cardId in EffectCardList) {
				var character = duel.Battlefield.FindCharacter(cardId);

				// Cards gone from the field, or at zero HP or below, are skipped and get neither
				// the Remove trigger nor the unflag execution.
				if(character == null || character.GetHp() <= 0){
					continue;
				}
				executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, SourceCardId, ConditionId, cardId, ConditionStatus.Remove));
				executions.Add (new SetAreaConditionEffectCharacter (ConditionId, cardId, false));
			}
			return executions;
		}


		public override List<IExecution> ProcessTurnBeginPhase(Duel duel)
		{
			List<IExecution> executions = new List<IExecution>();

			// 自分のターン開始時点でないなら何もしない
			PlayerNo playerNo = duel.FindCardDesc(SourceCardId).Owner;
			// Compares the owner of the source card with the side whose turn it is, so no damage
			// is dealt on the opponent's turn.
			if (playerNo != duel.TurnSide) {
				return executions;
			}

			var mainTargetSlot = duel.Battlefield.FindSlot(MainTargetId);
			// The main target is damaged whenever it still has a slot; it does not need to be in
			// EffectCardList.
			if (mainTargetSlot != null) {
				executions.Add (ConditionFactory.CreateConditionTriggerExecution (duel, SourceCardId, ConditionId, MainTargetId, ConditionStatus.Add));
				executions.AddRange (DuelCalculator.CreateDamageExecutions (duel, SourceCardId, MainTargetId, damage, true, AttackedType.Debuff, true));
			}

			foreach (var effectId in EffectCardList){
				var slot = duel.Battlefield.FindSlot (effectId);
				if (slot != null) {
					executions.Add (ConditionFactory.CreateConditionTriggerExecution (duel, SourceCardId, ConditionId, effectId, ConditionStatus.Add));
					executions.AddRange (DuelCalculator.CreateDamageExecutions (duel, SourceCardId, effectId, damage, true, AttackedType.Debuff, true));
				}
			}
			return executions;
		}


		/// <summary>
		/// 効果を発揮させるキャラクスカードの位置を決定
		/// </summary>
		/// <returns>The inside.</returns>
		/// <param name="duel">Duel.</param>
		/// <param name="sourceSlot">「父」となるスロット(キャラクカードがリーダーのスロット)</param>
		/// <param name="slot">Slot.</param>
		public override bool IsInside (Duel duel, Slot sourceSlot, Slot slot, int targetId)
		{
			// Unlike the enhance conditions, this check has no controller test, so neighbours of
			// both players qualify.
			if (sourceSlot != slot) {
				return sourceSlot.IsNeighborSlot (slot);
			} else {
				return false;
			}
		}


		public override object Clone()
		{
			var cond = new NeighborDamageAreaCondition(SourceCardId, ConditionId, MainTargetId, damage);
			// ElapsedTurn is carried over along with a fresh copy of EffectCardList, so the clone
			// keeps the turn count.
			cond.ElapsedTurn = ElapsedTurn;
			cond.EffectCardList = EffectCardList.ToList();
			return cond;
		}
	}
}

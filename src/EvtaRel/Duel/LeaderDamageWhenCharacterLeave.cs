/*
 * Area condition whose area covers every slot, since IsInside always returns true, and which
 * reacts to characters leaving. Adding it emits a trigger execution tagged with the condition's
 * name and target -1. Each leave emits an activation trigger for the leaving card, followed by a
 * SetLeaderHp execution. That execution lowers a leader's HP by factor times the leaving card's
 * attack, with the leader picked from the card's Owner.
 */
using System.Collections.Generic;

using UnityEngine;

using Newtonsoft.Json;

using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel {
    /// <summary>
    /// 決められた範囲に残存し続ける間、キャラクスカードが離れた時に対戦相手のリーダーカードにダメージを与える
    /// </summary>
	public class LeaderDamageWhenCharacterLeave : AreaCondition
	{
		[JsonProperty]
		private readonly float factor;


		public LeaderDamageWhenCharacterLeave(
			int sourceCardId, 
			int conditionId, 
			List<SlotEnum> area,
			int? duration,
			float factor_
		)
			: base(sourceCardId, conditionId, area, duration)
		{
			factor = factor_;
		}


		/// <summary>
		/// 効果を発揮する位置を決定
		/// </summary>
		/// <returns>The inside.</returns>
		/// <param name="duel">Duel.</param>
		/// <param name="sourceSlot">「父」となるスロット(キャラクカードがリーダーのスロット)</param>
		/// <param name="slot">Slot.</param>
		/// <param name="targetCardId">キャラクカードがリーダーのID</param>
		public override bool IsInside (Duel duel, Slot sourceSlot, Slot slot, int targetCardId)
		{
			return true;
		}


		public override List<IExecution> ProcessAddCondition(Duel duel)
		{
			List<IExecution> executions = new List<IExecution>();

			// この効果条件のトリガー発動
			executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, "LeaderDamageWhenCharacterLeave", ConditionId, -1, ConditionStatus.Add));

			return executions;
		}


		public override List<IExecution> ProcessCharacterLeave(Duel duel, int targetId)
		{
			List<IExecution> executions = new List<IExecution>();

			// The leaving card must still be findable on the battlefield when this runs, because
			// its attack and Owner are read from it.
			var targetCharacter = duel.Battlefield.FindCharacter(targetId);	// 離れたキャラクカード
			// The cast truncates toward zero. For example, factor 0.5 and attack 5 give 2.5, which
			// becomes 2 damage.
			int damage = (int)(factor * targetCharacter.GetAttack());	// 受けるダメージ値
			PlayerNo playerNo = targetCharacter.Owner;
			Player enemy = duel.GetPlayer(playerNo);					// 対戦相手
			// この効果条件の発動
			executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, "LeaderDamageWhenCharacterLeave", ConditionId, targetId, ConditionStatus.Activate));
			// 対戦相手のリーダーカードにダメージを与える
			executions.Add(new SetLeaderHp(playerNo, enemy.HP - damage, damage, true));

			return executions;
		}


		public override object Clone()
		{
			return new LeaderDamageWhenCharacterLeave(SourceCardId, ConditionId, Area, Duration, factor);
		}
	}
}

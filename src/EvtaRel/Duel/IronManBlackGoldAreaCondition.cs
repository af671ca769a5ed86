/*
 * Tracks same-controller cards in slots next to the source card and lets the source take an attack
 * aimed at one of them. UpdateAreaCondition only records entry and exit in EffectCardList through
 * SetAreaConditionEffectCharacter executions and places no marks. When an attack of the configured
 * AttackedType arrives, ProcessBlock filters the attacked targets with IsAbleToBlock and picks one
 * eligible target at random. It then emits an activation trigger for that target and removes this
 * area condition, so the condition blocks at most once. blockSide limits which player's attacks
 * count.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Newtonsoft.Json;

using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel
{
	public partial class IronManBlackGoldAreaCondition : EnhanceBySourcePosition
	{
		[JsonProperty]
		private readonly AttackedType blockAttackedType;
		[JsonProperty]
		private readonly string blockSide;
	    /// <summary>
	    /// MainTargetId is set to sourceId, so IsInside compares controllers against the source
	    /// card itself.
	    /// </summary>
	    public IronManBlackGoldAreaCondition(int sourceId, int conditionId, AttackedType blockAttackedType, string blockSide) : base(sourceId, conditionId, sourceId) { this.blockAttackedType = blockAttackedType; this.blockSide = blockSide; }


		public override List<IExecution> UpdateAreaCondition(Duel duel, Slot sourceSlot, Slot targetSlot, int targetCardId)
		{
			List<IExecution> executions = new List<IExecution>();

			// Only a change in membership emits an execution; an unchanged card produces an empty
			// list.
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



		/// <summary>
		/// 効果を発揮させるキャラクスカードの位置を決定
		/// </summary>
		/// <returns>The inside.</returns>
		/// <param name="duel">Duel.</param>
		/// <param name="sourceSlot">「父」となるスロット</param>
		/// <param name="slot">Slot.</param>
		public override bool IsInside (Duel duel, Slot sourceSlot, Slot slot, int targetId)
		{
			var parentDesc = duel.FindCardDesc (MainTargetId);
			var targetDesc = duel.FindCardDesc (targetId);
			// Excludes the source's own slot and any card held by the other controller.
			if (sourceSlot != slot && parentDesc.Controller == targetDesc.Controller) {
				return sourceSlot.IsNeighborSlot (slot);
			} else {
				return false;
			}
		}


		/// <summary>
		/// 攻撃を受ける副作用の配置を決定
		/// </summary>
		/// <returns>The block.</returns>
		/// <param name="duel">Duel.</param>
		/// <param name="attackerId">攻撃する者のID</param>
		/// <param name="attackedType">攻撃を受ける型</param>
		/// <param name="attackedTargets">被攻撃側の対象スロット</param>
		/// <param name="blockTargets">攻撃を受けることになるスロット(引数のattackedTargetsの要素から選ぶ)</param>
		public List<IExecution> ProcessBlock(Duel duel, int attackerId, AttackedType attackedType, List<TargetInfo> attackedTargets, out List<TargetInfo> blockTargets)
		{
			List<IExecution> executions = new List<IExecution>();

			// blockTargets is always assigned. It stays empty when the attack type differs or when
			// no target qualifies.
			blockTargets = new List<TargetInfo>();

			// 攻撃を受ける型が違ければ何もしない
			if (attackedType != blockAttackedType) {
				return executions;
			}

			// 副作用を受けることができる対象
			List<TargetInfo> targets = new List<TargetInfo>();
			foreach (var item in attackedTargets) {
				// 対象が副作用を受けることができるなら追加
				if (IsAbleToBlock (duel, attackerId, item) == true) {
					targets.Add (item);
				}
			}
			if (targets.Count > 0) {
				var rand = new System.Random ();
				// Next(0, Count) returns an index from 0 to Count-1. With three eligible targets,
				// it picks index 0, 1 or 2.
				TargetInfo blockTarget = targets [rand.Next (0, targets.Count)];
				blockTargets.Add (blockTarget);
				// CharacterId cannot be null here, because IsAbleToBlock rejected null ids before
				// the target was added.
				executions.Add (ConditionFactory.CreateConditionTriggerExecution (duel, SourceCardId, ConditionId, blockTarget.CharacterId.Value, ConditionStatus.Activate));
				// Removing the area condition by its own id right after activation makes the block
				// one-shot.
				executions.AddRange(AreaConditionFactory.CreateRemoveAreaConditionByConditionId(duel, ConditionId));
			}

			return executions;
		}


		/// <summary>
		/// トリガーとなる効果条件消去時の処理
		/// </summary>
		/// <returns>The remove trigger condition.</returns>
		/// <param name="duel">Duel.</param>
		public override List<IExecution> ProcessRemoveTriggerCondition(Duel duel)
		{
			List<IExecution> executions = new List<IExecution>();

			executions.AddRange(AreaConditionFactory.CreateRemoveAreaConditionByConditionId(duel, ConditionId));

			return executions;
		}


		/// <summary>
		/// 副作用が攻撃を受けることが可能か判定
		/// </summary>
		/// <returns><c>true</c>, if able to block was ised, <c>false</c> otherwise.</returns>
		/// <param name="duel">Duel.</param>
		/// <param name="attackerId">攻撃するもののID</param>
		/// <param name="target">攻撃を受ける可能性のある対象</param>
		private bool IsAbleToBlock(Duel duel, int attackerId, TargetInfo target)
		{
			// Only character targets qualify; every other target type is rejected at once.
			if (target.TargetType != TargetInfo.Type.Character) {
				return false; // キャラクの代わりになって攻撃を受ける副作用なので、対象がキャラク以外は何もしない
			}
			if (target.CharacterId == null) {
				return false;
			}
			int characterId = (int) target.CharacterId;
			// 対象がEffectCardList内なら代わりに副作用を受ける
			// 対象のリストに含まれていなければ何もしない
			if (EffectCardList.Contains(characterId) == false) {
				return false;
			}

			// blockSide "Both" accepts any attacker. "My" accepts attackers of the source's
			// controller, and any other string accepts attackers of the opposite player. For
			// example, if blockSide is some other string and the attacker is controlled by the
			// opponent, thisSidePlayerNo becomes that opponent, matches, and the block is allowed.
			bool isAbleToBlock = false;
			// 条件の適合判断
			if (blockSide == "Both") {
				// 条件なしで発動
				isAbleToBlock = true;
			} else {
				PlayerNo thisPlayerNo = duel.GetController (SourceCardId);
				PlayerNo attackerPlayerNo = duel.GetController (attackerId);

				var thisSidePlayerNo = thisPlayerNo;
				// 自分側の指定でなければ相手側となるように設定
				if (blockSide != "My") {
					thisSidePlayerNo = thisPlayerNo.GetOppositePlayerNo ();
				}

				// 効果を発揮する側のプレイヤー番号と攻撃する人のプレイヤー番号が同じなら発動
				if (thisSidePlayerNo == attackerPlayerNo) {
					isAbleToBlock = true;
				}
				// それ以外なら何もしない
			}

			return isAbleToBlock;
		}


		public override object Clone()
		{
			// The two block settings go through the constructor, and ToList gives the clone its
			// own copy of EffectCardList.
			var cond = new IronManBlackGoldAreaCondition(SourceCardId, ConditionId, blockAttackedType, blockSide);
			cond.EffectCardList = EffectCardList.ToList();
			return cond;
		}
	}
}

/*
 * Supplies the attack-mark variant of the neighbouring-slot enhance condition. The shared base
 * decides when a card enters or leaves the area, and this class only fixes
 * AttackEnhanceMarkCondition as the mark type to create on that card or remove from it.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Newtonsoft.Json;

using EvtaRel.Duel.Execution;

namespace  EvtaRel.Duel
{
	/// <summary>
	/// 決められた対象の隣接スロットにキャラクスカードを足した状態の時、その対象が攻撃する際、張り付けた側のキャラクカードの攻撃値を増減させる
	/// </summary>
	public class AttackEnhanceMarkAreaCondition : EnhanceMarkAreaCondition
	{
		public AttackEnhanceMarkAreaCondition (
			int sourceCardId, 
			int conditionId, 
			int mainTargetId, 
			bool isIncrease
		) : base (sourceCardId, conditionId, mainTargetId, isIncrease)
		{
		}

		public override List<IExecution> CreateTargetConditionExecutions(Duel duel, int targetId)
		{
			return CreateTargetConditionExecutions<AttackEnhanceMarkCondition>(duel, targetId);
		}


		public override List<IExecution> RemoveTargetConditionExecutions(Duel duel, int targetId)
		{
			return RemoveTargetConditionExecutions<AttackEnhanceMarkCondition>(duel, targetId);
		}


		public override object Clone()
		{
			var cond = new AttackEnhanceMarkAreaCondition(SourceCardId, ConditionId, MainTargetId, IsIncrease);
			// TargetIdList and EffectCardList are carried into the clone so it keeps the queued
			// targets and the cards already marked. ToList gives the clone its own EffectCardList.
			cond.TargetIdList = CopyCollection.Copy(TargetIdList);
			cond.EffectCardList = EffectCardList.ToList();
			return cond;
		}
	}
}

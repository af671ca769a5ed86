/*
 * Supplies the HP-mark variant of the neighbouring-slot enhance condition. The base class handles
 * area entry and exit, and this class only fixes HpEnhanceMarkCondition as the mark type to create
 * and remove.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Newtonsoft.Json;

using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel
{
	/// <summary>
	/// 決められた対象の隣接スロットにキャラクスカードを足した状態の時、張り付けた側のキャラクカードのHP値を増減させる
	/// </summary>
	public class HpEnhanceMarkAreaCondition : EnhanceMarkAreaCondition
	{
		public HpEnhanceMarkAreaCondition (
			int sourceCardId, 
			int conditionId, 
			int mainTargetId,
			bool isIncrease
		) : base (sourceCardId, conditionId, mainTargetId, isIncrease)
		{
		}


		public override List<IExecution> CreateTargetConditionExecutions(Duel duel, int targetId)
		{
			return CreateTargetConditionExecutions<HpEnhanceMarkCondition>(duel, targetId);
		}


		public override List<IExecution> RemoveTargetConditionExecutions(Duel duel, int targetId)
		{
			return RemoveTargetConditionExecutions<HpEnhanceMarkCondition>(duel, targetId);
		}


		public override object Clone()
		{
			var cond = new HpEnhanceMarkAreaCondition(SourceCardId, ConditionId, MainTargetId, IsIncrease);
			// Both lists are carried into the clone so it keeps the queued targets and the
			// already-marked cards. ToList gives the clone a separate EffectCardList.
			cond.TargetIdList = CopyCollection.Copy(TargetIdList);
			cond.EffectCardList = EffectCardList.ToList();
			return cond;
		}
	}
}

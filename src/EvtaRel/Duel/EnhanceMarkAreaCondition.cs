/*
 * Base for conditions that put a mark, of a type each subclass chooses, on same-controller cards
 * in slots next to the source slot. UpdateAreaCondition compares IsInside against EffectCardList.
 * A card that has just come inside gets a mark from CreateTargetConditionExecutions<T> and is
 * flagged with SetAreaConditionEffectCharacter(true). A card that has just left has its marks
 * removed and is flagged false. Removing the condition strips the marks from every card in
 * EffectCardList, and removing the trigger removes the area condition by its id. Every step is
 * returned as a list of executions rather than applied directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Newtonsoft.Json;

using EvtaRel.Duel.Execution;

namespace  EvtaRel.Duel
{
	public abstract partial class EnhanceMarkAreaCondition : EnhanceBySourcePosition
	{
		/// <summary>
		/// Ids waiting to receive a mark. CreateTargetInfo only reads the head and leaves the
		/// actual dequeue to an execution.
		/// </summary>
		public Queue<int> TargetIdList { get; set; } = new Queue<int>();
		/// <summary>
		/// Passed unchanged to every mark this condition creates. The constructor always overwrites
		/// the default.
		/// </summary>
		public readonly bool IsIncrease = true;
		protected EnhanceMarkAreaCondition(int sourceId, int conditionId, int mainTargetId, bool isIncrease) : base(sourceId, conditionId, mainTargetId) { IsIncrease = isIncrease; }


		public abstract List<IExecution> CreateTargetConditionExecutions(Duel duel, int targetId);
		public abstract List<IExecution> RemoveTargetConditionExecutions(Duel duel, int targetId);


		public List<IExecution> CreateTargetInfo(Duel duel, out List<TargetInfo> targetInfo)
		{
			List<IExecution> executions = new List<IExecution>();
			targetInfo = new List<TargetInfo>();

			// 張り付ける相手がいるなら情報作成
			if (TargetIdList.Count > 0) {
				// Peek, not Dequeue: the queue only changes when the returned
				// DequeueEnhanceMarkConditionValue execution runs.
				int characterId = TargetIdList.Peek ();
				var field = duel.Battlefield;
				
				// 相手がいるなら追加
				var slot = field.FindSlot (characterId);
				// A head id with no slot on the battlefield yields no target info, but the dequeue
				// is still queued, so that id is dropped all the same.
				if (slot != null) {
					var info = TargetInfo.ConvertSlotToTargetInfo (slot);
					targetInfo.Add (info);
				}

				// 張り付ける相手を管理しているキューから先頭を削除
				executions.Add(new DequeueEnhanceMarkConditionValue(ConditionId, SourceCardId));
			}

			return executions;
		}


		public override List<IExecution> UpdateAreaCondition(Duel duel, Slot sourceSlot, Slot targetSlot, int targetCardId)
		{
			List<IExecution> executions = new List<IExecution>();

			// Only a change in membership produces executions. A card already inside and listed,
			// or outside and unlisted, yields an empty list, so repeated updates never stack
			// marks.
			if(IsInside(duel, sourceSlot, targetSlot, targetCardId) == true &&
				EffectCardList.Contains(targetCardId) == false) {

				executions.AddRange(CreateTargetConditionExecutions(duel, targetCardId));				

				executions.Add(new SetAreaConditionEffectCharacter(ConditionId, targetCardId, true));
			}
			else if(IsInside(duel, sourceSlot, targetSlot, targetCardId) == false &&
				EffectCardList.Contains(targetCardId) == true) {

				executions.AddRange(RemoveTargetConditionExecutions(duel, targetCardId));

				executions.Add(new SetAreaConditionEffectCharacter(ConditionId, targetCardId, false));
			}

			return executions;
		}

		
		/// <summary>
		/// 効果を発揮させるキャラクスカードの位置を決定
		/// </summary>
		/// <returns>The inside.</returns>
		/// <param name="duel">Duel.</param>
		/// <param name="sourceSlot">「父」となるスロット(親カードがリーダーのスロット)</param>
		/// <param name="slot">Slot.</param>
		public override bool IsInside (Duel duel, Slot sourceSlot, Slot slot, int targetId)
		{
			var parentDesc = duel.FindCardDesc (MainTargetId);
			var targetDesc = duel.FindCardDesc (targetId);
			// Requires a different slot and the same controller as MainTargetId. The source slot
			// itself and cards of the other controller are therefore never inside.
			if(sourceSlot != slot && parentDesc.Controller == targetDesc.Controller) {
				return sourceSlot.IsNeighborSlot (slot);
			} else {
				return false;
			}
		}


		public override List<IExecution> ProcessRemoveCondition(Duel duel)
		{
			List<IExecution> executions = new List<IExecution>();

			// Only the marks are removed here; this method leaves EffectCardList as it is.
			foreach(var targetId in EffectCardList){
				// 相手のキャラクカードに付ける側から見たこのクラスの条件を消去
				executions.AddRange(RemoveTargetConditionExecutions(duel, targetId));
			}
			return executions;
		}


		public override List<IExecution> ProcessRemoveTriggerCondition (Duel duel)
		{
			List<IExecution> executions = new List<IExecution> ();

			executions.AddRange(AreaConditionFactory.CreateRemoveAreaConditionByConditionId(duel, ConditionId));

			return executions;
		}


		protected List<IExecution> CreateTargetConditionExecutions<T>(Duel duel, int targetId) where T : EnhanceMarkCondition
		{
			List<IExecution> executions = new List<IExecution>();

			// Each mark gets a new condition id, and that id is registered by an execution placed
			// before the set-condition execution that uses it.
			int conditionId = duel.GetNextConditionId();
			executions.Add(new RegisterConditionId(conditionId));
			// 張り付ける相手のキャラクスカードに付ける補強マークを作成
			object[] condArgs = new object[] {
				SourceCardId,
				conditionId,
				ConditionId,
				IsIncrease
			};
			// T needs a public constructor taking (int, int, int, bool) in this order: source
			// card, new id, this area condition's id, IsIncrease. Without one, CreateInstance
			// throws.
			var condition = System.Activator.CreateInstance(typeof(T), condArgs) as T;
			// 相手のキャラクスカードに付ける
			executions.AddRange(ConditionFactory.CreateSetConditionExecution(duel, targetId, condition));

			return executions;
		}


		protected List<IExecution> RemoveTargetConditionExecutions<T>(Duel duel, int targetId) where T : EnhanceMarkCondition
		{
			List<IExecution> executions = new List<IExecution>();

			var target = duel.Battlefield.FindCharacter(targetId);
			// A target that is no longer on the battlefield has no marks to strip, so an empty
			// list is returned.
			if (target == null) {
				return executions;
			}

			target.ForeachCondition(
				(condition) => {
					var mark = condition as T;
					// Matching SourceCardId as well as the type removes only the marks this source
					// placed and leaves same-type marks from other cards.
					if(mark != null && mark.SourceCardId == SourceCardId) {
						executions.AddRange(ConditionFactory.CreateRemoveConditionExecution(duel, targetId, condition));
					}
				}
			);

			return executions;
		}
		
	}
}

/*
 * Links this condition to conditions on battlefield slots. ConditionList maps each slot to the
 * condition id this one placed there. Removal cascades over every mapped slot. Clone passes on the
 * same ConditionList object rather than a copy.
 */
namespace EvtaRel.Duel
{
	using EvtaRel.Duel.Execution;
	using Melvezo;
	using Newtonsoft.Json;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	
	
	public class AuraToSlotCondition : Condition
	{
		
		[JsonProperty]
		public readonly EnumDictionary<SlotEnum, int> ConditionList;
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public AuraToSlotCondition(int sourceCardId, int conditionId, EnumDictionary<SlotEnum, int> conditionList) : 
				base(sourceCardId, conditionId, null)
		{
			this.ConditionList = conditionList;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override List<IExecution> ProcessRemoveCondition(Duel duel, int id)
		{
			List<IExecution> executions = new List<IExecution>();
			
			foreach(var key in this.ConditionList.Keys)
			{				
				Slot slot = duel.Battlefield.GetSlot(key);
				
				slot.ForeachSlotCondition(delegate(SlotCondition condition)
				{	
					// Only slot conditions whose id equals the mapped value run their own removal.
					// For example, a slot mapped to 12 skips any condition with id 7.
					if(condition.ConditionId == this.ConditionList[key])
					{					
						executions.AddRange(condition.ProcessRemoveCondition(duel, key));
					}
				});
				
				// Queued once per key, after that slot's removal executions, even when no matching
				// slot condition was found.
				executions.Add(new RemoveSlotCondition(key, this.ConditionList[key]));
			}
			
			return executions;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object Clone()
		{
			return new AuraToSlotCondition(this.SourceCardId, this.ConditionId, this.ConditionList);
		}
	}
}

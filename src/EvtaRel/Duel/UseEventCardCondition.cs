/*
 * A condition with no duration that holds a list of players and a list of ids already processed,
 * both serialized through JsonProperty. Clone reuses the PlayerList object but copies
 * ProcessedIdList with ToList, so the copy's processed ids grow separately.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
	using EvtaRel.Duel.Execution;
	
	
	public class UseEventCardCondition : Condition
	{
		
		[Newtonsoft.Json.JsonProperty]
		public readonly System.Collections.Generic.List<EvtaRel.PlayerNo> PlayerList;
		
		[Newtonsoft.Json.JsonProperty]
		public System.Collections.Generic.List<int> ProcessedIdList { get; set; }
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public UseEventCardCondition(int sourceCardId, int conditionId, System.Collections.Generic.List<EvtaRel.PlayerNo> playerList) : 
				base(sourceCardId, conditionId, null)
		{
			this.PlayerList = playerList;
            // Every new instance, including one made by Clone, starts with an empty list; clones
            // fill it afterwards.
            this.ProcessedIdList = new List<int>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object Clone()
		{
			UseEventCardCondition c = new UseEventCardCondition(this.SourceCardId, this.ConditionId, this.PlayerList);
			// ToList creates a new list, so ids added to the clone never show in the original.
			c.ProcessedIdList = this.ProcessedIdList.ToList();
			return c;
		}
	}
}

namespace EvtaRel.Duel
{
	using Melvezo;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	
	
	/// <summary>
	/// TauntAtionCardId is -1 when no card is set.
	/// </summary>
	public class ActionCardTauntCondition : UseEventCardCondition
	{
		
		public int TauntAtionCardId { get; set; }
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ActionCardTauntCondition(int sourceCardId, int conditionId, List<PlayerNo> playerList) : 
				base(sourceCardId, conditionId, playerList)
		{
			this.TauntAtionCardId = -1;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object Clone()
		{
			// The base constructor starts a clone with an empty ProcessedIdList. The ids already
			// processed by the original are copied here.
			ActionCardTauntCondition c = new ActionCardTauntCondition(this.SourceCardId, this.ConditionId, this.PlayerList);
			c.TauntAtionCardId = this.TauntAtionCardId;
			foreach (var id in this.ProcessedIdList)
			{
				c.ProcessedIdList.Add(id);
			}
			return c;
		}
	}
}

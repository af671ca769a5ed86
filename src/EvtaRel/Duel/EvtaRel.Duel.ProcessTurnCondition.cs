/*
 * A condition with no duration that holds a turn number, ProcessTurn; it is serialized through
 * JsonProperty and copied by Clone.
 */
namespace EvtaRel.Duel
{
	using Newtonsoft.Json;
	using System.Runtime.CompilerServices;
	
	
	public class ProcessTurnCondition : Condition
	{
		
		/// <summary>
		/// The value is settable, so a change made before Clone carries into the copy.
		/// </summary>
		[JsonProperty]
		public int ProcessTurn { get; set; }
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ProcessTurnCondition(int sourceCardId, int conditionId, int processTurn) : 
				base(sourceCardId, conditionId, null)
		{
			this.ProcessTurn = processTurn;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object Clone()
		{
			return new ProcessTurnCondition(this.SourceCardId, this.ConditionId, this.ProcessTurn);
		}
	}
}

/*
 * Holds a discard's player, card names and visualized flag for the duel log. Execute is empty, so
 * the duel itself is not changed.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvtaRel.Duel.Execution
{
	public class RecordDiscardDuelLog : ExecutionBase
	{
		[JsonProperty]
		public readonly PlayerNo PlayerNo;
		[JsonProperty]
		public readonly List<string> CardNameList;
		[JsonProperty]
		public readonly bool IsVisualized;

		[JsonConstructor]
		public RecordDiscardDuelLog(PlayerNo playerNo, List<string> cardNameList, bool isVisualized)
		{
			PlayerNo = playerNo;
			CardNameList = cardNameList;
			IsVisualized = isVisualized;
		}

		public override void Execute(Duel duel)
		{
		}
	}
}

/*
 * Adds a count to the defender's card-use records and, while a wave exists, to that wave's records
 * for the same player. Whether valueList is null decides between the key-only and the
 * key-with-values form of Record.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvtaRel.Duel.Execution
{
	public class CombatRecord : ExecutionBase
	{
		[JsonProperty] private readonly PlayerNo defenderNo;
		[JsonProperty] private readonly List<string> recordKey;
		[JsonProperty] private readonly int value;
		[JsonProperty] private readonly List<string> valueList;

		/// <summary>
		/// value_ defaults to 1, so a caller that gives only a defender and a key records a single
		/// occurrence.
		/// </summary>
		[JsonConstructor]
		public CombatRecord(PlayerNo defenderNo_, List<string> recordKey_, int value_ = 1, List<string> valueList_ = null)
		{
			defenderNo = defenderNo_;
			recordKey = recordKey_;
			value = value_;
			valueList = valueList_;
		}

		public override void Execute(Duel duel)
		{
			var player = duel.GetPlayer(defenderNo);
			if (valueList == null)
			{
				player.UseCardRecords.Record(recordKey, value);
			}
			else
			{
				player.UseCardRecords.Record(recordKey, valueList, value);
			}

			// With no wave, only the player's own records change.
			if (duel.Wave == null)
			{
				return;
			}

			if (valueList == null)
			{
				duel.Wave.Records[defenderNo].Record(recordKey, value);
			}
			else
			{
				duel.Wave.Records[defenderNo].Record(recordKey, valueList, value);
			}
		}
	}
}

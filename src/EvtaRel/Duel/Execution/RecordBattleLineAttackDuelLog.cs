/*
 * Holds a battle-line attack's player, card names and damage for the duel log. Execute is empty,
 * so the duel itself is not changed.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvtaRel.Duel.Execution
{
	public class RecordBattleLineAttackDuelLog : ExecutionBase
	{
		[JsonProperty]
		public readonly PlayerNo PlayerNo;
		[JsonProperty]
		public readonly List<string> CardNameList;
		[JsonProperty]
		public readonly int Damage;

		[JsonConstructor]
		public RecordBattleLineAttackDuelLog(PlayerNo playerNo, List<string> cardNameList, int damage)
		{
			PlayerNo = playerNo;
			CardNameList = cardNameList;
			Damage = damage;
		}

		public override void Execute(Duel duel)
		{
		}
	}
}

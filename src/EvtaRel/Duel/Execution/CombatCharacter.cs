/*
 * Serializable record of one combat slot's main attack result. It keeps the inherited empty
 * Execute, so running it does nothing to the duel.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
	public class CombatCharacter : ExecutionBase
	{
		[JsonProperty]
		public readonly CombatPerSlotCharacterResult MainAttackResult;

		[JsonConstructor]
		public CombatCharacter(CombatPerSlotCharacterResult mainAttackResult)
		{
			MainAttackResult = mainAttackResult;
		}
	}
}

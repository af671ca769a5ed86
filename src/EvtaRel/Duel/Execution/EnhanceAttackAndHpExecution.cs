/*
 * Data holder for an attack and HP increase on one card id. It has no Execute override, so running
 * it does nothing to the duel.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
	/// <summary>
	/// カードの攻撃力とHPを強化.
	/// </summary>
	class EnhanceAttackAndHpExecution : ExecutionBase
	{
		[JsonProperty] public readonly int CardId;
		[JsonProperty] public readonly int AttackEnhance;
		[JsonProperty] public readonly int HpEnhance;
	    public EnhanceAttackAndHpExecution(int cardId, int attackEnhance, int hpEnhance) { this.CardId = cardId; this.AttackEnhance = attackEnhance; this.HpEnhance = hpEnhance; }
	}
}

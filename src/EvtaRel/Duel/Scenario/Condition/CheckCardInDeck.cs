/*
 * Scenario condition testing whether the chosen player's deck holds a card named CardName.
 */
namespace EvtaRel.Duel.Scenario.Condition
{
public class CheckCardInDeck : ICondition
{
	/// <summary>
	/// カード名
	/// </summary>
	[Newtonsoft.Json.JsonProperty]
	public string CardName;
	[Newtonsoft.Json.JsonProperty]
	public PlayerNo PlayerNo;
	[Newtonsoft.Json.JsonProperty]
	public bool IsContain;

	public bool Check(Duel duel)
	{
		// PlayerNoから該当プレイヤーを取得
		var player = duel.GetPlayer(PlayerNo);
		// 該当プレイヤーのカードを取得
		var deck = player.GetDeck();
		var cardDesc = deck.FindCard(CardName);
		bool contain = cardDesc != null;
		// IsContain false inverts the test, so it passes only when the lookup returns null.
		return contain == IsContain;
	}
}

}    

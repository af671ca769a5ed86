/*
 * Scenario condition testing whether the chosen player's library holds a card found by CardName.
 */
namespace EvtaRel.Duel.Scenario.Condition
{
public class CheckCardInLibrary : ICondition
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
		var library = player.GetLibrary();
		var cardDesc = library.FindCardByName(CardName);
		// Passes when presence matches IsContain, so false asks for the card's absence.
		return (cardDesc != null) == IsContain;
	}
}

}    

using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
/// <summary>
/// Checks use records under the "AllOutAttack" key with no turn limit. Null or empty CardNames
/// always return true, even with no attack recorded.
/// </summary>
public class IsAlloutAttack : ICondition
{
	/// <summary>
	/// 全員攻撃に組み込まれたカード名達、ないときはnullか空配列
	/// </summary>
	[JsonProperty]
	public List<string> CardNames;

	[JsonProperty]
	public PlayerNo PlayerNo;

	public bool Check(Duel duel)
	{
		var player = duel.GetPlayer(PlayerNo);

		var cardNames = new List<string>();
		foreach(var useInt in player.UseCardRecords.GetList(new List<string>{"AllOutAttack"}))
		{
			// Records that parse as integers are resolved to a card name; other records are
			// kept as they are.
			if(int.TryParse(useInt, out var useCardId))
			{
				cardNames.Add(duel.GetCardName(useCardId));
			}
			else
			{
				cardNames.Add(useInt);
			}
		}
		foreach (var cardName in CardNames ?? new List<string>())
		{
			if (!cardNames.Contains(cardName))
			{
				return false;
			}
		}

		return true;
	}
}

}

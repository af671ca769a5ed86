/*
 * Scenario condition that passes when some AlloutAttack log of the player in the current turn has
 * every name in CardNames among its cards' names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
public class IsAlloutAttackAtCurrentTurn : ICondition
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
		var list = player.GetActionLogList(ActionLogType.AlloutAttack, duel.Turn);
		foreach (var actionLog in list)
		{
			if (actionLog is AlloutAttackActionLog alloutAttackActionLog)
			{
				List<string> cardNames = new List<string>();
				foreach (var cardId in alloutAttackActionLog.CardIdList)
				{
					cardNames.Add(duel.GetCardName(cardId));
				}

				var alloutInAll = true;
				// A null or empty CardNames is met by any such log, but with no log at all the
				// result stays false.
				foreach (var cardName in CardNames ?? new List<string>())
				{
					if (!cardNames.Contains(cardName))
					{
						alloutInAll = false;
						break;
					}
				}

				if (alloutInAll)
				{
					return true;
				}
			}
		}
		return false;
	}
}

}

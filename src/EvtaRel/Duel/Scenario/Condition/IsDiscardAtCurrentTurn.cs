/*
 * Scenario condition that passes when the player discarded a card in the current turn, named
 * CardName unless CardName is null or empty.
 */
using Melvezo;

namespace EvtaRel.Duel.Scenario.Condition
{
public class IsDiscardAtCurrentTurn : ICondition
{
	/// <summary>
	/// カード名
	/// </summary>
	[Newtonsoft.Json.JsonProperty]
	public string CardName;
	[Newtonsoft.Json.JsonProperty]
	public PlayerNo PlayerNo;

	public bool Check(Duel duel)
	{
		// PlayerNoから該当プレイヤーを取得
		var player = duel.GetPlayer(PlayerNo);
		// 該当プレイヤーの手番最後の捨て札記録を取得
		var list = player.GetActionLogList(ActionLogType.Discard, duel.Turn);

		foreach (var actionLog in list)
		{
			var discardActionLog = actionLog as DiscardActionLog;
			if (discardActionLog == null)
			{
				// Logs that are not DiscardActionLog are skipped.
				continue;
			}

			// CardDescを取得
			var cardId = discardActionLog.CardId;
			string name = duel.FindCardDesc(cardId).Name;
			// An empty CardName matches every discard, so any discard this turn passes.
			var nameEquals = CardName.IsNullOrEmpty() || name == CardName;
			var isSameTurn = discardActionLog.Turn == duel.Turn;
			if(nameEquals && isSameTurn)
			{
				return true;
			}
		}

		return false;
	}
}
}

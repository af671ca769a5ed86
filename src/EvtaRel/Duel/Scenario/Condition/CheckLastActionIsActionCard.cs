/*
 * Scenario condition that passes when the player's ActionCard logs for Turn include one whose card
 * is named CardName, optionally limited to one slot.
 */
namespace EvtaRel.Duel.Scenario.Condition
{
public class CheckLastActionIsActionCard : ICondition
{
	[Newtonsoft.Json.JsonProperty]
	public string CardName;

	[Newtonsoft.Json.JsonProperty]
	public PlayerNo PlayerNo;

	[Newtonsoft.Json.JsonProperty]
	public int Turn;

	/// <summary>
	/// Null leaves the slot unchecked; when set, it must equal the log's slot.
	/// </summary>
	[Newtonsoft.Json.JsonProperty]
	[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	public SlotEnum? SlotEnum;

	public bool Check(Duel duel)
	{
		// PlayerNoから該当プレイヤーを取得
		var player = duel.GetPlayer(PlayerNo);
		// 該当プレイヤーのターンのActionCardの行動記録を取得
		var list = player.GetActionLogList(ActionLogType.ActionCard, Turn);
		foreach (var actionLog in list)
		{
			// Logs of other types are skipped.
			if(actionLog is ActionCardActionLog actionLog2)
			{
				// actionCardのIDからActionCardを検索する
				var cardId = actionLog2.CardId;
				string name = duel.FindCardDesc(cardId).Name;
				var isActionCard = name == CardName;
				
				var isSameTeban=true;
				if(SlotEnum != null)
				{
					isSameTeban = actionLog2.SlotEnum == SlotEnum;
				}

				// The log's own turn is compared with Turn as well as being passed to the lookup.
				var isSameTurn = actionLog2.Turn == Turn;

				if(isActionCard && isSameTeban && isSameTurn)
				{
					return true;
				}
			}
		}

		return false;
	}
}

}    

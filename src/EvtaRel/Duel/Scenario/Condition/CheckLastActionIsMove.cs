/*
 * Scenario condition that passes when one of the player's Move logs for Turn moved a card named
 * CharacterName in the given slot.
 */
namespace EvtaRel.Duel.Scenario.Condition
{
public class CheckLastActionIsMove : ICondition
{
	[Newtonsoft.Json.JsonProperty]
	public string CharacterName;

	[Newtonsoft.Json.JsonProperty]
	public PlayerNo PlayerNo;

	[Newtonsoft.Json.JsonProperty]
	public int Turn;

	/// <summary>
	/// Not nullable, so every matching log must also match this slot.
	/// </summary>
	[Newtonsoft.Json.JsonProperty]
	[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	public SlotEnum SlotEnum;

	public bool Check(Duel duel)
	{
		// PlayerNoから該当プレイヤーを取得
		var player = duel.GetPlayer(PlayerNo);
		// 該当プレイヤーのターンのMoveの行動記録を取得
		var list = player.GetActionLogList(ActionLogType.Move, Turn);
		foreach (var actionLog in list)
		{
			var moveActionLog = actionLog as MoveActionLog;
			if(moveActionLog != null)
			{
				// カードのIDからキャラクター名を取得する
				var cardId = moveActionLog.CardId;
				string name = duel.FindCardDesc(cardId).Name;
				var isActionCard = name == CharacterName;
				var isSameTeban = moveActionLog.SlotEnum == SlotEnum;
				var isSameTurn = moveActionLog.Turn == Turn;
				if(isActionCard && isSameTeban && isSameTurn)
				{
					return true;
				}
			}
		}

		// No log, or no log matching name, slot and turn together, gives false.
		return false;
	}
}
}

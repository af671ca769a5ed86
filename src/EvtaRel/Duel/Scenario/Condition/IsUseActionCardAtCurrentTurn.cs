/*
 * Scenario condition that passes when the player used an action card in the current turn; CardName
 * and SlotEnum filter only when set.
 */
using Melvezo;

namespace EvtaRel.Duel.Scenario.Condition
{
public class IsUseActionCardAtCurrentTurn : ICondition
{
	[Newtonsoft.Json.JsonProperty]
	public string CardName;
	[Newtonsoft.Json.JsonProperty]
	public PlayerNo PlayerNo;
	/// <summary>
	/// Null accepts a log from any slot.
	/// </summary>
	[Newtonsoft.Json.JsonProperty]
	[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	public SlotEnum? SlotEnum;

	public bool Check(Duel duel)
	{
		// PlayerNoから該当プレイヤーを取得
		var player = duel.GetPlayer(PlayerNo);
		// 該当プレイヤーの手番最後の配置を取得
		var list = player.GetActionLogList(ActionLogType.ActionCard, duel.Turn);
		foreach (var actionLog in list)
		{
			if(actionLog is ActionCardActionLog actionLog2)
			{
				// actionCardのIDからActionCardを検索する
				var cardId = actionLog2.CardId;
				string name = duel.FindCardDesc(cardId).Name;
				
				// A null or empty CardName accepts every action card, so with both filters unset
				// any action-card log this turn passes.
				var isNullOrEmptyOrSameName = CardName.IsNullOrEmpty() || name == CardName;
				var isSameTebanOrNull = !SlotEnum.HasValue || actionLog2.SlotEnum == SlotEnum;
				var isSameTurn = actionLog2.Turn == duel.Turn;
				if(isNullOrEmptyOrSameName && isSameTebanOrNull && isSameTurn)
				{
					return true;
				}
			}
		}

		return false;
	}
}

}    

/*
 * Scenario condition that passes when the player recruited a card in the current turn, filtered by
 * name and by slot when those are set.
 */
using Melvezo;

namespace EvtaRel.Duel.Scenario.Condition
{
public class IsRecruitCharacterAtCurrentTurn : ICondition
{
	/// <summary>
	/// カード名
	/// </summary>
	[Newtonsoft.Json.JsonProperty]
	public string CardName;
	[Newtonsoft.Json.JsonProperty]
	public PlayerNo PlayerNo;
	[Newtonsoft.Json.JsonProperty]
	[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	public SlotEnum? SlotEnum;

	public bool Check(Duel duel)
	{
		// PlayerNoから該当プレイヤーを取得
		var player = duel.GetPlayer(PlayerNo);
		
		// 該当プレイヤーの手番最後の配置を取得
		var list = player.GetActionLogList(ActionLogType.Recruit, duel.Turn);

		foreach (var actionLog in list)
		{
			var recruitActionLog = actionLog as RecruitActionLog;

			// RecruitActionLog以外の場合は何もしない
			if (recruitActionLog == null)
			{
				continue;
			}
			var cardId = recruitActionLog.CardId;
			string name = duel.FindCardDesc(cardId).Name;

			// A null or empty CardName accepts any recruited card's name.
			var isNullOrEmptyOrSameName = CardName.IsNullOrEmpty() || name == CardName;
			// SlotEnumが未設定、もしくはSlotEnumが指定したものと一致したとき
			var isSameTeban = !SlotEnum.HasValue || recruitActionLog.SlotEnum == SlotEnum;
			// The log's own turn must also equal the current turn.
			var isSameTurn = recruitActionLog.Turn == duel.Turn;
			if(isNullOrEmptyOrSameName && isSameTeban && isSameTurn)
			{
				return true;
			}
		}

		// With no Recruit log in the current turn the condition fails.
		return false;
	}
}

}    

/*
 * Passes when the player's KnockOut logs for the current turn number exactly Count; no logs match
 * Count 0.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
public class IsKnockOutAtCurrentTurn : ICondition
{
	[JsonProperty]
	public PlayerNo PlayerNo;
	[JsonProperty]
	public int Count;

	public bool Check(Duel duel)
	{
		var player = duel.GetPlayer(PlayerNo);
		var list = player.GetActionLogList(ActionLogType.KnockOut, duel.Turn);
		return list.Count == Count;
	}
}

}

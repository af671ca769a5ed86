/*
 * Passes when the player's current-turn KnockOut logs exceed Count strictly: Count 1 needs at
 * least two.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
public class IsKnockOutAtCurrentTurnGreaterThan : ICondition
{
	[JsonProperty]
	public PlayerNo PlayerNo;
	[JsonProperty]
	public int Count;

	public bool Check(Duel duel)
	{
		var player = duel.GetPlayer(PlayerNo);
		var list = player.GetActionLogList(ActionLogType.KnockOut, duel.Turn);
		return list.Count > Count;
	}
}

}

/*
 * Debug execution with no data of its own. Running it sets the ignore-damage and
 * ignore-resource-consumption flags to true for both Player1 and Player2.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{

	class ChangeIngameStatusForDebug : ExecutionBase
	{
		[JsonConstructor]
		public ChangeIngameStatusForDebug()
		{
		}

		public override void Execute(Duel duel)
		{
			var myPlayer = duel.GetPlayer(PlayerNo.Player1);
			myPlayer.SetIgnoreDamage(true);
			myPlayer.SetIgnoreConsumeResource(true);
			var enemyPlayer = duel.GetPlayer(PlayerNo.Player2);
			enemyPlayer.SetIgnoreDamage(true);
			enemyPlayer.SetIgnoreConsumeResource(true);
		}
	}
}

/*
 * When run, sets the given player's HP property to 0.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
	class SetPlayerHpZero : ExecutionBase
	{
		[JsonProperty]
		private readonly PlayerNo playerNo;

		[JsonConstructor]
		public SetPlayerHpZero(PlayerNo playerNo)
		{
			this.playerNo = playerNo;
		}

		public override void Execute(Duel duel)
		{
			duel.GetPlayer(playerNo).HP = 0;
		}
	}
}

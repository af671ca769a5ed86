/*
 * Data holder naming the player of a final blow. Execute is inherited and does nothing.
 */
using Newtonsoft.Json;
namespace EvtaRel.Duel.Execution
{
	public class FinalBlow : ExecutionBase
	{
		[JsonProperty]
		public readonly PlayerNo PlayerNo;
		public FinalBlow(PlayerNo playerNo_)
		{
			PlayerNo = playerNo_;
		}
	}
}

/*
 * Holds battle rule switches that Newtonsoft.Json reads and writes through the JsonProperty-marked
 * properties, with EnableTrigger starting true and the others false.
 */
using Newtonsoft.Json;

namespace EvtaRel.Data
{
	public class BattleConfigData
	{
		[JsonProperty]
		public bool EnableUseFragmentTable { get; set; }

		[JsonProperty]
		public bool EnableTrigger { get; set; }

		[JsonProperty]
		public bool AdvantagePostPlayer { get; set; }

		[JsonProperty]
		public bool ExhaustNotReduceStat { get; set; }

		[JsonProperty]
		public bool ExhaustCanCounterAttack { get; set; }

		public BattleConfigData()
		{
			// This is set in the constructor so that JSON lacking EnableTrigger still leaves
			// triggers on, since Json.NET assigns only the properties present in the input.
			this.EnableTrigger = true;
		}
	}
}

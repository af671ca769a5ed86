/*
 * Power-up granting one extra resource, eligible only when the most recent event cut was a duel
 * cut flagged as having a reward.
 */
using Melvezo;
using IxmeZa;


namespace ZenviRen.Roguelike
{
	public class PowerUp_B : PowerUpBase
	{
		public PowerUp_B(ZenviRen.Data.PowerUpData data) : base(data) { }

		public override bool CheckCondition(DuelModule duelModule)
		{
			var roguelikeModule = GameSystem.FindModule<RoguelikeModule>();
			var lastDuelEventCut = roguelikeModule.FindLastEventCut() as DuelEventCut;

			// A last cut that is not a duel cut becomes null and yields false.
			return (lastDuelEventCut != null) ? lastDuelEventCut.HasReward : false;
		}

		public override IPower[] CreatePowers()
		{
			return new IPower[] { new AdditionalResource() };
		}
	}
}

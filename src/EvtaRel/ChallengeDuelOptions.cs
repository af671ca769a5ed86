/*
 * Holds challenge duel settings, a leader HP ratio for the player and bonuses for the opponent,
 * which any code can read but only this assembly can set.
 */
namespace EvtaRel
{
	public class ChallengeDuelOptions
	{
		public float MyLeaderHpRatio
		{
			get; internal set;
		}

		public int OpponentResourceBonus
		{
			get; internal set;
		}

		public int OpponentATKHPBonus
		{
			get; internal set;
		}

		public int OpponentCardUpgradeCount
		{
			get; internal set;
		}

		public int OpponentCardUpgradeAmount
		{
			get; internal set;
		}
	}
}

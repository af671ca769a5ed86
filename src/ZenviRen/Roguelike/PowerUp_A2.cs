/*
 * Power-up that replaces the card rarity dice with a distribution weighted toward higher rarities,
 * gated by an isApplied flag.
 */
using Melvezo;
using IxmeZa;


namespace ZenviRen.Roguelike
{
	public class PowerUp_A2 : PowerUpBase
	{
		private bool isApplied = false;



		public PowerUp_A2(ZenviRen.Data.PowerUpData data) : base(data) { }


		public override bool CheckCondition(DuelModule duelModule)
		{
			return !isApplied;
		}

		public override IPower[] CreatePowers()
		{
			return new IPower[] { new HigherCardRarity() };
		}
	}
}

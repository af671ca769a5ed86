/*
 * A power-up whose single AddHp power, sized by the first configured value, is eligible only once
 * a duel has ended.
 */
using Melvezo;
using IxmeZa;



namespace ZenviRen.Roguelike
{
	public class PowerUp_0 : PowerUpBase
	{
		public PowerUp_0(ZenviRen.Data.PowerUpData data) : base(data) { }
		protected int DeltaHp => values[0];



		public override bool CheckCondition(DuelModule duelModule)
		{
			return duelModule != null && duelModule.Duel.IsDuelEnd;
		}

		public override IPower[] CreatePowers()
		{
			return new IPower[] { new AddHp(DeltaHp) };
		}
	}
}

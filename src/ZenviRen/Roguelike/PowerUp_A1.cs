/*
 * Like the end-of-duel HP power-up, but eligible only while a duel module exists and its duel is
 * still in progress.
 */
using Melvezo;
using IxmeZa;


namespace ZenviRen.Roguelike
{
	public class PowerUp_A1 : PowerUpBase
	{
		public PowerUp_A1(ZenviRen.Data.PowerUpData data) : base(data) { }
		private int DeltaHp => values[0];



		public override bool CheckCondition(DuelModule duelModule)
		{
			return duelModule != null && !duelModule.Duel.IsDuelEnd;
		}

		public override IPower[] CreatePowers()
		{
			return new IPower[] { new AddHp(DeltaHp) };
		}
	}
}

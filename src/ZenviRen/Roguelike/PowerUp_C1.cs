/*
 * One-time power-up that restores the leader's HP to its maximum.
 */
using Melvezo;
using IxmeZa;


namespace ZenviRen.Roguelike
{
	/// <summary>
	/// 리더의 체력을 최대로 만들어주는 권능
	/// </summary>
	public class PowerUp_C1 : PowerUpBase
	{
		private bool isApplied = false;



		public PowerUp_C1(ZenviRen.Data.PowerUpData data) : base(data) { }


		public override bool CheckCondition(DuelModule duelModule)
		{
			return !isApplied;
		}

		public override IPower[] CreatePowers()
		{
			// Set before returning, so CheckCondition fails on every later check for this
			// instance.
			isApplied = true;

			return new IPower[] { new MaximumRecovery() };
		}
	}
}

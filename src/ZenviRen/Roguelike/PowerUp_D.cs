using Melvezo;
using IxmeZa;
using System.Collections.Generic;

namespace ZenviRen.Roguelike
{
	/// <summary>
	/// 덱 재구축을 열어주는 권능
	/// </summary>
	public class PowerUp_D : PowerUpBase
	{
		private bool isApplied = false;



		public PowerUp_D(ZenviRen.Data.PowerUpData data) : base(data) { }


		public override bool CheckCondition(DuelModule duelModule)
		{
			return !isApplied;
		}

		public override IPower[] CreatePowers()
		{
			// Set when the powers are created, so deck revision is granted only once.
			isApplied = true;
			return new IPower[] { new ReviseDeck() };
		}

		/// <summary>
		/// 다른 HP 증감 파워업을 제거해주는 함수
		/// </summary>
		public override void Chain(ref LinkedList<IPower> powerList)
		{
			// Removes every HpModification in the list, so HP changes from other power-ups do not
			// apply alongside deck revision.
			var node = powerList.First;
			while (node != null)
			{
				// Next is read before removal because removing a node detaches it, which would end
				// the walk early.
				var next = node.Next;

				// HP 증감 파워업이라면
				if (node.Value is HpModification)
				{
					// 제거하기
					powerList.Remove(node);
				}
				
				node = next;
			}
		}
	}
}

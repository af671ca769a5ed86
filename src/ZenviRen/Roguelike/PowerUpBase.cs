using EvtaRel;
using Melvezo;
using IxmeZa;
using System.Collections.Generic;

namespace ZenviRen.Roguelike
{
	/// <summary>
	/// 파워업의 데이터 기반
	/// </summary>
	public abstract partial class PowerUpBase
	{
		public string PowerUpID { get; private set; }
		public string AliasName { get; private set; }
		public string Description { get; private set; }

		/// <summary>
		/// Per-power-up parameters from data. Subclasses index into it, for example values[0] as an
		/// HP delta.
		/// </summary>
		protected readonly int[] values;



		/// <summary>
		/// CheckCondition decides whether the power-up may apply now. CreatePowers returns the
		/// powers it grants, and some subclasses mark themselves used there.
		/// </summary>
		public abstract bool CheckCondition(DuelModule duelModule);
		public abstract IPower[] CreatePowers();

		/// <summary>
		/// (옵션) 파워업의 파워 리스트를 수정해서 파워업을 서로 연결해줄 수 있도록 만들어주는 함수
		/// </summary>
		public virtual void Chain(ref LinkedList<IPower> powerList) { }
	}
}

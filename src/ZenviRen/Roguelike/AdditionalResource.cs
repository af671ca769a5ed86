using EvtaRel.Duel.Action;
using Melvezo;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.Roguelike
{
	/// <summary>
	/// 다음 턴때 리더 RP를 1 추가해주는 IPower 구현
	/// PowerUp_B를 위한 클래스
	/// </summary>
	public class AdditionalResource : IPower
	{
		public void Process(RoguelikeModule roguelikeModule)
		{
			var duelModule = GameSystem.FindModule<DuelModule>();
			if (duelModule == null)
			{
				return;
			}

			// The new value is capped at MaxResourceCount, so with 5 of a maximum 5, rp stays 5.
			// Without a duel module nothing happens.
			var rp = Mathf.Min(duelModule.Duel.UserPlayer.ResourceCount + 1, duelModule.Duel.UserPlayer.MaxResourceCount);

			duelModule.AddDuelAction(new DuelActionSetResourceDebug(duelModule.Duel.MyPlayerNo, rp));
		}
	}
}

using EvtaRel;
using Melvezo;
using IxmeZa;

namespace ZenviRen.Roguelike
{
	/// <summary>
	/// 리더의 HP를 리더의 최대 HP와 같도록 만드는 HpModification 구현
	/// (단순히 HpModification 종류가 필요해서(?) 이런 구조로 만든 것)
	/// </summary>
	public class MaximumRecovery : HpModification
	{
		public override void Process(RoguelikeModule roguelikeModule)
		{
			var userStatus = roguelikeModule.UserStatus;

			// HP is set to MaxHp whatever its current value. Unlike AddHp, nothing is sent to a
			// running duel.
			userStatus.SetHp(userStatus.MaxHp);
		}
	}
}

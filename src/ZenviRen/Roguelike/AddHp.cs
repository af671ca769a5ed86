/*
 * Applies a signed HP change to the roguelike user status and mirrors the resulting HP into an
 * active duel, if one exists.
 */
using EvtaRel.Duel.Action;
using Melvezo;
using IxmeZa;

namespace ZenviRen.Roguelike
{
	public class AddHp : HpModification
	{
		private int deltaHp;



		/// <summary>
		/// (생성용) 변경할 HP값(음수도 가능)을 입력하면 변경하는 HpModification 구현
		/// </summary>
		public AddHp(int deltaHp_)
		{
			deltaHp = deltaHp_;
		}
		


		public override void Process(RoguelikeModule roguelikeModule)
		{
			var userStatus = roguelikeModule.UserStatus;

			userStatus.SetHp(userStatus.Hp + deltaHp);
		
			var duelModule = GameSystem.FindModule<DuelModule>();
			if(duelModule != null)
			{
				// Uses Hp as stored by SetHp rather than the raw sum.
				duelModule.AddDuelAction(new SetLeaderHpScript(duelModule.Duel.MyPlayerNo, userStatus.Hp, 0));
			}
		}
	}
}

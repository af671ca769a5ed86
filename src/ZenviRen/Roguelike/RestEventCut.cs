/*
 * Rest cut that heals by the module's fixed rest recovery amount, routed through ProcessPowers
 * like other powers.
 */
using Melvezo;
using IxmeZa;

namespace ZenviRen.Roguelike
{
	/// <summary>
	/// Hp를 1000만큼 회복시키는 컷
	/// </summary>
	public class RestEventCut : EventCut
	{
		public RestEventCut() : base(RoguelikeEventType.Rest) { }


		public override void Process(RoguelikeModule roguelikeModule)
		{
			roguelikeModule.UserStatus.ProcessPowers(new IPower[] { new AddHp(RoguelikeModule.REST_HP_RECOVERY_AMOUNT) });
		}
	}
}

using Melvezo;
using IxmeZa;



namespace ZenviRen.Roguelike
{
	/// <summary>
	/// 카드 변경을 위한 ReviseDeckPopup을 열도록 하는 IPower 구현
	/// PowerUp_D를 위한 클래스
	/// </summary>
	public class ReviseDeck : IPower
	{
		public void Process(RoguelikeModule roguelikeModule)
		{
			// 로그라이크에서의 ReviseDeck이기 때문
			var openMessage = new ReviseDeckPopup.OpenMessage();
			// False marks this as a roguelike revision rather than a popup opened as a duel
			// reward.
			openMessage.IsDuelReward = false;

			openMessage.Dispatch();
		}	
	}
}

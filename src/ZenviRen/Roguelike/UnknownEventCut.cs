using IxmeZa;

namespace ZenviRen.Roguelike
{
	/// <summary>
	/// 알 수 없음 컷은 EventPage에 들어갈 때는 Unknown으로 처리 되었다가,
	/// 실제 진행 될 때는 실제 EventCut으로 처리되는 구조이기에 이 EventCut으로 처리한다.
	/// </summary>
	public class UnknownEventCut : EventCut
	{
		public EventCut ActualEventCut { get; private set; }



		public UnknownEventCut(EventCut actualEventCut) : base(RoguelikeEventType.Unknown)
		{
			ActualEventCut = actualEventCut;
		}


		public override void Process(RoguelikeModule roguelikeModule)
		{
			// The page shows this cut as Unknown, but it runs the hidden cut, so ActualEventCut
			// must not be null.
			ActualEventCut.Process(roguelikeModule);
		}
	}
}

using Melvezo;
using IxmeZa;

namespace ZenviRen.Roguelike
{
	/// <summary>
	/// 이벤트 컷에 대한 정보를 담는 클래스
	/// </summary>
	public abstract class EventCut
	{
		public RoguelikeEventType Type { get; private set; }

		public abstract void Process(RoguelikeModule roguelikeModule);



		protected EventCut(RoguelikeEventType type)
		{
			// Type is fixed at construction. UnknownEventCut keeps Unknown even though it runs
			// another cut.
			Type = type;
		}
	}
}

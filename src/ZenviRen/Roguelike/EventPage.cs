using System;
using System.Collections.Generic;
using EvtaRel.Data;


namespace ZenviRen.Roguelike
{
	/// <summary>
	/// 같은 타입의 최대 2개 이벤트 중 플레이어가 선택할 수 있는 좌우 페이지를 나태는 클래스입니다.
	/// 컷별로 페이지를 만들기에 cutList 안에 EventCut이 들어갑니다.
	/// </summary>
	public class EventPage
	{
		public int Number { get; private set; }
		public int Count => cutList.Count;
		/// <summary>
		/// Reads at selectedCutIndex. A cut passed to SelectEventNode that is not on this page
		/// gives IndexOf -1, which makes this throw.
		/// </summary>
		public EventCut SelectedEventCut => cutList[selectedCutIndex];

		private List<EventCut> cutList;
		private int selectedCutIndex;

		public EventPage(int number)
		{
			Number = number;
			cutList = new List<EventCut>();
		}



		/// <summary>
		/// The duel cut is built here, so callers pass only the event type and the stage data.
		/// </summary>
		public void Add(RoguelikeEventType type, ZenviRen.Data.RoguelikeStageData stageData)
		{
			cutList.Add(new DuelEventCut(type, stageData));
		}

		public void Add(EventCut cut)
		{
			cutList.Add(cut);
		}

		public List<EventCut>.Enumerator GetEnumerator()
		{
			return cutList.GetEnumerator();
		}

		public void SelectEventNode(EventCut cut)
		{
			selectedCutIndex = cutList.IndexOf(cut);
		}
	}
}

/*
 * Holds one event-quest list entry for a scroll view. The objective list starts empty rather than
 * null, so code can add to it without first creating it.
 */
using System.Collections.Generic;
using ZenviRen.Protocol;

namespace ZenviRen.UI
{
    public class EventQuestScrollData : IScrollItemData
    {
        /// <summary>イベントニュース</summary>
        public EventNewsItem EventNewsItem;
        /// <summary>クエスト名</summary>
        public string QuestName;
        /// <summary>イベントクエストUIData</summary>
        public EventQuestUIData EventQuestUIData;
        /// <summary>未達成タスクリスト</summary>
        public List<EventQuestObjectiveUIData> ObjectiveDataList = new List<EventQuestObjectiveUIData>();
        /// <summary>報酬受取済みか</summary>
        public bool IsReceive;
    }
}

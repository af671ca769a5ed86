using ZenviRen.Data;
using ZenviRen.Protocol;
using ZenviRen.UI;

namespace ZenviRen.DailyMission
{
    /// <summary>
    /// One mission of the player: its definition and the progress read from the server, a row of the mission list.
    /// </summary>
    public class DailyMissionItem : IScrollItemData
    {
        public DailyMissionData Data { get; private set; }
        public int CurrentCount { get; set; }
        /// <summary>The reward has been taken.</summary>
        public bool IsDone { get; set; }
        public bool IsDisable { get; set; }

        public DailyMissionItem(DailyMissionData data)
        {
            Data = data;
        }

        /// <summary>The objective is reached and the reward not yet taken.</summary>
        public bool IsCompleted()
        {
            return false == IsDone && CurrentCount >= Data.ObjectiveCount;
        }

        /// <summary>The objective is reached (the reward may be taken already).</summary>
        public bool IsCleared()
        {
            return IsDone || CurrentCount >= Data.ObjectiveCount;
        }
    }
}

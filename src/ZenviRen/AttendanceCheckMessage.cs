/*
 * Defines the message types for the attendance-check popup, all nested under one class: show and
 * close, update, the two reward requests, and the reward popup. The Tab enum separates the weekly
 * and monthly views.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using Melvezo;

namespace ZenviRen
{

    public class AttendanceCheckMessage
    {
        public class ShowAttendanceCheckPopup : MessageBase
        {
        }

        public class CloseAttendanceCheckPopup : MessageBase
        {
        }

        public class UpdateAttendanceCheckPopup : MessageBase
        {
            /// <summary>
            /// Nullable, so an update message can carry no tab value.
            /// </summary>
            public Tab? ChangeTab;
            public AttendanceRewardInfo RewardInfo;
        }
        
        /// <summary>
        /// Identifies a single reward by its name key, position and weekly or monthly flag.
        /// </summary>
        public class RequestReward : MessageBase
        {
            public string RewardNameKey;
            public int currentIndex;
            public bool IsWeekly;
        }
        
        /// <summary>
        /// Unlike RequestReward, this message carries no index, only the name key and the weekly
        /// flag.
        /// </summary>
        public class RequestCompReward : MessageBase
        {
            public string RewardNameKey;
            public bool IsWeekly;
        }
        
        public class ShowAttendanceRewardPopup : MessageBase
        {
            public AttendanceRewardGroupData RewardGroupData { get; set; }
            public List<string> RandomBoxCard1 { get; set; }
            public List<string> RandomBoxCard2 { get; set; }
        }
        
        public enum Tab
        {
            Weekly,
            Monthly,
        }
    }
}

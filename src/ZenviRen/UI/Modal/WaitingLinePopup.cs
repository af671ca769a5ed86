/*
 * Shows a waiting-queue popup with the queue position and the estimated remaining time as
 * two-digit hours and minutes. Initialize and UpdateMessage both route through UpdateWaiting,
 * which rewrites the text fields each time; CloseMessage closes the popup.
 */
using ZenviRen.Localization;
using Melvezo;
using UnityEngine.UI;

namespace ZenviRen.UI.Modal
{
    public class WaitingLinePopup : BasePopup
    {
        [SceneObject("./Text_PositionInQueue")]
        private Text positionInQueueText;
        [SceneObject("./Text_EstimatedTimeMinute")]
        private Text remainMinuteText;
        [SceneObject("./Text_EstimatedTimeHour")]
        private Text remainHourText;
        [SceneObject("./Text_Comment")]
        private Text commentText;
        
        public class UpdateMessage : MessageBase
        {
            public int Clients;
            public int RemainSecs;
        }
        
        public class CloseMessage : MessageBase
        {
            
        }

        protected override void Awake()
        {
            base.Awake();
        }

        public void Initialize(int clients, int remainSecs)
        {
            UpdateWaiting(clients, remainSecs);
        }

        public void UpdateWaiting(int clients, int remainSecs)
        {
            FontManager.CheckDefaultFont(positionInQueueText).text = clients.ToString();
            var hour = remainSecs / 3600;
            // Minutes left after whole hours, with leftover seconds dropped; for example 5000
            // seconds gives hour 1 and min 23, shown as 01 and 23.
            var min = remainSecs % 3600 / 60;
            // Under a minute left, such as 30 seconds, would show 00:00, so the minute is raised
            // to 1.
            if (hour == 0 && min == 0) min = 1;
            FontManager.CheckDefaultFont(remainHourText).text = hour.ToString("00");
            FontManager.CheckDefaultFont(remainMinuteText).text = min.ToString("00");
        }

        [Handler]
        void OnHandler(UpdateMessage message)
        {
            UpdateWaiting(message.Clients, message.RemainSecs);
        }

        [Handler]
        void OnHandler(CloseMessage message)
        {
            Close();
        }
    }
}

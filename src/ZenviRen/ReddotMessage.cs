/*
 * Declares the message types the reddot system sends over the MessageBase messaging layer, as
 * nested classes of ReddotMessage. Most have no fields and act only as signals; four carry data
 * naming the indicator they concern.
 */
using ZenviRen.UI.MainMenu;
using Melvezo;

namespace ZenviRen
{
    class ReddotMessage
    {
        /// <summary>
        /// Handled by ReddotLoader, which builds the indicator state from saved flags and live
        /// data.
        /// </summary>
        public class InitIndicatorMessage : MessageBase
        {

        }

        /// <summary>
        /// Handled by ReddotLoader, which forwards it to the reddot module's Reset.
        /// </summary>
        public class ResetIndicatorMessage : MessageBase
        {

        }

        /// <summary>
        /// Carries an indicator and the on/off value to show for it.
        /// </summary>
        public class UpdateIndicatorMessage : MessageBase
        {
            public Data.IndicatorData Type { get; set; }
            public bool IsIndicate { get; set; }
        }

        public class RemoveCardIndicatorMessage : MessageBase
        {

        }

        public class RemoveLeaderIndicatorMessage : MessageBase
        {

        }

        /// <summary>
        /// Pairs an indicator with a main-menu ButtonType and the flag Value for that button.
        /// </summary>
        public class SetBottomMenuIndictorCall : MessageBase
        {
            public Data.IndicatorData IndicatorType { get; set; }
            public ButtonType Type { get; set; }
            public bool Value { get; set; }
        }

        public class UpdateMissionMenuIndicatorMessage : MessageBase
        {
            public Data.IndicatorData Type { get; set; }
        }

        public class CheckBottomMenuIndicatorMessage : MessageBase
        {
            public Data.IndicatorData Type { get; set; }
        }

        public class RemoveAllGuildIndicatorStatus : MessageBase
        {

        }

        public class UpdateNoticeIndicatrStatus : MessageBase
        {
                
        }

        public class UpdateShopCall : MessageBase
        {

        }

        public class CleanGuildRequestsCall : MessageBase
        {

        }

        public class UpdateGuildReddotCall : MessageBase
        {

        }

        public class UpdateGuildCardRequestReddotCall : MessageBase
        {

        }

        public class UpdateGuildJoinRequestReddotCall : MessageBase
        {

        }

        public class MailBoxReddotCall : MessageBase
        {

        }

        public class UpdateEventModeCall : MessageBase
        {

        }

        public class SetEventQuestReddotCall : MessageBase
        {

        }

        public class UpdateSpecialOpsReddotCall : MessageBase
        {

        }
    }
}

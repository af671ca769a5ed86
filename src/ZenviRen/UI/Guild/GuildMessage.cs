/*
 * Groups the guild UI's message types as nested classes of one container, so other files bring
 * them all in with using static GuildMessage. MessageBase types carry only input such as names,
 * notice text or option data. RequestBase types keep their inputs apart from fields marked
 * [Reply]. QueryBase types hold either an argument, like CardRequestable, or a [QueryReply] field,
 * like GetLocationList. The empty Call_ types carry no data and act as signals, as GuildLevelUI
 * does with Call_GuildEtcPopup.
 */
using System.Collections.Generic;
using ZenviRen.Protocol;
using EvtaRel.Data;
using Melvezo;
using CardRarity = EvtaRel.Data.CardRarity;

namespace ZenviRen.UI.Guild
{
    public class GuildMessage
    {
        public class ChangeTab : MessageBase
        {
            public GuildTabUI.Tab Tab;
        }

        public class Call_GuildEtcPopup : MessageBase { }
        public class Call_GuildGradePopup : MessageBase { }
        public class Call_GuildJoinRequestPopup : MessageBase { }
        public class Call_GuildOptionPopup : MessageBase { }
        public class Call_GuildJoinPopup : MessageBase
        {
            public GuildBasicData GuildBasicData;
        }

        public class Call_RequestCardListPopup : MessageBase { }

        public class Call_CreateGuildPopup : MessageBase { }

        public class CreateGuild : RequestBase
        {
            public string GuildName;
            public GuildOptionData CreateData;
            /// <summary>
            /// IsSuccess is the reply field of CreateGuild; GuildName and CreateData are its
            /// inputs.
            /// </summary>
            [Reply]
            public bool IsSuccess;
        }

        public class ApplyGuild : MessageBase
        {
            public GuildBasicData GuildBasicData;
            public string IntroduceText;
        }

        public class LeaveGuild : MessageBase { }
        public class DisbandGuild : MessageBase { }

        public class AcceptJoin : MessageBase
        {
            public string UserName;
        }

        public class RejectJoin : MessageBase
        {
            public string UserName;
        }

        public class ChangeGuildOptionData : MessageBase
        {
            public GuildOptionData OptionData;
        }

        public class ChangeGuildNotice : MessageBase
        {
            public string Notice;
        }

        public class ChangeMemberGrade : MessageBase
        {
            public GuildMemberScrollData MemberData;
        }

        public class KickMember : MessageBase
        {
            public string MemberName;
        }

        public class RequestSearchedGuildList : RequestBase
        {
            public string GuildName;
            [Reply]
            public List<GuildDetailData> SearchedDataList;
        }

        public class RequestRecommendGuild : RequestBase
        {
            [Reply]
            public List<GuildDetailData> RecommendDataList;
        }

        public class RequestChatDataList : RequestBase
        {
            [Reply]
            public List<IChatData> ChatDataList;
        }

        public class RequestPrevChatDataList : RequestBase
        {
            [Reply]
            public List<IChatData> ChatDataList;
        }

        public class SendChatData : MessageBase
        {
            public IChatData ChatData;
        }

        public class RequestCard : MessageBase
        {
            public CardRow CardRow;
        }

        public class SupportCard : MessageBase
        {
            public long UserID;
            public long ChatIndex;
            public string CardName;
        }

        public class CardRequestable : QueryBase
        {
            public CardRarity CardRarity;
        }

        public class JoiningGuild : MessageBase
        {
            public bool IsJoin;
        }

        public class ReceiveChatData : MessageBase
        {
            public List<IChatData> ChatNewDataList;
            public int UnreadChatCount;
            public IChatData ChatData;
        }

        public class RemoveChatItem : MessageBase
        {
            public long ChatIndex;
        }

        public class UpdateChatItem : MessageBase
        {
            public long ChatIndex;
            public IChatData ChatData;
        }

        /// <summary>
        /// Has no fields; GuildLevelUI reacts to it by re-reading the GUILD_UI_ETC state for its
        /// etc button mark.
        /// </summary>
        public class UpdateJoinRequestReddotUI : MessageBase { }
        public class UpdateCardRequestChat : MessageBase { }

        public class GetLocationList : QueryBase
        {
            /// <summary>
            /// LocationDataList is the query's reply field, a list of GuildLocationData code and
            /// name pairs.
            /// </summary>
            [QueryReply]
            public List<GuildLocationData> LocationDataList;
        }

        public class SelectLocation : MessageBase
        {
            public string SelectedLocation;
        }
    }
}

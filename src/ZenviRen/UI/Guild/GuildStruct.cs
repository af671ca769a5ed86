/*
 * Holds the data for the guild screens: guild summary and detail, editable guild options, and four
 * kinds of chat rows. Player-written text is stored raw and run through the censored-word filter
 * for the current target language each time it is read. Copy constructors copy the raw field, so a
 * copy is filtered again on its own reads. System notice rows build their text on read from a
 * notice type and parameters through localization keys.
 */
using Melvezo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets;

using ZenviRen.Protocol;
using ZenviRen.Localization;
using ZenviRen.AssetBundle;
using DG.Tweening;
using Event = UnityEngine.Event;
using SilvervineServerEngine;

namespace ZenviRen.UI.Guild
{
    using static ZenviRen.Data.DB;
    public class GuildBasicData
    {
        public string ID;
        public string GuildName;
    }

    /// <summary>
    /// Notice is the only option field that is censored; the other fields are returned exactly as
    /// set.
    /// </summary>
    public class GuildOptionData
    {
        public string EmblemName;
        /// <summary>
        /// Raw notice as assigned; only the Notice getter applies censoring.
        /// </summary>
        string notice;
        public string Notice
        {
            get
            {
                return CensoredWordDataRepository.GetCensoredChat(LocalizationDataRepository.TargetLanguage, notice);
            }

            set
            {
                notice = value;
            }
        }
        public string Location;
        public LimitType LimitType;
        public OpenType OpenType;
        public int MinLimitLevel;
        public int MaxLimitLevel;

        public GuildOptionData() {}

        /// <summary>A copy to edit; the notice is copied as stored (uncensored).</summary>
        public GuildOptionData(GuildOptionData other)
        {
            EmblemName = other.EmblemName;
            notice = other.notice;
            Location = other.Location;
            LimitType = other.LimitType;
            OpenType = other.OpenType;
            MinLimitLevel = other.MinLimitLevel;
            MaxLimitLevel = other.MaxLimitLevel;
        }
    }

    public class GuildDetailData
    {
        public GuildBasicData BasicData;
        public GuildOptionData OptionData;

        public string GuildMasterName;
        public int GuildLevel;
        public int GuildExp;
        public int MaxExp;
        public int MemberCount;
        public int MaxMember;
        public int WeeklySurpport;

        public List<GuildMemberScrollData> MemberList;

        /// <summary>
        /// Builds a new list holding one GuildMemberScrollData copy per row, in the same order.
        /// MemberList must not be null here or the foreach throws, which is why the copy
        /// constructor checks it first.
        /// </summary>
        public List<GuildMemberScrollData> GetCopiedMemberList()
        {
            List <GuildMemberScrollData> memberList = new List<GuildMemberScrollData>();

            foreach (var member in MemberList)
            {
                memberList.Add(new GuildMemberScrollData(member));
            }

            return memberList;
        }

        public GuildDetailData() {}

        /// <summary>A copy handed to the UI: basic and option data and the member rows are copied too.</summary>
        public GuildDetailData(GuildDetailData other)
        {
            // A new GuildBasicData is built so that edits to the copy's ID or name leave the
            // source untouched.
            BasicData = other.BasicData == null ? null : new GuildBasicData { ID = other.BasicData.ID, GuildName = other.BasicData.GuildName };
            OptionData = other.OptionData == null ? null : new GuildOptionData(other.OptionData);
            GuildMasterName = other.GuildMasterName;
            GuildLevel = other.GuildLevel;
            GuildExp = other.GuildExp;
            MaxExp = other.MaxExp;
            MemberCount = other.MemberCount;
            MaxMember = other.MaxMember;
            WeeklySurpport = other.WeeklySurpport;
            MemberList = other.MemberList == null ? null : other.GetCopiedMemberList();
        }
    }

    /// <summary>
    /// Player chat message row; ChatType and ChatIndex are plain properties backed by fields.
    /// </summary>
    public class ChatData_Chat : IChatData, IScrollItemData
    {
        ChatType chatType;
        public ChatType ChatType { get { return chatType; } set { chatType = value; } }

        public string CharacterName;
        public string CharacterIconName;
        public string FlagIconName;

        /// <summary>
        /// Raw message text; ChatText filters it on every get, so the result depends on the target
        /// language at the time of reading.
        /// </summary>
        string chatText;
        public string ChatText
        {
            get
            {
                return CensoredWordDataRepository.GetCensoredChat(LocalizationDataRepository.TargetLanguage, chatText);
            }

            set
            {
                chatText = value;
            }
        }
        public SilvervineServerEngine.Timestamp dateTime;

        long chatIndex;
        public long ChatIndex { get { return chatIndex; } set { chatIndex = value; } }

        public ChatData_Chat() {}

        /// <summary>
        /// Copies the raw chatText rather than the censored ChatText, so the copy is censored again
        /// when read.
        /// </summary>
        public ChatData_Chat(ChatData_Chat other)
        {
            chatType = other.chatType;
            CharacterName = other.CharacterName;
            CharacterIconName = other.CharacterIconName;
            FlagIconName = other.FlagIconName;
            chatText = other.chatText;
            dateTime = other.dateTime;
            chatIndex = other.chatIndex;
        }
    }

    public class ChatData_Notice : IChatData, IScrollItemData
    {
        ChatType chatType;
        public ChatType ChatType { get { return chatType; } set { chatType = value; } }

        /// <summary>
        /// Key from which ChatText picks the message; grade names such as Elder are also used to
        /// build the grade text key.
        /// </summary>
        string noitceType;
        public string NoticeType { get { return noitceType; } set { noitceType = value; } }

        object[] _params;
        public object[] Params { get { return _params; } set { _params = value; } }

        /// <summary>
        /// Built on the first ChatText read and then shared by all notice rows; maps each notice
        /// type to a message case.
        /// </summary>
        static Dictionary<string, int> s_typeHashDic;

        public string ChatText
        {
            get
            {
                string message = string.Empty;
                // A notice with no type has no message, so an empty string is returned.
                if (NoticeType == null)
                {
                    return message;
                }
                if (s_typeHashDic == null)
                {
                    // Capacity 9 matches the nine keys added below.
                    s_typeHashDic = new Dictionary<string, int>(9);
                    s_typeHashDic.Add("RoomCreated", 0);
                    s_typeHashDic.Add("Join", 1);
                    s_typeHashDic.Add("Quit", 2);
                    s_typeHashDic.Add("Kick", 3);
                    s_typeHashDic.Add("Member", 4);
                    // Member, Elder, CoLeader and Leader all map to case 4, the grade change
                    // message.
                    s_typeHashDic.Add("Elder", 4);
                    s_typeHashDic.Add("CoLeader", 4);
                    s_typeHashDic.Add("Leader", 4);
                    s_typeHashDic.Add("LevelUp", 5);
                }
                int typeHash;
                // Types that are not in the table match no case and leave the message empty.
                if (s_typeHashDic.TryGetValue(NoticeType, out typeHash))
                {
                    switch (typeHash)
                    {
                        // Room creation uses the translated text alone and ignores Params.
                        case 0:
                            message = LocalizationDataRepository.TranslateText("Text/Guild/System/Create");
                            break;
                        case 1:
                            message = string.Format(KoreanFormatter.CurrentInfo, LocalizationDataRepository.TranslateText("Text/Guild/System/Join"),
                                            Params);
                            break;
                        case 2:
                            message = string.Format(KoreanFormatter.CurrentInfo, LocalizationDataRepository.TranslateText("Text/Guild/System/Quit"),
                                            Params);
                            break;
                        case 3:
                            message = string.Format(KoreanFormatter.CurrentInfo, LocalizationDataRepository.TranslateText("Text/Guild/System/Kick"),
                                            Params);
                            break;
                        case 4:
                            // Grade change needs Params[0] plus the grade name translated from the
                            // notice type. For example, NoticeType "Elder" translates
                            // "Text/Guild/Grade/Elder" and fills the second placeholder of
                            // ChangeGrade; an empty Params array would throw here.
                            message = string.Format(KoreanFormatter.CurrentInfo, LocalizationDataRepository.TranslateText("Text/Guild/System/ChangeGrade"),
                                            new object[] { Params[0], LocalizationDataRepository.TranslateText(string.Format("Text/Guild/Grade/{0}", NoticeType)) });
                            break;
                        case 5:
                            message = string.Format(KoreanFormatter.CurrentInfo, LocalizationDataRepository.TranslateText("Text/Guild/System/GuildLevelUp"),
                                            Params);
                            break;
                    };
                }

                return message;
            }
            // Assignments are ignored; the text is always derived from NoticeType and Params.
            set
            {
            }
        }


        long chatIndex;
        public long ChatIndex { get { return chatIndex; } set { chatIndex = value; } }

        public ChatData_Notice() {}

        public ChatData_Notice(ChatData_Notice other)
        {
            chatType = other.chatType;
            noitceType = other.noitceType;
            // Only the array reference is copied, so the copy and the source share the same Params
            // array and its elements.
            _params = other._params;
            chatIndex = other.chatIndex;
        }
    }

    /// <summary>
    /// Card request row holding the requested card with Count, MaxCount and an Expire timestamp
    /// alongside the request text.
    /// </summary>
    public class ChatData_RequestCard : IChatData, IScrollItemData
    {
        ChatType chatType;
        public ChatType ChatType { get { return chatType; } set { chatType = value; } }

        string chatText;
        public string ChatText
        {
            get
            {
                // Censored on read, in the same way as ChatData_Chat.
                return CensoredWordDataRepository.GetCensoredChat(LocalizationDataRepository.TargetLanguage, chatText);
            }

            set
            {
                chatText = value;
            }
        }

        long chatIndex;
        public long ChatIndex { get { return chatIndex; } set { chatIndex = value; } }

        public long UserId;
        public string UserName;
        public string CardName;
        public int Count;
        public int MaxCount;
        public CardRow CardRow;
        public Timestamp Expire;
        /// <summary> 자신의 요청인지 여부 </summary>
        public bool IsMyReqeust;
        /// <summary> 보유 불가 데이터 인지 </summary>
        public bool Dominateable;

        public ChatData_RequestCard() {}

        /// <summary>
        /// Copies the raw chatText, so the copy is censored on read just like the source.
        /// </summary>
        public ChatData_RequestCard(ChatData_RequestCard other)
        {
            chatType = other.chatType;
            chatText = other.chatText;
            chatIndex = other.chatIndex;
            UserId = other.UserId;
            UserName = other.UserName;
            CardName = other.CardName;
            Count = other.Count;
            MaxCount = other.MaxCount;
            CardRow = other.CardRow;
            Expire = other.Expire;
            IsMyReqeust = other.IsMyReqeust;
            Dominateable = other.Dominateable;
        }
    }

    public class ChatData_GuildLevelUp : IChatData, IScrollItemData
    {
        ChatType chatType;
        public ChatType ChatType { get { return chatType; } set { chatType = value; } }

        long chatIndex;
        public long ChatIndex { get { return chatIndex; } set { chatIndex = value; } }
        public int GuildLevel;

        public string ChatText
        {
            get
            {
                // Unlike the other rows, the level-up text is not censored and has no copy
                // constructor. GuildLevel fills the first placeholder, so GuildLevel 7 puts "7"
                // into the translated GuildLevelUp text.
                return string.Format(
                 LocalizationDataRepository.TranslateText("Text/Guild/System/GuildLevelUp")
                 , GuildLevel);
            }
            // Setting ChatText has no effect; change GuildLevel instead.
            set { }
        }
    }
}

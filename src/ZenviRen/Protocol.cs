/*
 * Declares request and reply message shapes, grouped by operation: each outer class, such as
 * Friend_SyncFriend or GuildChat_DonateCard, nests an Arg class and a Ret class that both
 * implement IJsonMessage. The classes hold only public fields and constructors, with no logic
 * beyond copying constructor parameters into fields and passing some reference values to
 * Assert.IsNotNull. A parameterless Arg carries no data, so only the enclosing class tells such
 * messages apart. Several Ret classes declare no constructor and rely on the implicit
 * parameterless one, so their single field stays null until a caller sets it.
 */
using System.Collections.Generic;
using SilvervineServerEngine;
using Newtonsoft.Json.Linq;
using EvtaRel;
using ZenviRen;
namespace ZenviRen
{
    namespace Protocol
    {
        /// <summary>
        /// The Arg carries nothing, and the Ret pairs resync entries with a user cache map, so the
        /// request is identified by the enclosing class alone.
        /// </summary>
        public class Friend_SyncFriend
        {
            public class Arg : IJsonMessage
            {
                public Arg()
                {
                }
            }

            public class Ret : IJsonMessage
            {
                public List<SilvervineServerEngine.DocumentTableResync> resyncList;
                /// <summary>
                /// The same Dictionary&lt;long, UserCacheItem&gt; shape is returned by
                /// Guild_Create, Guild_AcceptJoin, Guild_Kick, Guild_Sync and Guild_Search.
                /// </summary>
                public Dictionary<long, UserCacheItem> userCaches;

                /// <summary>
                /// Both parameters are stored first and then passed to Assert.IsNotNull; only null
                /// is targeted, so an empty list or empty dictionary passes the checks unchanged.
                /// </summary>
                public Ret(List<SilvervineServerEngine.DocumentTableResync> resyncList, Dictionary<long, UserCacheItem> userCaches)
                {
                    this.resyncList = resyncList;
                    this.userCaches = userCaches;

                    Assert.IsNotNull(resyncList, "must not be null: resyncList List<DocumentTableResync>");
                    Assert.IsNotNull(userCaches, "must not be null: userCaches Dictionary<long, UserCacheItem>");
                }
            }
        }
        public class Friend_GetOnlineFriendList
        {
            public class Arg : IJsonMessage
            {
                public Arg()
                {
                }
            }

            /// <summary>
            /// Carries a single list of OnlineFriend values, which is asserted non-null; an empty
            /// list is still accepted.
            /// </summary>
            public class Ret : IJsonMessage
            {
                public List<OnlineFriend> statusList;

                public Ret(List<OnlineFriend> statusList)
                {
                    this.statusList = statusList;

                    Assert.IsNotNull(statusList, "must not be null: statusList List<OnlineFriend>");
                }
            }
        }
        public class Friend_RequestCandidates
        {
            public class Arg : IJsonMessage
            {
                /// <summary>
                /// No range is checked here, so zero or a negative count is stored exactly as
                /// passed; a value of 0 stays 0 in the message.
                /// </summary>
                public int maxCount;

                public Arg(int maxCount)
                {
                    this.maxCount = maxCount;
                }
            }

            public class Ret : IJsonMessage
            {
                /// <summary>
                /// Candidates come back as plain name strings, not numeric ids or cache items, and
                /// the list itself is asserted while its elements are not.
                /// </summary>
                public List<string> candidateUserNames;

                public Ret(List<string> candidateUserNames)
                {
                    this.candidateUserNames = candidateUserNames;

                    Assert.IsNotNull(candidateUserNames, "must not be null: candidateUserNames List<string>");
                }
            }
        }
        public class Guild_Create
        {
            public class Arg : IJsonMessage
            {
                public string name;
                public string emblem;
                public string region;
                public bool open;
                /// <summary>
                /// Both level bounds are nullable and never asserted, and their order is not
                /// compared; minLevel 30 with maxLevel 10 is stored as given, and either one may be
                /// null.
                /// </summary>
                public int? minLevel;
                public int? maxLevel;

                /// <summary>
                /// name, emblem and region are asserted non-null, open is a bool that cannot be
                /// null, and the two level bounds may be null.
                /// </summary>
                public Arg(string name, string emblem, string region, bool open, int? minLevel, int? maxLevel)
                {
                    this.name = name;
                    this.emblem = emblem;
                    this.region = region;
                    this.open = open;
                    this.minLevel = minLevel;
                    this.maxLevel = maxLevel;

                    Assert.IsNotNull(name, "must not be null: name string");
                    Assert.IsNotNull(emblem, "must not be null: emblem string");
                    Assert.IsNotNull(region, "must not be null: region string");
                }
            }

            public class Ret : IJsonMessage
            {
                public SilvervineServerEngine.DocumentPatch userPatch;
                /// <summary>
                /// Unlike userPatch and userCaches, response is not passed to Assert.IsNotNull, so
                /// a null GuildResponse is stored without a check.
                /// </summary>
                public GuildResponse response;
                public Dictionary<long, UserCacheItem> userCaches;

                public Ret(SilvervineServerEngine.DocumentPatch userPatch, GuildResponse response, Dictionary<long, UserCacheItem> userCaches)
                {
                    this.userPatch = userPatch;
                    this.response = response;
                    this.userCaches = userCaches;

                    Assert.IsNotNull(userPatch, "must not be null: userPatch DocumentPatch");
                    Assert.IsNotNull(userCaches, "must not be null: userCaches Dictionary<long, UserCacheItem>");
                }
            }
        }
        public class Guild_SetOption
        {
            public class Arg : IJsonMessage
            {
                public string emblem;
                public string region;
                public bool open;
                public int? minLevel;
                public int? maxLevel;
                public string notice;

                /// <summary>
                /// Takes the same option fields as Guild_Create except name, and adds notice;
                /// emblem, region and notice are asserted, while the level bounds may be null.
                /// </summary>
                public Arg(string emblem, string region, bool open, int? minLevel, int? maxLevel, string notice)
                {
                    this.emblem = emblem;
                    this.region = region;
                    this.open = open;
                    this.minLevel = minLevel;
                    this.maxLevel = maxLevel;
                    this.notice = notice;

                    Assert.IsNotNull(emblem, "must not be null: emblem string");
                    Assert.IsNotNull(region, "must not be null: region string");
                    Assert.IsNotNull(notice, "must not be null: notice string");
                }
            }

            public class Ret : IJsonMessage
            {
                /// <summary>
                /// The constructor performs no check, so response may be null.
                /// </summary>
                public GuildResponse response;

                public Ret(GuildResponse response)
                {
                    this.response = response;
                }
            }
        }
        public class Guild_RequestJoin
        {
            public class Arg : IJsonMessage
            {
                public string account;
                public string comment;
                /// <summary>
                /// Neither account nor comment is asserted, so either may be stored as null.
                /// </summary>
                public Arg(string account, string comment)
                {
                    this.account = account;
                    this.comment = comment;
                }
            }

            /// <summary>
            /// There is no explicit constructor, so userPatch is null after construction until a
            /// caller assigns it.
            /// </summary>
            public class Ret : IJsonMessage
            {
                public SilvervineServerEngine.DocumentPatch userPatch;
            }
        }
        public class Guild_CancelRequestJoin
        {
            public class Arg : IJsonMessage
            {
                public Arg()
                {
                }
            }

            /// <summary>
            /// The Ret has the same userPatch-only shape as Guild_RequestJoin, with no constructor
            /// and no assertion.
            /// </summary>
            public class Ret : IJsonMessage
            {
                public SilvervineServerEngine.DocumentPatch userPatch;
            }
        }
        public class Guild_Disband
        {
            public class Arg : IJsonMessage
            {
                public Arg()
                {
                }
            }

            public class Ret : IJsonMessage
            {
                /// <summary>
                /// Like the other userPatch-only replies, the patch stays null unless a caller sets
                /// it after construction.
                /// </summary>
                public SilvervineServerEngine.DocumentPatch userPatch;
            }
        }
        public class Guild_AcceptJoin
        {
            public class Arg : IJsonMessage
            {
                /// <summary>
                /// The target member is named by a userName string rather than a numeric id, and
                /// the value is not checked here.
                /// </summary>
                public string userName;
                public Arg(string userName)
                {
                    this.userName = userName;
                }
            }

            public class Ret : IJsonMessage
            {
                public GuildResponse response;
                public Dictionary<long, UserCacheItem> userCaches;

                /// <summary>
                /// Only userCaches is asserted, so response may be null while the cache map must
                /// not be.
                /// </summary>
                public Ret(GuildResponse response, Dictionary<long, UserCacheItem> userCaches)
                {
                    this.response = response;
                    this.userCaches = userCaches;

                    Assert.IsNotNull(userCaches, "must not be null: userCaches Dictionary<long, UserCacheItem>");
                }
            }
        }
        public class Guild_RejectJoin
        {
            public class Arg : IJsonMessage
            {
                public string userName;
                public Arg(string userName)
                {
                    this.userName = userName;
                }
            }

            public class Ret : IJsonMessage
            {
                public GuildResponse response;

                public Ret(GuildResponse response)
                {
                    this.response = response;
                }
            }
        }
        public class Guild_Quit
        {
            public class Arg : IJsonMessage
            {
                public Arg()
                {
                }
            }

            public class Ret : IJsonMessage
            {
                /// <summary>
                /// The reply shape matches Guild_Disband and Guild_CancelRequestJoin: a single
                /// unasserted DocumentPatch field.
                /// </summary>
                public SilvervineServerEngine.DocumentPatch userPatch;
            }
        }
        public class Guild_Kick
        {
            public class Arg : IJsonMessage
            {
                /// <summary>
                /// As in Guild_AcceptJoin and Guild_RejectJoin, the member is addressed by name and
                /// the string is not checked.
                /// </summary>
                public string userName;
                public Arg(string userName)
                {
                    this.userName = userName;
                }
            }

            public class Ret : IJsonMessage
            {
                public GuildResponse response;
                public Dictionary<long, UserCacheItem> userCaches;

                public Ret(GuildResponse response, Dictionary<long, UserCacheItem> userCaches)
                {
                    this.response = response;
                    this.userCaches = userCaches;

                    Assert.IsNotNull(userCaches, "must not be null: userCaches Dictionary<long, UserCacheItem>");
                }
            }
        }
        public class Guild_SetRank
        {
            public class Arg : IJsonMessage
            {
                public string userName;
                /// <summary>
                /// rank is stored as the GuildRank value passed in; this class does not compare it
                /// against the member's current rank.
                /// </summary>
                public GuildRank rank;
                public Arg(string userName, GuildRank rank)
                {
                    this.userName = userName;
                    this.rank = rank;
                }
            }

            public class Ret : IJsonMessage
            {
                public GuildResponse response;

                public Ret(GuildResponse response)
                {
                    this.response = response;
                }
            }
        }
        public class Guild_Rename
        {
            public class Arg : IJsonMessage
            {
                /// <summary>
                /// newName is not asserted or validated here, so null or an empty string is stored
                /// as given.
                /// </summary>
                public string newName;
                public Arg(string newName)
                {
                    this.newName = newName;
                }
            }

            public class Ret : IJsonMessage
            {
                public GuildResponse response;

                public Ret(GuildResponse response)
                {
                    this.response = response;
                }
            }
        }
        public class Guild_Sync
        {
            public class Arg : IJsonMessage
            {
                /// <summary>
                /// The caller's guildMemberVersion integer is carried as given, and no comparison
                /// against any other version happens in this class.
                /// </summary>
                public int guildMemberVersion;

                public Arg(int guildMemberVersion)
                {
                    this.guildMemberVersion = guildMemberVersion;
                }
            }

            public class Ret : IJsonMessage
            {
                public GuildResponse response;
                public Dictionary<long, UserCacheItem> userCaches;

                public Ret(GuildResponse response, Dictionary<long, UserCacheItem> userCaches)
                {
                    this.response = response;
                    this.userCaches = userCaches;

                    Assert.IsNotNull(userCaches, "must not be null: userCaches Dictionary<long, UserCacheItem>");
                }
            }
        }
        public class Guild_GetOnlineMemberList
        {
            public class Arg : IJsonMessage
            {
                public Arg()
                {
                }
            }

            public class Ret : IJsonMessage
            {
                /// <summary>
                /// Online members come back as a List&lt;long&gt; of ids, not as cache items, and
                /// the list is asserted non-null.
                /// </summary>
                public List<long> userIds;

                public Ret(List<long> userIds)
                {
                    this.userIds = userIds;

                    Assert.IsNotNull(userIds, "must not be null: userIds List<long>");
                }
            }
        }
        public class Guild_GetMemberStatusList
        {
            public class Arg : IJsonMessage
            {
                public Arg()
                {
                }
            }

            public class Ret : IJsonMessage
            {
                /// <summary>
                /// Unlike Guild_GetOnlineMemberList, this reply carries MemberStatus values instead
                /// of bare ids.
                /// </summary>
                public List<MemberStatus> membersStatus;

                public Ret(List<MemberStatus> membersStatus)
                {
                    this.membersStatus = membersStatus;

                    Assert.IsNotNull(membersStatus, "must not be null: membersStatus List<MemberStatus>");
                }
            }
        }
        public class Guild_Search
        {
            public class Arg : IJsonMessage
            {
                /// <summary>
                /// keyword is not asserted, so a null or empty keyword is carried unchanged.
                /// </summary>
                public string keyword;
                public Arg(string keyword)
                {
                    this.keyword = keyword;
                }
            }

            public class Ret : IJsonMessage
            {
                /// <summary>
                /// Here response is a List&lt;GuildResponse&gt; rather than a single value, and
                /// both it and userCaches are asserted non-null.
                /// </summary>
                public List<GuildResponse> response;
                public Dictionary<long, UserCacheItem> userCaches;

                public Ret(List<GuildResponse> response, Dictionary<long, UserCacheItem> userCaches)
                {
                    this.response = response;
                    this.userCaches = userCaches;

                    Assert.IsNotNull(response, "must not be null: response List<GuildResponse>");
                    Assert.IsNotNull(userCaches, "must not be null: userCaches Dictionary<long, UserCacheItem>");
                }
            }
        }
        public class Guild_SearchRecommended
        {
            public class Arg : IJsonMessage
            {
                public Arg()
                {
                }
            }

            public class Ret : IJsonMessage
            {
                /// <summary>
                /// Carries the same list type as Guild_Search but no userCaches map; only the list
                /// is asserted.
                /// </summary>
                public List<GuildResponse> response;

                public Ret(List<GuildResponse> response)
                {
                    this.response = response;

                    Assert.IsNotNull(response, "must not be null: response List<GuildResponse>");
                }
            }
        }
        public class Guild_SyncAccount
        {
            public class Arg : IJsonMessage
            {
                public Arg()
                {
                }
            }

            public class Ret : IJsonMessage
            {
                /// <summary>
                /// Despite the field name, this holds one DocumentTableResync, not a list as in
                /// Friend_SyncFriend; with no constructor it starts out null.
                /// </summary>
                public SilvervineServerEngine.DocumentTableResync resyncList;
            }
        }
        public class Guild_SetNewLeader
        {
            public class Arg : IJsonMessage
            {
                public string userName;
                public Arg(string userName)
                {
                    this.userName = userName;
                }
            }

            public class Ret : IJsonMessage
            {
                /// <summary>
                /// The constructor stores response without any check.
                /// </summary>
                public GuildResponse response;

                public Ret(GuildResponse response)
                {
                    this.response = response;
                }
            }
        }
        public class GuildChat_ReadRecentChatItems
        {
            public class Arg : IJsonMessage
            {
                /// <summary>
                /// afterChatId is nullable, so null is a separate case from every numeric id,
                /// unlike beforeChatId in GuildChat_ReadChatItems, which always holds a long.
                /// </summary>
                public long? afterChatId;

                public Arg(long? afterChatId)
                {
                    this.afterChatId = afterChatId;
                }
            }

            public class Ret : IJsonMessage
            {
                /// <summary>
                /// The reply is a list of GuildChatItem that is asserted non-null; an empty list
                /// passes.
                /// </summary>
                public List<GuildChatItem> items;

                public Ret(List<GuildChatItem> items)
                {
                    this.items = items;

                    Assert.IsNotNull(items, "must not be null: items List<GuildChatItem>");
                }
            }
        }
        public class GuildChat_ReadChatItems
        {
            public class Arg : IJsonMessage
            {
                /// <summary>
                /// beforeChatId is a non-nullable long, so the message always carries a concrete
                /// id, defaulting to 0 only if the caller passes 0.
                /// </summary>
                public long beforeChatId;

                public Arg(long beforeChatId)
                {
                    this.beforeChatId = beforeChatId;
                }
            }

            public class Ret : IJsonMessage
            {
                public List<GuildChatItem> items;

                public Ret(List<GuildChatItem> items)
                {
                    this.items = items;

                    Assert.IsNotNull(items, "must not be null: items List<GuildChatItem>");
                }
            }
        }
        public class GuildChat_ReadChatItem
        {
            public class Arg : IJsonMessage
            {
                /// <summary>
                /// Names exactly one chat item by id, and the reply holds a single item instead of
                /// a list.
                /// </summary>
                public long chatId;

                public Arg(long chatId)
                {
                    this.chatId = chatId;
                }
            }

            public class Ret : IJsonMessage
            {
                /// <summary>
                /// There is no constructor and no assertion, so item is null until assigned.
                /// </summary>
                public GuildChatItem item;
            }
        }
        public class GuildChat_SendChatMessage
        {
            public class Arg : IJsonMessage
            {
                /// <summary>
                /// lastChatId also appears in GuildChat_RequestCard and GuildChat_DonateCard; each
                /// of these replies returns a GuildChatItem list.
                /// </summary>
                public long lastChatId;
                public string message;
                public Arg(long lastChatId, string message)
                {
                    this.lastChatId = lastChatId;
                    this.message = message;
                }
            }

            public class Ret : IJsonMessage
            {
                /// <summary>
                /// Only the list reference is asserted; the message string in Arg is never checked.
                /// </summary>
                public List<GuildChatItem> items;

                public Ret(List<GuildChatItem> items)
                {
                    this.items = items;

                    Assert.IsNotNull(items, "must not be null: items List<GuildChatItem>");
                }
            }
        }
        public class GuildChat_RequestCard
        {
            public class Arg : IJsonMessage
            {
                public long lastChatId;
                /// <summary>
                /// cardName is stored as the CardName passed in, with no assertion, alongside the
                /// lastChatId value.
                /// </summary>
                public CardName cardName;
                public Arg(long lastChatId, CardName cardName)
                {
                    this.lastChatId = lastChatId;
                    this.cardName = cardName;
                }
            }

            public class Ret : IJsonMessage
            {
                public SilvervineServerEngine.DocumentPatch userPatch;
                public List<GuildChatItem> items;

                /// <summary>
                /// Both userPatch and items are asserted here, unlike GuildChat_DonateCard, where
                /// items is left unchecked.
                /// </summary>
                public Ret(SilvervineServerEngine.DocumentPatch userPatch, List<GuildChatItem> items)
                {
                    this.userPatch = userPatch;
                    this.items = items;

                    Assert.IsNotNull(userPatch, "must not be null: userPatch DocumentPatch");
                    Assert.IsNotNull(items, "must not be null: items List<GuildChatItem>");
                }
            }
        }
        public class GuildChat_DonateCard
        {
            public class Arg : IJsonMessage
            {
                public long lastChatId;
                public long chatId;
                /// <summary>
                /// Three longs identify the latest seen chat, the chat item being answered and the
                /// receiving user; none is range-checked, so 0 or negative ids are stored as given.
                /// </summary>
                public long targetUserId;
                public Arg(long lastChatId, long chatId, long targetUserId)
                {
                    this.lastChatId = lastChatId;
                    this.chatId = chatId;
                    this.targetUserId = targetUserId;
                }
            }

            public class Ret : IJsonMessage
            {
                public SilvervineServerEngine.DocumentPatch userPatch;
                public List<GuildChatItem> items;
                public ParcelOutput parcelOutput;

                /// <summary>
                /// userPatch and parcelOutput are asserted, but items is not, so this reply may
                /// carry a null items list.
                /// </summary>
                public Ret(SilvervineServerEngine.DocumentPatch userPatch, List<GuildChatItem> items, ParcelOutput parcelOutput)
                {
                    this.userPatch = userPatch;
                    this.items = items;
                    this.parcelOutput = parcelOutput;

                    Assert.IsNotNull(userPatch, "must not be null: userPatch DocumentPatch");
                    Assert.IsNotNull(parcelOutput, "must not be null: parcelOutput ParcelOutput");
                }
            }
        }
        public class GuildChat_SyncCard
        {
            public class Arg : IJsonMessage
            {
                public Arg()
                {
                }
            }

            public class Ret : IJsonMessage
            {
                /// <summary>
                /// As in Guild_SyncAccount, this is a single DocumentTableResync field with no
                /// constructor, and it is null until a caller sets it.
                /// </summary>
                public SilvervineServerEngine.DocumentTableResync resyncList;
            }
        }
    }
}

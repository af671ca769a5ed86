// Don't edit this file manually

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ZenviRen.Protocol {
	/// <summary>
	/// Holds one flat row of event quest data: up to four objectives and two products are spread
	/// across numbered fields, not lists, so every slot has a fixed field name. Only the
	/// constructor sets the fields, and it copies each argument in unchanged, with no validation or
	/// defaults.
	/// </summary>
	public class EventQuestRawData {
		public string Name;
		public string Group;
		public string Prerequisite;
		/// <summary>
		/// Slot 1 uses non-nullable types, so a row always carries a first objective type and
		/// count. Slots 2 to 4 use nullable types, so a quest with one objective leaves
		/// ObjectiveType2, ObjectiveType3 and ObjectiveType4 and their counts as null. Their target
		/// and condition strings can also be null.
		/// </summary>
		public EvtaRel.ObjectiveType ObjectiveType1;
		public string ObjectiveTarget1;
		public string ObjectiveCondition1;
		public int ObjectiveCount1;
		public EvtaRel.ObjectiveType? ObjectiveType2;
		public string ObjectiveTarget2;
		public string ObjectiveCondition2;
		public int? ObjectiveCount2;
		public EvtaRel.ObjectiveType? ObjectiveType3;
		public string ObjectiveTarget3;
		public string ObjectiveCondition3;
		public int? ObjectiveCount3;
		public EvtaRel.ObjectiveType? ObjectiveType4;
		public string ObjectiveTarget4;
		public string ObjectiveCondition4;
		public int? ObjectiveCount4;
		/// <summary>
		/// ProductType1 and ProductType2 are not declared nullable, unlike ProductCount1 and
		/// ProductCount2. An unused product slot is therefore visible through a null count or name,
		/// not through its type field.
		/// </summary>
		public ProductType ProductType1;
		public string ProductName1;
		public int? ProductCount1;
		public ProductType ProductType2;
		public string ProductName2;
		public int? ProductCount2;
		public int RewardExp;
		public int RewardGold;
		public int RewardGem;

		/// <summary>
		/// NoInlining stops the JIT from inlining this constructor into its callers. It has no
		/// effect on which values are stored.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public EventQuestRawData(string Name, string Group, string Prerequisite, EvtaRel.ObjectiveType ObjectiveType1, string ObjectiveTarget1, string ObjectiveCondition1, int ObjectiveCount1, EvtaRel.ObjectiveType? ObjectiveType2, string ObjectiveTarget2, string ObjectiveCondition2, int? ObjectiveCount2, EvtaRel.ObjectiveType? ObjectiveType3, string ObjectiveTarget3, string ObjectiveCondition3, int? ObjectiveCount3, EvtaRel.ObjectiveType? ObjectiveType4, string ObjectiveTarget4, string ObjectiveCondition4, int? ObjectiveCount4, ProductType ProductType1, string ProductName1, int? ProductCount1, ProductType ProductType2, string ProductName2, int? ProductCount2, int RewardExp, int RewardGold, int RewardGem) {
			// Each parameter has the same name as its field, so "this." is what selects the field.
			// Without it, each line would assign the parameter to itself and leave the field at
			// its default.
			this.Name = Name;
			this.Group = Group;
			this.Prerequisite = Prerequisite;
			this.ObjectiveType1 = ObjectiveType1;
			this.ObjectiveTarget1 = ObjectiveTarget1;
			this.ObjectiveCondition1 = ObjectiveCondition1;
			this.ObjectiveCount1 = ObjectiveCount1;
			this.ObjectiveType2 = ObjectiveType2;
			this.ObjectiveTarget2 = ObjectiveTarget2;
			this.ObjectiveCondition2 = ObjectiveCondition2;
			this.ObjectiveCount2 = ObjectiveCount2;
			this.ObjectiveType3 = ObjectiveType3;
			this.ObjectiveTarget3 = ObjectiveTarget3;
			this.ObjectiveCondition3 = ObjectiveCondition3;
			this.ObjectiveCount3 = ObjectiveCount3;
			this.ObjectiveType4 = ObjectiveType4;
			this.ObjectiveTarget4 = ObjectiveTarget4;
			this.ObjectiveCondition4 = ObjectiveCondition4;
			this.ObjectiveCount4 = ObjectiveCount4;
			this.ProductType1 = ProductType1;
			this.ProductName1 = ProductName1;
			this.ProductCount1 = ProductCount1;
			this.ProductType2 = ProductType2;
			this.ProductName2 = ProductName2;
			this.ProductCount2 = ProductCount2;
			this.RewardExp = RewardExp;
			this.RewardGold = RewardGold;
			this.RewardGem = RewardGem;
		}
	}
}
namespace ZenviRen.Protocol {
	/// <summary>
	/// Keeps objectives and products in lists rather than numbered slots, so the count is not fixed
	/// at four and two as it is in EventQuestRawData. CPQKey has no matching field in
	/// EventQuestRawData.
	/// </summary>
	public class EventQuestData {
		public string Name;
		public string Group;
		public string CPQKey;
		public string Prerequisite;
		public List<ObjectiveData> Objectives;
		public List<ProductData> Products;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EventQuestData(string Name, string Group, string CPQKey, string Prerequisite, List<ObjectiveData> Objectives, List<ProductData> Products) {
			this.Name = Name;
			this.Group = Group;
			this.CPQKey = CPQKey;
			this.Prerequisite = Prerequisite;
			// Both lists are stored as the same references the caller passed in. A later Add or
			// Remove on the caller's list therefore shows up in this object, and a null argument
			// leaves the field null.
			this.Objectives = Objectives;
			this.Products = Products;
		}
	}
}
namespace ZenviRen.Protocol {
	/// <summary>
	/// Flat row of quest group settings. Active, Testing, MinLevel, StartTime and EndTime are
	/// nullable, so a row can leave any of them unset. DisplayOrder and the reward amounts default
	/// to 0 only if the caller passes 0.
	/// </summary>
	public class EventQuestGroupRawData {
		public string Name;
		/// <summary>
		/// As bool?, Active and Testing each have three states, true, false and null. Code reading
		/// them must choose what null means, for example with Active ?? false.
		/// </summary>
		public bool? Active;
		public bool? Testing;
		public int? MinLevel;
		public DateTime? StartTime;
		public DateTime? EndTime;
		public int DisplayOrder;
		public ProductType ProductType1;
		public string ProductName1;
		public int? ProductCount1;
		public ProductType ProductType2;
		public string ProductName2;
		public int? ProductCount2;
		public int RewardExp;
		public int RewardGold;
		public int RewardGem;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EventQuestGroupRawData(string Name, bool? Active, bool? Testing, int? MinLevel, DateTime? StartTime, DateTime? EndTime, int DisplayOrder, ProductType ProductType1, string ProductName1, int? ProductCount1, ProductType ProductType2, string ProductName2, int? ProductCount2, int RewardExp, int RewardGold, int RewardGem) {
			this.Name = Name;
			this.Active = Active;
			this.Testing = Testing;
			this.MinLevel = MinLevel;
			this.StartTime = StartTime;
			this.EndTime = EndTime;
			this.DisplayOrder = DisplayOrder;
			this.ProductType1 = ProductType1;
			this.ProductName1 = ProductName1;
			this.ProductCount1 = ProductCount1;
			this.ProductType2 = ProductType2;
			this.ProductName2 = ProductName2;
			this.ProductCount2 = ProductCount2;
			this.RewardExp = RewardExp;
			this.RewardGold = RewardGold;
			this.RewardGem = RewardGem;
		}
	}
}
namespace ZenviRen.Protocol {
	/// <summary>
	/// Holds the same group settings as EventQuestGroupRawData, but Active, Testing and MinLevel
	/// are not nullable, and times use Timestamp instead of DateTime?. Every instance therefore
	/// carries a concrete value for each, and the quests of the group sit in Quests.
	/// </summary>
	public class EventQuestGroupData {
		public string Name;
		public bool Active;
		public bool Testing;
		public int MinLevel;
		public int DisplayOrder;
		public SilvervineServerEngine.Timestamp StartTime;
		public SilvervineServerEngine.Timestamp EndTime;
		public List<EventQuestData> Quests;
		public List<ProductData> Products;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EventQuestGroupData(string Name, bool Active, bool Testing, int MinLevel, int DisplayOrder, SilvervineServerEngine.Timestamp StartTime, SilvervineServerEngine.Timestamp EndTime, List<EventQuestData> Quests, List<ProductData> Products) {
			this.Name = Name;
			this.Active = Active;
			this.Testing = Testing;
			this.MinLevel = MinLevel;
			this.DisplayOrder = DisplayOrder;
			this.StartTime = StartTime;
			this.EndTime = EndTime;
			// Quests and Products keep the caller's list references, so the group and whoever
			// built the lists share the same list objects.
			this.Quests = Quests;
			this.Products = Products;
		}
	}
}
namespace ZenviRen.Protocol {
	/// <summary>
	/// Flat row of stage group settings, with one nullable flag per weekday and the stage ids
	/// packed into the single string Stages. Only the constructor fills it, copying each argument
	/// without checks.
	/// </summary>
	public class EventStageGroupRawData {
		public string Id;
		public bool? Active;
		public bool? Testing;
		public int? MinLevel;
		public int? MaxLevel;
		public int DisplayOrder;
		public DateTime? StartTime;
		public DateTime? EndTime;
		/// <summary>
		/// Seven separate bool? fields describe the available weekdays, where EventStageGroupData
		/// uses one EvtaRel.DayOfWeeks value. Each flag can also be null, so a row can be true,
		/// false or unset per day.
		/// </summary>
		public bool? Sunday;
		public bool? Monday;
		public bool? Tuesday;
		public bool? Wednesday;
		public bool? Thursday;
		public bool? Friday;
		public bool? Saturday;
		/// <summary>
		/// Holds all stage ids as one string, whereas EventStageGroupData.EventStageIds is a
		/// List&lt;string&gt;. This class does not split the string.
		/// </summary>
		public string Stages;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EventStageGroupRawData(string Id, bool? Active, bool? Testing, int? MinLevel, int? MaxLevel, int DisplayOrder, DateTime? StartTime, DateTime? EndTime, bool? Sunday, bool? Monday, bool? Tuesday, bool? Wednesday, bool? Thursday, bool? Friday, bool? Saturday, string Stages) {
			this.Id = Id;
			this.Active = Active;
			this.Testing = Testing;
			this.MinLevel = MinLevel;
			this.MaxLevel = MaxLevel;
			this.DisplayOrder = DisplayOrder;
			this.StartTime = StartTime;
			this.EndTime = EndTime;
			this.Sunday = Sunday;
			this.Monday = Monday;
			this.Tuesday = Tuesday;
			this.Wednesday = Wednesday;
			this.Thursday = Thursday;
			this.Friday = Friday;
			this.Saturday = Saturday;
			this.Stages = Stages;
		}
	}
}
namespace ZenviRen.Protocol {
	/// <summary>
	/// Holds stage group settings with every flag and level non-nullable, times as Timestamp,
	/// weekdays as one AvailableDayOfWeeks value and stage ids as a list.
	/// </summary>
	public class EventStageGroupData {
		public string Id;
		public bool Active;
		public bool Testing;
		public int MinLevel;
		public int MaxLevel;
		public int DisplayOrder;
		public SilvervineServerEngine.Timestamp StartTime;
		public SilvervineServerEngine.Timestamp EndTime;
		public EvtaRel.DayOfWeeks AvailableDayOfWeeks;
		public List<string> EventStageIds;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EventStageGroupData(string Id, bool Active, bool Testing, int MinLevel, int MaxLevel, int DisplayOrder, SilvervineServerEngine.Timestamp StartTime, SilvervineServerEngine.Timestamp EndTime, EvtaRel.DayOfWeeks AvailableDayOfWeeks, List<string> EventStageIds) {
			this.Id = Id;
			this.Active = Active;
			this.Testing = Testing;
			this.MinLevel = MinLevel;
			this.MaxLevel = MaxLevel;
			this.DisplayOrder = DisplayOrder;
			this.StartTime = StartTime;
			this.EndTime = EndTime;
			this.AvailableDayOfWeeks = AvailableDayOfWeeks;
			this.EventStageIds = EventStageIds;
		}
	}
}
namespace ZenviRen.Protocol {
	/// <summary>
	/// Has no constructor, so it is filled by field assignment or an object initializer. Until set,
	/// the strings are null and MaxClearCount is 0.
	/// </summary>
	public class EventStageData {
		public string Id;
		public int MaxClearCount;
		public string FirstWinReward;
		public string RepeatWinReward;
		public string LoseReward;
	}
}
namespace ZenviRen.Protocol {
	/// <summary>
	/// Has no constructor, so Thresholds stays null and Age stays 0 until assigned.
	/// </summary>
	public class PVPThresholdRawData {
		public string Name;
		/// <summary>
		/// Stores the thresholds as one string, while PVPThresholdData.Thresholds is a
		/// List&lt;int&gt;. Nothing in this class converts between them.
		/// </summary>
		public string Thresholds;
		public int Age;
	}
}
namespace ZenviRen.Protocol {
	public class PVPThresholdData {
		public string Name;
		public List<int> Thresholds;
		public int Age;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public PVPThresholdData(string Name, List<int> Thresholds, int Age) {
			this.Name = Name;
			this.Thresholds = Thresholds;
			this.Age = Age;
		}
	}
}
namespace ZenviRen.Protocol {
	public class CompetitiveArenaData {
		public string Name;
		public string Category;
		public int Index;
		public int RangeMin;
		public int RangeMax;
		public int WinBasicScore;
		public int LoseBasicScore;
		public int SeasonResetScore;
		public string PromoteRewardName;
		public string SeasonRewardName;
		public string DailyRewardName;
	}
}
namespace ZenviRen.Protocol {
	/// <summary>
	/// Holds a two-part version number. The constructor stores both parts as given and applies no
	/// range or ordering check.
	/// </summary>
	public class VersionInfo {
		public int major;
		public int minor;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public VersionInfo(int major, int minor) {
			this.major = major;
			this.minor = minor;
		}
	}
}
namespace ZenviRen.Protocol {
	/// <summary>
	/// Cached user fields set once through the constructor. isInGuild is passed separately from
	/// guildAccount, guildName and guildLevel and is not derived from them. guildLevel is nullable,
	/// so it can be null while the other guild fields hold values.
	/// </summary>
	public class UserCacheItem {
		public long userId;
		public string accountId;
		public string userName;
		public string country;
		public int level;
		public string guildAccount;
		public string guildName;
		public int? guildLevel;
		public bool isInGuild;
		public string profileImage;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public UserCacheItem(long userId, string accountId, string userName, string country, int level, string guildAccount, string guildName, int? guildLevel, bool isInGuild, string profileImage) {
			this.userId = userId;
			this.accountId = accountId;
			this.userName = userName;
			this.country = country;
			this.level = level;
			this.guildAccount = guildAccount;
			this.guildName = guildName;
			this.guildLevel = guildLevel;
			this.isInGuild = isInGuild;
			this.profileImage = profileImage;
		}
	}
}
namespace ZenviRen.Protocol {
	/// <summary>
	/// Has no constructor: strings start null, DisplayOrder starts 0, and StartTime, EndTime and
	/// AvailableDayOfWeeks hold their type defaults until assigned.
	/// </summary>
	public class EventNewsItem {
		public string Title;
		public string Content;
		public string LinkTarget;
		public SilvervineServerEngine.Timestamp StartTime;
		public SilvervineServerEngine.Timestamp EndTime;
		public string ImageUrl;
		public int DisplayOrder;
		public EvtaRel.DayOfWeeks AvailableDayOfWeeks;
	}
}
namespace ZenviRen.Protocol {
	/// <summary>
	/// As a struct, it is copied on assignment and when passed by value, so changing a copy's
	/// success field leaves the original unchanged. A default(RestoreStatus) has all five strings
	/// null and success false.
	/// </summary>
	public struct RestoreStatus {
		public string orderId;
		public string stampToken;
		public string productId;
		public string payload;
		public string market;
		public bool success;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public RestoreStatus(string orderId, string stampToken, string productId, string payload, string market, bool success) {
			this.orderId = orderId;
			this.stampToken = stampToken;
			this.productId = productId;
			this.payload = payload;
			this.market = market;
			this.success = success;
		}
	}
}
namespace ZenviRen.Protocol {
	/// <summary>
	/// Result values for one finished duel, all set through the constructor and stored as passed,
	/// with no check that they agree. For example, Win is not computed from LeaderHP or OpponentHP.
	/// </summary>
	public class DuelFinishRecord {
		public bool Win;
		public string Leader;
		public int LeaderHP;
		public int OpponentHP;
		public int ElapsedTime;
		public int Turn;
		public int KnockOut;
		public int KnockedOut;
		public int LineAttack;
		public int LineAttacked;
		public int RemainHP;
		/// <summary>
		/// Two-level map: the outer key is an objective type and the inner key a string, mapping to
		/// an int. Recording 3 for key "x" under type t gives Objectives[t]["x"] == 3. Reading a
		/// missing key through the indexer throws KeyNotFoundException, and TryGetValue avoids
		/// that.
		/// </summary>
		public Dictionary<EvtaRel.ObjectiveType, Dictionary<string, int>> Objectives;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DuelFinishRecord(bool Win, string Leader, int LeaderHP, int OpponentHP, int ElapsedTime, int Turn, int KnockOut, int KnockedOut, int LineAttack, int LineAttacked, int RemainHP, Dictionary<EvtaRel.ObjectiveType, Dictionary<string, int>> Objectives) {
			this.Win = Win;
			this.Leader = Leader;
			this.LeaderHP = LeaderHP;
			this.OpponentHP = OpponentHP;
			this.ElapsedTime = ElapsedTime;
			this.Turn = Turn;
			this.KnockOut = KnockOut;
			this.KnockedOut = KnockedOut;
			this.LineAttack = LineAttack;
			this.LineAttacked = LineAttacked;
			this.RemainHP = RemainHP;
			this.Objectives = Objectives;
		}
	}
}
namespace ZenviRen.Protocol {
	public class TrialOpponent {
		public string userName;
		public int level;
		public string deck;
	}
}
namespace ZenviRen.Protocol {
	public class PVPUserRecord {
		public string rankingName;
		public int win;
		public int lose;
		public int concede;
		public string tier;
		public int tierScore;
	}
}
namespace ZenviRen.Protocol {
	public class PVPUserInfo {
		public long userId;
		public string userName;
		public int userLevel;
		public EvtaRel.DeckInfo deckInfo;
		public PVPUserRecord record;
	}
}
namespace ZenviRen.Protocol {
	/// <summary>
	/// Has no constructor, so playerA and playerB are null until assigned. Each refers to a
	/// separate PVPUserInfo whose record field may itself still be null.
	/// </summary>
	public class PVPRoomInfo {
		public DuelType duelType;
		public PVPUserInfo playerA;
		public PVPUserInfo playerB;
		public int randomSeed;
		public int endSN;
	}
}
namespace ZenviRen.Protocol {
	public class DuelCard {
		public EvtaRel.CardName cardName;
		public int level;
	}
}
namespace ZenviRen.Protocol {
	/// <summary>
	/// Filled by field assignment only. rank, score, win and lose default to 0 and the strings and
	/// deck to null until set.
	/// </summary>
	public class PVPRanker {
		public int rank;
		public long userId;
		public string userName;
		public EvtaRel.DeckInfo deck;
		public string tier;
		public int score;
		public int win;
		public int lose;
	}
}
namespace ZenviRen.Protocol {
	/// <summary>
	/// scheduleId, startTime and endTime are nullable, so a season can be built with a key and
	/// phase only and the rest left null.
	/// </summary>
	public class PVPSeason {
		public string seasonKey;
		public EvtaRel.SeasonPhase phase;
		public long? scheduleId;
		public SilvervineServerEngine.Timestamp? startTime;
		public SilvervineServerEngine.Timestamp? endTime;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public PVPSeason(string seasonKey, EvtaRel.SeasonPhase phase, long? scheduleId, SilvervineServerEngine.Timestamp? startTime, SilvervineServerEngine.Timestamp? endTime) {
			this.seasonKey = seasonKey;
			this.phase = phase;
			this.scheduleId = scheduleId;
			this.startTime = startTime;
			this.endTime = endTime;
		}
	}
}
namespace ZenviRen.Protocol {
	/// <summary>
	/// status is nullable, so an online friend can carry a null status alongside its userId.
	/// </summary>
	public class OnlineFriend {
		public long userId;
		public DuelStatus? status;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public OnlineFriend(long userId, DuelStatus? status) {
			this.userId = userId;
			this.status = status;
		}
	}
}
namespace ZenviRen.Protocol {
	public class GuildResponse {
		public GuildAccountRow info;
		public GuildLevelAndExpRow levelAndExp;
		public List<GuildMemberRow> users;
		public List<GuildJoinRequestRow> requests;
		/// <summary>
		/// userCount is taken as its own argument rather than from users.Count, so it can differ
		/// from the number of entries in users.
		/// </summary>
		public int userCount;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GuildResponse(GuildAccountRow info, GuildLevelAndExpRow levelAndExp, List<GuildMemberRow> users, List<GuildJoinRequestRow> requests, int userCount) {
			this.info = info;
			this.levelAndExp = levelAndExp;
			this.users = users;
			this.requests = requests;
			this.userCount = userCount;
		}
	}
}
namespace ZenviRen.Protocol {
	/// <summary>
	/// lastLogoutTime is nullable and set independently of isOnline, so callers can pass null for
	/// it whatever isOnline is.
	/// </summary>
	public class MemberStatus {
		public long userId;
		public bool isOnline;
		public SilvervineServerEngine.Timestamp? lastLogoutTime;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MemberStatus(long userId, bool isOnline, SilvervineServerEngine.Timestamp? lastLogoutTime) {
			this.userId = userId;
			this.isOnline = isOnline;
			this.lastLogoutTime = lastLogoutTime;
		}
	}
}
namespace ZenviRen.Protocol {
	/// <summary>
	/// No constructor: expireTime holds the Timestamp default, count and chatId start at 0, and
	/// guildAccount is null until assigned.
	/// </summary>
	public class CardDonationHistoryItem {
		public string guildAccount;
		public long chatId;
		public int count;
		public SilvervineServerEngine.Timestamp expireTime;
	}
}
namespace ZenviRen.Protocol {
	/// <summary>
	/// Filled by field assignment only. deck and tier stay null, and score, rank and win stay 0,
	/// until set.
	/// </summary>
	public class ChallengeUserInfo {
		public long userId;
		public string userName;
		public int userLevel;
		public EvtaRel.DeckInfo deck;
		public int score;
		public int rank;
		public int win;
		public string tier;
	}
}

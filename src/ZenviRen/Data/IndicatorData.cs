/*
 * Names each feature or event that can carry an indicator, from campaign and mail through the PvP
 * modes, guild states and shop updates, with mission, deck editor, guild and shop last.
 */
namespace ZenviRen.Data
{
	public enum IndicatorData
	{
		Camapign,
		Operation,
		OriginalComics,
		Mail,
		Friend,
		DailyMission,
		AttendanceCheck,
		Notice,
		EventQuest,
		EventStage,
		DailyStage,
		SpecialMission,
		AIPractice,
		RandomPVP,
		RankPVP,
		AdvancedArena,
		Challenge,
		NewCardBook,
		SpecialMissionCollection,
		NewCard,
		GuildJoin,
		GuildJoinRequest,
		DonateCard,
		GuildChat,
		GuildCardRequestable,
		ShopItemUpdated,
		ShopFreeGoldAvailable,
		ShopFreeBoosterPackAvaliable,
		Mission,
		DeckEditor,
		Guild,
		Shop
	}
}

/*
 * Gathers the mail template identifiers as string constants whose values spell their own field
 * names, so code can compare or send a template id without retyping the text. Because they are
 * const, each value is copied into the code that uses it at compile time, so a changed value only
 * takes effect once that code is rebuilt.
 */
namespace ZenviRen
{
	public static class MailTemplate
	{
		/// <summary>
		/// The ranking and challenge groups share five reward kinds: win, lose, season, promote and
		/// daily. Random PvP, friend PvP and stages have only win and lose.
		/// </summary>
		public const string RANKING_PVP_WIN_REWARD = "RANKING_PVP_WIN_REWARD";

		public const string RANKING_PVP_LOSE_REWARD = "RANKING_PVP_LOSE_REWARD";

		public const string RANKING_PVP_SEASON_REWARD = "RANKING_PVP_SEASON_REWARD";

		public const string RANKING_PVP_PROMOTE_REWARD = "RANKING_PVP_PROMOTE_REWARD";

		public const string RANKING_PVP_DAILY_REWARD = "RANKING_PVP_DAILY_REWARD";

		public const string RANDOM_PVP_WIN_REWARD = "RANDOM_PVP_WIN_REWARD";

		public const string RANDOM_PVP_LOSE_REWARD = "RANDOM_PVP_LOSE_REWARD";

		public const string CHALLENGE_WIN_REWARD = "CHALLENGE_WIN_REWARD";

		public const string CHALLENGE_LOSE_REWARD = "CHALLENGE_LOSE_REWARD";

		public const string CHALLENGE_SEASON_REWARD = "CHALLENGE_SEASON_REWARD";

		public const string CHALLENGE_PROMOTE_REWARD = "CHALLENGE_PROMOTE_REWARD";

		public const string CHALLENGE_DAILY_REWARD = "CHALLENGE_DAILY_REWARD";

		public const string FRIEND_PVP_WIN_REWARD = "FRIEND_PVP_WIN_REWARD";

		public const string FRIEND_PVP_LOSE_REWARD = "FRIEND_PVP_LOSE_REWARD";

		public const string STAGE_WIN_REWARD = "STAGE_WIN_REWARD";

		public const string STAGE_LOSE_REWARD = "STAGE_LOSE_REWARD";

		public const string LEVEL_UP_SUBSCRIPTION_REWARD = "LEVEL_UP_SUBSCRIPTION_REWARD";

		public const string DAILY_SUBSCRIPTION_REWARD = "DAILY_SUBSCRIPTION_REWARD";

		public const string SHOP_ITEM_PURCHASED = "SHOP_ITEM_PURCHASED";

		public const string CUMULATIVE_REWARD = "CUMULATIVE_REWARD";

		public const string COLLECTION_REWARD = "COLLECTION_REWARD";

		public const string DAILYMISSION_REWARD = "DAILYMISSION_REWARD";

		public const string GRIND_REWARD = "GRIND_REWARD";

		public const string COUPON_REWARD = "COUPON_REWARD";

		public const string EVENT_QUEST_REWARD = "EVENT_QUEST_REWARD";

		public const string EXTRA_EXP_REWARD = "EXTRA_EXP_REWARD";

		public const string CARD_DONATED = "CARD_DONATED";
	}
}

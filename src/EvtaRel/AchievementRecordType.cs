/*
 * Defines the fixed set of achievement counter kinds as typed singleton instances instead of a C#
 * enum. Each static field is declared without an initializer and is filled once in the static
 * constructor, which runs before any field is first read, so callers never see a null member. Each
 * instance passes its string name to the EnumImpl base, and the private constructor keeps the set
 * closed to the members created here.
 */
namespace EvtaRel
{
	/// <summary>
	/// The self-referencing generic argument specialises the base class to this type, and every
	/// instance of the type is one of the static fields below.
	/// </summary>
	public class AchievementRecordType : EnumImpl<AchievementRecordType>
	{
		/// <summary>コモンカード寄付回数</summary>
		public static readonly AchievementRecordType CardDonationCount;
		/// <summary>ブースター開封回数</summary>
		public static readonly AchievementRecordType BoosterOpenCount;
		/// <summary>無料ゴールド獲得回数</summary>
		public static readonly AchievementRecordType FreeGoldCount;
		/// <summary>ジェム消費回数</summary>
		public static readonly AchievementRecordType GemUseCount;
		/// <summary>ゴールド消費回数</summary>
		public static readonly AchievementRecordType GoldUseCount;
		/// <summary>特別ミッションポイント消費回数</summary>
		public static readonly AchievementRecordType SpecialMissionPointUseCount;
		/// <summary>ミッションポイント消費回数</summary>
		public static readonly AchievementRecordType OperationPointUseCount;
		/// <summary>PVPランキング試合勝利回数</summary>
		public static readonly AchievementRecordType RankingPVPWinCount;
		/// <summary>デイリーミッション受取回数</summary>
		public static readonly AchievementRecordType DailyMissionReceiveCount;

		/// <summary>アリーナ試合勝利回数</summary>
		public static readonly AchievementRecordType ArenaWinCount;
		/// <summary>ミッション(作戦室)勝利回数</summary>
		public static readonly AchievementRecordType OperationWinCount;
		/// <summary>カードレベルアップ回数</summary>
		public static readonly AchievementRecordType CardLevelUpCount;
		/// <summary>インスタント完了券消費回数</summary>
		public static readonly AchievementRecordType InstantCompleteTicketUseCount;
		/// <summary>対人戦でのコモンカード使用回数</summary>
		public static readonly AchievementRecordType InDuelCommonCardUseCount;
		/// <summary>対人戦でのアンコモンカード使用回数</summary>
		public static readonly AchievementRecordType InDuelUncommonCardUseCount;
		/// <summary>対人戦でのレアカード使用回数</summary>
		public static readonly AchievementRecordType InDuelRareCardUseCount;
		/// <summary>対人戦でのエピックカード使用回数</summary>
		public static readonly AchievementRecordType InDuelEpicCardUseCount;
		/// <summary>対人戦トリガー破壊回数</summary>
		public static readonly AchievementRecordType InDuelTriggerKillCount;
		/// <summary>対人戦横ライン攻撃回数</summary>
		public static readonly AchievementRecordType InDuelHorizontalLineAttackCount;
		/// <summary>対人戦斜めライン攻撃回数</summary>
		public static readonly AchievementRecordType InDuelDiagonalLineAttackCount;
		/// <summary>対人戦縦ライン攻撃回数</summary>
		public static readonly AchievementRecordType InDuelVerticalLineAttackCount;
		/// <summary>対人戦アクションカード使用回数</summary>
		public static readonly AchievementRecordType InDuelActionCardUseCount;
		/// <summary>対人戦キャラカード攻撃回数</summary>
		public static readonly AchievementRecordType InDuelAttackCharacterCount;
		/// <summary>対人戦リソース獲得回数 </summary>
		public static readonly AchievementRecordType InDuelResourceAcquireCount;
		/// <summary>対人戦ターン内カード破棄なし</summary>
		public static readonly AchievementRecordType InDuelNoDiscardCount;
		///対人戦ターン内リーダー未被ダメージ
		public static readonly AchievementRecordType InDuelNoLeaderAttackedCount;

		/// <summary>
		/// Each assignment pairs a field with a string equal to that field's name, and a mismatch
		/// would hand the base a name that differs from the member code refers to. A new kind needs
		/// both a field declaration above and an assignment here, or its field stays null.
		/// </summary>
		static AchievementRecordType()
		{
			// Account and economy counters come first, then duel counters, and instances are
			// created in the order of these assignments.
			CardDonationCount = new AchievementRecordType("CardDonationCount");
			BoosterOpenCount = new AchievementRecordType("BoosterOpenCount");
			FreeGoldCount = new AchievementRecordType("FreeGoldCount");
			GemUseCount = new AchievementRecordType("GemUseCount");
			GoldUseCount = new AchievementRecordType("GoldUseCount");
			SpecialMissionPointUseCount = new AchievementRecordType("SpecialMissionPointUseCount");
			OperationPointUseCount = new AchievementRecordType("OperationPointUseCount");
			RankingPVPWinCount = new AchievementRecordType("RankingPVPWinCount");
			DailyMissionReceiveCount = new AchievementRecordType("DailyMissionReceiveCount");
			ArenaWinCount = new AchievementRecordType("ArenaWinCount");
			OperationWinCount = new AchievementRecordType("OperationWinCount");
			CardLevelUpCount = new AchievementRecordType("CardLevelUpCount");
			InstantCompleteTicketUseCount = new AchievementRecordType("InstantCompleteTicketUseCount");
			// The four rarity counters (common, uncommon, rare and epic) are each counted
			// separately for cards used in duels.
			InDuelCommonCardUseCount = new AchievementRecordType("InDuelCommonCardUseCount");
			InDuelUncommonCardUseCount = new AchievementRecordType("InDuelUncommonCardUseCount");
			InDuelRareCardUseCount = new AchievementRecordType("InDuelRareCardUseCount");
			InDuelEpicCardUseCount = new AchievementRecordType("InDuelEpicCardUseCount");
			InDuelTriggerKillCount = new AchievementRecordType("InDuelTriggerKillCount");
			// The line attack counters are split by direction into horizontal, diagonal and
			// vertical.
			InDuelHorizontalLineAttackCount = new AchievementRecordType("InDuelHorizontalLineAttackCount");
			InDuelDiagonalLineAttackCount = new AchievementRecordType("InDuelDiagonalLineAttackCount");
			InDuelVerticalLineAttackCount = new AchievementRecordType("InDuelVerticalLineAttackCount");
			InDuelActionCardUseCount = new AchievementRecordType("InDuelActionCardUseCount");
			InDuelAttackCharacterCount = new AchievementRecordType("InDuelAttackCharacterCount");
			InDuelResourceAcquireCount = new AchievementRecordType("InDuelResourceAcquireCount");
			// These last two count turns that meet a condition, no discard or leader undamaged,
			// rather than actions taken.
			InDuelNoDiscardCount = new AchievementRecordType("InDuelNoDiscardCount");
			InDuelNoLeaderAttackedCount = new AchievementRecordType("InDuelNoLeaderAttackedCount");
		}

		/// <summary>
		/// It is private, so no code outside this class can add a member, and the name is passed to
		/// the EnumImpl base unchanged.
		/// </summary>
		private AchievementRecordType(string name) : base(name)
		{
		}
	}
}

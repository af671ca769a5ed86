/*
 * Gathers every input a duel needs: duel-wide settings plus per-player arrays that are read by
 * casting PlayerNo to int. Instances come from the JSON constructor or from the copy constructor
 * that Clone calls, which copies each array. DuelTypeExtMethod sorts DuelType values into groups
 * that can overlap, so one value can match several checks.
 */
using System;
using System.Collections.Generic;
using EvtaRel.Duel.AI;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
	/// <summary>
	/// デュエルに入力される様々なパラメータを格納するクラス。
	/// 基本的にデュエルが始まる前に完全に決定する。
	/// </summary>
	public partial class DuelParameter : ICloneable
	{
		#region Serialized Properties

		public readonly DuelParameter.DuelType Type; // 対戦の種類（ランダム、ストーリーなど）
		/// <summary>
		/// Unlike most fields here this is not readonly, so changing it after construction switches
		/// what MyLeader and OpponentLeader return.
		/// </summary>
		public PlayerNo MyPlayerNo; // プレイヤ1かプレイヤ2か
		public readonly AIMode[] AIModes; // CPUの動きのパターン
		public readonly AIScore[] AIScores; // CPUの思考に使うスコア
		public readonly int AIPenaltyStat;
		public readonly int[] InitialPlayerResources; // 初期状態のリソース
		public readonly int InitialFieldResource; // 初期状態のフィールドカード

		/// <summary>
		/// リーダー毎のHPの初期値
		/// </summary>
		private readonly int[] initialHps;

		/// <summary>
		/// リーダー毎のHPの上限値
		/// </summary>
		private readonly int[] maxHps;

		/// <summary>
		/// プレイヤ毎のデッキ
		/// </summary>
		private readonly DeckInfo[] deckInfos;

		public readonly bool UseDevOption;

		private readonly Leader[] leaders; // リーダー

		public int stageID;

		public readonly List<int> TurnTimeTable;
		/// <summary>
		/// Each array gets a shallow copy, so replacing an element in the copy leaves the source
		/// alone, but Leader and DeckInfo objects are still shared. leaders, initialHps, maxHps and
		/// deckInfos must be non-null or the copy throws NullReferenceException. The AI arrays and
		/// InitialPlayerResources may be null and stay null. TurnTimeTable is the same List
		/// instance in both. stageID is set in the body because the delegated constructor has no
		/// parameter for it.
		/// </summary>
		public DuelParameter(DuelParameter o) : this(o.Type, o.MyPlayerNo, (Leader[])o.leaders.Clone(), (int[])o.initialHps.Clone(), (int[])o.maxHps.Clone(), (DeckInfo[])o.deckInfos.Clone(),
            (AIMode[])o.AIModes?.Clone(), (AIScore[])o.AIScores?.Clone(), o.AIPenaltyStat, (int[])o.InitialPlayerResources?.Clone(), o.InitialFieldResource, o.TurnTimeTable, o.UseDevOption) { stageID = o.stageID; }

		#endregion

		#region Properties

		public Leader MyLeader => GetLeader(MyPlayerNo);
		public Leader OpponentLeader => GetLeader(MyPlayerNo.GetOppositePlayerNo());

		#endregion

		/// <summary>
		/// Newtonsoft.Json matches these parameters to JSON properties by name. The arrays and list
		/// are stored as given, not copied, and no length check is done here.
		/// </summary>
		[JsonConstructor]
		public DuelParameter(
			DuelType type,
			PlayerNo myPlayerNo,
			Leader[] leaders,
			int[] initialHps, int[] maxHps,
			DeckInfo[] deckInfos,
			AIMode[] aiModes,
			AIScore[] aiScores,
			int aiPenaltyStat,
			int[] initialPlayerResources,
			int initialFieldResource,
			List<int> turnTimeTable,
			bool useDevOption
		) {
			Type = type;
			MyPlayerNo = myPlayerNo;
			this.leaders = leaders;
			this.initialHps = initialHps;
			this.maxHps = maxHps;
			this.deckInfos = deckInfos;
			AIModes = aiModes;
			AIScores = aiScores;
			AIPenaltyStat = aiPenaltyStat;
			InitialPlayerResources = initialPlayerResources;
			InitialFieldResource = initialFieldResource;
			TurnTimeTable = turnTimeTable;
			UseDevOption = useDevOption;
		}

		public object Clone() {
			return new DuelParameter(this);
		}

		/// <summary>
		/// Each getter indexes its array with (int)playerNo, so an array needs an entry for every
		/// PlayerNo used, or it throws IndexOutOfRangeException.
		/// </summary>
		public Leader GetLeader(PlayerNo playerNo) => leaders[(int)playerNo];
		public int GetInitialHP(PlayerNo playerNo) => initialHps[(int)playerNo];
		public int GetMaxHP(PlayerNo playerNo) => maxHps[(int)playerNo];
		public DeckInfo GetDeckInfo(PlayerNo playerNo) => deckInfos[(int)playerNo];

		public bool IsValid() {
			return true;
		}

		public Deck InstantiateDeck(Duel duel, PlayerNo playerNo) {
			// Player2's deck limit is the card count of the deck at index 0, while every other
			// player gets 0. For example, if that deck holds 40 cards, Player2's Deck is built
			// with limit 40.
			int limit = playerNo == PlayerNo.Player2 ? deckInfos[0].Cards.Count : 0;
			return new Deck(duel, deckInfos[(int)playerNo], playerNo, limit);
		}

		#region 入れ子

		/// <summary>
		/// The numeric values are explicit, so reordering the members keeps each value unchanged.
		/// </summary>
		public enum DuelType
		{
			RandomPVP = 0,
			FriendPVP = 1,
			RankingPVP = 2,
			PVE = 3,
			ServerPVE = 4,
			SpecialMission = 5,
			CampaignStage = 6,
			OriginalStory = 7,
			Trial = 8,
			Challenge = 9,
			Roguelike = 10,
			RankingPVE = 11,
			Replay = 12,
			Tutorial_Roguelike = 13,
			/// <summary>
			/// The operation stages are played as Trial (DuelFactory.CreateChallengeDuel); the same value under
			/// its menu name. Declared last, so Trial keeps its name in ToString.
			/// </summary>
			Operation = Trial,
		}

		#endregion
	}

	// ReSharper disable once InconsistentNaming
	public static class DuelTypeExtMethod
	{
		/// <summary>
		/// Because Operation equals Trial, every check below treats Operation exactly as it treats
		/// Trial.
		/// </summary>
		public static bool IsPvp(this DuelParameter.DuelType duelType) {
			return
				duelType == DuelParameter.DuelType.RandomPVP ||
				duelType == DuelParameter.DuelType.FriendPVP ||
				duelType == DuelParameter.DuelType.RankingPVP;
		}


		/// <summary>
		/// PVE is both scripted and networked, while ServerPVE is networked but not scripted.
		/// </summary>
		public static bool IsScripted(this DuelParameter.DuelType duelType) {
			return
				duelType == DuelParameter.DuelType.PVE ||
				duelType == DuelParameter.DuelType.SpecialMission ||
				duelType == DuelParameter.DuelType.CampaignStage ||
				duelType == DuelParameter.DuelType.OriginalStory ||
				duelType == DuelParameter.DuelType.Trial ||
				duelType == DuelParameter.DuelType.Roguelike;
		}


		/// <summary>
		/// Replay and Tutorial_Roguelike are in none of these groups, so every check returns false
		/// for them.
		/// </summary>
		public static bool IsNetworked(this DuelParameter.DuelType duelType) {
			return
				duelType == DuelParameter.DuelType.RandomPVP ||
				duelType == DuelParameter.DuelType.RankingPVP ||
				duelType == DuelParameter.DuelType.ServerPVE ||
				duelType == DuelParameter.DuelType.FriendPVP ||
				duelType == DuelParameter.DuelType.PVE ||
				duelType == DuelParameter.DuelType.RankingPVE ||
				duelType == DuelParameter.DuelType.Challenge;
		}

		public static bool IsDebugUsable(this DuelParameter.DuelType duelType) {
			return
				duelType == DuelParameter.DuelType.PVE ||
				duelType == DuelParameter.DuelType.ServerPVE ||
				duelType == DuelParameter.DuelType.SpecialMission ||
				duelType == DuelParameter.DuelType.OriginalStory ||
				duelType == DuelParameter.DuelType.Trial ||
				duelType == DuelParameter.DuelType.CampaignStage ||
				duelType == DuelParameter.DuelType.Roguelike;
		}


		/// <summary>
		/// Roguelike and PVE are scripted types, yet they are left out here.
		/// </summary>
		public static bool IsTurnMarkerOff(this DuelParameter.DuelType duelType) {
			return duelType == DuelParameter.DuelType.CampaignStage ||
			       duelType == DuelParameter.DuelType.SpecialMission ||
			       duelType == DuelParameter.DuelType.OriginalStory ||
			       duelType == DuelParameter.DuelType.Trial;
		}


		/// <summary>
		/// This is the three PVP types plus RankingPVE.
		/// </summary>
		public static bool IsDiscardVisualized(this DuelParameter.DuelType duelType) {
		    return duelType == DuelParameter.DuelType.FriendPVP ||
			       duelType == DuelParameter.DuelType.RankingPVP ||
			       duelType == DuelParameter.DuelType.RankingPVE ||
			       duelType == DuelParameter.DuelType.RandomPVP;
		}
	}
}

/*
 * Builds the parameters for a duel and, when a duel ends, sends the player on to the right result
 * or follow-up scene. DuelParameterFactory.Create records every card name in the given decks as
 * seen with CardModule, decides whether debug actions are enabled, and packs its inputs into a
 * DuelParameter. DuelSceneEndModule handles DuelEndMessage: it deletes the duel snapshot, then by
 * duel type returns to roguelike or runs the stage, PVE or PVP end handling, which counts cards
 * used per player through HistoryModule and dispatches state-switch messages. lastPvpWin is set to
 * false on registration and refreshed by RecordLastPvpResult; the ranking result screen reads it,
 * so RecordLastPvpResult must run before a ranking duel ends.
 */
using EvtaRel;
using EvtaRel.Duel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using static Melvezo.ToyModule;
using Protocol = ZenviRen.Protocol;
using AI = EvtaRel.Duel.AI;
using ZenviRen.Data;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	public static class DuelParameterFactory
	{
		/// <summary>
		/// DuelParameter를 생성
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static DuelParameter Create(DuelParameter.DuelType type, PlayerNo myPlayerNo, EvtaRel.Duel.Leader[] leaders, int[] hps, DeckInfo[] deckInfos, AI.AIMode[] aiModes, AI.AIScore[] aiScores, int aiPenaltyStat, int[] initialPlayerResources, int initialFieldResource)
		{
			// Card names from all decks go into one list, duplicates included, and the whole list
			// is passed to AddSeenCard in a single call.
			List<string> seenCard = new List<string>();
			foreach (var deckInfo in deckInfos)
			{
				seenCard.AddRange(deckInfo.Cards.Select(x => x.CardName));
			}
			var cardModule = GameSystem.FindModule<CardModule>();
			cardModule.AddSeenCard(seenCard);

			// Debug actions are on when the duel type allows them or the feature flag is on; the
			// flag can only turn them on, never off.
			bool enableDebugAction = type.IsDebugUsable();
			if (Melvezo.FeatureMatrix.Get("EnableDebugDuelAction") == Melvezo.FeatureOption.FeatureON)
			{
				enableDebugAction = true;
			}
			// The same hps array is passed for two consecutive arguments, so both refer to the
			// same values; turn time always comes from DB.TurnTime.
			return new DuelParameter(type, myPlayerNo, leaders, hps, hps, deckInfos, aiModes, aiScores, aiPenaltyStat, initialPlayerResources, initialFieldResource, DB.TurnTime, enableDebugAction);
		}



		public static int GetPlayerHp(int baseHp, int playerLevel, int leaderAdditionalHp)
		{
			// A level of 0 or less gets no bonus; any other level indexes LevelBonusTable
			// directly. Example: baseHp 30, level 5 whose entry has BonusHp 4, leader bonus 2
			// gives 36.
			var LevelBonusHp = playerLevel <= 0 ? 0 :LevelBonusTableData.LevelBonusTable[playerLevel].BonusHp;
			return baseHp + LevelBonusHp + leaderAdditionalHp;
		}
	}


	public class DuelSceneEndModule : Module
	{
		#region Injection
		[Injection]
		RewardModule rewardModule;
		[Injection]
		HistoryModule historyModule;
		[Injection]
		ArenaModule arenaModule;
		#endregion

		/// <summary>
		/// Previous ranking-season win flag; only the ranking branch of PvpEnd reads it.
		/// </summary>
		bool lastPvpWin;

		/// <summary>
		/// 결투 승패 메시지
		/// </summary>
		public class DuelEndMessage : MessageBase
		{
			public DuelParameter.DuelType DuelType;

			public PlayerNo MyPlayerNo;
			public PlayerNo OpponentPlayerNo;

			public string MyLeaderName;
			public string OpponentLeaderName;

			public string LastAttackerName;

			public DuelSceneParameter DuelSceneParameter;

			public bool IsWin;

			public TimeSpan DuelTime;

			public bool AbleToGetLoseReward = false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public DuelSceneEndModule()
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void OnRegistered()
		{
			lastPvpWin = false;
		}

		/// <summary>
		/// 진행중인 랭크시즌 결과의 승패를 캐시
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RecordLastPvpResult()
		{
			var rankingManager = GameSystem.FindModule<RankingManagerModule>();
			var lastSeasonData = rankingManager.GetLastSeasonData();
			lastPvpWin = lastSeasonData.lastWin;
		}

		/// <summary>
		/// 결투 승패 메시지를 받습니다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[Handler]
		private void OnHandle(DuelEndMessage msg)
		{
			// The snapshot is deleted first, for every duel type, including those that do nothing
			// else here.
			DuelSnapshot.DeleteData();

			switch (msg.DuelType)
			{
				// Tutorial roguelike duels, like any type not listed below, need nothing beyond
				// the snapshot deletion.
				case DuelParameter.DuelType.Tutorial_Roguelike:
					break;

				case DuelParameter.DuelType.PVE:
				case DuelParameter.DuelType.ServerPVE:
					PveEnd(msg);
					break;
				case DuelParameter.DuelType.Roguelike:

					var switchMsg = new MVStateModule.SwitchToRoguelike();
					// IsReset is the inverse of IsWin: it is true only after a loss.
					switchMsg.IsReset = !msg.IsWin;
					switchMsg.Dispatch();
					break;

				case DuelParameter.DuelType.SpecialMission:
				case DuelParameter.DuelType.CampaignStage:
				case DuelParameter.DuelType.OriginalStory:
				case DuelParameter.DuelType.Trial:
					StageEnd(msg);
					break;

				case DuelParameter.DuelType.RandomPVP:
				case DuelParameter.DuelType.FriendPVP:
				case DuelParameter.DuelType.Challenge:
					// Random, friend and challenge duels take PVP rewards, while ranking duels
					// below take ranking rewards; both go to PvpEnd, which branches on the duel
					// type again.
					PvpEnd(msg, rewardModule.GeneratePvpRewards(msg));
					break;

				case DuelParameter.DuelType.RankingPVP:
				case DuelParameter.DuelType.RankingPVE:
					PvpEnd(msg, rewardModule.GenerateRankingRewards(msg));
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// PVP 노드 종료처리
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void PvpEnd(DuelEndMessage end, RewardModule.PvpRewardResult rewardResult)
		{
			// Winner and loser are picked by flipping on IsWin, so on a loss the opponent's name
			// and player number become the winner's.
			string winner = end.IsWin ? end.DuelSceneParameter.MyName : end.DuelSceneParameter.OpponentName;
			string loser = end.IsWin ? end.DuelSceneParameter.OpponentName : end.DuelSceneParameter.MyName;

			PlayerNo winnerPlayerNo = end.IsWin ? end.MyPlayerNo : end.OpponentPlayerNo;
			PlayerNo loserPlayerNo = end.IsWin ? end.OpponentPlayerNo : end.MyPlayerNo;

			List<string> recruitTags = new List<string> { "Recruit" };
			List<string> actionTags = new List<string> { "ActionCard" };

			// Recruit and ActionCard tags each give one count per player from the duel history,
			// four counts in all.
			int usedCharacterCardOfWinner = historyModule.GetResult(winnerPlayerNo, recruitTags);
			int usedActionCardOfWinner = historyModule.GetResult(winnerPlayerNo, actionTags);

			int usedCharacterCardOfLoser = historyModule.GetResult(loserPlayerNo, recruitTags);
			int usedActionCardOfLoser = historyModule.GetResult(loserPlayerNo, actionTags);

			var elapsedTime = end.DuelTime;

			var pvpData = new ZenviRen.UI.PVP.ResultView.ShowResultView();
			pvpData.DuelType = end.DuelType;
			pvpData.Winner = winner;
			pvpData.Loser = loser;
			pvpData.WinnerNo = winnerPlayerNo;
			pvpData.LoserNo = loserPlayerNo;
			pvpData.ElapsedTime = elapsedTime;
			pvpData.UsedCharacterCardOfWinner = usedCharacterCardOfWinner;
			pvpData.UsedActionCardOfWinner = usedActionCardOfWinner;
			pvpData.UsedCharacterCardOfLoser = usedCharacterCardOfLoser;
			pvpData.UsedActionCardOfLoser = usedActionCardOfLoser;

			switch (end.DuelType)
			{
				case DuelParameter.DuelType.RankingPVP:
				case DuelParameter.DuelType.RankingPVE:
				{
					// The as-cast yields null when the scene parameter is not a
					// PVPDuelSceneParameter, and that null is passed on unchanged.
					var dsParam = end.DuelSceneParameter as PVPDuelSceneParameter;
					var msg = new MVStateModule.SwitchToRankResult();
					msg.PvpData = pvpData;
					msg.IsWin = end.IsWin;
					msg.LastWin = lastPvpWin;
					msg.MyPlayerNo = end.MyPlayerNo;
					msg.DsParam = dsParam;
					msg.ElapsedTime = elapsedTime;
					msg.Rewards = rewardResult.Rewards;
					msg.Dispatch();
				}
				break;

				case DuelParameter.DuelType.Challenge:
				{
					// When the arena is no longer available, the result screen is skipped and the
					// season-end coroutine runs instead.
					if (false == arenaModule.IsAvailableArena())
					{
						Chore.Execute(SwitchSceneAsyncOnChallengeSeasonEnd);
					}
					else
					{
						// The pre-duel score and tier are captured before ReadRanking; the cached
						// MyScore and MyTier win over PreMyInfo, so the callback can compare
						// before and after.
						int preScore = arenaModule.MyScore ?? arenaModule.PreMyInfo.tierScore;
						string preTier = arenaModule.MyTier ?? arenaModule.PreMyInfo.tier;
						var preTierIndex = DB.AdvancedArenaDataRepository.GetTierData(preTier).Index;

						arenaModule.ReadRanking(null, (my, top, near, friends) =>
						{
							var myInfo = arenaModule.ReadMyInfo();
							string tier = arenaModule.MyTier ?? myInfo.tier;
							var tierData = DB.AdvancedArenaDataRepository.GetTierData(tier);

							// A total of exactly one game means this was the first, so arena
							// pushes are scheduled and preScore is rebuilt from the current score.
							// On a win the current tier is used if its index is not above the
							// previous one, otherwise the previous tier; on a loss the reverse
							// test applies. Example: a win with tierScore 120 and WinScore 20
							// gives preScore 100 and ScoreVariation 20.
							bool isFirstGame = myInfo.win + myInfo.lose + myInfo.concede == 1;
							if (isFirstGame)
							{
								CreateArenaPush();
								if (end.IsWin)
								{
									string scoreTier = tierData.Index <= preTierIndex ? myInfo.tier : preTier;
									int winScore = DB.AdvancedArenaDataRepository.GetTierData(scoreTier).WinScore;
									preScore = myInfo.tierScore - winScore;
								}
								else
								{
									string scoreTier = tierData.Index >= preTierIndex ? myInfo.tier : preTier;
									int loseScore = DB.AdvancedArenaDataRepository.GetTierData(scoreTier).LoseScore;
									preScore = myInfo.tierScore - loseScore;
								}
							}

							int todaysWin = arenaModule.GetWinCount();
							// Win rate is a percentage over wins, losses and concedes: 3 wins, 1
							// loss and 0 concedes give 75.
							float winningRate = myInfo.win * 100f / (myInfo.win + myInfo.lose + myInfo.concede);
							int rank = arenaModule.MyRank ?? 0;
							// Rank falls back to 0 when MyRank is null; the ratio divides by the
							// size of the Top list, so rank 5 of 50 gives 10.
							float rankRatio = rank * 100f / arenaModule.Top.Count;

							var resultData = new ZenviRen.UI.DeulResult.DuelResultUI.AdvancedArenaResultData();
							resultData.Rank = rank;
							resultData.RankRatio = rankRatio;
							resultData.Tier = tier;
							resultData.TierIcon = tierData.Icon;
							resultData.TierIndex = tierData.Index;
							resultData.PreTierIndex = preTierIndex;
							resultData.Exp = myInfo.tierScore;
							resultData.ExpMax = tierData.ScoreMaxRange;
							resultData.Score = myInfo.tierScore;
							// The variation is the current score minus the score captured or
							// rebuilt above.
							resultData.ScoreVariation = myInfo.tierScore - preScore;
							resultData.Win = myInfo.win;
							resultData.TodaysWin = todaysWin;
							resultData.Lose = myInfo.lose;
							resultData.Concede = myInfo.concede;
							resultData.WinningRate = winningRate;

							// PVP 결과 메시지
							var msg = new MVStateModule.SwitchToDuelResult();
							msg.PvpData = pvpData;
							msg.StageData = null;
							msg.IsWin = end.IsWin;
							msg.DsParam = end.DuelSceneParameter;
							msg.Rewards = rewardResult.Rewards;
							msg.AdvancedArenaResultData = resultData;
							msg.LastAttackerName = end.LastAttackerName;
							msg.MyLeaderName = end.MyLeaderName;
							msg.Dispatch();
						});
					}
				}
				break;

				default:
				{ 
					// Random and friend PVP reach this branch and get the duel result screen
					// without arena data.
					var msg = new MVStateModule.SwitchToDuelResult();
					msg.PvpData = pvpData;
					msg.StageData = null;
					msg.IsWin = end.IsWin;
					msg.DsParam = end.DuelSceneParameter;
					msg.Rewards = rewardResult.Rewards;
					msg.LastAttackerName = end.LastAttackerName;
					msg.MyLeaderName = end.MyLeaderName;
					msg.Dispatch();
				}
				break;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		IEnumerator SwitchSceneAsyncOnChallengeSeasonEnd()
        {
			// The coroutine moves to the main menu if needed, waits one update, waits for any
			// scene transition to finish, waits for display, and only then opens the season-over
			// dialogue.
			var stateModule = GameSystem.FindModule<MVStateModule>();
			if (stateModule.CurrentState != MVStateModule.State.MainMenu)
			{
				new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
			}

			yield return WaitFor.Update();

			var st = GameSystem.FindModule<Presentation.SceneTransition>();
			if (st != null)
			{
				while (st.InTransition())
				{
					yield return WaitFor.Update();
				}
			}

			yield return WaitFor.OnDisplaying();

			{
				var message = new ZenviRen.UI.Modal.ModalModule.OpenDialogueMessage();
				message.Description = DB.LocalizationDataRepository.TranslateText("Text/Challenge/SeasonOverMessage");
				message.ConfirmText = DB.LocalizationDataRepository.TranslateText("Text/Button/Confirm");
				message.Dispatch();
			}
		}

		/// <summary>
        /// Stage(이동만 가능한 곳) 종료처리
        /// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void StageEnd(DuelEndMessage msg)
		{
			// Every type that OnHandle sends here is listed, so stageData is assigned by
			// StoryModeConverter before use.
			StageDataBase stageData = null;

            switch (msg.DuelType)
            {
            
				case DuelParameter.DuelType.SpecialMission:
				case DuelParameter.DuelType.CampaignStage:
				case DuelParameter.DuelType.OriginalStory:
				case DuelParameter.DuelType.Trial:
					stageData = StoryModeConverter.GetStageData(msg.DuelType, msg);
					break;
            }


			var comicsSceneName = StoryModeConverter.GetAfterComicsScene(msg.DuelType, msg);

			// Rewards are generated before the branch, so they are produced even when the comics
			// scene is shown and the rewards are not put on that message.
			var rewardResult = rewardModule.GenerateStageReward(msg, stageData);

			// With no comics scene the stage result screen opens; otherwise the comics scene opens
			// with the stage ID.
			if (comicsSceneName.IsNullOrEmpty())
			{
				// 스테이지 결과 메시지
				var result = new MVStateModule.SwitchToDuelResult();
				result.StageData = stageData;
				result.IsWin = msg.IsWin;
				result.Rewards = rewardResult.Rewards;
				result.LastAttackerName = msg.LastAttackerName;
				result.MyLeaderName = msg.MyLeaderName;
				result.DsParam = msg.DuelSceneParameter;
				result.Dispatch();

			}
			else
			{
				// 스테이지 만화로 메시지
				var result = new MVStateModule.SwitchToCampaignComics();
				result.SceneName = comicsSceneName;
				result.ComicsStageID = stageData.ID;
				result.Dispatch();
			}
		}

		/// <summary>
		/// AI노드 종료처리
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void PveEnd(DuelEndMessage end)
		{
			// Builds the same summary as PvpEnd's default branch, but with no reward generation.
			var winner = end.IsWin ? end.DuelSceneParameter.MyName : end.DuelSceneParameter.OpponentName;
			var loser = end.IsWin ? end.DuelSceneParameter.OpponentName : end.DuelSceneParameter.MyName;

			var winnerNo = end.IsWin ? end.MyPlayerNo : end.OpponentPlayerNo;
			var loserNo = end.IsWin ? end.OpponentPlayerNo : end.MyPlayerNo;

			List<string> recruitTags = new List<string> { "Recruit" };
			List<string> actionTags = new List<string> { "ActionCard" };

			int usedCharacterCardOfWinner = historyModule.GetResult(winnerNo, recruitTags);
			int usedActionCardOfWinner = historyModule.GetResult(winnerNo, actionTags);

			int usedCharacterCardOfLoser = historyModule.GetResult(loserNo, recruitTags);
			int usedActionCardOfLoser = historyModule.GetResult(loserNo, actionTags);

			var elapsedTime = end.DuelTime;

			var pvpData = new ZenviRen.UI.PVP.ResultView.ShowResultView();
			pvpData.DuelType = end.DuelType;
			pvpData.Winner = winner;
			pvpData.Loser = loser;
			pvpData.WinnerNo = winnerNo;
			pvpData.LoserNo = loserNo;
			pvpData.ElapsedTime = elapsedTime;
			pvpData.UsedCharacterCardOfWinner = usedCharacterCardOfWinner;
			pvpData.UsedActionCardOfWinner = usedActionCardOfWinner;
			pvpData.UsedCharacterCardOfLoser = usedCharacterCardOfLoser;
			pvpData.UsedActionCardOfLoser = usedActionCardOfLoser;

            // PVP 결과 메시지
            var msg = new MVStateModule.SwitchToDuelResult();
            msg.PvpData = pvpData;
            msg.StageData = null;
            msg.IsWin = end.IsWin;
            msg.DsParam = end.DuelSceneParameter;
            // An empty reward list means the result screen gets no rewards for PVE duels.
            msg.Rewards = new List<IEnumerable<ZenviRen.UI.MailRewardData>>();
            msg.LastAttackerName = end.LastAttackerName;
            msg.MyLeaderName = end.MyLeaderName;
            msg.Dispatch();
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void CreateArenaPush()
		{
			// Without a last season there is no end time, so no pushes are scheduled.
			if (arenaModule.LastSeason == null)
				return;

			var end = arenaModule.LastSeason.endTime.Value;
			var timeZone = TimeZone.CurrentTimeZone;
			// The season end is read as UTC and converted to local time; the close push fires one
			// hour before it and the reward push one hour after.
			var endTime = timeZone.ToLocalTime(end.ToDateTime(SilvervineServerEngine.Timezone.UTC));
			var rewardTime = endTime.AddHours(-1);

			var push = new ToyLocalPush();
			push.localPushType = LocalPushType.ChallengeClose;
			push.pushMsg = DB.LocalizationDataRepository.TranslateText("Text/Push/ArenaEnd");
			push.sendTime = rewardTime;
			push.Dispatch();

			var arenaRewardTime = endTime.AddHours(1);
			var arenaRewardPush = new ToyLocalPush();
			arenaRewardPush.localPushType = LocalPushType.ChallengeReward;
			arenaRewardPush.pushMsg = DB.LocalizationDataRepository.TranslateText("Text/Push/ArenaReward");
			arenaRewardPush.sendTime = arenaRewardTime;
			arenaRewardPush.Dispatch();
		}
	}
}

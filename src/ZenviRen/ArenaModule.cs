/*
 * Client-side state for the advanced challenge arena. It holds the current season and schedule and
 * the player's ranking snapshot. It also gates duel starts on whether the running season has
 * passed its end time. Season info is fetched at login and again through ReadSeasonInfo, and
 * IsAvailableArena and ReadMyInfo give useful results only after one of these has set LastSeason.
 * Starting a duel blocks input with a waiting indicator, asks the server for an opponent, then
 * builds the duel with the stored season record. Server call failures are logged, and only a
 * failed duel start also shows a dialogue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SilvervineServerEngine;
using EvtaRel;
using Melvezo;
using MVTCG.Network;
using ZenviRen.Protocol;
using ZenviRen.UI.Modal;
using static ZenviRen.Data.DB;
using ZenviRen.UI.Battle;
using ZenviRen.DuelScene;

namespace ZenviRen
{

public class ArenaModule : Module 
{

	[Injection]
	private ServerDataModule serverData;
	[Injection]
	private DeckModule deckModule;

	public ScheduleRow Schedule {get; private set;}

	public PVPSeason LastSeason {get; private set;}

	public string MyTier {get; private set;}
	public int? MyRank {get; private set;}
	public int? MyScore {get; private set;}
	public int? TotalUserCount {get; private set;}

	public List<ChallengeUserInfo> Top;
	public List<ChallengeUserInfo> Near;
	public List<ChallengeUserInfo> Friends;

	/// <summary>
	/// Set while a StartDuelCall request is in flight so that a repeated call is ignored. Both the
	/// success and failure callbacks clear it.
	/// </summary>
	private bool isStartingDuel;

	public ChallengeSeasonRecordRow PreMyInfo {get; private set;}

	[Handler]
	private void OnHandle(LoginModule.LoginSuccessMessage msg)
	{
		// Fills Schedule and LastSeason without notifying anyone. Anything that reads them before
		// this returns sees null.
		GameSystem.FindModule<RPCModule>().Challenge.ReadSeasonInfoAsync(EvtaRel.ChallengeType.Advanced, result=>{
			Schedule = result.schedule;
			LastSeason = result.lastSeason;
		}, result=>{
			Trace.Error("Arena ReadSeasonInfo is Failed:" + result.msg);
		});
	}
		
	public class StartDuelCall : MessageBase {}

	[Handler]
	public void OnHandle(StartDuelCall msg)
	{
		// This check comes before the in-flight guard, so an ended season shows the notice even
		// while a start request is pending.
		if (IsAvailableArena() == false)
		{
			new ModalModule.OpenDialogueMessage () 
			{
				Description = LocalizationDataRepository.TranslateText("Text/Arena/End/Notice"),
				ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
				OnConfirmAction = (() => 
				{
					new MVStateModule.SwitchToState (MVStateModule.State.MainMenu).Dispatch ();
				})
			}.Dispatch ();
			return;
		}

		if (isStartingDuel) return;
		isStartingDuel = true;
		
		// InputBlock keeps the player from acting on the screen until one of the callbacks hides
		// the indicator.
		new UI.WaitingIndicatorModule.Show() {Delay = 0.1f, InputBlock=true}.Dispatch();
		var rpcModule = Melvezo.GameSystem.FindModule<RPCModule>();
		rpcModule.Challenge.StartDuelAsync(EvtaRel.ChallengeType.Advanced, deckModule.CurrentDeckIndex, 
		result=>{
			new UI.WaitingIndicatorModule.Hide().Dispatch();
			// ReadMyInfo runs before the flag is cleared and reads LastSeason, so it returns null if
			// the season info was never loaded.
			DuelFactory.CreateDuel(result.opponent, ReadMyInfo());
			isStartingDuel = false;
		}, result=>{
			isStartingDuel = false;
			new UI.WaitingIndicatorModule.Hide().Dispatch();
			new ModalModule.OpenDialogueMessage () 
			{
				Description = LocalizationDataRepository.TranslateText("Text/Arena/End/Notice"),
				ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
				OnConfirmAction = (() => 
				{
					new MVStateModule.SwitchToState (MVStateModule.State.MainMenu).Dispatch ();
				})
			}.Dispatch ();
			Trace.Error("Arena Duel Start is Failed:" + result.msg);
		});
	}

	public class Playable : QueryBase
	{
		public bool SwitchToBattleScene {get; set;}
		public bool ShowMessage {get; set;} = false;
	}

	[Handler]
	private bool OnQuery(Playable msg)
	{
		// When the arena is closed, OnComplete returns to the main menu if SwitchToBattleScene is
		// set, and otherwise refreshes the battle unlock state. With ShowMessage set, it waits for
		// the dialogue to be confirmed first.
		var isPlayable = IsAvailableArena();
		if (isPlayable == false)
		{
			void OnComplete()
			{
				if (msg.SwitchToBattleScene)
				{
					new MVStateModule.SwitchToState (MVStateModule.State.MainMenu).Dispatch ();
				}
				else
				{
					new BattleModule.RefreshUnlock().Dispatch();
				}
			}
			if(msg.ShowMessage)
			{
				new ModalModule.OpenDialogueMessage () 
				{
					Description = LocalizationDataRepository.TranslateText("Text/Arena/End/Notice"),
					ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
					OnConfirmAction = OnComplete
				}.Dispatch ();
			}
			else
			{
				OnComplete();
			}
		}
		return isPlayable;
	}

	public int GetWinCount()
	{
		int winCount = 0;
		if (this.serverData.User.ChallengeDailyStorage.TryRead() is ChallengeDailyStorageRow storageRow)
		{
			// The stored win count only counts for the current epoch date under the penalty
			// border. A row dated on an earlier day therefore yields 0.
			var today = EpochDate<EpochDateBorder.BorderChallengePenalty>.FromTimestamp(Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC));
			if (storageRow.date == today)
			{
				winCount = storageRow.challengeWinCount;
			}
		}
		return winCount;
	}

	public void ReadSeasonInfo(Action<PVPSeason, ScheduleRow> success)
	{
		var rpcModule = Melvezo.GameSystem.FindModule<RPCModule>();

		rpcModule.Challenge.ReadSeasonInfoAsync(EvtaRel.ChallengeType.Advanced, 
		result=>{
			LastSeason = result.lastSeason;
			Schedule = result.schedule;
			success(result.lastSeason, result.schedule);
		}, result=>{
			Trace.Error("Challenge ReadSeasonInfo is Failed:" + result.msg);
		});
	}
	public void ReadRanking(string seasonKey, Action<int?, List<ChallengeUserInfo>, List<ChallengeUserInfo>, List<ChallengeUserInfo>> success)
	{
		var rpcModule = Melvezo.GameSystem.FindModule<RPCModule>();

		rpcModule.Challenge.ReadRankingAsync(seasonKey,
		result=>{
			MyTier = result.myInfo?.tier;
			// A missing rank or score becomes 0 rather than null, while MyTier stays null. Callers
			// of success never get a null rank.
			MyRank = result.myInfo?.rank ?? 0;
			MyScore = result.myInfo?.score ?? 0;
			TotalUserCount = result.totalCount;
			Top = result.topRankers;
			Near = result.nearbyRankers;
			Friends = result.friends;
			success(MyRank, Top, Near, Friends);
		}, result=>{
			Trace.Error("Challenge ReadRanking is Failed:" + result.msg);
		});
	}

	public ChallengeSeasonRecordRow ReadMyInfo()
	{
		// Takes the record with the highest RowId. It is re-read by key and cached only when it
		// belongs to LastSeason. Otherwise the method returns null and leaves PreMyInfo unchanged.
		var sortedRows = serverData.User.ChallengeSeasonRecord.ReadAll().OrderBy(x => x.RowId);
		var row = sortedRows.LastOrDefault();
		if (row != null && LastSeason != null && row.rankingName == LastSeason.seasonKey)
		{
			var seasonKey = row.rankingName;
			var result = serverData.User.ChallengeSeasonRecord.ReadByKey(seasonKey);
			PreMyInfo = result;
			return result;
		}
		return null;
	}

	public void ReadRewardInfo(Action<bool, int?, ChallengeSeasonRecordRow> success)
	{
		var rpcModule = Melvezo.GameSystem.FindModule<RPCModule>();

		rpcModule.Challenge.ReadRewardInfoAsync(
		result=>{
			success(result.available, result.rank, result.record);
		}, result=>{
			Trace.Error("Challenge ReadRewardInfoAsync is Failed:" + result.msg);
		});
	}

	public void ReceiveReward(Action success)
	{
		var rpcModule = Melvezo.GameSystem.FindModule<RPCModule>();

		rpcModule.Challenge.ReceiveRewardAsync(
		result=>{
			success();
		}, result=>{
			Trace.Error("Challenge ReceiveRewardAsync is Failed:" + result.msg);
		});
	}

	public bool IsAvailableArena()
	{
		Timestamp time = Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);
		Timestamp bor;
		// The end time applies only while the phase is Running. With no season, no end time or
		// another phase, bor equals now, so time < bor is false and the arena reads as closed. For
		// example, if endTime is ten minutes ahead while the season is Running, the method returns
		// true.
		if (LastSeason != null && LastSeason.endTime != null 
			&& LastSeason.phase == SeasonPhase.Running)
		{
			bor = LastSeason.endTime.Value;
		}
		else
		{
			bor = time;
		}

		return time < bor;
	}

	public void InitArenaState()
	{
		// The reward read starts only after the season read succeeds. If either call fails, no
		// InitArenaStateCall is dispatched and only a log entry remains.
		this.ReadSeasonInfo((season_, schedule_) => {
			this.ReadRewardInfo((isAvailable, rank, record) => {
				new MainMenuModule.InitArenaStateCall()
				{
					IsOpen = isAvailable,
					ArenaRank = rank,
					ArenaSeasonRecord = record,
					Season = season_,
					Schedule = schedule_
				}.Dispatch();
			});
		});
	}
}

}

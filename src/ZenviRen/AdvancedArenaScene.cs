/*
 * Builds the arena preparation screen once ranking data has been requested and returned. On
 * registration it asks arenaModule for rankings, pushes an "Arena" history entry whose back action
 * switches to the main menu, and dispatches a Tapjoy placement for "EnterArena". When the ranking
 * callback runs, InitializeArena dispatches UI messages for the player's record, deck toggles,
 * scroll toggles and start button. It also stores three refresh closures in refreshCall, and a
 * later RefreshCall message runs one of them by index.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZenviRen.Protocol;
using ZenviRen.UI;
using ZenviRen.UI.ArenaPreparation;
using EvtaRel;
using Melvezo;
using SilvervineServerEngine;
using UnityEngine;

namespace ZenviRen
{
	public class AdvancedArenaScene : Module
	{
		[Injection]
		private ArenaModule arenaModule;

		private List<Action> refreshCall = new List<Action>();

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnRegistered()
		{
			// The callback ignores its ranking arguments, so InitializeArena reads everything back
			// from arenaModule. UI setup happens only when ReadRanking invokes this callback.
			this.arenaModule.ReadRanking(null, delegate(int? my_, List<ChallengeUserInfo> top_, List<ChallengeUserInfo> near_, List<ChallengeUserInfo> friends_)
			{
				this.InitializeArena();
			});
			new UIHistoryModule.PushHistory
			{
				Name = "Arena",
				NameKey = "Text/UIHistory/UIHistoryData/Name/Arena",
				OnBack = delegate()
				{
					new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch(null);
				}
			}.Dispatch(null);
			(new Melvezo.ToyModule.CreateTapjoyPlacement
			{
				placementID = "EnterArena"
			}).Dispatch(null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeArena()
		{
			if (this.arenaModule != null)
			{
				ChallengeSeasonRecordRow row = this.arenaModule.ReadMyInfo();
				// With no season record, InitMyInfo is sent with all of its fields left at their
				// defaults.
				if (row != null)
				{
					int winCount = this.arenaModule.GetWinCount();
					new ArenaPreparationUIController.InitMyInfo
					{
						// Missing values fall back: tier becomes an empty string, rank and total
						// count become 0, score becomes the row's tierScore, and the penalty reset
						// time becomes Timestamp.LongTimeAgo.
						Tier = (this.arenaModule.MyTier ?? string.Empty),
						Rank = ((this.arenaModule.MyRank != null) ? this.arenaModule.MyRank.Value : 0),
						TotalUserCount = ((this.arenaModule.TotalUserCount != null) ? this.arenaModule.TotalUserCount.Value : 0),
						Win = row.win,
						TodayWin = winCount,
						Lose = row.lose,
						Concede = row.concede,
						Score = ((this.arenaModule.MyScore != null) ? this.arenaModule.MyScore.Value : row.tierScore),
						PenaltyResetTime = ((this.arenaModule.LastSeason != null && this.arenaModule.LastSeason.endTime != null) ? this.arenaModule.LastSeason.endTime.Value : Timestamp.LongTimeAgo)
					}.Dispatch(null);
				}
				else
				{
					new ArenaPreparationUIController.InitMyInfo().Dispatch(null);
				}
				// Position 0 refreshes the near-ranking list and sends nothing when that list is
				// empty.
				this.refreshCall.Add(delegate()
				{
					if (this.arenaModule != null && this.arenaModule.Near.Count > 0)
					{
						new ArenaPreparationUIController.InitRankerList
						{
							Ranker = this.arenaModule.Near,
							IsTop = false
						}.Dispatch(null);
					}
				});
				// Position 1 refreshes the top-ranking list under the same empty check.
				this.refreshCall.Add(delegate()
				{
					if (this.arenaModule != null && this.arenaModule.Top.Count > 0)
					{
						new ArenaPreparationUIController.InitRankerList
						{
							Ranker = this.arenaModule.Top,
							IsTop = true
						}.Dispatch(null);
					}
				});
				// Position 2 always re-sends the rating range list.
				this.refreshCall.Add(delegate()
				{
					new ArenaPreparationUIController.InitRatingRangeList().Dispatch(null);
				});
				new ArenaPreparationUIController.InitDeckToggles().Dispatch(null);
				new ArenaPreparationUIController.InitDeckToggleIndex().Dispatch(null);
				// Toggle indices 0, 1 and 2 match the refreshCall positions. Near and top are
				// enabled only when they have entries, and every toggle is set with sound muted.
				new ArenaPreparationUIController.SetScrollToggleStatus
				{
					Index = 0,
					IsEnable = (this.arenaModule.Near.Count > 0),
					MuteSound = true
				}.Dispatch(null);
				new ArenaPreparationUIController.SetScrollToggleStatus
				{
					Index = 1,
					IsEnable = (this.arenaModule.Top.Count > 0),
					MuteSound = true
				}.Dispatch(null);
				new ArenaPreparationUIController.SetScrollToggleStatus
				{
					Index = 2,
					IsEnable = true,
					MuteSound = true
				}.Dispatch(null);
				// The initial tab is near when it has entries, otherwise rating range. For
				// example, with an empty Near list and five Top entries, index stays 2.
				int index = 2;
				if (this.arenaModule.Near.Count > 0)
				{
					index = 0;
				}
				new ArenaPreparationUIController.InitScrollToggleIndex
				{
					Index = index
				}.Dispatch(null);
				PVPSeason seasonData = this.arenaModule.LastSeason;
				// Start is interactable only when a last season exists and its phase is not
				// Finishing.
				new ArenaPreparationUIController.InitStartButton
				{
					Interactable = (seasonData != null && seasonData.phase != SeasonPhase.Finishing)
				}.Dispatch(null);
			}
		}

		[Handler]
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnHandle(AdvancedArenaScene.RefreshCall msg)
		{
			// CurrentIndex must be 0–2 and InitializeArena must already have run; otherwise the
			// List indexer throws ArgumentOutOfRangeException.
			this.refreshCall[msg.CurrentIndex]();
		}

		public class RefreshCall : MessageBase
		{
			public int CurrentIndex { get; set; }

			public RefreshCall()
			{
			}
		}
	}
}

/*
 * Runs the battle menu. On registration it finds each banner's status selectors, turns on the
 * new-content marks, and starts an unlock chore. The chore hides locked feature banners and reads
 * arena season and reward info into cached fields. It then waits for its own InitializeWait
 * message before it sets the matching and operation unlock states and dispatches the
 * contents-select initialization. Each banner press arrives as a message whose handler plays a
 * click sound, checks unlock or playability, clears the mode's indicator, and then switches state
 * or opens the deck select popup. The cached arena fields later fill the arena reward popup.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Melvezo;
using DG.Tweening;
using ZenviRen.UI;
using ZenviRen.Data;
using ZenviRen.Sound;
using ZenviRen.Protocol;
using ZenviRen.DuelScene;
using ZenviRen.ReddotIndicator;
using ZenviRen.UI.Modal;
using DuelParameter = EvtaRel.Duel.DuelParameter;

namespace ZenviRen.UI.Battle
{
	using static ZenviRen.Data.DB;
	public partial class BattleModule : Melvezo.Module
	{
		/// <summary>
		/// Banner roots set in the inspector; InitButton looks up their status selectors, and
		/// InitUnlock passes each banner's parent to the unlock calls.
		/// </summary>
		[SerializeField] private Transform advancedArenaBanner;
		[SerializeField] private Transform aiBanner;
		[SerializeField] private GameObject challengeBanner;
		[SerializeField] private GameObject randomPVPBanner;
		[SerializeField] private Transform rankPVPBanner;
		[SerializeField] private GameObject specialMission;
		#region Module

		[Injection]
		ReddotIndicatorModule indicatorModule;
		[Injection]
		MVTCG.Network.ServerDataModule serverDataModule;
		[Injection]
		DeckModule deckModule;
		[Injection]
		ArenaModule arenaModule;

		#endregion Module

		#region Inspector Property

		/// <summary>
		/// Assigned in InitButton, so they are unset until OnRegistered has run.
		/// </summary>
		StatusSelector challengeUnlockSelector;
		StatusSelector randomPVPUnlockSelector;
		StatusSelector aiStartButton;
		StatusSelector specialMissionButton;
		StatusSelector challengeStartButton;
		StatusSelector randomPVPStartButton;
		StatusSelector advancedArenaStartButton;
		StatusSelector rankPVPStartButton;

		#endregion Inspector Property

		#region Member Variable
		/// <summary>
		/// Stays null until the reward info callback runs; the reward popup shows rank 0 while it
		/// is null.
		/// </summary>
		int? arenaRank;
		/// <summary>
		/// Taken from the last colon-separated part of the season key, so a key ending in ":12"
		/// gives 12.
		/// </summary>
		int arenaSeasonNumber;
		/// <summary>
		/// Null until the reward info callback runs, and the reward handler reads its fields
		/// without a check.
		/// </summary>
		ChallengeSeasonRecordRow arenaSeasonRecord;

		#endregion Member Variable
		
		#region Member Method

		/// <summary>
		/// InitButton must run first because InitIndicator sets marks on the selectors it assigns.
		/// </summary>
		public override void OnRegistered()
		{
            InitButton();
			
			InitIndicator();

			// Kept in a field so the RefreshUnlock handler can cancel and rerun the same chore.
			unlockChore = Chore.Create(InitUnlock);
			unlockChore.Execute();

			new ToyModule.CreateTapjoyPlacement()
			{
			placementID = "EnterBattle1"
			}.Dispatch();
		}

		void InitButton()
		{
			challengeUnlockSelector = challengeBanner.GetComponent<StatusSelector>();
			randomPVPUnlockSelector = randomPVPBanner.GetComponent<StatusSelector>();
			aiStartButton = aiBanner.FindChildByName<StatusSelector>("StartButton");
			specialMissionButton = specialMission.FindChild<StatusSelector>("StartButton");
			challengeStartButton =  challengeBanner.FindChildByName<StatusSelector>("StartButton");
			randomPVPStartButton = randomPVPBanner.FindChildByName<StatusSelector>("StartButton");
			advancedArenaStartButton = advancedArenaBanner.FindChildByName<StatusSelector>("StartButton");
			rankPVPStartButton = rankPVPBanner.FindChildByName<StatusSelector>("StartButton");
		}

		/// <summary>
		/// Coroutine run by unlockChore, which the RefreshUnlock handler can cancel and restart
		/// from the top.
		/// </summary>
		IEnumerator InitUnlock()
		{
			new UnlockMessage.FeatureHideCall()
			{
				FeatureKey = "AIPractice",
				FeatureObject = aiBanner.transform.parent.gameObject
			}.Dispatch();
			new UnlockMessage.FeatureHideCall()
			{
				FeatureKey = "Matching",
				FeatureObject = randomPVPBanner.transform.parent.gameObject
			}.Dispatch();
			new UnlockMessage.FeatureHideCall()
			{
				FeatureKey = "Operation",
				FeatureObject = challengeBanner.transform.parent.gameObject
			}.Dispatch();
			new UnlockMessage.FeatureHideCall()
			{
				FeatureKey = "ArenaPreparation",
				FeatureObject = advancedArenaBanner.transform.parent.gameObject
			}.Dispatch();
			// The rank banner goes through FeatureMatrix directly instead of a FeatureHideCall
			// message.
			Melvezo.FeatureMatrix.SetFeatureButtonState("RankStandby", rankPVPBanner.transform.parent.gameObject);

			// Reward info is read only inside the season callback, so both results are present
			// when the arena fields and button are set.
			arenaModule.ReadSeasonInfo((season_, schedule_) =>
			{
				// Returning here means InitializeWait is never dispatched, and the coroutine stays
				// at its wait.
				if (arenaModule == null)
					return;
				arenaModule.ReadRewardInfo((isAvailable, rank, record) =>
				{
					arenaRank = rank;
					arenaSeasonRecord = record;

					// The last segment must be integer text, or int.Parse throws inside the
					// callback. Without a season key, the previous season number is kept.
					if (season_ != null && season_.seasonKey != null)
						arenaSeasonNumber = int.Parse(season_.seasonKey.Split(new char[] { ':' }).Last());

					new ArenaButton.InitializeArenaButton()
					{
						Season = season_,
						Schedule = schedule_,
						IsSeasonReward = isAvailable
					}.Dispatch();

					// Sent only after the arena fields are stored, which releases the wait below.
					new BattleModule.InitializeWait().
						Dispatch();
				});
			});

			yield return WaitFor.Message<InitializeWait>();

			bool randomPVPUnlock = false;
			// If the query goes unanswered, randomPVPUnlock stays false and the selector is left
			// unchanged.
			UnlockMessage.IsAvailableProgressQuery isAvailableProgressQueryMessage = new UnlockMessage.IsAvailableProgressQuery("Matching", false);
			if (isAvailableProgressQueryMessage.Query())
			{
				randomPVPUnlock = isAvailableProgressQueryMessage.IsAvailable;
				if (randomPVPUnlockSelector != null)
					randomPVPUnlockSelector.Set(isAvailableProgressQueryMessage.IsAvailable ? "Unlock" : "LowLevel");
			}

			bool challengeUnlock = false;
			UnlockMessage.IsAvailableProgressQuery isAvailableProgressQueryMessage2 = new UnlockMessage.IsAvailableProgressQuery(MVStateModule.State.Operation, false);
			if (isAvailableProgressQueryMessage2.Query())
			{
				challengeUnlock = isAvailableProgressQueryMessage2.IsAvailable;
				if (challengeUnlockSelector != null)
					challengeUnlockSelector.Set(isAvailableProgressQueryMessage2.IsAvailable ? "Unlock" : "LowLevel");
			}
			
			// Sends the two flags, which are false unless their queries were answered with an
			// available result.
			BattleContentsSelect.Initialize msg = new BattleContentsSelect.Initialize();
			msg.ChallengeUnlock = challengeUnlock;
			msg.RandomPVPUnlock = randomPVPUnlock;
			msg.Dispatch();
		}

		/// <summary>
		/// Expects InitButton to have run. Each mode whose content status is on gets the
		/// NEW_MARK_ON state on its start button.
		/// </summary>
		void InitIndicator()
		{
			if (indicatorModule.GetContentStatus(IndicatorData.SpecialMission))
			{
				specialMissionButton.GetComponent<StatusSelector>().Set(ReddotIndicatorModule.NEW_MARK_ON);
			}
			if (indicatorModule.GetContentStatus(IndicatorData.AIPractice))
				aiStartButton.Set(ReddotIndicatorModule.NEW_MARK_ON);
			if (indicatorModule.GetContentStatus(IndicatorData.Challenge))
				challengeStartButton.Set(ReddotIndicatorModule.NEW_MARK_ON);
			if (indicatorModule.GetContentStatus(IndicatorData.RandomPVP))
				randomPVPStartButton.Set(ReddotIndicatorModule.NEW_MARK_ON);
			if (indicatorModule.GetContentStatus(IndicatorData.AdvancedArena))
				advancedArenaStartButton.Set(ReddotIndicatorModule.NEW_MARK_ON);
			if (indicatorModule.GetContentStatus(IndicatorData.RankPVP))
				rankPVPStartButton.Set(ReddotIndicatorModule.NEW_MARK_ON);
		}

		#endregion Member Method

		#region Message Handler
		public class RefreshUnlock : MessageBase
		{
		}

		public class InitializeWait : MessageBase
		{
		}

		/// <summary>
		/// Created in OnRegistered; this handler would fail if it ran before that.
		/// </summary>
		Chore unlockChore;
		[Handler]
		void OnHandler(RefreshUnlock msg)
		{
			// Cancel then Execute restarts the coroutine, so the hide calls, the arena reads and
			// the unlock queries all run again.
			unlockChore.Cancel();
			unlockChore.Execute();
		}

		[Handler]
		void OnHandler(BattleMessage.GoSpecialMission msg)
		{
			SoundModule.PlayUISound(UISound.Click);
			
			// Reads the first entry of the mission table, so an empty table makes First throw.
			var beginable = SpecialMissionDataManager.MissionDataTable.First().Value;

			switch (beginable.ClearData.State)
			{
				// Only the ToClear state plays the chapter intro scene first; every other state
				// enters the mission directly.
				case StageState.ToClear:
				{
					UnlockMessage.IsAvailableProgressQuery unlockQuery
						= new UnlockMessage.IsAvailableProgressQuery("SpecialMission");
					// The press is blocked only when the query is answered and reports
					// unavailable; an unanswered query lets it through.
					if (unlockQuery.Query() && unlockQuery.IsAvailable == false)
					{
						return;
					}
					
					if (indicatorModule.GetContentStatus(IndicatorData.SpecialMission))
					{
						var indicatorMessage = new ReddotMessage.UpdateIndicatorMessage();
						indicatorMessage.Type = IndicatorData.SpecialMission;
						indicatorMessage.IsIndicate = false;
						indicatorMessage.Dispatch();
					}
					
					new MVStateModule.SwitchToSpecialMissionIntro()
					{
						SceneName = "SpecialMissionIntroChapter1",
						NextAction = () =>
						{
							new MVStateModule.SwitchToSpecialMission()
							{
								StageId = null,
							}.Dispatch();
						},
						StageID = 0
					}.Dispatch();
					break;
				}
				default:
				{
					if (indicatorModule.GetContentStatus(IndicatorData.SpecialMission))
					{
						var indicatorMessage = new ReddotMessage.UpdateIndicatorMessage();
						indicatorMessage.Type = IndicatorData.SpecialMission;
						indicatorMessage.IsIndicate = false;
						indicatorMessage.Dispatch();
					}

					new MVStateModule.SwitchToSpecialMission()
					{
						StageId = null
					}.Dispatch();

					new ToyModule.CreateTapjoyPlacement()
					{
						placementID = "EnterSpecialMission"
					}.Dispatch();
					break;
				}
			}
		}

		[Handler]
		void OnAIPracticeButton(BattleMessage.GoAIPractice msg)
		{
			SoundModule.PlayUISound(UISound.Click);
			StartAIPractice();
		}

		/// <summary>
		/// Public, so it can start AI practice without the button message; it returns early when
		/// the unlock query reports unavailable.
		/// </summary>
		public void StartAIPractice()
		{
			UnlockMessage.IsAvailableProgressQuery isAvailableBeginAIPractice = new UnlockMessage.IsAvailableProgressQuery("AIPractice");
			if (isAvailableBeginAIPractice.Query() && isAvailableBeginAIPractice.IsAvailable == false)
			{
				return;
			}
			new ToyModule.CreateTapjoyPlacement()
			{
				placementID = "EnterAISimulation"
			}.Dispatch();
			// The indicator is cleared and the deck stored only when the player picks a deck in
			// the popup, not when the popup opens.
			new ModalModule.OpenDeckSelectPopup() { OnClickSelect = () =>
			{
				if (indicatorModule.GetContentStatus(IndicatorData.AIPractice))
				{
					new ReddotMessage.UpdateIndicatorMessage
					{
						Type = IndicatorData.AIPractice,
						IsIndicate = false
					}.Dispatch();
				}
				
				// The current deck is copied into ScriptedDeckInfo before it is saved as the
				// recent PVE deck and the duel is created.
				deckModule.ScriptedDeckInfo = deckModule.GetDeckInfoByIndex(deckModule.CurrentDeckIndex);
				RecentDeckHandler.SaveCurrentDuel(deckModule.ScriptedDeckInfo, DuelParameter.DuelType.PVE);

				DuelFactory.CreateDuel(true);
			}}.Dispatch();
		}

		[Handler]
		void OnChallengeButton(BattleMessage.GoChallenge msg)
		{
			SoundModule.PlayUISound(UISound.Click);
			// The indicator is cleared before the state switch, so it is off by the time the
			// operation state loads.
			if (indicatorModule.GetContentStatus(IndicatorData.Challenge))
			{
				var indicatorMessage = new ReddotMessage.UpdateIndicatorMessage();
				indicatorMessage.Type = IndicatorData.Challenge;
				indicatorMessage.IsIndicate = false;
				indicatorMessage.Dispatch();
			}
			new MVStateModule.SwitchToState(MVStateModule.State.Operation).Dispatch();

			new ToyModule.CreateTapjoyPlacement()
			{
			placementID = "EnterChallenge"
			}.Dispatch();
		}

		[Handler]
		void OnRandomPVPButton(BattleMessage.GoRandomPVP msg)
		{
			SoundModule.PlayUISound(UISound.Click);
			UnlockMessage.IsAvailableProgressQuery isAvailableBeginRandomPVP
				= new UnlockMessage.IsAvailableProgressQuery("Matching");
			// Same unlock gate as AI practice, keyed on matching.
			if (isAvailableBeginRandomPVP.Query() && isAvailableBeginRandomPVP.IsAvailable == false)
			{
				return;
			}
			// The selected deck is saved as the recent random PVP deck before the state moves to
			// matching.
			new ModalModule.OpenDeckSelectPopup() { OnClickSelect = () =>
			{
				if (indicatorModule.GetContentStatus(IndicatorData.RandomPVP))
				{
					new ReddotMessage.UpdateIndicatorMessage
					{
						Type = IndicatorData.RandomPVP,
						IsIndicate = false
					}.Dispatch();
				}
				
				deckModule.ScriptedDeckInfo = deckModule.GetDeckInfoByIndex(deckModule.CurrentDeckIndex);
				RecentDeckHandler.SaveCurrentDuel(deckModule.ScriptedDeckInfo, DuelParameter.DuelType.RandomPVP);
				new MVStateModule.SwitchToMatching(DuelParameter.DuelType.RandomPVP).Dispatch();
			}}.Dispatch();

			// Dispatched right after the popup opens, whether or not a deck is later selected.
			new ToyModule.CreateTapjoyPlacement()
			{
			placementID = "EnterQuickBattle"
			}.Dispatch();
		}

		

		[Handler]
		void OnArenaButton(BattleMessage.GoArena msg)
		{
			SoundModule.PlayUISound(UISound.Click);

			// ShowMessage asks the arena module to show its own message when the arena cannot be
			// played; the press then does nothing.
			if (new ArenaModule.Playable()
			{
				ShowMessage = true
			}.Query() == false)
			{
				return;
			}

			if (indicatorModule.GetContentStatus(IndicatorData.AdvancedArena))
			{
				new ReddotMessage.UpdateIndicatorMessage
				{
					Type = IndicatorData.AdvancedArena,
					IsIndicate = false
				}.Dispatch();
			}
			
			new MVStateModule.SwitchToState(MVStateModule.State.ArenaPreparation).Dispatch();
			new ToyModule.CreateTapjoyPlacement()
			{
			placementID = "EnterArena"
			}.Dispatch();
		}

		/// <summary>
		/// No unlock check here; it clears the indicator and switches to the rank standby state.
		/// </summary>
		[Handler]
		void OnRankPVPButton(BattleMessage.GoRankPVP msg)
		{
			SoundModule.PlayUISound(UISound.Click);

			if (indicatorModule.GetContentStatus(IndicatorData.RankPVP))
			{
				new ReddotMessage.UpdateIndicatorMessage
				{
					Type = IndicatorData.RankPVP,
					IsIndicate = false
				}.Dispatch();
			}

			new MVStateModule.SwitchToState(MVStateModule.State.RankStandby).Dispatch();
		}

		[Handler]
		void OnHandler(BattleMessage.ReceiveArenaReward msg)
		{
			// The popup is built only in the arena module's completion callback, from the rank,
			// record and season cached by InitUnlock, and its tier icon and reset score come from
			// the record's tier.
			arenaModule.ReceiveReward(() =>
			{
				var tierData = AdvancedArenaDataRepository.GetTierData(arenaSeasonRecord.tier);
				new ModalModule.OpenArenaRewardPopup()
				{
					PopupData = new ArenaRewardsPopup.PopupData()
					{
						UserName = serverDataModule.UserName,
						Leader = deckModule.CurrentDeckInfo.LeaderCard,
						Tier = tierData.Icon,
						Season = arenaSeasonNumber,
						Rank = arenaRank ?? 0,
						Score = arenaSeasonRecord.tierScore,
						Win = arenaSeasonRecord.win,
						Lose = arenaSeasonRecord.lose,
						Concede = arenaSeasonRecord.concede,
						ResetScore = tierData.ResetScore
					}
				}.Dispatch();
			});
		}
		#endregion Message Handler
	}
}

/*
 * Drives the home menu screen: at registration it looks up the modules it depends on, registers
 * the scene-entry buttons with FeatureMatrix, sets each button's interactable state and paints the
 * red-dot markers. Arena and ranking-arena state arrive as InitArenaStateCall and
 * InitRankingArenaStateCall messages. Their handlers cache the rank, season record and season
 * number that the reward handlers later read to fill the reward popups. Click handlers, bound by
 * handler path strings, play a click sound and clear the matching red dot where it is set. They
 * then run unlock or playability checks before dispatching a state switch or popup. An unlock
 * change rebuilds button states and markers in the same order used at registration.
 */
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Protocol;
using ZenviRen.ReddotIndicator;
using ZenviRen.Sound;
using ZenviRen.UI;
using static ZenviRen.UI.DeckSelectPopup;
using ZenviRen.UI.HomeMenu;
using ZenviRen.UI.Modal;
using ZenviRen.UI.StateSelector;
using EvtaRel.Duel;
using Melvezo;
using MVTCG.Network;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenviRen
{
	class MainMenuModule : Module
    {
        /// <summary>
        /// Scene view holding every home-menu button; the module reads and writes button state on
        /// it and never creates it.
        /// </summary>
        [SceneObject("HomeMenuMap")]
        HomeMenuMap mapUI;

		public class InitializeWait : MessageBase { }

		/// <summary>
		/// Dispatching this runs the arena reward claim below, which reads the arena fields cached
		/// by the InitArenaStateCall handler.
		/// </summary>
		public class ReceiveArenaReward : MessageBase { }

		public class ReceiveRankingArenaReward : MessageBase { }

		CardRenewalModule cardRenewalModule;

		ReddotIndicatorModule indicatorModule;

		DeckModule deckModule;

		ServerDataModule serverDataModule;

		ArenaModule arenaModule;

		RankingArenaModule rankingArenaModule;

		EventNewsModule eventNewsModule;

		/// <summary>
		/// Arena values cached by the InitArenaStateCall handler and read only when the arena
		/// reward popup is built; a null rank is shown as 0.
		/// </summary>
		int? arenaRank;

		int arenaSeasonNumber;

		ChallengeSeasonRecordRow arenaSeasonRecord;

		/// <summary>
		/// Ranking-arena counterparts of the arena cache, filled by the InitRankingArenaStateCall
		/// handler for the ranking reward popup.
		/// </summary>
		int? rankingArenaRank;

		int rankingArenaSeasonNumber;

		SeasonRecordRow rankingArenaSeasonRecord;

		public override void OnRegistered()
		{
			base.OnRegistered();

            // Must run first, because every later step reads the module fields it fills.
            InitModule();
            // The input block object is deactivated only when a login has already happened;
            // otherwise it is left as it is.
            if (LoginModule.IsLoggedIn)
            {
                var block = GameObjectEx.Find("InputBlockCanvas/InputBlock");
                if (block != null) block.SetActive(false);
            }
            // The map is initialised before anything reads or sets its buttons and texts.
            mapUI.Init();
            InitCampaignTitle();

            // Buttons are registered with FeatureMatrix before InitMenuState sets their
            // interactable flags, so that the menu-state rules apply on top of the registered
            // state.
            InitUnlock();
            InitMenuState();

			InitIndicator();

			new Melvezo.ToyModule.PreLoadTapjoyPlacement().Dispatch();

			new AttendanceCheckModule.AutoRewardCall().Dispatch();
		}

		private void InitModule()
		{
			// Results are kept without null checks, so each of these modules must be registered
			// before this one.
			indicatorModule = GameSystem.FindModule<ReddotIndicatorModule>();
			deckModule = GameSystem.FindModule<DeckModule>();
			serverDataModule = GameSystem.FindModule<ServerDataModule>();
			cardRenewalModule = GameSystem.FindModule<CardRenewalModule>();
			arenaModule = GameSystem.FindModule<ArenaModule>();
			rankingArenaModule = GameSystem.FindModule<RankingArenaModule>();
			eventNewsModule = GameSystem.FindModule<EventNewsModule>();
		}

		/// <summary>
		/// 각 진입해야하는 씬의 입구 버튼들을 지원책(=FeatureMatrix)에의해 잠기기 전의 상태로 만들어준다.
		/// </summary>
		/// 
		/// 왜하는건지 이해못 하는 사람을 위해 주석 남겨놓음.
		/// 
		/// ***진입할 수 있었다가 못하게 되는 경우***가 있을 수 있기 때문에,
		/// 잠겨 있을 수 있는 씬의 입구들을 지원책에 등록해놔야한다.
		private void InitUnlock()
		{
			// Each call pairs a FeatureMatrix key with the button object that opens that content.
			// The keys don't always match the button names: "Operation" goes with Button_Challenge
			// and "DailyStage" with Button_EventNews.
			FeatureMatrix.SetFeatureButtonState("Campaign", mapUI.Button_Campaign.gameObject);
			FeatureMatrix.SetFeatureButtonState("DailyMission", mapUI.Button_DailyMission.gameObject);
			FeatureMatrix.SetFeatureButtonState("Friend", mapUI.Button_Friends.gameObject);
			FeatureMatrix.SetFeatureButtonState("Matching", mapUI.Button_QuickPvp.gameObject);
			FeatureMatrix.SetFeatureButtonState("Operation", mapUI.Button_Challenge.gameObject);
			FeatureMatrix.SetFeatureButtonState("ArenaPreparation", mapUI.Button_Arena.gameObject);
			FeatureMatrix.SetFeatureButtonState("SpecialMission", mapUI.Button_SpecialMission.gameObject);
			FeatureMatrix.SetFeatureButtonState("Notice", mapUI.Button_Notice.gameObject);
			FeatureMatrix.SetFeatureButtonState("RankStandby", mapUI.Button_RankedPvp.gameObject);
			FeatureMatrix.SetFeatureButtonState("DailyStage", mapUI.Button_EventNews.gameObject);
		}

		/// <summary>
		/// 현재의 상태에 따라서 버튼들을 활성화 또는 비활성화 시킨다.
		/// </summary>
		///
		/// 이것도 Feature Matrix 의 역할에 오버라이드 되기 때문에 
		/// 버튼을 제어하는데 주의해야 한다.
		///														 
		private void InitMenuState()
		{
            // Only buttons that are currently active are touched. Each event button is enabled at
            // once when its event check passes. Otherwise the event news is refreshed and the
            // check is repeated in the callback, so the button keeps its previous interactable
            // value until that callback runs.
            if (mapUI.Button_Portal.IsActive())
            {
                // The portal button checks IsEvent with false and the event news button below
                // checks it with true; each button re-checks with the same argument after a
                // refresh.
                var isActive = eventNewsModule.IsEvent(false);
                if (isActive == false)
                {
                    eventNewsModule.UpdateEventNews(() =>
                    {
                        isActive = eventNewsModule.IsEvent(false);

                        mapUI.Button_Portal.interactable = isActive;
                    });
                }
                else mapUI.Button_Portal.interactable = true;
            }

            if (mapUI.Button_EventNews.IsActive())
            {
                var isActive = eventNewsModule.IsEvent(true);
              
                if (isActive == false)
                {
                    eventNewsModule.UpdateEventNews(() =>
                    {
                        isActive = eventNewsModule.IsEvent(true);
                        mapUI.Button_EventNews.interactable = isActive;
                    });
                }
                else
                {
                    mapUI.Button_EventNews.interactable = true;
                }
             }

			if (mapUI.Button_Notice.IsActive())
			{
				// The notice button is usable only while the card renewal module reports a valid
				// time; the click handler checks again with IsValidTime(true).
				mapUI.Button_Notice.interactable = cardRenewalModule.IsValidTime();
			}

			if (mapUI.Button_Arena.IsActive())
			{
				arenaModule.InitArenaState();
			}

			if (mapUI.Button_RankedPvp.IsActive())
			{
				// The callback turns a possibly null reward into safe values: with no reward the
				// rank is 0, the record is null and the arena is reported closed. It then
				// dispatches InitRankingArenaStateCall, which this module handles itself.
				rankingArenaModule.InitRankingArenaState((season, reward) =>
				{
					var rankingArenaRank = reward != null ? reward.rank : 0;
					var seasonRecord = reward?.record;
					var isOpen = reward?.available ?? false;

					new InitRankingArenaStateCall()
                    {
						RankingArenaRank = rankingArenaRank,
						SeasonRecord = seasonRecord,
						IsOpen = isOpen,
						Schedule = season.schedule,
						Season = season.lastSeason
					}.Dispatch();
				});
			}
		}

		/// <summary>
		/// Sets Button_QuickPvp and Button_Challenge from unlock queries. A button's flag is
		/// changed only when its query returns true; when the query goes unanswered the current
		/// value is kept.
		/// </summary>
		private void InitUnlockBattleSceneButtonState()
		{
			var isInitialized = new UnlockMessage.IsAvailableProgressQuery("Matching", false);
			if (isInitialized.Query() == true)
			{
				mapUI.Button_QuickPvp.interactable = isInitialized.IsAvailable;
			}

			isInitialized = new UnlockMessage.IsAvailableProgressQuery(MVStateModule.State.Operation, false);
			if (isInitialized.Query() == true)
			{
				mapUI.Button_Challenge.interactable = isInitialized.IsAvailable;
			}
		}

		public class InitArenaStateCall : MessageBase
		{
			public int? ArenaRank { get; set; }
			public ChallengeSeasonRecordRow ArenaSeasonRecord { get; set; }
			public PVPSeason Season { get; set; }
			public ScheduleRow Schedule { get; set; }
			public bool IsOpen { get; set; }
		}

		[Handler]
		void OnHandle(InitArenaStateCall msg)
		{
			// Rank and record are stored unconditionally, so a message with nulls clears what an
			// earlier message cached.
			arenaRank = msg.ArenaRank;
			arenaSeasonRecord = msg.ArenaSeasonRecord;

			// The season number is taken from the text after the last ':' in the season key, so
			// "s:12" gives 12, with 0 passed to ToInt as its fallback. With no key, the number
			// after the last ':' of the record's rankingName is used plus one, so a record named
			// "s:11" also gives 12. With neither, the previous number is kept.
			if (msg.Season != null && !string.IsNullOrEmpty(msg.Season.seasonKey))
			{
				var seasonKey = msg.Season.seasonKey;
				arenaSeasonNumber = seasonKey.Split(':').Last().ToInt(0);
			}
			else if (arenaSeasonRecord != null)
			{
				arenaSeasonNumber = arenaSeasonRecord.rankingName
					.Split(':').Last().ToInt(0) + 1;
			}

			// In the SecondPhase view, numbers from 9 upward are shifted down by 8; for example,
			// 12 becomes 4 while 8 stays 8.
			if ((FeatureMatrix.State)FeatureMatrix.Get("ChallengeSeasonView") == FeatureMatrix.State.SecondPhase
				&& arenaSeasonNumber >= 9)
			{
				arenaSeasonNumber -= 8;
			}
			mapUI.InitArena(msg.Season, msg.Schedule, msg.IsOpen);

			// Button availability is refreshed after every arena state message.
			InitUnlockBattleSceneButtonState();
		}

		public class InitRankingArenaStateCall : MessageBase
		{
			/// <summary>
			/// Unlike the arena message, the rank here is a public field rather than a property.
			/// </summary>
			public int? RankingArenaRank;
			public SeasonRecordRow SeasonRecord { get; set; }
			public PVPSeason Season { get; set; }
			public ScheduleRow Schedule { get; set; }
			public bool IsOpen { get; set; }
		}

		[Handler]
		void OnHandle(InitRankingArenaStateCall msg)
		{
			rankingArenaRank = msg.RankingArenaRank;
			rankingArenaSeasonRecord = msg.SeasonRecord;

			// Season number rule is the same as for the arena handler, from the key or from the
			// record plus one. There is no SecondPhase shift here.
			if (msg.Season != null && !string.IsNullOrEmpty(msg.Season.seasonKey))
			{
				var seasonKey = msg.Season.seasonKey;
				rankingArenaSeasonNumber = seasonKey.Split(':').Last().ToInt(0);
			}
			else if (rankingArenaSeasonRecord != null)
			{
				rankingArenaSeasonNumber = rankingArenaSeasonRecord.rankingName
					.Split(':').Last().ToInt(0) + 1;
			}
			// The last-tier flag is read live from the ranking arena module instead of being
			// carried in the message.
			mapUI.InitRankingArena(msg.Season, msg.Schedule, msg.IsOpen, rankingArenaModule.IsLastTier());

			InitUnlockBattleSceneButtonState();
		}

		[Handler("Mission/Play Campaign")]
		public void OnCampaignButton(MVUIInputModule.MVUIClick msg)
		{
			SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click, null);

			// The red dot is cleared only when it is currently set, so no message is dispatched if
			// it is already off.
			if (indicatorModule.GetContentStatus(IndicatorData.Camapign))
			{
				new ReddotMessage.UpdateIndicatorMessage()
				{
					Type = IndicatorData.Camapign,
					IsIndicate = false
				}.Dispatch();
			}

			var campaignDataManager = DB.CampaignStageDataManager;
            // The target is the stage that comes after the last cleared one. If that stage opens
            // with comics, its unlock is checked first. The click ends with no scene change and no
            // placement message when the query returns true and reports the stage as unavailable.
            var currentStageId = campaignDataManager.GetSucceedingStageID();
            var nextStageData = campaignDataManager.GetStageDataByID(currentStageId);

            MVStateModule.SwitchToCampaignComics comics = null;
            if (nextStageData.IsIntroComics() == true)
            {
                var unlockQuery = new UnlockMessage.IsAvailableProgressQuery(currentStageId.ToString(), true);
                if (unlockQuery.Query() == true
                    && unlockQuery.IsAvailable == false)
                {
                    return;
                }

                comics = new MVStateModule.SwitchToCampaignComics()
                {
                    SceneName = nextStageData.Comics,
                    ComicsStageID = nextStageData.ID
                };

                // For a battle stage the duel is created only after the comics finish; other comic
                // stages set no NextAction.
                if (nextStageData.IsBattle == true)
                {
                    comics.NextAction = () => DuelFactory.CreateDuel(nextStageData);
                }
            }

			// Without intro comics the player goes straight to the world map.
			if (comics != null)
			{
				comics.Dispatch();
			}
			else
			{
				GameSystem.Dispatch(new MVStateModule.SwitchToWorldmap());
			}

			new Melvezo.ToyModule.CreateTapjoyPlacement()
			{
				placementID = "EnterStorymode"
			}.Dispatch();
		}

		[Handler("Mission/Original Story")]
		public void OnOSButton(MVUIInputModule.MVUIClick msg)
		{
			SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click, null);

			if (indicatorModule.GetContentStatus(IndicatorData.OriginalComics))
			{
				new ReddotMessage.UpdateIndicatorMessage()
				{
					Type = IndicatorData.OriginalComics,
					IsIndicate = false
				}.Dispatch();
			}
			// A null stage group is passed, leaving the choice of group to the event mode state.
			new MVStateModule.SwitchToEventMode()
			{
				StageGroupId = null,
			}.Dispatch();
        }

		[Handler("Friends/Show")]
		void OnFriendButton(MVUIInputModule.MVUIClick msg)
		{
			SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click, null);

			var friendUnlock = new UnlockMessage.IsAvailableProgressQuery("Friend", true);

			// The popup is blocked only when the unlock query is answered and reports unavailable;
			// an unanswered query lets it open.
			if (friendUnlock.Query() == true && friendUnlock.IsAvailable == false)
			{
				return;
			}

			new ModalModule.OpenFriendPopup().Dispatch();
		}

		[Handler("AttendanceCheck/Show")]
		void OnAttendanceButton(MVUIInputModule.MVUIClick msg)
		{
			SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click, null);

			var attendanceCheckModule = GameSystem.FindModule<AttendanceCheckModule>();

			// If no attendance module is registered, the click does nothing beyond the sound.
			attendanceCheckModule?.OpenAttendanceCheckPopup();
		}

		[Handler("MailBox/Show")]
		void OnMailBoxButton(MVUIInputModule.MVUIClick msg)
		{
			SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click, null);

			new ModalModule.OpenMailBoxPopup().Dispatch();
		}

		[Handler("EventMode/Show")]
		void OnEventModeButton(MVUIInputModule.MVUIClick msg)
		{
			SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click, null);

			// This button and the EventNews button open the same event mode and differ only in the
			// IsDailyEvent flag.
			new MVStateModule.SwitchToEventMode()
			{
				IsDailyEvent = false,
			}.Dispatch();
		}
		[Handler("EventNews/Show")]
		void OnDailyEventButton(MVUIInputModule.MVUIClick msg)
		{
			SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click, null);

			new MVStateModule.SwitchToEventMode()
			{
				IsDailyEvent = true,
			}.Dispatch();
		}

		[Handler("Notice/Show")]
		void OnNoticeButton(MVUIInputModule.MVUIClick msg)
		{
			SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click, null);

			// When the renewal window has closed, the button is disabled on the spot and the popup
			// does not open.
			if (cardRenewalModule.IsValidTime(true) == false)
			{
				mapUI.Button_Notice.interactable = false;
				return;
			}

			cardRenewalModule.OpenDecomposeNoticePopup();

			// After clearing the notice red dot, an extra notice status message is dispatched so
			// the indicator module can update its own notice state.
			if (indicatorModule.GetContentStatus(IndicatorData.Notice))
			{
				new ReddotMessage.UpdateIndicatorMessage()
				{
					Type = IndicatorData.Notice,
					IsIndicate = false
				}.Dispatch();

				new ReddotMessage.UpdateNoticeIndicatrStatus().Dispatch();
			}
		}

		[Handler("GoRankedPvp")]
		void GoRankedPvp(MVUIInputModule.MVUIClick msg)
		{
			SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click, null);

			// Entry is refused only when the player is in the last tier and IsRunningSeason(true)
			// reports no running season; any other combination proceeds to RankStandby.
			if (rankingArenaModule.IsLastTier() == true &&
				rankingArenaModule.IsRunningSeason(true) == false)
			{
				return;
			}

			new MVStateModule.SwitchToState(MVStateModule.State.RankStandby).Dispatch();
		}

		[Handler("GoRandomPvp")]
		void GoRandomPvp(MVUIInputModule.MVUIClick msg)
		{
			SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click, null);

			var unlockQuery = new UnlockMessage.IsAvailableProgressQuery("Matching", true);
			if (unlockQuery.Query() == true && unlockQuery.IsAvailable == false) return;

			// Matching begins only when a deck is chosen in the popup. The placement message below
			// is dispatched as soon as the popup opens, whether or not a deck is picked.
			new ModalModule.OpenDeckSelectPopup()
			{
				OnClickSelect = () =>
				{
					if (indicatorModule.GetContentStatus(IndicatorData.RandomPVP))
					{
						new ReddotMessage.UpdateIndicatorMessage()
						{
							Type = IndicatorData.RandomPVP,
							IsIndicate = false
						}.Dispatch();
					}
					// The deck at the current index becomes the scripted deck and is saved as the
					// recent random-PvP deck before matching starts, so the duel setup can read
					// it.
					deckModule.ScriptedDeckInfo = deckModule.GetDeckInfoByIndex(deckModule.CurrentDeckIndex);
					RecentDeckHandler.SaveCurrentDuel(deckModule.ScriptedDeckInfo, DuelParameter.DuelType.RandomPVP);
					new MVStateModule.SwitchToMatching(DuelParameter.DuelType.RandomPVP).Dispatch();
				}
			}.Dispatch();

			var tapJoyPlacement = new Melvezo.ToyModule.CreateTapjoyPlacement();
			tapJoyPlacement.placementID = "EnterQuickBattle";
			tapJoyPlacement.Dispatch();
		}

		[Handler("GoArena")]
		void GoArena(MVUIInputModule.MVUIClick msg)
		{
			SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click, null);

			// ShowMessage is set so that a failed playability check can show its own message; a
			// false result stops the entry here.
			var arenaPlayable = new ArenaModule.Playable();
			arenaPlayable.ShowMessage = true;
			if (arenaPlayable.Query() == false)
			{
				return;
			}

			new MVStateModule.SwitchToState(MVStateModule.State.ArenaPreparation).Dispatch();

			// A history entry is pushed so that going back from the arena returns to the main menu
			// state.
			new UIHistoryModule.PushHistory()
			{
				Name = "Arena",
				NameKey = "Text/UIHistory/UIHistoryData/Name/Arena",
				OnBack = () =>
				{
					new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
				}
			}.Dispatch();

			new ToyModule.CreateTapjoyPlacement()
			{
				placementID = "EnterArena"
			}.Dispatch();
		}

		[Handler("GoChallenge")]
		void GoChallenge(MVUIInputModule.MVUIClick msg)
		{
			SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click, null);

			new MVStateModule.SwitchToState(MVStateModule.State.Operation).Dispatch();

			new Melvezo.ToyModule.CreateTapjoyPlacement()
			{
				placementID = "EnterChallenge"
			}.Dispatch();
		}

		[Handler("GoSpecialMission")]
		void GoSpecialMission(MVUIInputModule.MVUIClick msg)
		{
			SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click, null);

			// Clear state of the first mission table entry decides whether the intro plays. The
			// table must hold at least one entry, since First throws on an empty sequence.
			var tutorialData = DB.SpecialMissionDataManager.MissionDataTable.First();
			var tutorialMissionStageData = tutorialData.Value;
			var tutorialMissionStageClearState = tutorialMissionStageData.ClearData.State;

			// While that first mission is still to be cleared, the unlock is checked and the intro
			// scene plays before the mission screen. This path returns before the placement
			// message, so that message is sent only on direct entry.
			if (tutorialMissionStageClearState == StageState.ToClear)
			{
				var unlockQuery = new UnlockMessage.IsAvailableProgressQuery("SpecialMission", true);
				if (unlockQuery.Query() == true && unlockQuery.IsAvailable == false) return;

				new MVStateModule.SwitchToSpecialMissionIntro()
				{
					SceneName = "SpecialMissionIntroChapter1",
					NextAction = () =>
					{
						new MVStateModule.SwitchToSpecialMission()
						{
							StageId = null
						}.Dispatch();
					},
					StageID = 0
				}.Dispatch();
				return;
			}

            new MVStateModule.SwitchToSpecialMission()
			{
				StageId = null
			}.Dispatch();

			new Melvezo.ToyModule.CreateTapjoyPlacement()
			{
				placementID = "EnterSpecialMission"
			}.Dispatch();
		}

		[Handler]
		void OnHandler(ReceiveArenaReward msg)
		{
			// The popup is built only after the reward call completes. It reads arenaSeasonRecord
			// and arenaSeasonNumber, so the InitArenaStateCall handler must have filled them
			// first.
			arenaModule.ReceiveReward(() =>
			{
				mapUI.SetReceivedArenaReward();

				// The record's tier is the key into the arena tier data, which supplies the icon
				// and reset score shown in the popup.
				var mappingKey = arenaSeasonRecord.tier;
				var tierData = DB.AdvancedArenaDataRepository.GetTierData(mappingKey);

				new ModalModule.OpenArenaRewardPopup()
				{
					PopupData = new UI.Modal.ArenaRewardsPopup.PopupData()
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
						ResetScore = tierData.ResetScore,
					}
				}.Dispatch();
			});
		}

		[Handler]
		void OnHandler(ReceiveRankingArenaReward msg)
		{
			// Depends on the InitRankingArenaStateCall handler having cached the season record and
			// number. Here the tier goes straight into the popup with no lookup.
			rankingArenaModule.ReceiveReward(() =>
			{
				mapUI.SetReceivedRankingArenaReward();

				new ModalModule.OpenRankingArenaRewardPopup()
				{
					PopupData = new UI.Modal.RankingArenaRewardsPopup.PopupData()
					{
						Season = rankingArenaSeasonNumber,
						UserName = serverDataModule.UserName,
						Leader = deckModule.CurrentDeckInfo.LeaderCard,
						Tier = rankingArenaSeasonRecord.tier,
						Rank = rankingArenaRank ?? 0,
						Score = rankingArenaSeasonRecord.tierScore,
					}
				}.Dispatch();
			});
		}

		private void InitCampaignTitle()
		{
            CampaignStageDataManager dataManager = DB.CampaignStageDataManager;
			// The description text of the campaign button is translated from the main text key of
			// the stage that follows the last cleared one.
			var clearedData = dataManager.stageDataTable[dataManager.GetSucceedingStageID()];
			TextTranslatorEx.SetTextTranslator(mapUI.Button_Campaign_DescriptionText, clearedData.MainTextKey);
		}

		[Handler]
		void OnMissionIndicatorMessage(ReddotMessage.UpdateMissionMenuIndicatorMessage msg)
		{
			// Each indicator type refreshes only its own button. EventQuest and EventStage both
			// refresh the portal button, and types not listed are ignored.
			switch (msg.Type)
			{
				case IndicatorData.Friend: UpdateFriendIndicator(); break;
				case IndicatorData.DailyMission: UpdateDailyMissionIndicator(); break;
				case IndicatorData.AttendanceCheck: UpdateAttendanceCheckIndicator(); break;
				case IndicatorData.Camapign: UpdateCamapignCheckIndicator(); break;
				case IndicatorData.SpecialMission: UpdateSpecialMissionIndicator(); break;
				case IndicatorData.Challenge: UpdateChallengeIndicator(); break;
				case IndicatorData.RandomPVP: UpdateQuickPvpIndicator(); break;
				case IndicatorData.AdvancedArena: UpdateArenaIndicator(); break;
				case IndicatorData.RankPVP: UpdateRankedPvpIndicator(); break;
				case IndicatorData.Shop: UpdateShopIndicator(); break;
				case IndicatorData.Mail: UpdateMailIndicator(); break;
				case IndicatorData.NewCardBook: UpdateCardBookIndicator(); break;
				case IndicatorData.Notice: UpdateNoticeIndicator(); break;
				case IndicatorData.EventQuest: UpdateEventModeIndicator(); break;
				case IndicatorData.EventStage: UpdateEventModeIndicator(); break;
				case IndicatorData.DailyStage: UpdateDailyStageIndicator(); break;
			}
		}

		/// <summary>
		/// Refreshes every button marker at once, used at registration and after an unlock change.
		/// </summary>
		private void InitIndicator()
		{
			UpdateFriendIndicator();
			UpdateDailyMissionIndicator();
			UpdateAttendanceCheckIndicator();
			UpdateCamapignCheckIndicator();
			UpdateSpecialMissionIndicator();
			UpdateChallengeIndicator();
			UpdateQuickPvpIndicator();
			UpdateArenaIndicator();
			UpdateRankedPvpIndicator();
			UpdateShopIndicator();
			UpdateMailIndicator();
			UpdateCardBookIndicator();
			UpdateNoticeIndicator();
			UpdateEventModeIndicator();
			UpdateDailyStageIndicator();
		}

		private void UpdateCamapignCheckIndicator()
			=> UpdateIndicatorByStateSelector(IndicatorData.Camapign, mapUI.Button_Campaign);

		private void UpdateDailyMissionIndicator()
			=> UpdateIndicatorByStateSelector(IndicatorData.DailyMission, mapUI.Button_DailyMission);

		private void UpdateFriendIndicator()
			=> UpdateIndicatorByStateSelector(IndicatorData.Friend, mapUI.Button_Friends);

		private void UpdateAttendanceCheckIndicator()
			=> UpdateIndicatorByStateSelector(IndicatorData.AttendanceCheck, mapUI.button_LoginReward);

		private void UpdateSpecialMissionIndicator()
			=> UpdateIndicatorByStateSelector(IndicatorData.SpecialMission, mapUI.Button_SpecialMission);
 
		private void UpdateChallengeIndicator()
			=> UpdateIndicatorByStateSelector(IndicatorData.Challenge, mapUI.Button_Challenge);

		private void UpdateQuickPvpIndicator()
			=> UpdateIndicatorByStateSelector(IndicatorData.RandomPVP, mapUI.Button_QuickPvp);

		private void UpdateArenaIndicator()
			=> UpdateIndicatorByStateSelector(IndicatorData.AdvancedArena, mapUI.Button_Arena);

		private void UpdateRankedPvpIndicator()
			=> UpdateIndicatorByStateSelector(IndicatorData.RankPVP, mapUI.Button_RankedPvp);

		private void UpdateShopIndicator()
			=> UpdateIndicatorByStateSelector(IndicatorData.Shop, mapUI.Button_Shop);

		private void UpdateMailIndicator()
			=> UpdateIndicatorByStateSelector(IndicatorData.Mail, mapUI.Button_MailBox);

		private void UpdateCardBookIndicator()
			=> UpdateIndicatorByStateSelector(IndicatorData.NewCardBook, mapUI.Button_Collection);

		private void UpdateNoticeIndicator()
			=> UpdateIndicatorByStateSelector(IndicatorData.Notice, mapUI.Button_Notice);

		private void UpdateEventModeIndicator()
		{
            // Portal marker is shown when either the event quest or the event stage indicator is
            // on.
            var datas =
				new List<IndicatorData>()
				{
					IndicatorData.EventQuest,
					IndicatorData.EventStage
				};

			UpdateIndicatorByStateSelector(datas, mapUI.Button_Portal);
		}
   
		private void UpdateDailyStageIndicator()
			=> UpdateIndicatorByStateSelector(IndicatorData.DailyStage, mapUI.Button_EventNews);

		/// <summary>
		/// Shows the new mark when the indicator module reports content for the given type and
		/// hides it otherwise. A null button is skipped. A present button must carry a
		/// StateSelector_V3 component, since the result of GetComponent is used directly.
		/// </summary>
		private void UpdateIndicatorByStateSelector(IndicatorData data, Button button)
		{
			if (button == null) return;

			if (indicatorModule.GetContentStatus(data))
			{
				button.GetComponent<StateSelector_V3>().Set(ReddotIndicatorModule.NEW_MARK_ON);
			}
			else
			{
				button.GetComponent<StateSelector_V3>().Set(ReddotIndicatorModule.NEW_MARK_OFF);
			}
		}

		private void UpdateIndicatorByStateSelector(List<IndicatorData> datas, Button button)
		{
			if (button == null) return;

			// Any one set indicator in the list turns the mark on; an empty list leaves it off.
			if (datas.Exists(x => indicatorModule.GetContentStatus(x)))
			{
				button.GetComponent<StateSelector_V3>().Set(ReddotIndicatorModule.NEW_MARK_ON);
			}
			else
			{
				button.GetComponent<StateSelector_V3>().Set(ReddotIndicatorModule.NEW_MARK_OFF);
			}
		}

		[Handler]
		void OnHandle(UnlockMessage.UnlockChangedCall msg)
		{
			// Repeats the registration steps in the same order, so buttons are re-registered with
			// FeatureMatrix before their interactable flags and markers are set again.
			InitUnlock();
			InitMenuState();
			InitIndicator();
		}
	}
}

/*
 * Runs the pre-duel stage popup for four kinds of stage: campaign stages, special missions,
 * event-mode stages and operations. Each InitFor method fills the same widgets from its stage
 * record: the background or opponent illustration, the number and title, the opponent leader and
 * the rewards. It also sets stageData and duelType, wires the start and close buttons, and calls
 * DeckSelectInit when the player may pick a deck. The deck toggles call SelectDeck to preview a
 * deck. currentDeckIndex keeps the choice in the order OpenDeckDetailView builds: five slots, then
 * the mode deck, then the recent deck. On start, SaveModeDeck writes the chosen deck before the
 * start request is dispatched, and OnClose tears down queued speech bubbles through
 * ClearSpeechBubble.
 */
using ZenviRen.Data;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using IxmeZa;
using ZenviRen.Sound;
using ZenviRen.Cutscene;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using ZenviRen.Localization;
using ZenviRen.DuelScene;
using DG.Tweening;
using ZenviRen.UI.Modal;
using ZenviRen.Protocol;
using ZenviRen.UI.SpecialMission;
using static ZenviRen.OperationMessage;
using ZenviRen.Presentation;
using ZenviRen.AssetBundle;
using static ZenviRen.SpecialMissionMessage;
using CardData = EvtaRel.Data.CardData;
using Leader = EvtaRel.Duel.Leader;
using LeaderData = ZenviRen.Data.LeaderData;
using RewardData = ZenviRen.Data.RewardData;

namespace ZenviRen.UI
{
	partial class StageStartPopup : BasePopup
	{
		/// <summary>
		/// Holds the list of named battlefield textures; each InitFor method looks up the stage's
		/// BattlefieldImage here, and a miss falls back to the opponent leader's illustration.
		/// </summary>
		[SerializeField] private BattlefieldBackground battlefieldBackground;
		[SerializeField] private GameObject characterNameGroup;
		[SerializeField] private GameObject deckListGroup;
		[SerializeField] private GameObject goalGroup;
		[SerializeField] private GameObject opponentLeaderDescLine;
		/// <summary>
		/// Bubbles spawned by speech sequences are recorded here so ClearSpeechBubble can destroy
		/// them when the popup closes or a duel starts.
		/// </summary>
		private List<GameObject> speechBubbleInstanceList = new List<GameObject>();
		/// <summary>
		/// Compact card prefab, loaded on first use by BundleResources.LoadIfNull in SelectDeck and
		/// reused for every later deck preview.
		/// </summary>
		[SerializeField] private GameObject csPrefab;
		[Injection] private StoryModule			storyModule;
		[Injection] private DeckModule			deckModule;
		[Injection] private CardModule			cardModule;
		[Injection] private MainUIModule        mainUIModule;

		/// <summary>
		/// Switches the frame layout between the "Deck" and "NoDeck" states, depending on whether
		/// the stage lets the player choose a deck.
		/// </summary>
		[SceneObject("./")]								StatusSelector frameSelector;

		[SceneObject("./Background")]					Image background;
		[SceneObject("./IllustBG")]						Image illustBG;
		/// <summary>
		/// Bound to the same object as illustBG: the Image receives the sprite and the
		/// ResizableImage receives the offset and scale.
		/// </summary>
		[SceneObject("./IllustBG")]						ResizableImage illustBG_Resizeable;
		[SceneObject("./Frame")]						RectTransform frame;
		[SceneObject("./Frame/Image")]					RectTransform frameBG;
		[SceneObject("./Block")]						RectTransform block;

		[SceneObject("./DeckTab/Toggle_Mode/Toggle/Text")] Text modeToggleText;

		[SceneObject("./DeckToggleGroup")]				Transform deckToggleGroup;
		[SceneObject("./DeckTab/Toggle_Mode")]			Toggle modeToggle;
		[SceneObject("./DeckTab/Toggle_Recently")]		Toggle recentToggle;

		[SceneObject("./Stage_Number")]					Text numberText;
		[SceneObject("./Stage_Name")]					Text nameText;
		[SceneObject("./Stage_Description")]			Text descText;
		[SceneObject("./Text_CharacterName")]			Text characterNameText;
		[SceneObject("./DifficultyGroup")]				StatusSelector difficultySelector;

		/// <summary>
		/// The three goal selectors share their objects with goalText1 to goalText3, so each
		/// objective row has both a state and a text.
		/// </summary>
		[SceneObject("./DetailGoal_1")]					StatusSelector goal1;
		[SceneObject("./DetailGoal_2")]					StatusSelector goal2;
		[SceneObject("./DetailGoal_3")]					StatusSelector goal3;

		[SceneObject("./DetailGoal_1")]					Text goalText1;
		[SceneObject("./DetailGoal_2")]					Text goalText2;
		[SceneObject("./DetailGoal_3")]					Text goalText3;

		[SceneObject("./LeaderCharacterMask/CARD_Leader")]			CardViewLayout			leaderCard;
		[SceneObject("./CharacterMask/CARD_Leader")]				CardViewLayout			opponentLeaderCard;
		[SceneObject("./OpponentLeaderInfo/Text_CharacterName")]	Text opponentLeaderNameText;
		[SceneObject("./OpponentLeaderInfo/Text_HP")]				Text opponentLeaderHPText;
		[SceneObject("./OpponentLeaderInfo/Text_Description")]		Text opponentLeaderDescText;

		[SceneObject("./RewardList")]					Transform rewardListGroup;

		[SceneObject("./ConfirmButton")]				Button confirmButton;
		[SceneObject("./Button_Back")]					Button closeButton;
		[SceneObject("./InstantButton")]				Button instantButton;
		[SceneObject("./InstantLockedButton")]			Button instantLockedButton;
		[SceneObject("./StartButton")]					Button startButton;
		[SceneObject("./Button_DetailView")]			Button buttonDetailView;

		/// <summary>
		/// Stage id kept by the campaign and event-mode paths; InitForCampaign compares it with the
		/// tutorial campaign id to choose the deck-less layout.
		/// </summary>
		int missionID;
		/// <summary>
		/// Record of the stage currently shown. GetStageLeaderName reads it to force the stage's
		/// own leader, and the query Handler reads it to report the id; it stays null until an
		/// InitFor method runs.
		/// </summary>
		StageDataBase stageData;
		/// <summary>
		/// Chooses the mode toggle label, which saved mode deck is loaded and previewed, and the
		/// key under which SaveModeDeck stores the choice.
		/// </summary>
		DuelParameter.DuelType duelType;
		/// <summary>
		/// Position of the previewed deck in the detail popup's list: 0 to 4 for deck slots, 5 for
		/// the mode deck and 6 for the recent deck.
		/// </summary>
		int currentDeckIndex;
		/// <summary>
		/// Set while SetDeckToggleUsable changes toggle states, so the toggle handlers and
		/// SelectDeck skip click sounds and leader voices during setup.
		/// </summary>
		bool muteSound;

		/// <summary>
		/// Pending speech-bubble sequence; ClearSpeechBubble kills it if it is still active so a
		/// bubble can't pop after the popup has closed.
		/// </summary>
		Sequence speechBubbleSequence;

		public StageStartPopup()
		{
			this.speechBubbleInstanceList = new List<GameObject>();
		}

		/// <summary>
		/// Sets the state shared by every stage kind: the popup starts hidden and the locked
		/// instant button starts off. The close button first clears bubbles, then closes, then
		/// plays the cancel sound; each InitFor method appends more close listeners after these.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			this.deckListGroup.SetActive(true);
			this.rewardListGroup.SetActive(true);
			this.gameObject.SetActive(false);
			this.instantLockedButton.SetActive(false);

			this.closeButton.onClick.AddListener(this.ClearSpeechBubble);

			this.closeButton.onClick.AddListener(this.Close);
			this.closeButton.onClick.AddListener(() =>
			{
				SoundModule.PlayUISound(UISound.Cancel, null);
			});

			// In the tutorial, or when the tutorial module asks for it, the close button is hidden
			// and the hardware back button is turned off, so the player can't leave the popup.
			bool hide = JoinBattleLineModule.IsTutorial || GameSystem.FindModule<TutorialModule>().HideBackButton();
			if(hide == true)
			{
				this.closeButton.SetActive(false);
				this.UseBackButton = false;
			}

			this.buttonDetailView.onClick.AddListener(this.OpenDeckDetailView);
			this.buttonDetailView.onClick.AddListener(() =>
			{
				SoundModule.PlayUISound(UISound.Click, this.buttonDetailView.gameObject);
			});
			// The action buttons are enabled only while the popup is open; OnClose disables them
			// again, so they stay inert until the next OnOpen.
			this.OnOpen += () =>
			{
				this.confirmButton.enabled = true;
				this.startButton.enabled = true;
				this.instantButton.enabled = true;
				this.closeButton.enabled = true;
				SoundModule.PlaySoundGroup("UI_Page_Transition");
			};
			this.OnClose += () =>
			{
				this.confirmButton.enabled = false;
				this.startButton.enabled = false;
				this.instantButton.enabled = false;
				this.closeButton.enabled = false;
				this.ClearSpeechBubble();
			};

			// Back goes through the close button's full listener list, so it runs the same cleanup
			// and stage-specific exit as a tap on the close button.
			this.OnBackButton += () =>
			{
				this.closeButton.onClick.Invoke();
			};
		}

		/// <summary>
		/// Shows the opponent leader's art as the background. It uses the card's tempImage when
		/// that is set, otherwise the card name, and loads its "bg" asset. The view data's scale is
		/// divided by the loaded resolution's scale; for example, a scale of 1.0 with a resolution
		/// scale of 0.5 gives 2.0. If no sprite loads, the illustration is hidden.
		/// </summary>
		void SetupIllustBG(string opponentLeaderName)
		{
            CardData cardData = DB.CardDataRepository.GetCardData(opponentLeaderName);

            string cardName = !StringExtMethod.IsNullOrEmpty(cardData.tempImage) ? cardData.tempImage : cardData.name;
            AssetBundle.CardDataImageResolution resolution;
            Sprite sprite = AssetBundleManager.LoadCardAsset<Sprite>(cardName, "bg", out resolution);

            if(sprite != null)
            {

                this.illustBG.sprite = sprite;

                CardViewData viewData = DB.CardDataRepository.FindCardIllustViewData(opponentLeaderName);

                this.illustBG_Resizeable.Offset = viewData.BackgroundOffset;
                this.illustBG_Resizeable.Scale = viewData.BackgroundScale / resolution.ResolutionScale();
            }
            else
            {
                this.illustBG.SetActive(false);
            }
        }

		/// <summary>
		/// Prepares the popup for a campaign stage: the single confirm button, no goals, no
		/// difficulty, and chapter-stage numbering. The stage id must exist in stageDataTable.
		/// Stages up to the tutorial campaign id get the deck-less layout without the bottom menu;
		/// later stages show deck selection. The speech sequence is built last because it checks
		/// whether the player's leader card is active, and SelectDeck sets that state.
		/// </summary>
		public void InitForCampaign(int stageID)
		{
			this.gameObject.SetActive(true);

			this.confirmButton.SetActive(true);
			this.instantButton.SetActive(false);
			this.startButton.SetActive(false);

			this.goalGroup.SetActive(false);
			this.characterNameGroup.SetActive(false);

			this.missionID = stageID;
			CampaignStageData mission = DB.CampaignStageDataManager.stageDataTable[this.missionID];
			this.stageData = mission;

			// The label is the chapter number and the stage number joined by a hyphen; for
			// example, chapter 2 and stage number 5 read "2-5".
			var chapterNum = DB.CampaignStageDataManager.GetChapterNumByStageID(this.missionID);

			BattlefieldBackground.TextureData battlefieldBackground = this.battlefieldBackground.Data.Find(tData => tData.name == mission.BattlefieldImage);

			// Exactly one of the two backgrounds is visible: the battlefield texture when the name
			// matches, otherwise the opponent illustration.
			this.background.SetActive(battlefieldBackground != null);
			this.illustBG.SetActive(battlefieldBackground == null);
			if (battlefieldBackground != null)
			{
				this.background.sprite = BundleResources.Load<Sprite>(battlefieldBackground.backgroundPath);
			}
			else
			{
				this.SetupIllustBG(mission.OpponentLeader);
			}

			this.numberText.CheckDefaultFont().text = chapterNum + "-" + mission.Number;
			TextTranslatorEx.SetTextTranslator(this.nameText, mission.TitleKey);
			// Hides the title and description when their translation is empty, so blank lines
			// don't take space.
			this.nameText.SetActive(!this.nameText.text.IsNullOrEmpty());
			TextTranslatorEx.SetTextTranslator(this.descText, mission.CommentKey);
			this.descText.SetActive(!this.descText.text.IsNullOrEmpty());
			this.difficultySelector.Set("None");
			this.SetOpponentLeader(mission.OpponentDeck.LeaderCard, mission.OpponentLife, false);

			// The child count is read once because each DestroyImmediate removes a child at once.
			// Index 0 is always the next remaining child; for example, with 3 slots the loop
			// removes 0 three times.
			int rewardSlotCount = this.rewardListGroup.transform.childCount;
			for(int k = 0; k < rewardSlotCount; ++k)
				UnityEngine.Object.DestroyImmediate(this.rewardListGroup.transform.GetChild(0).gameObject);

			this.duelType = DuelParameter.DuelType.CampaignStage;
			this.MakeRewardSlot(mission);

			if (this.missionID <= JoinBattleLineModule.TUTORIAL_CAMPAIGN_ID)
			{
				// The deck-less layout moves the confirm button to the centre anchor, because the
				// deck panel it sits next to is gone.
				this.frameSelector.Set("NoDeck");
				(this.confirmButton.transform as RectTransform).anchoredPosition = Vector2.zero;
				this.InitFrameBackground(false);
			}
			else
			{
				this.frameSelector.Set("Deck");
				this.DeckSelectInit();
				this.InitFrameBackground(true);
			}

			this.speechBubbleSequence = this.CreateSpeechBubbleSequence(mission);

			// Listeners are cleared first because the popup object is reused, so a later stage's
			// confirm can't also run an earlier stage's handler.
			this.confirmButton.onClick.RemoveAllListeners();
			this.confirmButton.onClick.AddListener(() =>
			{
				// Order matters here: bubbles are cleared and the deck is saved before the popup
				// closes. The duel module's user player then gets the recently loaded deck, before
				// StartDuel runs.
				this.ClearSpeechBubble();
				this.SendFunnelCampainStart(stageID);
				this.SaveModeDeck();
				this.Close();

				Scheduler.EndInterrupt();
				DuelModule duelModule = GameSystem.FindModule<DuelModule>();
				DeckInfo deckInfo = RecentDeckHandler.LoadRecentDeck();
				// When a deck is available, the user player's leader comes from
				// GetStageLeaderName, so a stage with MyLeader overrides the deck's leader.
				// Maximum and current HP both come from the stage's MyLife, not from the leader's
				// default HP.
				if(deckInfo != null)
				{
					duelModule.Duel.UserPlayer.SetNewDeck(duelModule.Duel, deckInfo);
					DuelSceneMainModule duelSceneMainModule = GameSystem.FindModule<DuelSceneMainModule>();

					string leaderCardName = this.GetStageLeaderName(deckInfo.LeaderCard);
					LeaderData leaderData = DB.LeaderDataRepository.Find(leaderCardName);
					Leader userPlayerLeader = DB.LeaderDataRepository.CreateLogicLeader(leaderCardName, leaderData.DefaultHp, leaderData.LeaderSkillUsable);
					int userPlayerLife = this.stageData.MyLife;

					duelModule.Duel.UserPlayer.SetNewLeader(userPlayerLeader);
					duelModule.Duel.UserPlayer.MaxHp = userPlayerLife;
					duelModule.Duel.UserPlayer.HP = userPlayerLife;

					duelSceneMainModule.SetNewLeader();
				}

				duelModule.StartDuel();
				SoundModule.PlayMainDuelPlaylist(mission.PlaylistName);
				SoundModule.PlayUISound(UISound.Click, this.confirmButton.gameObject);
			});

			// Cancelling goes through the story module with a finish record of the current duel.
			// Both of its callbacks switch to the world map with this stage preselected, so the
			// player lands back at the same stage either way.
			this.closeButton.onClick.AddListener(() =>
			{
				DuelModule duelModule = GameSystem.FindModule<DuelModule>();
				this.storyModule.Cancel(DuelParameter.DuelType.CampaignStage, StageDifficulty.Normal, DuelEx.CreateFinishRecord(duelModule.Duel), () =>
				{
					GameSystem.Dispatch(new MVStateModule.SwitchToWorldmap() { InitialStageID = stageID });
				}, () =>
				{
					GameSystem.Dispatch(new MVStateModule.SwitchToWorldmap() { InitialStageID = stageID });
				});
			});
		}

		/// <summary>
		/// Maps a fixed set of campaign stage ids to report tags. Any other id gives an empty tag,
		/// and no message is sent.
		/// </summary>
		void SendFunnelCampainStart(int stageID)
		{
			string funnelInfo;

			switch(stageID)
			{
				case 100001: funnelInfo = "08_1-1_Start"; break;
				case 100002: funnelInfo = "13_1-2_Start"; break;
				case 100003: funnelInfo = "20_1-3_Start"; break;
				case 100004: funnelInfo = "25_1-4_Start"; break;
				case 100005: funnelInfo = "32_1-5 Start"; break;
				case 100006: funnelInfo = "36_1-6_Start"; break;
				case 100007: funnelInfo = "41_1-7_Start"; break;
				case 100008: funnelInfo = "44_1-8_Start"; break;
				case 100009: funnelInfo = "48_1-9_Start"; break;
				default: funnelInfo = string.Empty; break;
			}

			if (!funnelInfo.IsNullOrEmpty())
			{
				ReportFunnelMessage message = new ReportFunnelMessage();
				message.FunnelInfo = funnelInfo;
				message.Dispatch();
			}
		}

		/// <summary>
		/// Prepares the popup for a special mission. It has start and instant-complete buttons
		/// instead of confirm, shows the goal group, and reads the difficulty from the mission
		/// data. The instant button needs two things: at least one InstantCompleteTicket, and all
		/// three sub-objective stars earned. If stars are missing, it is replaced by a locked
		/// button that only explains why.
		/// </summary>
		public void InitForMission(string titleKey, string descKey, int pageNum, int stageID, int stageNum, string leader, Action onClose, Action onConfirm)
		{
			this.gameObject.SetActive(true);

			this.confirmButton.SetActive(false);
			this.instantButton.SetActive(true);
			this.startButton.SetActive(true);

			this.goalGroup.SetActive(true);
			this.characterNameGroup.SetActive(false);
			this.InitFrameBackground(true);

			SpecialMissionData mission = DB.SpecialMissionDataManager.GetMissionDataByID(stageID);
			this.stageData = mission;

			BattlefieldBackground.TextureData battlefieldBackground = this.battlefieldBackground.Data.Find(tData => tData.name == mission.BattlefieldImage);

			this.background.SetActive(battlefieldBackground != null);
			this.illustBG.SetActive(battlefieldBackground == null);
			if(battlefieldBackground != null)
				this.background.sprite = BundleResources.Load<Sprite>(battlefieldBackground.backgroundPath);
			else
				this.SetupIllustBG(mission.OpponentLeader);

			// Numbering comes from the mission manager's chapter and stage order, not from a
			// Number field on the record.
			this.numberText.CheckDefaultFont().text = DB.SpecialMissionDataManager.GetChapterNumberByID(stageID) + "-" + DB.SpecialMissionDataManager.GetStageOrderByID(stageID);
			TextTranslatorEx.SetTextTranslator(this.nameText, titleKey);
			this.nameText.SetActive(!this.nameText.text.IsNullOrEmpty());
			TextTranslatorEx.SetTextTranslator(this.descText, descKey);
			this.descText.SetActive(!this.descText.text.IsNullOrEmpty());
			StageDifficulty difficulty = DB.SpecialMissionDataManager.GetStageDifficultyByID(mission.ID);
			this.difficultySelector.Set(difficulty.ToString());

			this.SetOpponentLeader(mission.OpponentDeck.LeaderCard, mission.OpponentLife, false);

			int rewardSlotCount = this.rewardListGroup.transform.childCount;
			for(int k = 0; k < rewardSlotCount; ++k)
				UnityEngine.Object.DestroyImmediate(this.rewardListGroup.transform.GetChild(0).gameObject);

			this.duelType = DuelParameter.DuelType.SpecialMission;
			this.MakeRewardSlot(mission);
			this.DeckSelectInit();

			this.startButton.onClick.RemoveAllListeners();
			// The caller's onConfirm runs first, then the chosen deck is saved before the start
			// request is sent, so the start handling can read the saved deck.
			this.startButton.onClick.AddListener(() =>
			{
				if (onConfirm != null)
					onConfirm();

				this.SaveModeDeck();

				RequestSpecialMissionStart call = new RequestSpecialMissionStart();
				call.StageID = stageID;
				call.Dispatch();

				this.Close();
				SoundModule.PlayUISound(UISound.Click, this.startButton.gameObject);

				this.SendFunnelMissionStart(stageID);
			});

			this.instantButton.onClick.RemoveAllListeners();
			// The instant-complete path calls onClose, not onConfirm, because no duel starts; it
			// spends one ticket for this stage and closes.
			this.instantButton.onClick.AddListener(() =>
			{
				onClose?.Invoke();
				this.InstantComplete(stageID);

				this.Close();
				SoundModule.PlayUISound(UISound.Click, this.instantButton.gameObject);
			});

			this.closeButton.onClick.AddListener(() =>
			{
				onClose?.Invoke();

				this.Close();
			});

			// Objectives beyond the available count leave their row empty; for example, with two
			// objectives goalText3 is set to an empty string.
			SubObjectiveData[] objectives = DB.SubObjectiveDataRepository.GetDatas(stageID);
			this.goalText1.CheckDefaultFont().text = objectives.Length > 0 ? objectives[0].GetText() : string.Empty;
			this.goalText2.CheckDefaultFont().text = objectives.Length > 1 ? objectives[1].GetText() : string.Empty;
			this.goalText3.CheckDefaultFont().text = objectives.Length > 2 ? objectives[2].GetText() : string.Empty;

			int goalCount = 0;

			StoryHistoryModule storyManageModule = GameSystem.FindModule<StoryHistoryModule>();
			// Each star earned on an objective sets its row to "Normal" and adds one to goalCount;
			// a missing star sets the row to "Disable".
			StoryHistoryRow storyHistoryRow = storyManageModule.GetSubQuestInfo(stageID);

			if(storyHistoryRow.star1 == true)
			{
				this.goal1.Set("Normal");
				goalCount += 1;
			}
			else
			{
				this.goal1.Set("Disable");
			}

			if(storyHistoryRow.star2 == true)
			{
				this.goal2.Set("Normal");
				goalCount += 1;
			}
			else
			{
				this.goal2.Set("Disable");
			}

			if(storyHistoryRow.star3 == true)
			{
				this.goal3.Set("Normal");
				goalCount += 1;
			}
			else
			{
				this.goal3.Set("Disable");
			}

			MoneyModule.GetMoneyQuery moneyQuery = new MoneyModule.GetMoneyQuery("InstantCompleteTicket");
			// A failed money query counts as zero tickets. The label always shows a cost of 1
			// against the held amount; for example, "1 / 4" with four tickets.
			int instantCompleteTicketCount = moneyQuery.Query() ? moneyQuery.Money : 0;
			Text instantCompleteTicketCountText = this.instantButton.gameObject.FindChild<Text>("Button/CostText");
			instantCompleteTicketCountText.CheckDefaultFont().text = "1 / " + instantCompleteTicketCount;

			// With no tickets, the count turns red and the instant button's handlers are replaced
			// by a short-of-tickets dialogue. The popup isn't closed and no ticket is used.
			if(instantCompleteTicketCount == 0)
			{
				instantCompleteTicketCountText.color = Color.red;
				instantButton.onClick.RemoveAllListeners();
				instantButton.onClick.AddListener(() =>
				{
					if (onClose != null)
						onClose();

					ModalModule.OpenDialogueMessage openDialogueMessage = new ModalModule.OpenDialogueMessage();
					openDialogueMessage.Description = DB.LocalizationDataRepository.TranslateText("Text/Stage/InstantComplete/Short");
					openDialogueMessage.ConfirmText = DB.LocalizationDataRepository.TranslateText("Text/Button/Confirm");
					openDialogueMessage.Dispatch();
				});
			}

			// If any star is missing, the instant button is hidden, so the zero-ticket handler
			// above never shows. The locked button copies the cost text and explains the lock
			// instead.
			bool completeAllSubObjective = goalCount == 3;
			if(completeAllSubObjective == false)
			{
				this.instantButton.SetActive(false);

				this.instantLockedButton.SetActive(true);
				Text lockedCostText = this.instantLockedButton.gameObject.FindChild<Text>("Button/CostText");
				lockedCostText.CheckDefaultFont().text = "1 / " + instantCompleteTicketCount;
				this.instantLockedButton.gameObject.FindChild("Button/Icon_Lock").SetActive(true);

				this.instantLockedButton.onClick.RemoveAllListeners();
				this.instantLockedButton.onClick.AddListener(() =>
				{
					ModalModule.OpenDialogueMessage openDialogueMessage = new ModalModule.OpenDialogueMessage();
					openDialogueMessage.Description = DB.LocalizationDataRepository.TranslateText("Text/Stage/InstantComplete/Locked");
					openDialogueMessage.ConfirmText = DB.LocalizationDataRepository.TranslateText("Text/Button/Confirm");
					openDialogueMessage.Dispatch();
				});
			}
		}

		/// <summary>
		/// Dispatches a request to use one instant-complete ticket on the given stage; the counts
		/// shown in the popup aren't refreshed here.
		/// </summary>
		void InstantComplete(int stageID)
		{
			InstantCompleteModule.UseInstantTicket building = new InstantCompleteModule.UseInstantTicket();
			building.StageID = stageID;
			building.Count = 1;
			building.Dispatch();
		}

		/// <summary>
		/// Same mapping as the campaign version, but for special mission ids; ids outside the table
		/// send nothing.
		/// </summary>
		void SendFunnelMissionStart(int stageID)
		{
			string funnelInfo;

			switch (stageID)
			{
				case 200001: funnelInfo = "55_SM-1_Start"; break;
				case 200002: funnelInfo = "57_SM2_Start"; break;
				case 200003: funnelInfo = "59_SM3_Start"; break;
				case 200004: funnelInfo = "62_SM4_Start"; break;
				default: funnelInfo = string.Empty; break;
			}

			if (!funnelInfo.IsNullOrEmpty())
			{
				ReportFunnelMessage message = new ReportFunnelMessage();
				message.FunnelInfo = funnelInfo;
				message.Dispatch();
			}
		}
		/// <summary>
		/// Prepares the popup for an event-mode stage, which uses the OriginalStory duel type and a
		/// plain stage number. Deck selection is offered only when the stage data defines no deck
		/// of its own (MyDeck empty); otherwise the frame switches to "NoDeck" and the toggles
		/// aren't set up.
		/// </summary>
		public void InitForEventMode(int stageID, Action onClose, Action onConfirm)
		{
			this.gameObject.SetActive(true);

			this.confirmButton.SetActive(true);
			this.instantButton.SetActive(false);
			this.startButton.SetActive(false);

			this.goalGroup.SetActive(false);
			this.characterNameGroup.SetActive(false);

			this.InitFrameBackground(true);

			this.missionID = stageID;

			this.stageData = DB.EventModeDataRepository.GetStageData(stageID);

			BattlefieldBackground.TextureData battlefieldBackground = this.battlefieldBackground.Data.Find(textureData => textureData.name == this.stageData.BattlefieldImage);

			this.background.SetActive(battlefieldBackground != null);
			this.illustBG.SetActive(battlefieldBackground == null);
			if (battlefieldBackground != null)
				this.background.sprite = BundleResources.Load<Sprite>(battlefieldBackground.backgroundPath);
			else
				this.SetupIllustBG(this.stageData.OpponentLeader);
			int stageNumber = this.stageData.Number;
			this.numberText.CheckDefaultFont().text = stageNumber.ToString();
			TextTranslatorEx.SetTextTranslator(this.nameText, this.stageData.TitleKey);
			this.nameText.SetActive(!this.nameText.text.IsNullOrEmpty());
			TextTranslatorEx.SetTextTranslator(this.descText, this.stageData.CommentKey);
			this.descText.SetActive(!this.descText.text.IsNullOrEmpty());
			this.difficultySelector.Set("None");
			this.SetOpponentLeader(this.stageData.OpponentDeck.LeaderCard, this.stageData.OpponentLife, false);

			int rewardSlotCount = this.rewardListGroup.transform.childCount;
			for (int k = 0; k < rewardSlotCount; ++k)
				UnityEngine.Object.DestroyImmediate(this.rewardListGroup.transform.GetChild(0).gameObject);

			this.duelType = DuelParameter.DuelType.OriginalStory;
			this.MakeRewardSlot(this.stageData);

			if (this.stageData.MyDeck.IsNullOrEmpty())
			{
				this.frameSelector.Set("Deck");
				this.DeckSelectInit();
			}
			else
			{
				this.frameSelector.Set("NoDeck");
			}

			this.confirmButton.onClick.RemoveAllListeners();
			this.confirmButton.onClick.AddListener(() =>
			{
				if (onConfirm != null)
					onConfirm();

				this.SaveModeDeck();

				// The start request takes its id from stageData, which at this point is the record
				// loaded for stageID.
				EventModeSceneModule.StartStage request = new EventModeSceneModule.StartStage();
				request.StageId = this.stageData.ID;
				request.Dispatch();

				this.Close();
				SoundModule.PlayUISound(UISound.Click, this.startButton.gameObject);
			});

			this.closeButton.onClick.AddListener(() =>
			{
				if (onClose != null)
					onClose();

				this.Close();
			});
		}

		/// <summary>
		/// Prepares the popup for an operation stage against a named opponent. The opponent's deck,
		/// level and name come from the operation manager. The opponent HP is computed from the
		/// global default leader HP (1000 if the constant is absent), the opponent's level and the
		/// leader's default HP. A voiced greeting may be queued.
		/// </summary>
		public void InitForOperation(int stageID, Action onClose, Action onConfirm)
		{
			this.gameObject.SetActive(true);

			this.confirmButton.SetActive(true);
			this.instantButton.SetActive(false);
			this.startButton.SetActive(false);

			this.goalGroup.SetActive(false);
			this.nameText.SetActive(false);

			this.characterNameGroup.SetActive(true);

			this.InitFrameBackground(true);

			OperationData mission = DB.OperationDataManager.OperationDataTable[stageID];
			this.stageData = mission;

			BattlefieldBackground.TextureData battlefieldBackground = this.battlefieldBackground.Data.Find(tData => tData.name == mission.BattlefieldImage);

			int deckLeaderHp = DB.CommonConstants.GetOrDefault("LeaderHpDefault", 1000);
			int userLevel = DB.OperationDataManager.GetOpponentLevel(mission.UserName);

			DeckInfo opponentDeck = DB.OperationDataManager.GetDeckInfo(mission.UserName);

			this.characterNameText.CheckDefaultFont().text = mission.UserName;

			LeaderData leaderData = DB.LeaderDataRepository.Find(opponentDeck.LeaderCard);
			// The HP label shows the computed value unless it reaches 99999, as described in
			// SetOpponentLeader.
			this.SetOpponentLeader(opponentDeck.LeaderCard, DuelParameterFactory.GetPlayerHp(deckLeaderHp, userLevel, leaderData.DefaultHp), false);

			VoiceHelper.SelectedVoice selected = VoiceHelper.SelectFromVoicePool(opponentDeck.LeaderCard);
			// The line is spoken only when the voice pool returns an entry and that entry has
			// script text; otherwise no sequence is created here.
			string speech = (selected == null) ? string.Empty : VoiceHelper.GetExactVoiceScript(selected.LeaderName, selected.VoiceType, selected.VoiceIndex);

			if (!speech.IsNullOrEmpty())
			{
				//해당 방식으로 바꿔줘야 덱 변경 시 말풍선까지 꺼짐
				this.speechBubbleSequence = DOTween.Sequence();
			
				float appendInterval = DB.PresentationDataRepository.Data.Common.TrialSpeechDelay;
				this.speechBubbleSequence.AppendIntervalFix(appendInterval);
				this.speechBubbleSequence.AppendCallbackFix(() =>
				{
					Canvas parentCanvas = this.gameObject.GetComponentInParent<Canvas>();
					// The bubble lasts as long as the voice clip, but never less than 1.6 seconds;
					// for example, a 0.9-second clip gives 1.6, and a missing voice (-1) also
					// gives 1.6.
					float duration = -1f;
					if (selected != null)
						duration = VoiceHelper.PlayVoiceAnywhere(selected.LeaderName, selected.VoiceType, selected.VoiceIndex);
					duration = Mathf.Max(duration, 1.6f);
					SpeechBubble instance = SpeechBubble.PopInstant(parentCanvas, CardViewType.Leader, opponentDeck.LeaderCard, speech, this.opponentLeaderCard.transform, duration);
					this.speechBubbleInstanceList.Add(instance.gameObject);
				});
			}

			// The background choice runs after the speech setup. A bundle name containing
			// "playerfemale" or "playermale" hides the illustration instead of loading its "bg"
			// art.
			this.background.SetActive(battlefieldBackground != null);
			this.illustBG.SetActive(battlefieldBackground == null);
			if (battlefieldBackground != null)
			{
				this.background.sprite = BundleResources.Load<Sprite>(battlefieldBackground.backgroundPath);
			}
			else
			{
				CardData cardData = DB.CardDataRepository.GetCardData(opponentDeck.LeaderCard);
				string imageName = !cardData.tempImage.IsNullOrEmpty() ? cardData.tempImage : cardData.name;
				string leaderCardResourceName = AssetBundleManager.BundleNameOfCardData(imageName);
				if (leaderCardResourceName.Contains("playerfemale"))
				{
					this.illustBG.SetActive(false);
				}
				else if (leaderCardResourceName.Contains("playermale"))
				{
					this.illustBG.SetActive(false);
				}
				else
				{
					this.SetupIllustBG(opponentDeck.LeaderCard);
				}
			}

			// The reward list and deck toggles are built after duelType is set to Trial, because
			// DeckSelectInit picks the mode toggle label and saved deck from it.
			this.duelType = DuelParameter.DuelType.Trial;
			this.MakeRewardSlot(mission);

			this.difficultySelector.Set("None");

			this.numberText.CheckDefaultFont().text = mission.Number.ToString();

			this.DeckSelectInit();

			this.confirmButton.onClick.RemoveAllListeners();
			// Bubbles are cleared before the deck is saved and StartDuelCall is sent, so a pending
			// greeting can't pop over the duel.
			this.confirmButton.onClick.AddListener(() =>
			{
				if (onConfirm != null)
					onConfirm();

				this.ClearSpeechBubble();
				this.SaveModeDeck();
				StartDuelCall request = new StartDuelCall();
				request.ID = stageID;
				request.Dispatch();

				this.Close();
				SoundModule.PlayUISound(UISound.Click, this.startButton.gameObject);
			});

			this.closeButton.onClick.AddListener(() =>
			{
				if (onClose != null)
					onClose();

				this.Close();
			});
		}

		/// <summary>
		/// Hooks the toggle handlers, then resets toggle states. Its switch labels the mode toggle
		/// for the campaign, event, mission and operation types; any other duel type leaves the
		/// label as it was.
		/// </summary>
		void DeckSelectInit()
		{
			this.DeckToggleInit();

			this.SetDeckToggleUsable();

			switch (this.duelType)
			{
				case DuelParameter.DuelType.CampaignStage:
				case DuelParameter.DuelType.OriginalStory: TextTranslatorEx.SetTextTranslator(this.modeToggleText, "Text/UIHistory/UIHistoryData/Name/WorldMap"); break;
				case DuelParameter.DuelType.SpecialMission: TextTranslatorEx.SetTextTranslator(this.modeToggleText, "ShopUI/Tab/SpecialMission"); break;
				case DuelParameter.DuelType.Trial: TextTranslatorEx.SetTextTranslator(this.modeToggleText, "ShopUI/Tab/Operation"); break;
			}
		}

		/// <summary>
		/// Each slot toggle uses its sibling index as the deck index, so the order of children
		/// under deckToggleGroup must match the deck module's order. Only a toggle turning on loads
		/// and previews a deck.
		/// </summary>
		void DeckToggleInit()
		{
			Toggle[] toggles = this.deckToggleGroup.GetComponentsInChildren<Toggle>();
			foreach(var toggle in toggles)
				toggle.onValueChanged.AddListener(isOn =>
				{
					if(!isOn)
						return;
					int toggleIndex = toggle.transform.GetSiblingIndex();
					DeckInfo deckInfo = this.deckModule.GetDeckInfoByIndex(toggleIndex);
					this.SelectDeck(deckInfo);
					this.currentDeckIndex = toggleIndex;

					if(this.muteSound == false)
					{
						SoundModule.PlayUISound(UISound.CheckboxUp, toggle.gameObject);
					}
				});

			this.modeToggle.onValueChanged.AddListener(this.OnMissionToggleValueChanged);
			this.recentToggle.onValueChanged.AddListener(this.OnRecentToggleValueChanged);
		}

		/// <summary>
		/// Toggles whose sibling index is at or past the deck count become non-interactive; for
		/// example, with 3 decks, slots 0 to 2 are reset to off and slots 3 and 4 are locked.
		/// Turning on the current deck's toggle then fires its handler with muteSound set, which
		/// fills the preview silently.
		/// </summary>
		void SetDeckToggleUsable()
		{
			Toggle[] toggles = this.deckToggleGroup.GetComponentsInChildren<Toggle>();

			this.muteSound = true;
			int deckCount = this.deckModule.GetDeckCount();
			foreach(var toggle in toggles)
			{
				int siblingIndex = toggle.transform.GetSiblingIndex();
				if(siblingIndex + 1 > deckCount)
				{
					toggle.interactable = false;
				}
				else
				{
					toggle.isOn = false;
				}
			}

			// The mode toggle needs saved data for this duel type, while the recent toggle needs
			// any saved recent deck.
			this.modeToggle.interactable = RecentDeckHandler.CheckLoadDataValid(this.duelType);
			this.recentToggle.interactable = RecentDeckHandler.CheckLoadDataValid();

			toggles[this.deckModule.CurrentDeckIndex].isOn = true;
			this.muteSound = false;
		}

		/// <summary>
		/// Rebuilds the preview: it removes the old compact cards, shows the leader resolved
		/// through GetStageLeaderName, and instantiates one card per deck entry with a top-left
		/// pivot at 0.6 scale. The leader card is hidden when the resolved name is empty.
		/// </summary>
		void SelectDeck(DeckInfo deckInfo)
		{
			var count = this.deckListGroup.transform.childCount;
			for(int i = 0; i < count; ++i)
				UnityEngine.Object.DestroyImmediate(this.deckListGroup.transform.GetChild(0).gameObject);

			string leaderCardName = this.GetStageLeaderName(deckInfo.LeaderCard);
			this.leaderCard.SetActive(!leaderCardName.IsNullOrEmpty());
			this.leaderCard.Set(DB.CardDataRepository.GetCardData(leaderCardName), 1);
			foreach(var cardInfo in deckInfo.Cards)
			{
				var go = UnityEngine.Object.Instantiate(BundleResources.LoadIfNull(ref csPrefab, "Prefabs/UI/Card/CARD_Compact_RT"), this.deckListGroup.transform) as GameObject;
				go.name = "CardSprite";
				go.GetComponent<RectTransform>().pivot = new Vector2(0f, 1f);
				go.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
				CardViewImage image = go.GetComponent<CardViewImage>();
				CardData cardData = DB.CardDataRepository.GetCardData(cardInfo.CardName);
				image.Set(cardData, cardInfo.Level);
			}

			// The leader's voice plays only when the player picks a deck, not during the muted
			// setup in SetDeckToggleUsable.
			if(this.muteSound == false)
			{
				VoiceHelper.SelectedVoice selected = VoiceHelper.SelectFromVoicePool(leaderCardName);
				if (selected != null)
					VoiceHelper.PlayVoiceAnywhere(selected.LeaderName, selected.VoiceType, selected.VoiceIndex);
			}
		}

		/// <summary>
		/// Resolves the deck to start with. Later checks overwrite earlier ones, so an active slot
		/// toggle wins over the recent toggle, which wins over the mode toggle. Only a slot choice
		/// updates CurrentDeckIndex. The result is then saved under the current duel type.
		/// </summary>
		void SaveModeDeck()
		{
			Toggle[] toggles = this.deckToggleGroup.GetComponentsInChildren<Toggle>();
			if(this.modeToggle.isOn)
			{
				this.deckModule.ScriptedDeckInfo = RecentDeckHandler.LoadDeck(this.duelType);
			}
			if(this.recentToggle.isOn)
			{
				this.deckModule.ScriptedDeckInfo = RecentDeckHandler.LoadRecentDeck();
			}
			foreach(var toggle in toggles)
			{
				if(toggle.isOn)
				{
					int siblingIndex = toggle.transform.GetSiblingIndex();
					this.deckModule.ScriptedDeckInfo = this.deckModule.GetDeckInfoByIndex(siblingIndex);
					this.deckModule.CurrentDeckIndex = siblingIndex;
				}
			}
			RecentDeckHandler.SaveCurrentDuel(this.deckModule.ScriptedDeckInfo, duelType);
		}

		/// <summary>
		/// Builds seven entries for the detail popup in the order currentDeckIndex uses: five
		/// slots, then the mode deck, then the recent deck. A slot beyond the deck count, or a
		/// source with no valid saved data, gives empty lists and a null leader. Cards the card
		/// module doesn't return are skipped, and levels come from the owned card, not the deck
		/// entry.
		/// </summary>
		void OpenDeckDetailView()
		{
			List<ZenviRen.DeckData> deckDataList = new List<ZenviRen.DeckData>();

			for(int i = 0; i < 5; ++i)
			{
				List<CardData> cardDataList = new List<CardData>();
				List<int> cardLevelList = new List<int>();
				LeaderData leaderData = null;
				LeaderOffsetData offsetData = null;

				if(i < deckModule.GetDeckCount())
				{
					foreach(CardInfo cardInfo in this.deckModule.GetDeckInfoByIndex(i).Cards)
					{
						var card = this.cardModule.GetCard(cardInfo.CardName);
						if (card == null)
							continue;
						CardData cardData = DB.CardDataRepository.GetCardData(card.cardName.RawValue);
						cardDataList.Add(cardData);
						cardLevelList.Add(card.level);
					}

					string name = this.GetStageLeaderName(this.deckModule.GetDeckInfoByIndex(i).LeaderCard);
					leaderData = DB.LeaderDataRepository.Find(name);
					offsetData = DB.LeaderDataRepository.GetOffsetData(name, LeaderDataResolutions.ScreenResolution.Res_Properly);
				}

				deckDataList.Add(new ZenviRen.DeckData()
				{
					CardDataList = cardDataList,
					CardLevelList = cardLevelList,
					LeaderData = leaderData,
					OffsetData = offsetData,
				});
			}

			List<CardData> cardDataListModeDeckData = new List<CardData>();
			List<int> cardLevelListModeDeckData = new List<int>();
			LeaderData leaderDataModeDeckData = null;
			LeaderOffsetData offsetDataModeDeckData = null;

			if(RecentDeckHandler.CheckLoadDataValid(this.duelType) == true)
			{
				DeckInfo modeDeckInfo = RecentDeckHandler.LoadDeck(this.duelType);
				foreach(CardInfo cardInfo in modeDeckInfo.Cards)
				{
					var card = this.cardModule.GetCard(cardInfo.CardName);
					if (card == null)
						continue;
					CardData cardData = DB.CardDataRepository.GetCardData(card.cardName.RawValue);
					cardDataListModeDeckData.Add(cardData);
					cardLevelListModeDeckData.Add(card.level);
				}

				string name = this.GetStageLeaderName(modeDeckInfo.LeaderCard);
				leaderDataModeDeckData = DB.LeaderDataRepository.Find(name);
				offsetDataModeDeckData = DB.LeaderDataRepository.GetOffsetData(name, LeaderDataResolutions.ScreenResolution.Res_Properly);
			}

			deckDataList.Add(new ZenviRen.DeckData()
			{
				CardDataList = cardDataListModeDeckData,
				CardLevelList = cardLevelListModeDeckData,
				LeaderData = leaderDataModeDeckData,
				OffsetData = offsetDataModeDeckData,
			});

			List<CardData> cardDataListRecently = new List<CardData>();
			List<int> cardLevelListRecently = new List<int>();
			LeaderData leaderDataRecently = null;
			LeaderOffsetData offsetDataRecently = null;

			if(RecentDeckHandler.CheckLoadDataValid() == true)
			{
				DeckInfo recentlyDeckInfo = RecentDeckHandler.LoadRecentDeck();
				foreach(CardInfo cardInfo in recentlyDeckInfo.Cards)
				{
					var card = this.cardModule.GetCard(cardInfo.CardName);
					if (card == null)
						continue;
					CardData cardData = DB.CardDataRepository.GetCardData(card.cardName.RawValue);
					cardDataListRecently.Add(cardData);
					cardLevelListRecently.Add(card.level);
				}

				string name = this.GetStageLeaderName(recentlyDeckInfo.LeaderCard);

				leaderDataRecently = DB.LeaderDataRepository.Find(name);
				offsetDataRecently = DB.LeaderDataRepository.GetOffsetData(name, LeaderDataResolutions.ScreenResolution.Res_Properly);
			}

			deckDataList.Add(new ZenviRen.DeckData()
			{
				CardDataList = cardDataListRecently,
				CardLevelList = cardLevelListRecently,
				LeaderData = leaderDataRecently,
				OffsetData = offsetDataRecently,
			});

			ModalModule.OpenStageDeckDetailPopup openDetailPopup = new ModalModule.OpenStageDeckDetailPopup();
			openDetailPopup.DuelType = this.duelType;
			openDetailPopup.DeckDataList = deckDataList;
			openDetailPopup.CurrentIndex = this.currentDeckIndex;
			openDetailPopup.Dispatch();
		}

		/// <summary>
		/// Fills the opponent panel from the leader record; the card's name, art and alias are
		/// looked up by the leader's name. An HP of 99999 or more shows "????"; for example, 99998
		/// is shown as is. When isSkill is false or there is no description key, the description
		/// line and text are hidden and the method returns early.
		/// </summary>
		void SetOpponentLeader(string leaderName, int hp, bool isSkill)
		{
			LeaderData leaderData = DB.LeaderDataRepository.Find(leaderName);
			CardData card = DB.CardDataRepository.GetCardData(leaderData.Name);

			string titleKey = card.currentAliasKey;
			string descKey = leaderData.DescKey;
			string[] descParam = DB.LeaderDataRepository.GetLeaderTriggerValue(leaderData.Name).ToArray();

			this.opponentLeaderCard.Set(card, 1);

			TextTranslatorEx.SetTextTranslator(this.opponentLeaderNameText, titleKey);

			this.opponentLeaderHPText.text = hp < 99999 ? hp.ToString() : "????";

			if(!isSkill || descKey.IsNullOrEmpty())
			{
				this.opponentLeaderDescLine.SetActive(false);
				this.opponentLeaderDescText.SetActive(false);
				return;
			}

			// The translated description is filled with the leader's trigger values, and line
			// breaks become spaces so the text stays on one line.
			string skillDesc = string.Format(DB.LocalizationDataRepository.TranslateText(descKey), descParam);
			skillDesc = skillDesc.Replace('\n', ' ').Replace('\r', ' ');
			this.opponentLeaderDescText.CheckDefaultFont().text = skillDesc;
		}
		/// <summary>
		/// With the bottom menu, a hidden main menu is shown, and a close handler hides it again.
		/// The frame background height is the frame's y position plus half the popup height, minus
		/// 110. For example, a height of 1080 and a y of -200 give 230, and the block is shrunk by
		/// 110. Without the menu, the background covers the full popup height.
		/// </summary>
		void InitFrameBackground(bool viewBottomMenu)
		{
			if(viewBottomMenu)
			{
				if(this.mainUIModule.GetMainMenuState() == MainMenu.State.Hide)
				{
					this.mainUIModule.ShowMainMenu(MainMenu.State.Show, false);
					this.OnClose +=(() =>
					{
						mainUIModule.ShowMainMenu(MainMenu.State.Hide, true);
					});
				}

				this.frameBG.sizeDelta = this.frameBG.sizeDelta.OverrideY(this.frame.localPosition.y + (this.transform as RectTransform).rect.height * 0.5f - 110f);
				this.block.sizeDelta = this.block.sizeDelta.OverrideY(-110f);
			}
			else
			{
				this.frameBG.sizeDelta = this.frameBG.sizeDelta.OverrideY((this.transform as RectTransform).rect.height);
				this.block.sizeDelta = this.block.sizeDelta.OverrideY(0f);
			}
		}
		RewardData GetRewardData(StageDataBase stageData)
		{
			string rewardKey = this.CreateRewardKey(stageData);
			return DB.RewardDataRepository.GetRewardData(rewardKey);
		}
		/// <summary>
		/// A stage already cleared gives its repeat-win reward key; otherwise it gives its
		/// first-win reward key.
		/// </summary>
		string CreateRewardKey(StageDataBase stageData)
		{
			if(stageData.ClearData.IsCleared())
			{
				return stageData.RepeatWinReward;
			}
			else
			{
				return stageData.FirstWinReward;
			}
		}

		/// <summary>
		/// Creates one slot per reward product at 0.8 scale. Tapping the compact card inside a slot
		/// opens the card detail popup at that card's level, with upgrade view enabled.
		/// </summary>
		void MakeRewardSlot(StageDataBase stageData)
		{
			RewardSlot_V2 csPrefab = BundleResources.Load<RewardSlot_V2>(UIPrefabPath.RewardSlot_V2);
			RewardData rewardData = this.GetRewardData(stageData);

			this.rewardListGroup.transform.ClearChildren();
			foreach(ProductData productData in rewardData.ToList())
			{
				var rewardSlot = UnityEngine.Object.Instantiate(csPrefab, this.rewardListGroup);
				rewardSlot.transform.localScale = Vector3.one * 0.8f;
				rewardSlot.SetData(productData);
				rewardSlot.transform.FindChildByName<ShowDetailCardPointerHandler>("CARD_Compact_RT").OnClick = cardView =>
				{
					var cardInfo = cardView.GetCardInfo();
					var openPopupMessage = new ModalModule.OpenDetailCardPopup();
					openPopupMessage.CardData = DB.CardDataRepository.GetCardData(cardInfo.CardName);
					openPopupMessage.Level = cardInfo.Level;
					openPopupMessage.SetupUpgrade = true;
					openPopupMessage.Dispatch();
				};
			}
		}

		/// <summary>
		/// A stage that sets MyLeader forces that leader on every deck; with no stage yet, or an
		/// empty MyLeader, the deck's own leader is kept.
		/// </summary>
		string GetStageLeaderName(string deckLeaderName)
		{
			string leaderName = deckLeaderName;

			if(this.stageData != null)
			{
				if(!this.stageData.MyLeader.IsNullOrEmpty())
				{
					leaderName = this.stageData.MyLeader;
				}
			}

			return leaderName;
		}

		/// <summary>
		/// Safe to call repeatedly: a finished or missing sequence is skipped. The field is reset
		/// to null, and every recorded bubble is destroyed before the list is emptied.
		/// </summary>
		void ClearSpeechBubble()
		{
			if(this.speechBubbleSequence != null)
			{
				if(this.speechBubbleSequence.IsActive())
				{
					this.speechBubbleSequence.Kill();
				}
			}
			this.speechBubbleSequence = null;

			foreach(GameObject speechBubbleInstance in this.speechBubbleInstanceList)
			{
				GameObject.Destroy(speechBubbleInstance);
			}
			this.speechBubbleInstanceList.Clear();
		}

		/// <summary>
		/// Returns a sequence in every case; for a stage already cleared, it is empty. For a new
		/// stage, the opponent line comes after CampaignOpponentSpeechDelay, then CampaignSpeechGap
		/// follows. The player's line comes after CampaignMySpeechDelay, but only if the player's
		/// leader card is active. An empty translation falls back to the raw speech text.
		/// </summary>
		Sequence CreateSpeechBubbleSequence(StageDataBase stageData)
		{
			Sequence sequence = DOTween.Sequence();
			Canvas parentCanvas = this.gameObject.GetComponentInParent<Canvas>();

			if(stageData.ClearData.IsCleared() == false)
			{
				if(!stageData.StartStageOpponentSpeechKey.IsNullOrEmpty())
				{
					string speech = DB.LocalizationDataRepository.TranslateText(stageData.StartStageOpponentSpeechKey);
					if(speech.IsNullOrEmpty())
						speech = stageData.StartStageOpponentSpeech;

					float appendInterval = DB.PresentationDataRepository.Data.Common.CampaignOpponentSpeechDelay;
					sequence.AppendIntervalFix(appendInterval);
					sequence.AppendCallbackFix(() =>
					{
						SpeechBubble instance = SpeechBubble.PopInstant(parentCanvas, CardViewType.Leader, stageData.OpponentLeader, speech, this.opponentLeaderCard.transform);
						this.speechBubbleInstanceList.Add(instance.gameObject);
					});

					float intval = DB.PresentationDataRepository.Data.Common.CampaignSpeechGap;
					sequence.AppendIntervalFix(intval);

				}
				if(this.leaderCard.gameObject.activeInHierarchy == true)
				{
					if(!stageData.StartStageMySpeechKey.IsNullOrEmpty())
					{
						string speech = DB.LocalizationDataRepository.TranslateText(stageData.StartStageMySpeechKey);
						if(speech.IsNullOrEmpty())
							speech = stageData.StartStageMySpeech;

						float appendInterval = DB.PresentationDataRepository.Data.Common.CampaignMySpeechDelay;
						sequence.AppendIntervalFix(appendInterval);
						sequence.AppendCallbackFix(() =>
						{
							SpeechBubble instance = SpeechBubble.PopInstant(parentCanvas, CardViewType.Leader, stageData.MyLeader, speech, this.leaderCard.transform);
							this.speechBubbleInstanceList.Add(instance.gameObject);
						});
					}
				}
			}

			return sequence;
		}

		/// <summary>
		/// Answers the stage-id query with the id of the stage currently shown, and returns false
		/// when no stage has been set up yet.
		/// </summary>
		[Handler]
		public bool Handler(GetStageIDFromStageStartPopup query)
		{
			if(this.stageData != null)
			{
				query.StageID = this.stageData.ID;
				return true;
			}
			return false;
		}

		/// <summary>
		/// The recent deck uses index 6, the last entry OpenDeckDetailView builds, so the detail
		/// popup opens on it.
		/// </summary>
		private void OnRecentToggleValueChanged(bool isOn)
		{
			if(isOn == false)
				return;
			DeckInfo deckInfo = RecentDeckHandler.LoadRecentDeck();
			this.SelectDeck(deckInfo);
			this.currentDeckIndex = 6;
			if(this.muteSound == false)
			{
				SoundModule.PlayUISound(UISound.CheckboxUp, this.recentToggle.gameObject);
			}
		}

		/// <summary>
		/// The mode deck for the current duel type uses index 5, the entry just after the five
		/// slots in OpenDeckDetailView.
		/// </summary>
		private void OnMissionToggleValueChanged(bool isOn)
		{
			if(isOn == false)
				return;
			DeckInfo deckInfo = RecentDeckHandler.LoadDeck(this.duelType);
			this.SelectDeck(deckInfo);
			this.currentDeckIndex = 5;

			if(this.muteSound == false)
			{
				SoundModule.PlayUISound(UISound.CheckboxUp, this.modeToggle.gameObject);
			}
		}
	}
}

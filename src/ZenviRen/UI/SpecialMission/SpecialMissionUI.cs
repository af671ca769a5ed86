/*
 * Pages through special-mission chapters in a horizontal scroll rect: an initialize message fills
 * it with one item per chapter, and each index change either snaps back when the target chapter is
 * locked or loads that chapter's per-difficulty data into the header. The chapter data list and
 * the current difficulty are shared state, and currentChapterData reads the list by difficulty, so
 * SetData must have run before most buttons and handlers work. Difficulty changes all pass through
 * OnChangeDifficulty, which refreshes texts and state selectors, tells the scroll items, and
 * updates red dots. Unlock checks build a progress key from a format and a chapter number, then
 * query its availability.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using static ZenviRen.Presentation.SceneTransition;
using ZenviRen.Localization;
using ZenviRen.UI.StateSelector;
using ZenviRen.UI.SpecialMission;
using ZenviRen.Data;
using static ZenviRen.SpecialMissionMessage;
using ZenviRen.ReddotIndicator;
using DG.Tweening;
using EvtaRel.Duel;
using static ZenviRen.UnlockMessage;

namespace ZenviRen.UI.SpecialMission
{
	using static ZenviRen.Data.DB;
	public class SpecialMissionUI : MVUIPartBehaviour
	{
		/// <summary>
		/// Starts the screen. Table keys are read as 1-based chapter numbers (scroll index + 1),
		/// Page is a 0-based scroll index, and each list holds one entry per difficulty.
		/// </summary>
		public class SpecialMissionUIInitialize : MessageBase
		{
			public Dictionary<int, List<SpecialMissionChapterData>> ChapterDataListTable { get; set; }
			public int Page { get; set; }
			public StageDifficulty Difficulty { get; set; }
		}

		public class SpecialMissionRewardPopupCall : MessageBase
		{
			public SpecialMissionChapterData ChapterData;
		}

		public class MoveToItem : MessageBase
		{
			public int Index;
		}

		[Injection]
		StoryHistoryModule storyModule;

		[SceneObject("./TitleGroup")] StateSelector_V3 TitleGroupState;
		[SceneObject("./ChapterNumberText")] Text chapterNumberText;
		[SceneObject("./ChapterTitleText")] Text chapterTitleText;
		[SceneObject("./StageArrowButton_L")] Button leftButton;
		[SceneObject("./StageArrowButton_R")] Button rightButton;
		[SceneObject("./ScrollRect")] MVScrollRect scrollRect;
		[SceneObject("./ScrollRect/Content")] HorizontalLayoutGroup layoutGroup;
		[SceneObject("./ScrollRect/SlotSample")] RectTransform slotSample;

		[SceneObject("./CollectionButton")] Button collectionButton;
		/// <summary>
		/// The collection button's object also carries the status selector that shows its red dot.
		/// </summary>
		[SceneObject("./CollectionButton")] StatusSelector collectionStatus;
		[SceneObject("./CollectionButton/Text")] Text collectionButtonText;

		[SceneObject("./DifficultyGroup")] StatusSelector dfficultyGroup;
		[SceneObject("./DifficultyButton")] Button dfficultyButton;
		[SceneObject("./DifficultyButton/Button/Text")] Text dfficultyButtonText;

		[SceneObject("./AccomplishmentText")] Text submissionText;

		[SceneObject("./BlackCover")] Image blackCover;

		/// <summary>
		/// True while OnInitialize fills the scroll rect, so index changes raised then play no
		/// page-turn sound.
		/// </summary>
		bool isMuted;
		/// <summary>
		/// Stays false until the first OnInitialize finishes, so the first fill records no scroll
		/// history.
		/// </summary>
		bool isInitedScrollRect;
		Dictionary<int, List<SpecialMissionChapterData>> chapterDataListTable;
		List<SpecialMissionChapterData> chapterDataList;
		StageDifficulty difficulty;
		///////////////////////////////////////////////////////////////////////////////////////

		SpecialMissionChapterData currentChapterData
		{
			// Null until SetData has stored a list; otherwise it picks the entry at the
			// difficulty's enum value, e.g. Hard reads element (int)Hard.
			get
			{
				if (chapterDataList == null) return null;
				return chapterDataList[(int)difficulty];
			}
		}
		///////////////////////////////////////////////////////////////////////////////////////
		#region -    Main    -

		protected override void Awake()
		{
			base.Awake();

			leftButton.onClick.AddListener(() =>
			{
				scrollRect.MoveToPrevItem();

				ZenviRen.Sound.SoundModule.PlayUISound(Sound.UISound.Click, leftButton.gameObject);
			});

			rightButton.onClick.AddListener(() =>
			{
				ZenviRen.Sound.SoundModule.PlayUISound(Sound.UISound.Click, rightButton.gameObject);

				// The next chapter's unlock check runs with its message shown; when locked, the
				// scroll does not move but the click sound has already played.
				if (!IsUnlockMode(currentChapterData.ChapterNumber + 1, true, difficulty))
					return;

				scrollRect.MoveToNextItem();
			});

			collectionButton.onClick.AddListener(() =>
			{
				var call = new SpecialMissionRewardPopupCall();
				call.ChapterData = currentChapterData;
				call.Dispatch();

				ZenviRen.Sound.SoundModule.PlayUISound(Sound.UISound.Click, collectionButton.gameObject);
			});

			dfficultyButton.onClick.AddListener(() =>
			{
				var call = new StageDifficultyPopup.Show();
				call.Difficulty = difficulty;
				// Passes the highest difficulty unlocked for this chapter, found by GetUnlockMode.
				call.UnlockMode = GetUnlockMode(currentChapterData.ChapterNumber);
				call.Dispatch();

				ZenviRen.Sound.SoundModule.PlayUISound(Sound.UISound.Click, dfficultyButton);
			});

		}

		protected override void Start()
		{
			base.Start();

			Rect self = scrollRect.viewport.rect;

			// Slack is the viewport width minus one slot, split into equal side padding to centre
			// a slot: viewport 720 and slot 600 give 120, so padding is 60 on each side and
			// spacing starts at 120.
			int valid = (int)self.width - (int)slotSample.rect.width;

			layoutGroup.padding.left = valid / 2;
			layoutGroup.padding.right = valid / 2;

			int defaultSpacing = valid;

			// Screens wider than 9:16 add the width beyond 720 pixels to the spacing, so a
			// 1080-wide screen turns 120 into 480.
			if (Camera.main.aspect > 0.5625f)
			{
				defaultSpacing += Screen.width - 720;
			}

			layoutGroup.spacing = (float)defaultSpacing;

			// Init runs only after padding and spacing are set.
			scrollRect.Init();
		}

		#endregion

		[Handler]
		void OnInitialize(SpecialMissionUIInitialize msg)
		{
			chapterDataListTable = msg.ChapterDataListTable;

			// When the requested page's chapter (Page + 1) is locked at the requested difficulty,
			// it falls back to Normal and page 0, with no message.
			if (!IsUnlockMode(msg.Page + 1, false, msg.Difficulty))
			{
				msg.Difficulty = StageDifficulty.Normal;
				msg.Page = 0;
			}

			difficulty = msg.Difficulty;
			isMuted = true;
			// Clears the listener from any earlier initialize so handlers do not stack.
			scrollRect.onIndexChanged.RemoveAllListeners();

			scrollRect.onIndexChanged.AddListener((index) =>
			{
				// The page sound plays only when not muted and the index points to a chapter other
				// than the one shown.
				if (!isMuted && currentChapterData.ChapterNumber != index + 1)
				{
					ZenviRen.Sound.SoundModule.PlaySoundGroup("UI_Page_TurnOver");
				}

				int scrollItemIndex;

				// A locked chapter (message shown) makes the scroll jump back at once to the shown
				// chapter's index; this reads currentChapterData, so a chapter must already be
				// loaded.
				if (!IsUnlockMode(index + 1, true, difficulty))
				{
					int item = currentChapterData.ChapterNumber - 1;
					scrollRect.MoveToItem(item, 0f);
					scrollItemIndex = item;
				}
				else
				{
					SetData(chapterDataListTable[index + 1]);
					scrollItemIndex = index;
				}

				// Records a "Scroll" history entry whose action dispatches MoveToItem with the
				// index that was kept.
				if (isInitedScrollRect)
				{
					var history = new MVStateModule.AddHistory();
					history.Name = "Scroll";
					history.Action = () =>
					{
						var move = new MoveToItem();
						move.Index = scrollItemIndex;
						move.Dispatch();
					};
					history.Dispatch();
				}
			});

			var items = new List<IScrollItemData>();
			// Items follow the table's enumeration order, and the listener pairs item i with key i
			// + 1.
			foreach (var key in chapterDataListTable)
			{
				items.Add(new ChapterScrollData() { ChapterDataList = key.Value });
			}
			// isMuted is still true during this call, so any index change it raises plays no page
			// sound.
			scrollRect.SetData(items, 0.01f, msg.Page);

			isMuted = false;
			isInitedScrollRect = true;
		}

		[Handler]
		void Handler(MoveToItem msg)
		{
			// Moves with a 0.5 second duration, unlike the immediate 0f jumps elsewhere.
			scrollRect.MoveToItem(msg.Index, 0.5f);
		}

		[Handler]
		void Handler(CompletedTransition msg)
		{
			// Fades the black cover to transparent over 0.5 seconds, then stops it catching
			// raycasts.
			Tweener blackCoverTween = blackCover.DOFade(0f, 0.5f);
			blackCoverTween.OnComplete(() => blackCover.raycastTarget = false);
		}

		[Handler]
		IEnumerator OnShowAddIcon(ShowSpecialMissionAddIcon msg)
		{
			SpecialMissionData missionData = SpecialMissionDataManager.GetMissionDataByID(msg.StageID);

			// Chapter numbers are 1-based and scroll indexes 0-based, hence the minus one.
			int chapterNumber = SpecialMissionDataManager.GetChapterNumberByID(missionData.ID) - 1;

			OnChangeDifficulty(SpecialMissionDataManager.GetStageDifficultyByID(msg.StageID));
			scrollRect.MoveToItem(chapterNumber, 0f);

			yield return WaitFor.Update();

			var changeModeQuery = new SpecialMissionMessage.FindStageObjectQuery();
			changeModeQuery.StageNumber = missionData.Number;

			// The popup steps run only when the stage object is found and the message asks for the
			// popup.
			if (changeModeQuery.Query() && msg.IsOpenPopup)
			{
				difficulty = SpecialMissionDataManager.GetStageDifficultyByID(msg.StageID);

				// 언락 애니 보여주기
				bool isNewFinished = false;
				var maxFinisedQuery = new StoryHistoryModule.GetMaxFinishedQuery(DuelParameter.DuelType.SpecialMission, difficulty);

				if (maxFinisedQuery.Query())
				{
					// A stage counts as newly finished only when its ID is one past the highest
					// finished ID, e.g. LastID 1004 and StageID 1005; if the query fails it stays
					// false.
					isNewFinished = (msg.StageID == maxFinisedQuery.LastID + 1);
				}

				string saveKey = "SP_UnLock_Presentation";
				var playerPrefs = GameSystem.FindModule<PlayerPrefsModule>();
				// The pref holds the last stage ID whose unlock presentation played, so the same
				// stage does not replay it.
				bool isAlreadyPlayedUnlockPresentation = playerPrefs.GetInt(saveKey) == msg.StageID;

				if (isNewFinished && !isAlreadyPlayedUnlockPresentation)
				{
					// The ID is saved before the presentation starts, so it is not replayed even
					// if the presentation does not complete.
					playerPrefs.SaveIntIfChanged(saveKey, msg.StageID);
					var stageObject = changeModeQuery.FoundGameObject;

					var infoItemPrs = stageObject.GetComponent<StageInfoItemPresentation>();
					infoItemPrs.Init_NotCleared();
					yield return WaitFor.OnDisplaying();

					var stageButton = stageObject.FindDownward<Button>();
					// The stage button stays disabled during the presentation and is enabled again
					// in its completion callback, after the popup is dispatched.
					stageButton.enabled = false;

					infoItemPrs.Play_Presentation(difficulty, () =>
					{
						var _call = new SpecialMissionMessage.ShowSpecialMissionPopUp();
						_call.StageID = msg.StageID;
						_call.Dispatch();
						stageButton.enabled = true;
					});
				}
				else
				{
					// Without a presentation, the popup opens after display plus one second.
					yield return WaitFor.OnDisplaying();

					yield return WaitFor.Seconds(1f);

					var msgShowSpecialMissionPopUp = new SpecialMissionMessage.ShowSpecialMissionPopUp();
					msgShowSpecialMissionPopUp.StageID = msg.StageID;
					msgShowSpecialMissionPopUp.Dispatch();
				}
			}
		}

		[Handler]
		void OnHandle(ChangePage msg)
		{
			// Stage numbers map ten to a chapter index from 1: stage 10 gives 10/10 - 1 = 0, stage
			// 11 gives 1, stage 20 gives 1.
			int get = msg.StageNumber % 10 == 0 ? 1 : 0;
			int chapter = (msg.StageNumber / 10) - get;

			scrollRect.MoveToItem(chapter, msg.IsImmediate ? 0f : 0.5f);
		}

		[Handler]
		bool OnFindStageObject(FindStageObjectQuery query)
		{
			int get = query.StageNumber % 10 == 0 ? 1 : 0;
			int chapter = (query.StageNumber / 10) - get;

			// Chapter items are found by a child named after the 0-based chapter index; it returns
			// false when no StageInfoItem there has the stage number.
			var go = scrollRect.transform.FindChildByName(chapter.ToString());
			var itemList = new List<StageInfoItem>(go.GetComponentsInChildren<StageInfoItem>());
			var item = itemList.Find(i => i.StageNumber == query.StageNumber);

			if (item == null) { return false; }

			query.FoundGameObject = item.gameObject;

			return true;
		}

		[Handler]
		void OnHandler(ChapterScrollItem.SetDataComplete msg)
		{
			// Once a chapter scroll item finishes setting its data, the current difficulty is
			// applied again so it matches.
			OnChangeDifficulty(difficulty);
		}

		[Handler]
		void OnHandle(SpecialMissionRewardPopup.Hide msg)
		{
			// Closing the reward popup can change reward states, so the red dots are recomputed.
			UpdateReddot();
		}

		void SetData(List<SpecialMissionChapterData> chapterDataList)
		{
			this.chapterDataList = chapterDataList;

			TextTranslatorEx.SetTextTranslator(chapterNumberText, "Text/SpecialMission/ChapterTitle", currentChapterData.ChapterNumber);
			TextTranslatorEx.SetTextTranslator(chapterTitleText, currentChapterData.NameKey);

			SetSubmissionCountText(submissionText, chapterDataList[(int)difficulty].Missions);

			leftButton.interactable = currentChapterData.ChapterNumber > 1;
			// The right arrow turns off on the last chapter: with 5 chapters, chapter 5 disables
			// it.
			rightButton.interactable = currentChapterData.ChapterNumber < chapterDataListTable.Count;

			TextTranslatorEx.SetTextTranslator(collectionButtonText, "Text/Button/SpecialMissionReward", currentChapterData.ChapterNumber);

			OnChangeDifficulty(difficulty);

			UpdateReddot();
		}

		void UpdateReddot()
		{
			// Collection reward checks use the chapter data's Index, not its ChapterNumber.
			int chapterIndex = currentChapterData.Index;

			var collectionModule = GameSystem.FindModule<CollectionModule>();

			if (collectionModule.HasNotReceivedCardReward(chapterIndex) ||
				collectionModule.HasNotReceivedStarReward(chapterIndex))
			{
				collectionStatus.Set(ReddotIndicatorModule.NEW_MARK_ON);
			}
			else
			{
				collectionStatus.Set(ReddotIndicatorModule.NEW_MARK_OFF);
			}

			// The difficulty button's red dot depends only on the difficulty, not the chapter.
			bool hasNotRecieved = collectionModule.HasNotReceivedSpecialMissionReward(difficulty);

			StatusSelector dfficultyButtonStatus = dfficultyButton.GetComponent<StatusSelector>();
			dfficultyButtonStatus.Set(hasNotRecieved ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
		}

		void SetSubmissionCountText(Text text, List<SpecialMissionData> missions)
		{
			int current = 0;
			int total = 0;

			foreach (var mission in missions)
			{
				current += storyModule.GetSubQuestClearCount(mission.ID);
				// Each mission counts as three sub-quests, so four missions give a total of 12.
				total += 3;
			}

			FontManager.CheckDefaultFont(text).text = string.Format("{0} / {1}", current, total);
		}

		[Handler]
		void OnLanguageChanged(ChangeLanguageMessage msg)
		{
			// Reapplies the current chapter so the texts are translated again.
			SetData(chapterDataList);
		}

		///////////////////////////////////////////////////////////////////////////////////////
		[Handler]
		void OnHandle(ChangeDifficulty msg)
		{
			// A change to a difficulty locked for the shown chapter is dropped, with the lock
			// message shown.
			if (!IsUnlockMode(currentChapterData.ChapterNumber, true, msg.Difficulty))
				return;

			OnChangeDifficulty(msg.Difficulty);
		}

		void OnChangeDifficulty(StageDifficulty difficulty)
		{
			this.difficulty = difficulty;

			// The key ends in the enum name, e.g. ".../Difficulty/Hard".
			TextTranslatorEx.SetTextTranslator(dfficultyButtonText, string.Format("Text/SpecialMissionUI/Button/Difficulty/{0}", difficulty));
			TextTranslatorEx.SetTextTranslator(chapterNumberText, "Text/SpecialMission/ChapterTitle", currentChapterData.ChapterNumber);
			TextTranslatorEx.SetTextTranslator(chapterTitleText, currentChapterData.NameKey);

			SetSubmissionCountText(submissionText, chapterDataList[(int)difficulty].Missions);

			// Checks the one hard-button key for this chapter whatever the difficulty argument;
			// while it is locked, only the normal-star layout is shown.
			if (!IsUnlockModeButton(currentChapterData.ChapterNumber, false, difficulty))
			{
				dfficultyGroup.Set("NormalStarOnly");
				TitleGroupState.Set("Normal");
			}
			else
			{
				switch (difficulty)
				{
					case StageDifficulty.Normal:
						{
							dfficultyGroup.Set("SelectedNormal");
							TitleGroupState.Set("Normal");
						}
						break;
					case StageDifficulty.Hard:
						{
							dfficultyGroup.Set("SelectedHard");
							TitleGroupState.Set("Hard");
						}
						break;

					case StageDifficulty.VeryHard:
						{
							dfficultyGroup.Set("SelectedVeryHard");
							TitleGroupState.Set("VeryHard");
						}
						break;
				}
			}

			var msg = new ChapterScrollItem.ChangeDifficulty();
			msg.StageDifficulty = difficulty;
			msg.Dispatch();

			UpdateReddot();
		}

		StageDifficulty GetUnlockMode(int chapterNumber)
		{
			// Checks from the highest difficulty down and returns the first that is unlocked, with
			// no messages; Normal is the fallback.
			if (IsUnlockMode(chapterNumber, false, StageDifficulty.VeryHard))
			{
				return StageDifficulty.VeryHard;
			}

			if (IsUnlockMode(chapterNumber, false, StageDifficulty.Hard))
			{
				return StageDifficulty.Hard;
			}

			return StageDifficulty.Normal;
		}

		bool IsUnlockMode(int chapterNumber, bool isShowMsg, StageDifficulty _difficulty)
		{
			// Each difficulty picks its own key format; any other value keeps the Normal format.
			string key = "SpecialMission{0}";
			switch (_difficulty)
			{
				case StageDifficulty.Normal:
					key = "SpecialMission{0}";
					break;

				case StageDifficulty.Hard:
					key = "SpecialMissionHard{0}";
					break;

				case StageDifficulty.VeryHard:
					key = "SpecialMissionVeryHard{0}";
					break;
			}

			return IsUnlockChapterContents(key, chapterNumber, isShowMsg);
		}

		bool IsUnlockModeButton(int chapterNumber, bool isShowMsg, StageDifficulty _difficulty)
		{
			return IsUnlockChapterContents("SpecialMissionHardButton{0}", chapterNumber, isShowMsg);
		}

		bool IsUnlockChapterContents(string keyFormat, int chapterNumber, bool isShowMsg)
		{
			// Chapter 1 or lower gets no number suffix: chapter 1 on Hard checks
			// "SpecialMissionHard" and chapter 3 checks "SpecialMissionHard3".
			string key = string.Format(keyFormat, chapterNumber <= 1 ? string.Empty : chapterNumber.ToString());

			var query = new IsAvailableProgressQuery(key, isShowMsg);
			bool isUnlocked = false;

			// An unanswered query counts as unlocked; otherwise IsAvailable decides.
			if (query.Query() == false)
			{
				isUnlocked = true;
			}
			else if (query.IsAvailable == true)
			{
				// 오픈
				isUnlocked = true;
			}

			return isUnlocked;
		}
	}
}

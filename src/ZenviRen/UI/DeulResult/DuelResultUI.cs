/*
 * Builds the end-of-duel result screen from one InitializeResultUI message. The handler sets the
 * background, title, buttons and the result banner with a leader card, which is grayscaled on a
 * loss. Depending on the duel type and data, it also shows PVP info, the used deck list, sub
 * quests and a stage speech bubble. The buttons are wired once in Awake and each dispatches a
 * DuelResultMessage. InitializeButton leaves every button non-interactable, and they only become
 * usable when an ExitPlayReward message arrives. Arena results take a shorter path that returns
 * before the PVP, deck list, sub quest and speech steps.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.UI.DuelResult;
using Melvezo;
using ZenviRen.DuelScene;
using static EvtaRel.Duel.DuelParameter;
using ZenviRen.Data;
using ZenviRen.Protocol;

namespace ZenviRen.UI.DeulResult
{
    using static ZenviRen.Data.DB;
    using DuelType = EvtaRel.Duel.DuelParameter.DuelType;
    public class DuelResultUI : MVUIPartBehaviour
    {
        /// <summary>
        /// Holds named TextureData entries: InitializeBackground matches an entry's name against
        /// the stage's BattlefieldImage, and entry 0 is used when there is no stage data at all.
        /// </summary>
        [SerializeField] private BattlefieldBackground battlefieldBackground;
        [SceneObject("./TitleText")]
        private Text titleText;

        [SceneObject("./BackgroundImage")]
        private Image background;

        /// <summary>
        /// Switched by key in InitializeResult to one of "PVP_Win", "PVP_Lose", "PVE_Win" or
        /// "PVE_Lose".
        /// </summary>
        [SceneObject("./Result")]
        private StatusSelector resultSelector;

        [SceneObject("./Result/CARD_Detail")]
        private CardView cardView;

        /// <summary>
        /// Its grayscale flag is set from the duel outcome, so the leader art is gray after a loss
        /// and in colour after a win.
        /// </summary>
        [SceneObject("./Result/CARD_Detail/Character")]
        private UIEffect uiEffect;

        [SceneObject("./Rewards_Arena")]
        private ArenaRewardsUI rewardsArenaUI;

        [SceneObject("HistoryButton")]
        private Button historyButton;

        [SceneObject("./GoToMenuButton")]
        private Button goToMenuButton;

        [SceneObject("./NextMissionButton")]
        private Button nextStageButton;

        [SceneObject("./SearchOpponentButton")]
        private Button nextDuelButton;

        [SceneObject("./RestartMissionButton")]
        private Button restartButton;

        /// <summary>
        /// Re-enabled at the end of InitializeButton so the layout is recalculated for whichever
        /// buttons were just activated or hidden.
        /// </summary>
        [SceneObject("./Window/Buttons")]
        private HorizontalLayoutGroup buttonGroup;

        [SceneObject("./PVPInfoUI")]
        private PVPInfoUI pvpInfoUI;

        [SceneObject("./UsedDeckListUI")]
        private UsedDeckListUI usedDeckListUI;

        [SceneObject("./SubQuestUI")]
        private SubQuestUI subQuestUI;

        /// <summary>
        /// The getter reads only goToMenuButton, while the setter pushes the same value to five
        /// buttons and the PVP info and deck list sub-UIs.
        /// </summary>
        public bool Interactable
        {
            get => this.goToMenuButton.interactable;
            set
            {
                this.goToMenuButton.interactable = value;
                this.nextStageButton.interactable = value;
                this.nextDuelButton.interactable = value;
                this.restartButton.interactable = value;
                this.historyButton.interactable = value;
                this.pvpInfoUI.Interactable = value;
                this.usedDeckListUI.Interactable = value;
            }
        }
        /// <summary>
        /// Wires the four navigation buttons once. nextStageButton and nextDuelButton dispatch the
        /// same GoToNextGame message; InitializeButton decides which of them is visible for the
        /// duel type.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            this.goToMenuButton.onClick.AddListener(() =>
            {
                new DuelResultMessage.GoToMenu().Dispatch();
                Sound.SoundModule.PlayUISound(Sound.UISound.Click);
            });

            this.nextStageButton.onClick.AddListener(() =>
            {
                new DuelResultMessage.GoToNextGame().Dispatch();
                Sound.SoundModule.PlayUISound(Sound.UISound.Click);
            });

            this.nextDuelButton.onClick.AddListener(() =>
            {
                new DuelResultMessage.GoToNextGame().Dispatch();
                Sound.SoundModule.PlayUISound(Sound.UISound.Click);
            });

            this.restartButton.onClick.AddListener(() =>
            {
                new DuelResultMessage.RetryStage().Dispatch();
                Sound.SoundModule.PlayUISound(Sound.UISound.Click);
            });
        }

        /// <summary>
        /// Unlocks the screen after the reward presentation exits, undoing the Interactable = false
        /// set at the end of InitializeButton.
        /// </summary>
        [Handler] private void OnHandle(ZenviRen.UI.PlayRewardModule.ExitPlayReward msg)
        {
            this.Interactable = true;
        }

        /// <summary>
        /// Both sub-UIs are hidden first, and only the conditions further down turn them on again.
        /// The history button stays visible only when PVP data exists and the History feature is
        /// not set to Hide; clicking it re-dispatches the PVPData message object itself.
        /// </summary>
        [Handler]
        private void Initialize(DuelResultMessage.InitializeResultUI msg)
        {
            this.subQuestUI.SetActive(false);
            this.usedDeckListUI.SetActive(false);

            if (msg.PVPData is null ||
                FeatureMatrix.Get("History") == FeatureOption.Hide)
            {
                this.historyButton.SetActive(false);
            }
            else
            {
                this.historyButton.onClick.AddListener(() =>
                {
                    msg.PVPData.Dispatch();
                    Sound.SoundModule.PlayUISound(Sound.UISound.Click);
                });
            }

            // Arena branch: fills the rewards panel, uses the current deck's leader as the result
            // card, and returns before PVP info, deck list, sub quest and speech bubble are
            // handled.
            if(msg.AdvancedArenaResultData != null)
            {
                this.rewardsArenaUI.Init(msg.AdvancedArenaResultData);

                this.InitializeBackground(msg.StageDataBase);
                this.InitializeTitle(msg.DuelType, msg.StageDataBase);
                this.InitializeButton(msg.IsWin, msg.DuelType, msg.StageDataBase, false);

                this.InitializeResult(msg.IsWin, msg.DuelType, GameSystem.FindModule<ZenviRen.DeckModule>().CurrentDeckInfo.LeaderCard);

                return;
            }

            // Always false here, so the go-to-menu button stays visible on this path as well.
            bool prevProcess = false;

            InitializeBackground(msg.StageDataBase);
            InitializeTitle(msg.DuelType, msg.StageDataBase);
            InitializeButton(msg.IsWin, msg.DuelType, msg.StageDataBase, prevProcess);

            // The 'as' cast yields null for any non-PVP scene parameter, which sends the flow to
            // the portrait-name branch below.
            PVPDuelSceneParameter pvpParam = msg.DuelScenePrarm as PVPDuelSceneParameter;

            if (msg.PVPData is not null && pvpParam is not null)
            {
                // PVPData's names are swapped when IsWin is false; e.g. with Winner "A", Loser "B"
                // and IsWin false, winner becomes "B" and loser becomes "A".
                string winner = msg.IsWin == false ? msg.PVPData.Loser : msg.PVPData.Winner;
                string loser = msg.IsWin == false ? msg.PVPData.Winner : msg.PVPData.Loser;

                PVPRoomInfo roomInfo = pvpParam.RoomInfo;
                // Only playerA is compared by user name, so any name that differs from playerA
                // resolves to playerB.
                PVPUserInfo winnerInfo = winner == roomInfo.playerA.userName ? roomInfo.playerA : roomInfo.playerB;
                PVPUserInfo loserInfo = loser == roomInfo.playerA.userName ? roomInfo.playerA : roomInfo.playerB;

                // The PVP panel receives the loser's deck, while the result card below shows the
                // winner's leader.
                this.pvpInfoUI.Initialize(msg.PVPData.ElapsedTime, winner, loser, loserInfo.deckInfo);

                this.InitializeResult(msg.IsWin, msg.DuelType, winnerInfo.deckInfo.LeaderCard);
            }
            else
            {
                this.InitializeResult(msg.IsWin, msg.DuelType, msg.CharacterPortraitName);
            }

            // 스페셜 미션, 수련 로그를 띄우는 조건
            bool isShow = msg.DuelType == DuelType.SpecialMission ||
                          msg.DuelType == DuelType.Trial ||
                          msg.DuelType == DuelType.OriginalStory;
            // The deck list shown comes from the local user name and the current deck module, not
            // from the match data.
            if (isShow && (msg.IsWin == false))
            {
                string userName = GameSystem.FindModule<MVTCG.Network.ServerDataModule>().UserName;
                EvtaRel.DeckInfo deckInfo = GameSystem.FindModule<ZenviRen.DeckModule>().CurrentDeckInfo;
                this.usedDeckListUI.Initialize(userName, deckInfo);
            }

            if (msg.DuelType == DuelType.SpecialMission)
            {
                this.subQuestUI.Initialize(msg.StageDataBase.ID, msg.IsWin);
            }

            // Non-campaign scene parameters become null here, and InitializeSpeechBubble treats
            // null as allowed to show.
            this.InitializeSpeechBubble(msg.IsWin, msg.DuelScenePrarm as CampaignDuelSceneParameter, msg.StageDataBase);
        }

        /// <summary>
        /// With no stage data the first entry's background is loaded. Otherwise the first entry
        /// whose name matches BattlefieldImage is used, and if none matches the sprite is left as
        /// it was.
        /// </summary>
        private void InitializeBackground(StageDataBase stageDataBase)
        {
            if (stageDataBase is null)
            {
                this.background.sprite = IxmeZa.BundleResources.Load<Sprite>(this.battlefieldBackground.Data[0].backgroundPath);
                return;
            }

            BattlefieldBackground.TextureData tData = battlefieldBackground.Data.Find(tData => tData.name == stageDataBase.BattlefieldImage);
            if (tData != null)
            {
                this.background.sprite = IxmeZa.BundleResources.Load<Sprite>(tData.backgroundPath);
            }
        }

        /// <summary>
        /// Roguelike reuses the PVP title key; duel types with no case here leave the title text
        /// unchanged.
        /// </summary>
        private void InitializeTitle(DuelType duelType, StageDataBase stageDataBase)
        {
            switch (duelType)
            {
                case DuelType.RandomPVP:
                case DuelType.FriendPVP:
                case DuelType.RankingPVP:
                case DuelType.PVE:
                case DuelType.ServerPVE:
                case DuelType.Challenge:
                case DuelType.RankingPVE:
                    {
                        this.titleText.SetTextTranslator("Text/DuelResult/DuelResultPage/TitleText/PVP");
                    }
                    break;
                case DuelType.SpecialMission:
                    {
                        // A difficulty label is added only for Hard stages, and other difficulties
                        // pass an empty string.
                        var stageDifficulty = SpecialMissionDataManager.GetStageDifficultyByID(stageDataBase.ID);
                        var level = (stageDifficulty != StageDifficulty.Hard)
                            ? string.Empty
                            : LocalizationDataRepository.TranslateText($"Text/Difficulty/{stageDifficulty.ToString()}");

                        // Formats "chapter-order"; e.g. chapter 3, order 5 gives "3-5".
                        string titleText = $"{SpecialMissionDataManager.GetChapterNumberByID(stageDataBase.ID)}-{SpecialMissionDataManager.GetStageOrderByID(stageDataBase.ID)}";
                        this.titleText.SetTextTranslator("Text/DuelResult/DuelResultWinPage/TitleText/SpecialMission", titleText, level);
                    }
                    break;
                case DuelType.CampaignStage:
                    {
                        StringBuilder stringBuilder = new StringBuilder();
                        // The chapter comes from the stage ID lookup and the second part from the
                        // stage's own Number; e.g. chapter 2, Number 7 gives "2-7".
                        stringBuilder.Append(CampaignStageDataManager.GetChapterNumByStageID(stageDataBase.ID));
                        stringBuilder.Append("-");
                        stringBuilder.Append(stageDataBase.Number);

                        this.titleText.SetTextTranslator("Text/DuelResult/DuelResultWinPage/TitleText/CampaignStage", stringBuilder.ToString());
                    }
                    break;
                case DuelType.OriginalStory:
                    {
                        // Expects the stage data to be an EventModeStageData; the group's
                        // translated title and the stage number fill the title.
                        EventModeStageData stageData = stageDataBase as EventModeStageData;
                        EventModeStageGroupData stageGroupData = EventModeDataRepository.GetStageGroupData(stageData.StageGroupId);

                        string stageTitle = LocalizationDataRepository.TranslateText(stageGroupData.TitleKey);

                        this.titleText.SetTextTranslator(
                            "Text/DuelResult/DuelResultWinPage/TitleText/EventModeStage", stageTitle, stageData.Number);
                    }
                    break;
                case DuelType.Trial:
                    this.titleText.SetTextTranslator("Text/DuelResult/DuelResultWinPage/TitleText/Operation", stageDataBase.Number.ToString());
                    break;
                case DuelType.Roguelike:
                    this.titleText.SetTextTranslator("Text/DuelResult/DuelResultPage/TitleText/PVP");
                    break;
            }
        }

        /// <summary>
        /// myLeader is the card key looked up in CardDataRepository. Duel types with no case, such
        /// as Roguelike, leave the selector as it was, but the card is still set.
        /// </summary>
        private void InitializeResult(bool isWin, DuelType duelType, string myLeader)
        {
            switch (duelType)
            {
                case DuelType.RandomPVP:
                case DuelType.FriendPVP:
                case DuelType.RankingPVP:
                case DuelType.PVE:
                case DuelType.ServerPVE:
                case DuelType.Challenge:
                case DuelType.RankingPVE:
                    {
                        string selectKey = isWin == false ? "PVP_Lose" : "PVP_Win";
                        this.resultSelector.Set(selectKey);
                    }
                    break;
                case DuelType.SpecialMission:
                case DuelType.CampaignStage:
                case DuelType.OriginalStory:
                case DuelType.Trial:
                    {
                        if (isWin)
                        {
                            string selectKey = "PVE_Win";
                            this.resultSelector.Set(selectKey);
                        }
                        else
                        {
                            string selectKey = "PVE_Lose";
                            this.resultSelector.Set(selectKey);
                        }
                    }
                    break;
            }

            this.cardView.Set(CardDataRepository.GetCardData(myLeader));

            // Runs after Set so that the part visibility applied here is what remains on the card
            // view.
            this.InitializeCardView(this.cardView.gameObject);

            this.uiEffect.UseGrayscale = !isWin;
        }


        /// <summary>
        /// isDisableGoToMenuButton only hides the menu button; the switch then picks the other
        /// three buttons by duel type.
        /// </summary>
        private void InitializeButton(bool isWin, DuelType duelType, StageDataBase stageDataBase, bool isDisableGoToMenuButton)
        {
            this.goToMenuButton.SetActive(!isDisableGoToMenuButton);

            switch (duelType)
            {
                case DuelType.Challenge:
                    {
                        this.nextStageButton.SetActive(false);
                        this.restartButton.SetActive(false);
                        // For Challenge, the next-duel button depends on whether the arena
                        // module's Playable query returns true at this moment.
                        this.nextDuelButton.SetActive(new ArenaModule.Playable().Query());
                    }
                    break;
                case DuelType.FriendPVP:
                    {
                        this.nextStageButton.SetActive(false);
                        this.nextDuelButton.SetActive(false);
                        this.restartButton.SetActive(false);
                    }
                    break;
                case DuelType.RandomPVP:
                case DuelType.RankingPVP:
                case DuelType.PVE:
                case DuelType.ServerPVE:
                case DuelType.RankingPVE:
                    {
                        this.nextStageButton.SetActive(false);
                        this.nextDuelButton.SetActive(true);
                        this.restartButton.SetActive(false);
                    }
                    break;
                case DuelType.SpecialMission:
                case DuelType.CampaignStage:
                case DuelType.OriginalStory:
                case DuelType.Trial:
                    {
                        // Stage modes show the next-stage button only on a win that is not the
                        // last stage, and show restart only on a loss. For example, a win on the
                        // last stage leaves only the menu button.
                        bool isLastStageId = this.IsLastStageID(duelType, stageDataBase.ID);

                        this.nextStageButton.SetActive(isWin && !isLastStageId);
                        this.nextDuelButton.SetActive(false);
                        this.restartButton.SetActive(!isWin);

                        // Reddot_Trial loop game clear
                        if (isLastStageId && duelType == DuelType.Trial)
                        {
                            var reddotMessage = new ReddotMessage.UpdateIndicatorMessage();
                            reddotMessage.Type = IndicatorData.Challenge;
                            reddotMessage.IsIndicate = false;
                            reddotMessage.Dispatch();
                        }
                    }
                    break;
                default:
                    {
                        this.nextStageButton.SetActive(false);
                        this.nextDuelButton.SetActive(false);
                        this.restartButton.SetActive(false);
                    }
                    break;
            }

            this.buttonGroup.enabled = false;
            this.buttonGroup.enabled = true;

            // Both Initialize branches pass through here, so the screen always waits for
            // ExitPlayReward before it accepts input.
            this.Interactable = false;
        }

        /// <summary>
        /// GetComponentsInChildren includes the target itself and, by default, only active objects.
        /// Transforms named in the list are activated and every other returned one is hidden, so
        /// children that were already inactive stay as they are.
        /// </summary>
        private void InitializeCardView(GameObject target)
        {
            var targetTranList = target.GetComponentsInChildren<Transform>();

            for (int index = 0; index < targetTranList.Length; ++index)
            {
                var tran = targetTranList[index] as Transform;
                string tranName = tran.name;

                switch (tranName)
                {
                    case "CARD_Detail":
                    case "Groups":
                    case "CharacterGroup":
                    case "Character":
                        tran.SetActive(true);
                        break;
                    default:
                        tran.SetActive(false);
                        break;
                }
            }
        }

        /// <summary>
        /// Decides whether the next-stage button should be hidden. Duel types without a case return
        /// false.
        /// </summary>
        private bool IsLastStageID(DuelType duelType, int stageID)
        {
            switch (duelType)
            {
                case DuelType.SpecialMission:
                    {
                        // The chapter is taken from stageID + 1. For example, if that ID maps to
                        // chapter 2 and chapter 2 is not unlocked for this difficulty, the stage
                        // counts as last even when later stages exist.
                        StageDifficulty stageDifficulty = SpecialMissionDataManager.GetStageDifficultyByID(stageID);

                        int nextStageId = stageID + 1;
                        int chapterNumber = SpecialMissionDataManager.GetChapterNumberByID(nextStageId);

                        bool isUnlockSpecialMission = IsUnlockSpecialMission(chapterNumber, stageDifficulty);
                        if (isUnlockSpecialMission == false)
                        {
                            return true;
                        }

                        // When the next chapter is unlocked, the stage is last only if it equals
                        // the final stage ID for its difficulty.
                        return stageID == SpecialMissionDataManager.GetLastStageID(stageDifficulty);
                    }
                case DuelType.CampaignStage:
                    return stageID == CampaignStageDataManager.GetLastStageID();
                case DuelType.Trial:
                    return stageID == OperationDataManager.GetLastStageID();
                case DuelType.OriginalStory:
                    // Event-mode stages are compared with the last stage ID of their own stage
                    // group.
                    EventModeStageData stageData = EventModeDataRepository.GetStageData(stageID);

                    return stageData.ID == EventModeDataRepository.GetLastStageId(stageData.StageGroupId);
            }

            return false;
        }

        /// <summary>
        /// Returns true early when the finished-history query succeeds and the chapter is not
        /// beyond the highest finished chapter of this difficulty.
        /// </summary>
        private bool IsUnlockSpecialMission(int chapterNumber, StageDifficulty difficulty)
        {
            ZenviRen.StoryHistoryModule.GetMaxFinishedQuery getMaxFinishedQuery = new ZenviRen.StoryHistoryModule.GetMaxFinishedQuery(DuelType.SpecialMission, difficulty);

            if (getMaxFinishedQuery.Query())
            {
                int maxFinishedChapterNumber = SpecialMissionDataManager.GetChapterNumberByID(getMaxFinishedQuery.LastID);

                if (chapterNumber <= maxFinishedChapterNumber)
                {
                    return true;
                }
            }

            string availableUnlockElementKey;
            // Easy uses the "SpecialMission" prefix and every other difficulty uses
            // "SpecialMissionHard". Chapter 1 or lower adds no suffix, so chapter 1 Easy gives
            // "SpecialMission" and chapter 3 Hard gives "SpecialMissionHard3".
            if (difficulty == StageDifficulty.Easy)
            {
                availableUnlockElementKey = string.Format("SpecialMission{0}", chapterNumber <= 1 ? string.Empty : chapterNumber.ToString());
            }
            else
            {
                availableUnlockElementKey = string.Format("SpecialMissionHard{0}", chapterNumber <= 1 ? string.Empty : chapterNumber.ToString());
            }

            var availableUnlockFunctionQuery = new UnlockMessage.IsWillAvailableProgressQuery(availableUnlockElementKey);
            bool isAvailableUnlockFunction;
            // If the unlock query itself does not succeed, the chapter is treated as unlocked;
            // otherwise its IsAvailable flag decides.
            if (availableUnlockFunctionQuery.Query())
            {
                if (availableUnlockFunctionQuery.IsAvailable == true)
                {
                    isAvailableUnlockFunction = true;
                }
                else
                {
                    isAvailableUnlockFunction = false;
                }
            }
            else
            {
                isAvailableUnlockFunction = true;
            }

            return isAvailableUnlockFunction;
        }

        /// <summary>
        /// Skips campaign stages that were cleared before and calls without stage data;
        /// non-campaign calls with a null parameter continue.
        /// </summary>
        private void InitializeSpeechBubble(bool isWin, CampaignDuelSceneParameter duelSceneParameter, StageDataBase stageData)
        {
            if (duelSceneParameter != null && !duelSceneParameter.NeverClearedBefore)
            {
                return;
            }

            if (stageData == null)
            {
                return;
            }

            string speechMessage = null;
            // A translated key is preferred, and the raw WinSpeech or LoseSpeech text is used when
            // the translation comes back empty. With no key for the outcome, the message stays
            // null and no bubble is shown.
            if (isWin && !stageData.WinSpeechKey.IsNullOrEmpty())
            {
                speechMessage = LocalizationDataRepository.TranslateText(stageData.WinSpeechKey);

                if (speechMessage.IsNullOrEmpty())
                {
                    speechMessage = stageData.WinSpeech;
                }
            }
            else if (!isWin && !stageData.LoseSpeechKey.IsNullOrEmpty())
            {
                speechMessage = LocalizationDataRepository.TranslateText(stageData.LoseSpeechKey);

                if (speechMessage.IsNullOrEmpty())
                {
                    speechMessage = stageData.LoseSpeech;
                }
            }

            if (speechMessage == null)
            {
                return;
            }

            var canvas = gameObject.GetComponentInParent<Canvas>();

            // The bubble is placed on the nearest parent Canvas, anchored to the card view and
            // labelled with the card's name.
            Cutscene.SpeechBubble.PopInstant(canvas, this.cardView.ViewType, this.cardView.GetCardInfo().CardName, speechMessage, this.cardView.transform, -1f);
        }

        /// <summary>
        /// Plain field container with no logic of its own, holding rank, tier, experience, score
        /// and win/loss counts for an arena result.
        /// </summary>
        public class AdvancedArenaResultData
        {
            public int Rank;
            public float RankRatio;

            public string Tier;
            public string TierIcon;
            public int TierIndex;
            public int PreTierIndex;

            public float Exp;
            public float ExpMax;

            public int Score;
            public int ScoreVariation;

            public int Win;
            public int TodaysWin;
            public int Lose;
            public int Concede;

            public float WinningRate;
        }
    }
}

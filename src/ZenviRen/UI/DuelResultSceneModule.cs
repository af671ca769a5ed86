/*
 * Runs the screen shown after a duel ends. On registration it sets up the result UI, the result
 * voice, arena tier-change and level-up popups, the reward presentation, an optional rating prompt
 * and funnel/Tapjoy events. Later it answers the result UI's menu, next and retry buttons and the
 * end of the reward presentation. Almost every choice depends on GetDuelType, which takes the duel
 * kind from the runtime type of stageData or, when there is no stage, from pvpData. The module
 * keeps no navigation state of its own; it moves between screens only by dispatching messages such
 * as MVStateModule state switches.
 */
using System;
using System.Collections;
using System.Linq;
using ZenviRen.AssetBundle;
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.UI.DeulResult;
using ZenviRen.UI.Modal;
using static ZenviRen.UI.Modal.ModalModule;
using static ZenviRen.UI.PVP.ResultView;
using EvtaRel.Duel;
using Melvezo;
using static Melvezo.ToyModule;
using IxmeZa;
using Sirenix.Utilities;
using UnityEngine;

namespace ZenviRen.UI
{
    using static ZenviRen.Data.DB;
    public class DuelResultSceneModule : Module
    {
        /// <summary>
        /// Shorthand that forwards to GameSystem.Dispatch; other places in this class call a
        /// message's own Dispatch() instead.
        /// </summary>
        static bool Dispatch<T>(T msg) where T : MessageBase => GameSystem.Dispatch(msg);
        /// <summary>
        /// Shorthand that forwards to GameSystem.FindModule, used to reach modules that are not
        /// injected into this class.
        /// </summary>
        static T FindModule<T>() where T : class, IModule => GameSystem.FindModule<T>();
        /// <summary>
        /// PVP-side result. Its DuelType is the only source of the duel kind when stageData is
        /// null, and it is handed to the result UI as-is.
        /// </summary>
        private readonly ShowResultView pvpData;
        /// <summary>
        /// The stage that was played, or null for duels without a stage. Its concrete subclass
        /// decides the duel type, and several handlers cast it back to that subclass.
        /// </summary>
        private readonly StageDataBase stageData;
        /// <summary>
        /// Outcome of the duel. It gates the credits video, the choice of voice, stage clearing,
        /// the rating prompt, logging and the lose placements.
        /// </summary>
        private readonly bool isWin;

        /// <summary>
        /// Filled by injection. AfterRegistered gives it the reward groups and starts the
        /// presentation; the PlayRewardModule.ExitPlayReward message is handled by
        /// OnExitPlayReward.
        /// </summary>
        [Injection] private PlayRewardModule playReward;
        /// <summary>
        /// Used for the special mission unlock flag and for reading which screen started a PVE
        /// practice. The PVE paths check it for null and readiness before reading.
        /// </summary>
        [Injection] private PlayerPrefsModule playerPrefsModule;

        /// <summary>
        /// Scene parameters of the duel. Campaign checks cast it to CampaignDuelSceneParameter, and
        /// its StageId is logged for PVE duels that have no stageData.
        /// </summary>
        private readonly DuelSceneParameter dsParam;
        /// <summary>
        /// Fallback portrait and voice character whenever no other candidate applies.
        /// </summary>
        private readonly string myLeaderName;
        private readonly string lastAttackerName;
        /// <summary>
        /// Arena tier before and after the duel. It defaults to null in the constructor and is read
        /// only when the duel type is Challenge.
        /// </summary>
        private readonly DuelResultUI.AdvancedArenaResultData advancedArenaResultData;

        /// <summary>
        /// One reward sequence per group, passed unchanged to PlayRewardModule.Initialize.
        /// </summary>
        private readonly System.Collections.Generic.List<System.Collections.Generic.IEnumerable<MailRewardData>>
            rewards;

        public DuelResultSceneModule(
            ShowResultView pvpData, StageDataBase stageData,
            bool isWin,
            string myLeaderName,
            string lastAttackerName,
            DuelSceneParameter dsParam,
            System.Collections.Generic.List<System.Collections.Generic.IEnumerable<MailRewardData>>
                rewards,
            DuelResultUI.AdvancedArenaResultData advancedArenaResultData = null
        )
        {
            // Only stores the arguments. All work starts in OnRegistered, so nothing here depends
            // on injected fields.
            this.isWin = isWin;
            this.stageData = stageData;
            this.pvpData = pvpData;
            this.dsParam = dsParam;
            this.rewards = rewards;
            this.advancedArenaResultData = advancedArenaResultData;
            this.myLeaderName = myLeaderName;
            this.lastAttackerName = lastAttackerName;
        }

        /// <summary>
        /// Chooses the character whose portrait appears on the result screen; outside campaign
        /// duels the same character also speaks the voice line. Example: a first clear of a
        /// campaign stage that defines a win or lose speech key gives "Me". A replayed campaign
        /// stage gives lastAttackerName, or myLeaderName when lastAttackerName is null or empty.
        /// </summary>
        private string GetResultSceneCharacterName(DuelParameter.DuelType duelType)
        {
            switch (duelType)
            {
                case DuelParameter.DuelType.CampaignStage:
                    // The cast assumes that every campaign duel carries a
                    // CampaignDuelSceneParameter.
                    var campaignDsParam = (CampaignDuelSceneParameter) dsParam;

                    if (campaignDsParam.NeverClearedBefore)
                    {
                        // One speech key being set is enough; the stage does not need both.
                        if (stageData.WinSpeechKey.IsNullOrEmpty() == false ||
                            stageData.LoseSpeechKey.IsNullOrEmpty() == false)
                            return "Me";
                    }

                    if (!lastAttackerName.IsNullOrEmpty())
                        return lastAttackerName;
                    else
                        return myLeaderName;
                // Special missions and every other duel type show the player's own leader.
                case DuelParameter.DuelType.SpecialMission:
                    return myLeaderName;
                default:
                    return myLeaderName;
            }
        }

        public override void OnRegistered()
        {
            // Only a winning first clear of the stage that CampaignStageDataManager reports as the
            // last one plays the "credits" video first. The is-check on dsParam guards the cast in
            // the next condition.
            if (isWin && GetDuelType() == DuelParameter.DuelType.CampaignStage 
                      && stageData.ID == CampaignStageDataManager.GetLastStageID() && dsParam is CampaignDuelSceneParameter
                      && ((CampaignDuelSceneParameter)dsParam).NeverClearedBefore)
            {
                var monsterPopUpMsg = new OpenYoutubePlayerPopup();
                monsterPopUpMsg.Name = "credits";
                monsterPopUpMsg.UseFadeIn = false;
                // AfterRegistered becomes the popup's pre-complete callback instead of running
                // now, so the whole result setup is triggered from the popup. OnComplete then
                // dispatches the message that closes the video popup.
                monsterPopUpMsg.OnPreComplete = AfterRegistered;
                monsterPopUpMsg.OnComplete = () => { new CloseYoutubePlayerPopup().Dispatch(); };
                monsterPopUpMsg.Dispatch();
            }
            else
            {
               // Every other result sets up the screen right away.
               AfterRegistered();
            }
        }

        /// <summary>
        /// Runs the post-duel sequence in a fixed order within one call: result UI, then voice and
        /// popups, then the reward presentation, then the rating check and logging. The result UI
        /// message goes out before any popup or reward message.
        /// </summary>
        private void AfterRegistered()
        {
            var duelType = GetDuelType();

            var resultCharacterName = GetResultSceneCharacterName(duelType);
            // CharacterPortraitName takes the name from GetResultSceneCharacterName.
            // DuelScenePrarm is the message's own field name.
            var inituiMsg = new DuelResultMessage.InitializeResultUI
            {
                IsWin = isWin,
                DuelType = duelType,
                StageDataBase = stageData,
                PVPData = pvpData,
                DuelScenePrarm = dsParam,
                AdvancedArenaResultData = advancedArenaResultData,
                CharacterPortraitName = resultCharacterName
            };
            inituiMsg.Dispatch();

            // Action to run after the level-up popup closes, or at once when there is no level-up.
            // It stays null unless the arena tier changed.
            Action clodeEvent = null;

            if (duelType == DuelParameter.DuelType.SpecialMission)
            {
                // Playing any special mission marks its unlock as resolved in player prefs,
                // whether the duel was won or lost.
                playerPrefsModule.SetSpecialMissionUnlockResolved();
            }

            // Campaign duels play no result voice here. Every other type plays a victory or lose
            // line for the portrait character.
            if (duelType != DuelParameter.DuelType.CampaignStage)
                VoiceHelper.PlayVoice(resultCharacterName,
                    isWin ? VoiceHelper.VoiceType.Victory : VoiceHelper.VoiceType.Lose);

            // Only Challenge duels in which the tier index moved build a follow-up action, and
            // advancedArenaResultData must be present for this type.
            if (duelType == DuelParameter.DuelType.Challenge &&
                advancedArenaResultData.TierIndex != advancedArenaResultData.PreTierIndex)
            {
                var mailModule = FindModule<MailModule>();
                var key = "CHALLENGE_PROMOTE_REWARD";
                // Promotion rewards are requested on any tier change, including a drop, but only
                // the promotion branch below uses them.
                var promoteRewards = mailModule.PopPromoteRewards(key, advancedArenaResultData.Tier);

                // A higher index than before counts as a promotion. For example, PreTierIndex 2
                // and TierIndex 3 opens the medal popup, while 3 to 2 takes the tier-down branch.
                if (advancedArenaResultData.TierIndex > advancedArenaResultData.PreTierIndex)
                {
                    Action confirmAction = null;
                    // With no promotion rewards, the popup's reward click receives a null action.
                    if (promoteRewards.Any())
                        confirmAction = () =>
                        {
                            // The reward call reuses the same key the rewards were requested with.
                            var openMsg = new OpenMailRewardCall
                            {
                                RewardKey = key,
                                RewardDataList = promoteRewards
                            };
                            
                            openMsg.Dispatch();
                        };

                    clodeEvent = () =>
                    {
                        // The medal popup shows the new tier icon, and its reward click opens the
                        // promotion mail rewards when any exist.
                        var msg = new OpenCongraturationsPopup
                        {
                            Type = CongratulationsPopup.CongraturationType.Medal,
                            Tier = advancedArenaResultData.TierIcon,
                            OnClickReward = confirmAction
                        };
                        msg.Dispatch();
                    };
                }
                else if (advancedArenaResultData.TierIndex < advancedArenaResultData.PreTierIndex)
                {
                    clodeEvent = () =>
                    {
                        var tierDownMsg = new OpenDialogueMessage();
                        // The localized tier-down text serves as a format string, with the new
                        // tier icon as its only argument, formatted with
                        // KoreanFormatter.CurrentInfo.
                        tierDownMsg.Description =
                            string.Format(KoreanFormatter.CurrentInfo,
                                LocalizationDataRepository.TranslateText("Text/Challenge/Result/TierDown"),
                                advancedArenaResultData.TierIcon);
                        tierDownMsg.ConfirmText =
                            LocalizationDataRepository.TranslateText("Text/Button/Confirm");
                        tierDownMsg.Dispatch();
                    };
                }
            }

            // When IsLevelUp answers true, the tier follow-up is attached to the level-up popup's
            // close, so the two popups appear one after the other rather than together.
            if (new IsLevelUp().Query())
            {
                var levelUpPopupMessage = new LevelUpPopupMessage();
                levelUpPopupMessage.OnClickClose = clodeEvent;
                levelUpPopupMessage.Dispatch();
            }
            else
            {
                // With no level-up, the tier popup, if there is one, opens right away.
                clodeEvent?.Invoke();
            }

            // The reward presentation starts only after the popups are dispatched.
            playReward.Initialize(rewards);
            playReward.PlayPresentation();

            ShowRatingPopup();

            // A stage win logs that stage's ID. A non-null stageData never maps to PVE, so the
            // second branch runs only for PVE duels without a stage, win or lose, and logs
            // dsParam.StageId instead. Stage losses log nothing here.
            if (stageData != null && isWin)
                SendDuelLogTabjoy(GetDuelType(), stageData.ID);
            else if (GetDuelType() == DuelParameter.DuelType.PVE)
                SendDuelLogTabjoy(GetDuelType(), dsParam.StageId);

            // Every loss, of any type, reports lose placements.
            if (!isWin)
                SendBattleLosePlacement(GetDuelType());
        }

        /// <summary>
        /// Waits on the asset bundle module's WaitDoneInitialize only when the stage is a campaign
        /// stage whose ID equals AssetBundleModule.LastStageOfTutorial. For any other stage the
        /// enumerator ends without yielding.
        /// </summary>
        private IEnumerator ShowDownloadScreenIfNeed()
        {
            if (stageData is CampaignStageData csd && csd.ID == AssetBundleModule.LastStageOfTutorial)
            {
                yield return FindModule<AssetBundleModule>().WaitDoneInitialize();
            }
        }

        /// <summary>
        /// 메뉴로 나가기
        /// </summary>
        [Melvezo.Handler]
        private IEnumerator OnGoToMenu(DuelResultMessage.GoToMenu msg)
        {
            // Handler for the result UI's menu button. It is a coroutine so the campaign path can
            // wait for asset bundles before switching.
            var duelType = GetDuelType();

            switch (duelType)
            {
                case DuelParameter.DuelType.Trial:
                    // Trial results return to the Operation state.
                    new MVStateModule.SwitchToState(MVStateModule.State.Operation).Dispatch();
                    break;
                case DuelParameter.DuelType.Challenge:
                    var playable = new ArenaModule.Playable
                    {
                        SwitchToBattleScene = true,
                        ShowMessage = true
                    };

                    // The arena state switch happens only when Playable.Query returns true;
                    // otherwise this handler dispatches nothing.
                    if (playable.Query())
                        new MVStateModule.SwitchToState(MVStateModule.State.ArenaPreparation).Dispatch();

                    break;
                case DuelParameter.DuelType.RandomPVP:
                case DuelParameter.DuelType.FriendPVP:
                case DuelParameter.DuelType.RankingPVP:
                case DuelParameter.DuelType.ServerPVE:
                case DuelParameter.DuelType.RankingPVE:
                    // All PVP types and the server and ranking PVE types return to the main menu.
                    Dispatch<MVStateModule.SwitchToState>(new MVStateModule.SwitchToState(MVStateModule.State.MainMenu));
                    break;
                case DuelParameter.DuelType.PVE:
                    // PVE returns to rank standby only when prefs are ready and
                    // "StartBattlePractices" is exactly "RankStandby". Any other value, or missing
                    // or unready prefs, goes to the main menu.
                    if (playerPrefsModule != null && playerPrefsModule.PlayerPrefsReady())
                    {
                        string practiceOrigin = this.playerPrefsModule.GetString("StartBattlePractices");
                        if (practiceOrigin == "RankStandby")
                        {
                            Dispatch<MVStateModule.SwitchToState>(
                                new MVStateModule.SwitchToState(MVStateModule.State.RankStandby));
                        }
                        else
                        {
                            Dispatch<MVStateModule.SwitchToState>(
                                new MVStateModule.SwitchToState(MVStateModule.State.MainMenu));
                        }

                        // This break leaves the switch, so the main-menu fallback below runs only
                        // when prefs were missing or not ready.
                        break;
                    }

                    Dispatch<MVStateModule.SwitchToState>(new MVStateModule.SwitchToState(MVStateModule.State.MainMenu));

                    break;
                case DuelParameter.DuelType.SpecialMission:
                    var switchToMission = new MVStateModule.SwitchToSpecialMission();
                    // A null StageId switches to special missions without targeting a stage.
                    switchToMission.StageId = null;
                    switchToMission.Dispatch();
                    break;
                case DuelParameter.DuelType.CampaignStage:
                    // The worldmap switch waits until ShowDownloadScreenIfNeed has finished.
                    yield return ShowDownloadScreenIfNeed();
                    Dispatch(new MVStateModule.SwitchToWorldmap());
                    break;
                case DuelParameter.DuelType.OriginalStory:
                    // GetDuelType returns OriginalStory from stageData only when stageData is
                    // EventModeStageData, which is what this cast relies on.
                    var eventStageData = (EventModeStageData) stageData;
                    var eventStageGroupData =
                        EventModeDataRepository.GetStageGroupData(eventStageData.StageGroupId);

                    // Carries the stage's group and whether that group is a daily event.
                    var switchToWorldmapMsg = new MVStateModule.SwitchToEventMode
                    {
                        StageGroupId = eventStageData.StageGroupId,
                        IsDailyEvent = eventStageGroupData.IsDailyEvent()
                    };
                    switchToWorldmapMsg.Dispatch();

                    break;
                default:
                    new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
                    break;
            }
        }

        /// <summary>
        /// 다음 스테이지로 넘어가기
        /// </summary>
        [Handler]
        private IEnumerator OnNextToStage(DuelResultMessage.GoToNextGame msg)
        {
            // Handler for the result UI's next button. Like the menu handler, only the campaign
            // path waits on ShowDownloadScreenIfNeed.
            var duelType = GetDuelType();

            switch (duelType)
            {
                case DuelParameter.DuelType.Challenge:
                    // Challenge starts the next arena duel straight away through ArenaModule.
                    new ArenaModule.StartDuelCall().Dispatch();
                    break;
                case DuelParameter.DuelType.RandomPVP:
                    new MVStateModule.SwitchToMatching(DuelParameter.DuelType.RandomPVP).Dispatch();
                    break;
                case DuelParameter.DuelType.PVE:
                    // PVE creates a new duel directly through DuelFactory instead of switching
                    // state; retry uses the same call.
                    DuelFactory.CreateDuel(true);
                    break;
                case DuelParameter.DuelType.SpecialMission:
                    // The next stage is taken to be ID + 1, so stage 12 leads to 13. The popup
                    // opens unless the current stage was the last one of its difficulty, in which
                    // case isOpenPopup is false.
                    StageDifficulty stageDifficulty =
                        SpecialMissionDataManager.GetStageDifficultyByID(stageData.ID);
                    bool popupOpen =
                        stageData.ID != SpecialMissionDataManager.GetLastStageID(stageDifficulty);
                    var specialMissionMsg = new MVStateModule.SwitchToSpecialMission
                        {StageId = stageData.ID + 1};
                    specialMissionMsg.isOpenPopup = popupOpen;
                    specialMissionMsg.Dispatch();
                    break;
                case DuelParameter.DuelType.Trial:
                    // Trial always targets ID + 1 with the popup open, and does not check for a
                    // last stage.
                    var operationMsg = new MVStateModule.SwitchToOperation {StageId = stageData.ID + 1};
                    operationMsg.isOpenPopup = true;
                    operationMsg.Dispatch();
                    break;
                case DuelParameter.DuelType.CampaignStage:
                    var csd = (CampaignStageData) stageData;

                    // NextStageID is nullable. The worldmap gets the current stage as
                    // InitialStageID and the next one, possibly null, as AutoStartStageID.
                    int? nextStageId = csd.NextStageID;
                    int? initialStageId = this.stageData.ID;
                    yield return ShowDownloadScreenIfNeed();
                    Dispatch(new MVStateModule.SwitchToWorldmap()
                    {
                        InitialStageID = initialStageId,
                        AutoStartStageID = nextStageId
                    });
                    break;
                case DuelParameter.DuelType.OriginalStory:
                    var eventStageData = (EventModeStageData) stageData;
                    var eventStageGroupData =
                        EventModeDataRepository.GetStageGroupData(eventStageData.StageGroupId);

                    // The popup target stays null on the group's last stage. Otherwise it is the
                    // stage returned by GetNextStageId for the current ID.
                    int? openPopupStageId = null;
                    if (eventStageData.ID != EventModeDataRepository.GetLastStageId(eventStageData.StageGroupId))
                        openPopupStageId = EventModeDataRepository.GetNextStageId(this.stageData.ID);

                    var switchToEventMode = new MVStateModule.SwitchToEventMode
                    {
                        StageGroupId = eventStageData.StageGroupId,
                        OpenPopupStageId = openPopupStageId,
                        IsDailyEvent = eventStageGroupData.IsDailyEvent()
                    };
                    switchToEventMode.Dispatch();
                    break;
                default:
                    new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
                    break;
            }
        }

        /// <summary>
        /// 전투 재도전
        /// </summary>
        [Handler]
        private void OnRetryStage(DuelResultMessage.RetryStage msg)
        {
            // Handler for the retry button. Each duel type goes back to the same stage, or the
            // same mode when there is no stage.
            var duelType = GetDuelType();
            switch (duelType)
            {
                case DuelParameter.DuelType.Trial:
                    var operationMsg = new MVStateModule.SwitchToOperation();
                    operationMsg.StageId = stageData.ID;
                    operationMsg.isOpenPopup = true;
                    operationMsg.Dispatch();
                    break;
                case DuelParameter.DuelType.Challenge:
                    // Unlike the menu path, SwitchToBattleScene is false here. Both paths go to
                    // ArenaPreparation only when Query passes.
                    var playable = new ArenaModule.Playable
                    {
                        SwitchToBattleScene = false,
                        ShowMessage = true
                    };

                    if (playable.Query())
                        Dispatch(new MVStateModule.SwitchToState(MVStateModule.State.ArenaPreparation));

                    break;

                case DuelParameter.DuelType.RandomPVP:
                    Dispatch(new MVStateModule.SwitchToMatching(DuelParameter.DuelType.RandomPVP));
                    break;

                case DuelParameter.DuelType.PVE:
                    DuelFactory.CreateDuel(true);
                    break;

                case DuelParameter.DuelType.SpecialMission:
                    var switchToMission = new MVStateModule.SwitchToSpecialMission();
                    switchToMission.StageId = stageData.ID;
                    switchToMission.isOpenPopup = true;
                    switchToMission.Dispatch();
                    break;

                case DuelParameter.DuelType.CampaignStage:
                    // Retry reopens the worldmap with the same stage as both the initial and the
                    // auto-start ID.
                    int? stageId = this.stageData.ID;
                    Dispatch(new MVStateModule.SwitchToWorldmap
                    {
                        InitialStageID = stageId,
                        AutoStartStageID = stageId
                    });
                    break;

                case DuelParameter.DuelType.OriginalStory:
                    var eventStageData = (EventModeStageData) stageData;
                    var eventStageGroupData =
                        EventModeDataRepository.GetStageGroupData(eventStageData.StageGroupId);

                    // Event retry points the popup at the stage that was just played.
                    var switchToEventModeMsg = new MVStateModule.SwitchToEventMode
                    {
                        StageGroupId = eventStageData.StageGroupId,
                        OpenPopupStageId = stageData.ID,
                        IsDailyEvent = eventStageGroupData.IsDailyEvent()
                    };
                    switchToEventModeMsg.Dispatch();
                    break;

                default:
                    new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
                    break;
            }
        }

        /// <summary>
        /// 보상 페르조네이션 완료후 종료시 이벤트
        /// </summary>
        [Handler]
        private void OnExitPlayReward(PlayRewardModule.ExitPlayReward msg)
        {
            // A win on any stage dispatches ClearStageCall for that stage before the history entry
            // is pushed. Duels without a stage never send it.
            if (isWin && stageData != null)
            {
                var clearStageCall = new UnlockMessage.ClearStageCall();
                clearStageCall.StageID = stageData.ID;
                clearStageCall.Dispatch();
            }

            // Pushes exactly one UI history entry. Its Name and NameKey label the entry, and its
            // OnBack returns to the screen the duel type belongs to.
            var duelType = GetDuelType();
            switch (duelType)
            {
                case DuelParameter.DuelType.SpecialMission:
                {
                    var history = new UIHistoryModule.PushHistory();
                    history.Name = "SpecialMission";
                    history.NameKey = "Text/UIHistory/UIHistoryData/Name/SpecialMission";
                    history.OnBack = () =>
                    {
                        var specialMissionMsg = new MVStateModule.SwitchToSpecialMission();
                        specialMissionMsg.StageId = null;
                        specialMissionMsg.Dispatch();
                    };
                    history.Dispatch();
                    break;
                }
                case DuelParameter.DuelType.CampaignStage:
                {
                    var history = new UIHistoryModule.PushHistory();
                    history.Name = "Campain";
                    history.NameKey = "Text/UIHistory/UIHistoryData/Name/WorldMap";
                    // Back from a campaign result returns to the worldmap.
                    // TutorialModule.HideBackButton decides IsHideBackButton.
                    history.OnBack = () => Dispatch(new MVStateModule.SwitchToWorldmap());
                    history.IsHideBackButton = FindModule<TutorialModule>().HideBackButton();
                    history.Dispatch();
                    break;
                }
                case DuelParameter.DuelType.Challenge:
                {
                    var history = new UIHistoryModule.PushHistory();
                    history.Name = "Arena";
                    history.NameKey = "Text/UIHistory/UIHistoryData/Name/Arena";
                    history.OnBack = () =>
                    {
                        // Back from an arena result repeats the same Playable check as the menu
                        // button before switching.
                        var playable = new ArenaModule.Playable();
                        playable.SwitchToBattleScene = true;
                        playable.ShowMessage = true;

                        if (playable.Query())
                            Dispatch(new MVStateModule.SwitchToState(MVStateModule.State.ArenaPreparation));
                    };
                    history.Dispatch();
                    break;
                }
                case DuelParameter.DuelType.OriginalStory:
                {
                    var eventModeStageData = (EventModeStageData) stageData;
                    var eventModeStageGroupData =
                        EventModeDataRepository.GetStageGroupData(eventModeStageData.StageGroupId);
                    // Computed once and captured by the OnBack closure, so the entry name, its
                    // label and its back target all use the same daily-event value.
                    var isDailyEvent = eventModeStageGroupData.IsDailyEvent();

                    var history = new UIHistoryModule.PushHistory();
                    history.Name = isDailyEvent ? "DailyStage" : "EventMode";
                    history.NameKey =
                        isDailyEvent
                            ? "Text/UIHistory/UIHistoryData/Name/DailyStage"
                            : "Text/UIHistory/UIHistoryData/Name/EventMode";
                    history.OnBack = () =>
                    {
                        var eventModeMsg = new MVStateModule.SwitchToEventMode();
                        eventModeMsg.StageGroupId = eventModeStageData.StageGroupId;
                        eventModeMsg.IsDailyEvent = isDailyEvent;
                        eventModeMsg.Dispatch();
                    };
                    history.Dispatch();
                    break;
                }
                case DuelParameter.DuelType.Trial:
                {
                    var history = new UIHistoryModule.PushHistory();
                    history.Name = "Operation";
                    history.NameKey = "Text/UIHistory/UIHistoryData/Name/Operation";
                    history.OnBack = () => Dispatch<MVStateModule.SwitchToState>(
                        new MVStateModule.SwitchToState(MVStateModule.State.Operation));
                    history.Dispatch();
                    break;
                }
                // RandomPVP, FriendPVP and RankingPVP push identical Battle entries that lead back
                // to the main menu, the same as the default case.
                case DuelParameter.DuelType.RandomPVP:
                {
                    var history = new UIHistoryModule.PushHistory();
                    history.Name = "Battle";
                    history.NameKey = "Text/UIHistory/UIHistoryData/Name/Battle";
                    history.OnBack = () => Dispatch<MVStateModule.SwitchToState>(
                        new MVStateModule.SwitchToState(MVStateModule.State.MainMenu));
                    history.Dispatch();
                    break;
                }
                case DuelParameter.DuelType.FriendPVP:
                {
                    var history = new UIHistoryModule.PushHistory();
                    history.Name = "Battle";
                    history.NameKey = "Text/UIHistory/UIHistoryData/Name/Battle";
                    history.OnBack = () => Dispatch<MVStateModule.SwitchToState>(
                        new MVStateModule.SwitchToState(MVStateModule.State.MainMenu));
                    history.Dispatch();
                    break;
                }
                case DuelParameter.DuelType.RankingPVP:
                {
                    var history = new UIHistoryModule.PushHistory();
                    history.Name = "Battle";
                    history.NameKey = "Text/UIHistory/UIHistoryData/Name/Battle";
                    history.OnBack = () => Dispatch<MVStateModule.SwitchToState>(
                        new MVStateModule.SwitchToState(MVStateModule.State.MainMenu));
                    history.Dispatch();
                    break;
                }
                case DuelParameter.DuelType.PVE:
                {
                    // Same practice-origin check as in OnGoToMenu. A RankStandby origin pushes a
                    // Rank entry, and the inner break leaves the whole switch, so the Battle entry
                    // below is skipped.
                    if (playerPrefsModule != null && playerPrefsModule.PlayerPrefsReady())
                    {
                        string practiceOrigin = this.playerPrefsModule.GetString("StartBattlePractices");
                        if (practiceOrigin == "RankStandby")
                        {
                            var history = new UIHistoryModule.PushHistory();
                            history.Name = "Rank";
                            history.NameKey = "Text/UIHistory/UIHistoryData/Name/Rank";
                            history.OnBack = () => Dispatch<MVStateModule.SwitchToState>(
                                new MVStateModule.SwitchToState(MVStateModule.State.RankStandby));
                            history.Dispatch();
                            break;
                        }
                    }

                    var battleHistory = new UIHistoryModule.PushHistory();
                    battleHistory.Name = "Battle";
                    battleHistory.NameKey = "Text/UIHistory/UIHistoryData/Name/Battle";
                    battleHistory.OnBack = () => Dispatch<MVStateModule.SwitchToState>(
                        new MVStateModule.SwitchToState(MVStateModule.State.MainMenu));
                    battleHistory.Dispatch();
                    break;
                }
                default:
                {
                    var history = new UIHistoryModule.PushHistory();
                    history.Name = "Battle";
                    history.NameKey = "Text/UIHistory/UIHistoryData/Name/Battle";
                    history.OnBack = () => Dispatch<MVStateModule.SwitchToState>(
                        new MVStateModule.SwitchToState(MVStateModule.State.MainMenu));
                    history.Dispatch();
                    break;
                }
            }
        }

        /// <summary>
        /// Maps the result to a duel type. Stage subclasses are tested in this order and the first
        /// match wins; any other non-null stage counts as RandomPVP. Challenge, PVE and the other
        /// PVP types can therefore come only from pvpData.
        /// </summary>
        private DuelParameter.DuelType GetDuelType()
        {
            if (stageData != null)
            {
                if (stageData is SpecialMissionData)
                    return DuelParameter.DuelType.SpecialMission;
                if (stageData is CampaignStageData)
                    return DuelParameter.DuelType.CampaignStage;

                if (stageData is EventModeStageData)
                    return DuelParameter.DuelType.OriginalStory;
                if (stageData is OperationData)
                    return DuelParameter.DuelType.Trial;
                return DuelParameter.DuelType.RandomPVP;
            }

            // Reached only when stageData is null, so pvpData must be set for such duels.
            return pvpData.DuelType;
        }

        /// <summary>
        /// Offers the rating prompt only after a win on a stage that is typed as campaign and also
        /// known to CampaignStageDataManager, once prefs are ready and "rating_complete" is still
        /// empty. Of the two stage IDs below, 100310 also needs a non-empty "retry_rating", and
        /// 100006 needs nothing more. Any other stage gets no prompt.
        /// </summary>
        private void ShowRatingPopup()
        {
            if (!isWin)
                return;
            if (stageData == null)
                return;
            if (GetDuelType() != DuelParameter.DuelType.CampaignStage)
                return;
            if (!CampaignStageDataManager.ContainsStageData(stageData.ID))
                return;

            // This local variable shadows the injected field and is fetched through FindModule. A
            // missing or unready module skips the prompt.
            var playerPrefsModule = FindModule<PlayerPrefsModule>();
            if (playerPrefsModule == null || !playerPrefsModule.PlayerPrefsReady())
                return;

            var ratingComplete = playerPrefsModule.GetString("rating_complete", string.Empty);
            if (!ratingComplete.IsNullOrEmpty())
                return;

            if (stageData.ID == 100310)
            {
                var retryRating = playerPrefsModule.GetString("retry_rating", string.Empty);
                if (retryRating.IsNullOrEmpty())
                    return;
            }

            if (stageData.ID == 100006 || stageData.ID == 100310)
                new OpenRatingMessage().Dispatch();
        }

        /// <summary>
        /// Maps a duel type and stage ID to up to two labels: a funnel label sent as
        /// ReportFunnelMessage and a Tapjoy placement ID. Example: campaign stage 100009 sends
        /// "50_1-9_Complete" and also creates "Storymode_Clear19". Stages and types not listed set
        /// neither label, and nothing is dispatched.
        /// </summary>
        private void SendDuelLogTabjoy(DuelParameter.DuelType duleType, int stageID)
        {
            string stageInfo = string.Empty, placementName = string.Empty;
            switch (duleType)
            {
                case DuelParameter.DuelType.SpecialMission:
                {
                    switch (stageID)
                    {
                        // Special mission IDs each set either a funnel label or a placement, never
                        // both.
                        case 200001:
                            stageInfo = "56_SM1_Complete";
                            break;
                        case 200002:
                            stageInfo = "58_SM2_Complete";
                            break;
                        case 200003:
                            stageInfo = "60_SM3_Complete";
                            break;
                        case 200004:
                            stageInfo = "63_SM4_Complete";
                            break;
                        case 200010:
                            placementName = "SpecialMission_Clear110";
                            break;
                        case 200015:
                            placementName = "SpecialMission_Clear25";
                            break;
                        case 200020:
                            placementName = "SpecialMission_Clear210";
                            break;
                        case 200025:
                            placementName = "SpecialMission_Clear35";
                            break;
                        case 200030:
                            placementName = "SpecialMission_Clear310";
                            break;
                    }

                    break;
                }
                case DuelParameter.DuelType.CampaignStage:
                {
                    switch (stageID)
                    {
                        case 100001:
                            stageInfo = "12_1-1_Complete";
                            break;
                        case 100002:
                            stageInfo = "19_1-2_Complete";
                            // Besides its funnel label, this stage also dispatches
                            // SugestAccountLink, right away while the log is being built.
                            new SugestAccountLink().Dispatch();
                            break;
                        case 100003:
                            stageInfo = "24_1-3_Complete";
                            break;
                        case 100004:
                            stageInfo = "31_1-4 Complete";
                            break;
                        case 100005:
                            stageInfo = "35_1-5_Complete";
                            break;
                        case 100006:
                            stageInfo = "37_1-6_Complete";
                            break;
                        case 100007:
                            stageInfo = "42_1-7_Complete";
                            break;
                        case 100008:
                            stageInfo = "45_1-8_Complete";
                            break;
                        case 100009:
                            stageInfo = "50_1-9_Complete";
                            placementName = "Storymode_Clear19";
                            break;
                        case 100205:
                            placementName = "Storymode_Clear25";
                            break;
                        case 100210:
                            placementName = "Storymode_Clear210";
                            break;
                        case 100305:
                            placementName = "Storymode_Clear35";
                            break;
                        case 100310:
                            placementName = "Storymode_Clear310";
                            break;
                    }

                    break;
                }
                case DuelParameter.DuelType.PVE:
                    // PVE uses one label for every stage ID.
                    stageInfo = "53_AIBattle_Complete";
                    break;
            }

            // An empty string means no funnel label was chosen.
            if (!stageInfo.IsNullOrEmpty())
            {
                var funnelMsg = new ZenviRen.Presentation.ReportFunnelMessage();
                funnelMsg.FunnelInfo = stageInfo;
                funnelMsg.Dispatch();
            }

            // An empty string means no placement was chosen.
            if (!placementName.IsNullOrEmpty())
            {
                var tapJoyMsg = new CreateTapjoyPlacement();
                tapJoyMsg.placementID = placementName;
                tapJoyMsg.Dispatch();
            }
        }

        /// <summary>
        /// Sends up to two Tapjoy placements for a loss: first a type-specific one for the six
        /// listed types, then the generic "Battle_Fail". The generic one is sent for every loss,
        /// including types that have no specific placement.
        /// </summary>
        private void SendBattleLosePlacement(DuelParameter.DuelType duleType)
        {
            string placementName = string.Empty;
            switch (duleType)
            {
                case DuelParameter.DuelType.RandomPVP:
                    placementName = "Battle_Fail_Quick";
                    break;
                case DuelParameter.DuelType.Challenge:
                    placementName = "Battle_Fail_Arena";
                    break;
                case DuelParameter.DuelType.CampaignStage:
                    placementName = "Battle_Fail_Story";
                    break;
                case DuelParameter.DuelType.SpecialMission:
                    placementName = "Battle_Fail_Special";
                    break;
                case DuelParameter.DuelType.Trial:
                    placementName = "Battle_Fail_Challenge";
                    break;
                case DuelParameter.DuelType.PVE:
                    placementName = "Battle_Fail_AI";
                    break;
                default:
                    // Unlisted types keep an empty name, so the specific placement below is
                    // skipped.
                    placementName = string.Empty;
                    break;
            }

            if (!placementName.IsNullOrEmpty())
            {
                var tapJoyMsg = new CreateTapjoyPlacement();
                tapJoyMsg.placementID = placementName;
                tapJoyMsg.Dispatch();
            }

            // Dispatched unconditionally, after any type-specific placement.
            var tapjoyMsg = new CreateTapjoyPlacement();
            tapjoyMsg.placementID = "Battle_Fail";
            tapjoyMsg.Dispatch();
        }
    }
}

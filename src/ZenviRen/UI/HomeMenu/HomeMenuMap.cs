/*
 * Drives the home menu's scrollable map: it wires its buttons to UI messages, shows the arena and
 * ranked PvP season state, and plays the scroll animations. On Awake the arena button takes the
 * look it had when InitArena last saved its state, then Init and the two season setup methods
 * refresh it with live data. The entry, tutorial overview and move-to-button animations all
 * register under this object's hash code in the shared tween pool. So starting one kills whichever
 * is running, and each finish dispatches CompletedScroll.
 */
using System;
using System.Linq;
using DG.Tweening;
using Melvezo;
using ZenviRen.Protocol;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Localization;
using IxmeZa;
using static MVStateModule;
using static MVUIInputModule;
using SilvervineServerEngine;
using Sirenix.OdinInspector;

using static ZenviRen.MainMenuModule;
using static EvtaRel.ClientAppDefs;
using static ZenviRen.Presentation.SceneTransition;
using ZenviRen.Sound;
using EvtaRel;
using UnityEngine.Events;

namespace ZenviRen.UI.HomeMenu
{
    public partial class HomeMenuMap : MVUIPartBehaviour
    {
        /// <summary>
        /// Localized labels that take format arguments. The date texts get month, day, 12-hour
        /// value and AM/PM marker, and the status texts get the season index.
        /// </summary>
        [SerializeField] private TextTranslator button_Arena_ProgressState_SeasonInfo_Preparing_DateText;
        [SerializeField] private TextTranslator button_Arena_ProgressState_SeasonInfo_Progress_DateText;
        [SerializeField] private TextTranslator button_Arena_ProgressState_SeasonInfo_Progress_StatusText;
        [SerializeField] private TextTranslator button_RankedPVP_ProgressState_SeasonInfo_Preparing_DateText;
        [SerializeField] private TextTranslator button_RankedPVP_ProgressState_SeasonInfo_Progress_DateText;
        [SerializeField] private TextTranslator button_RankedPVP_ProgressState_SeasonInfo_Progress_StatusText;
        /// <summary>
        /// Parent under which SetMainMenuBanner instantiates the seasonal banner prefab.
        /// </summary>
        [SerializeField] private GameObject eventBanner;
        /// <summary>
        /// Turned on while a scroll animation runs and off when it completes, so taps on the map
        /// are blocked mid-scroll.
        /// </summary>
        [SerializeField] private GameObject inputBlock;
        #region UIGameObject

        [SceneObject("./Scroll View")]
        private ScrollRect scrollRect;

        [HideInInspector][SceneObject("./Content/Button_Arena")]
        public readonly Button Button_Arena; 
        
        [SceneObject("./Content/Button_Arena/Button/ProgressState")]
        private StateSelector.StateSelector_V3 button_Arena_ProgressState;

        [SceneObject("./Content/Button_Arena/Button/ProgressState/ReceiveRewardsButton")]
        private Button button_Arena_ProgressState_ReceiveRewardsButton;

        /// <summary>
        /// Real arena state ("Empty", "Preparing" or "Unlock"), kept apart from the "Rewards" look
        /// so SetReceivedArenaReward can restore it.
        /// </summary>
        private string arenaState;

        [HideInInspector][SceneObject("./Content/Button_RankedPVP")]
        public readonly Button Button_RankedPvp;

        [SceneObject("./Content/Button_RankedPVP/Button/ProgressState")]
        private StateSelector.StateSelector_V3 button_RankedPVP_ProgressState;

        [SceneObject("./Content/Button_RankedPVP/Button/ProgressState/ReceiveRewardsButton")]
        private Button button_RankedPVP_ProgressState_ReceiveRewardsButton;

        /// <summary>
        /// Real ranked state, kept the same way for SetReceivedRankingArenaReward.
        /// </summary>
        private string rankingArenaState;
        
        /// <summary>
        /// Covers the map at entry and is faded to transparent by ShowEntryScroll. It is cleared at
        /// once when a tutorial scroll is already running.
        /// </summary>
        [SceneObject("./BlackCover")]
        private Image blackCover;

        [HideInInspector][SceneObject("./Content/Button_QuickPVP")]
        public readonly Button Button_QuickPvp;

        [HideInInspector][SceneObject("./Content/Button_Challenge")]
        public readonly Button Button_Challenge;

        [HideInInspector][SceneObject("./Content/Button_SpecialMission")]
        public readonly Button Button_SpecialMission;

        [HideInInspector][SceneObject("./Content/Button_Campaign")]
        public readonly Button Button_Campaign;
        [HideInInspector][SceneObject("./Content/Button_Campaign/DescriptionText")]
        public readonly Text Button_Campaign_DescriptionText;

        [HideInInspector][SceneObject("./Content/Button_LoginReward")]
        public readonly Button button_LoginReward;

        [HideInInspector][SceneObject("./Content/Button_Friends")]
        public readonly Button Button_Friends;

        [HideInInspector][SceneObject("./Content/Button_MailBox")]
        public readonly Button Button_MailBox;

        [HideInInspector][SceneObject("./Content/Button_Notice")]
        public readonly Button Button_Notice;

        [HideInInspector][SceneObject("./Content/Button_EventNews")]
        public readonly Button Button_EventNews;

        [HideInInspector][SceneObject("./Content/Button_Portal")]
        public readonly Button Button_Portal;

        [HideInInspector][SceneObject("./Content/Button_Shop")]
        public readonly Button Button_Shop;

        [HideInInspector][SceneObject("./Content/Button_Collection")]
        public readonly Button Button_Collection;

        [HideInInspector][SceneObject("./Content/Button_DailyMission")]
        public readonly Button Button_DailyMission;
        #endregion

        #region Entry Animation

        /// <summary>
        /// Vertical normalized position (0 to 1) the entry animation jumps to before scrolling down
        /// to 0.
        /// </summary>
        [BoxGroup("EntryScroll")]
        [SerializeField][Range(0, 1)] 
        private float entryNormalizedPosition;
        
        [BoxGroup("EntryScroll")]
        [SerializeField] 
        private float entryDuration;
        
        [BoxGroup("EntryScroll")]
        [SerializeField] 
        private Ease entryEasing;

        /// <summary>
        /// Durations of the overview tween and the move-to-button tween.
        /// </summary>
        private readonly float OVERVIEW_DURATION;
        private readonly float MOVE_TO_DURATION;

        /// <summary>
        /// True while a tutorial overview or move-to-button scroll is running, so ShowEntryScroll
        /// leaves that scroll alone.
        /// </summary>
        private bool isOverviewScrolling;
        private bool isTargetScrolling;

        #endregion

        #region CompletedMessage

        /// <summary>
        /// Payload-free message sent when any of the three scroll animations finishes.
        /// </summary>
        public class CompletedScroll : MessageBase
        {
        }

        #endregion

        #region Awake

        /// <summary>
        /// Starts the entry scroll once the scene transition has completed.
        /// </summary>
        [Handler]
        void Handler(CompletedTransition msg)
        {
            ShowEntryScroll();
        }

        protected override void Awake()
        {
            base.Awake();

            Debug.Log(">>>>>>>>>>>>>>> HomeMenuMap <<<<<<<<<<<<<<<", scrollRect.content);

            // Uses the state string saved at the end of InitArena. This local only drives the
            // first look; the arenaState field stays unset until InitArena runs.
            var arenaState = PlayerPrefs.GetString("HomeMenuMap_ArenaState");

            // Only a saved "Unlock" enables the button. A missing key or any other saved value
            // leaves it disabled until live data arrives.
            Button_Arena.interactable = arenaState == "Unlock";
            button_Arena_ProgressState.Set(arenaState);
        }

        #endregion

        #region Initialize

        /// <summary>
        /// Each call adds another set of listeners, so a second call would make each click dispatch
        /// twice.
        /// </summary>
        public void Init()
        {
            scrollRect.enabled = true;
            // Most buttons only dispatch a routing string and let another handler act on it.
            Button_Arena.onClick.AddListener(() => new MVUIClick().Dispatch("GoArena"));
            Button_QuickPvp.onClick.AddListener(() => new MVUIClick().Dispatch("GoRandomPvp"));
            Button_Challenge.onClick.AddListener(() => new MVUIClick().Dispatch("GoChallenge"));
            Button_SpecialMission.onClick.AddListener(() => new MVUIClick().Dispatch("GoSpecialMission"));
            Button_RankedPvp.onClick.AddListener(() => new MVUIClick().Dispatch("GoRankedPvp"));
            Button_Campaign.onClick.AddListener(() => new MVUIClick().Dispatch("Mission/Play Campaign"));
            button_LoginReward.onClick.AddListener(() => new MVUIClick().Dispatch("AttendanceCheck/Show"));
            Button_Friends.onClick.AddListener(() => new MVUIClick().Dispatch("Friends/Show"));
            Button_MailBox.onClick.AddListener(() => new MVUIClick().Dispatch("MailBox/Show"));
            Button_Notice.onClick.AddListener(() => new MVUIClick().Dispatch("Notice/Show"));
            Button_Shop.onClick.AddListener(() => new MVUIClick().Dispatch("MainMenu/Shop"));
            Button_DailyMission.onClick.AddListener(() => new MVUIClick().Dispatch("DailyMission/Show"));
            Button_EventNews.onClick.AddListener(() => new MVUIClick().Dispatch("EventNews/Show"));
            Button_Portal.onClick.AddListener(() => new MVUIClick().Dispatch("EventMode/Show"));
            // The collection button skips the routing string: it plays the click sound itself and
            // switches state directly.
            Button_Collection.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click);
                new SwitchToState(State.CardBook).Dispatch();
            });
            SetMainMenuBanner();
        }

        #endregion
        #region Button Arena

        /// <summary>
        /// Sets the arena button's look from the season data. If isSeasonReward is true, it lays a
        /// "Rewards" look over that state. Running and Finishing phases both count as open.
        /// </summary>
        public void InitArena(PVPSeason season, ScheduleRow schedule, bool isSeasonReward)
        {
            // Returns early if any needed reference is missing, which also skips saving the state
            // to PlayerPrefs.
            if (Button_Arena == null || button_Arena_ProgressState == null
                || button_Arena_ProgressState_SeasonInfo_Preparing_DateText == null
                || button_Arena_ProgressState_SeasonInfo_Progress_DateText == null
                || button_Arena_ProgressState_ReceiveRewardsButton == null)
            {
                return;
            }

            // A missing schedule or season, a season with no end time, or any other phase all show
            // the empty state with the button disabled.
            if (schedule == null || season == null || !season.endTime.HasValue
                || !(season.phase == SeasonPhase.Running || season.phase == SeasonPhase.Preparing || season.phase == SeasonPhase.Finishing))
            {
                arenaState = "Empty";
                Button_Arena.interactable = false;
                button_Arena_ProgressState.Set(arenaState);
            }
            else
            {
                if (season.phase == SeasonPhase.Preparing)
                {
                    // In preparation the date shown is the start time, despite the variable names.
                    // The season's own start time wins over the schedule's.
                    var startTime = schedule.startTime;
                    if (season.startTime != null)
                    {
                        startTime = season.startTime.Value;
                    }

                    var adjustedEndTime = TimeZone.CurrentTimeZone.ToLocalTime(startTime.ToDateTime(Timezone.UTC));
                    var endHour = adjustedEndTime.Hour;
                    var endHourText = "AM";
                    // Converts to a 12-hour value: for example, hour 15 becomes 3 with "PM". Hours
                    // up to 12 keep their value with "AM".
                    if (endHour > 12)
                    {
                        endHour -= 12;
                        endHourText = "PM";
                    }

                    arenaState = "Preparing";
                    Button_Arena.interactable = false;
                    button_Arena_ProgressState.Set(arenaState);
                    button_Arena_ProgressState_SeasonInfo_Preparing_DateText.SetStringFormatArgs(adjustedEndTime.Month, adjustedEndTime.Day, endHour, endHourText);
                    button_Arena_ProgressState_SeasonInfo_Preparing_DateText.ApplyTranslate();
                }
                else
                {
                    DateTime adjustedEndTime = TimeZone.CurrentTimeZone.ToLocalTime(season.endTime.Value.ToDateTime(Timezone.UTC));
                    var endHour = adjustedEndTime.Hour;
                    var endHourText = "AM";
                    if (endHour > 12)
                    {
                        endHour -= 12;
                        endHourText = "PM";
                    }

                    // The season index is the number after the last colon of the key, so a key
                    // ending in ":11" gives 11.
                    var seasonIndex = season.seasonKey.Split(':').Last().ToInt();

                    // With the LevelUp_v1 view, indexes of 9 and above are shifted down by 8, so
                    // 11 is shown as 3 and 8 stays 8.
                    if ((int)FeatureMatrix.Get("ChallengeSeasonView") == (int)FeatureState.LevelUp_v1)
                    {
                        if (seasonIndex >= 9)
                        {
                            seasonIndex -= 8;
                        }
                    }

                    arenaState = "Unlock";
                    Button_Arena.interactable = true;
                    button_Arena_ProgressState.Set(arenaState);

                    button_Arena_ProgressState_SeasonInfo_Progress_StatusText.SetStringFormatArgs(seasonIndex);
                    button_Arena_ProgressState_SeasonInfo_Progress_StatusText.ApplyTranslate();

                    button_Arena_ProgressState_SeasonInfo_Progress_DateText.SetStringFormatArgs(adjustedEndTime.Month, adjustedEndTime.Day, endHour, endHourText);
                    button_Arena_ProgressState_SeasonInfo_Progress_DateText.ApplyTranslate();
                }
            }

            // Only the visual state switches to "Rewards"; arenaState keeps the real state and the
            // button's interactable flag is left as set above.
            if (isSeasonReward)
            {
                button_Arena_ProgressState.Set("Rewards");
                button_Arena_ProgressState_ReceiveRewardsButton.onClick.AddListener(() =>
                {
                    // Clears its own listeners before dispatching, so repeated taps send the claim
                    // only once.
                    button_Arena_ProgressState_ReceiveRewardsButton.onClick.RemoveAllListeners();
                    new ReceiveArenaReward().Dispatch();
                });
            }

            // Saves the real state, not "Rewards", so the next Awake shows the season state
            // without the reward overlay.
            PlayerPrefs.SetString("HomeMenuMap_ArenaState", arenaState);
            PlayerPrefs.Save();
        }
        
        /// <summary>
        /// Called once the reward is claimed. It drops the "Rewards" look and shows the stored
        /// season state again.
        /// </summary>
        public void SetReceivedArenaReward()
        {
            button_Arena_ProgressState.Set(arenaState);
        }
        
        #endregion
        
        #region Button RankedPvp

        /// <summary>
        /// Same season logic as InitArena for the ranked button, with two differences. It has no
        /// null-reference guard, and it saves nothing to PlayerPrefs.
        /// </summary>
        public void InitRankingArena(PVPSeason season, ScheduleRow schedule, bool isSeasonReward, bool isRankingArena)
        {
            if (schedule == null || season == null || !season.endTime.HasValue
                || !(season.phase == SeasonPhase.Running || season.phase == SeasonPhase.Preparing || season.phase == SeasonPhase.Finishing))
            {
                rankingArenaState = "Empty";
                button_RankedPVP_ProgressState.Set(rankingArenaState);
            }
            else
            {
                if (season.phase == SeasonPhase.Preparing)
                {
                    var startTime = schedule.startTime;
                    if (season.startTime != null)
                    {
                        startTime = season.startTime.Value;
                    }

                    var adjustedEndTime = TimeZone.CurrentTimeZone.ToLocalTime(startTime.ToDateTime(Timezone.UTC));
                    var endHour = adjustedEndTime.Hour;
                    var endHourText = "AM";
                    if (endHour > 12)
                    {
                        endHour -= 12;
                        endHourText = "PM";
                    }

                    rankingArenaState = "Preparing";
                    button_RankedPVP_ProgressState.Set(rankingArenaState);
                    button_RankedPVP_ProgressState_SeasonInfo_Preparing_DateText.SetStringFormatArgs(adjustedEndTime.Month, adjustedEndTime.Day, endHour, endHourText);
                    button_RankedPVP_ProgressState_SeasonInfo_Preparing_DateText.ApplyTranslate();
                }
                else
                {
                    DateTime adjustedEndTime = TimeZone.CurrentTimeZone.ToLocalTime(season.endTime.Value.ToDateTime(Timezone.UTC));
                    var endHour = adjustedEndTime.Hour;
                    var endHourText = "AM";
                    if (endHour > 12)
                    {
                        endHour -= 12;
                        endHourText = "PM";
                    }

                    var seasonIndex = season.seasonKey.Split(':').Last().ToInt();

                    rankingArenaState = "Unlock";
                    button_RankedPVP_ProgressState.Set(rankingArenaState);
                    button_RankedPVP_ProgressState_SeasonInfo_Progress_StatusText.SetStringFormatArgs(seasonIndex);
                    button_RankedPVP_ProgressState_SeasonInfo_Progress_StatusText.ApplyTranslate();

                    button_RankedPVP_ProgressState_SeasonInfo_Progress_DateText.SetStringFormatArgs(adjustedEndTime.Month, adjustedEndTime.Day, endHour, endHourText);
                    button_RankedPVP_ProgressState_SeasonInfo_Progress_DateText.ApplyTranslate();
                }
            }

            // When isRankingArena is false the button stays clickable whatever the season state.
            // When it is true, only "Unlock" enables it.
            if (isRankingArena)
            {
                Button_RankedPvp.interactable = rankingArenaState == "Unlock";
            }
            else
            {
                Button_RankedPvp.interactable = true;
            }

            // A pending reward disables the ranked button itself until
            // SetReceivedRankingArenaReward runs.
            if (isSeasonReward)
            {
                button_RankedPVP_ProgressState.Set("Rewards");
                button_RankedPVP_ProgressState_ReceiveRewardsButton.onClick.AddListener(() =>
                {
                    button_RankedPVP_ProgressState_ReceiveRewardsButton.onClick.RemoveAllListeners();
                    new ReceiveRankingArenaReward().Dispatch();
                });
                Button_RankedPvp.interactable = false;
            }
        }
        
        /// <summary>
        /// Restores the season state and re-enables the button only for "Unlock", whatever
        /// isRankingArena was.
        /// </summary>
        public void SetReceivedRankingArenaReward()
        {
            button_RankedPVP_ProgressState.Set(rankingArenaState);
            Button_RankedPvp.interactable = rankingArenaState == "Unlock";
        }
        #endregion

        #region Entry Animation

        /// <summary>
        /// Jumps the map to entryNormalizedPosition, then scrolls to the bottom (normalized 0)
        /// while fading the black cover over 0.5 seconds.
        /// </summary>
        [Button(ButtonSizes.Large)]
        public void ShowEntryScroll()
        {
            // A tutorial-driven scroll in progress takes priority, so the entry animation is
            // skipped and only the cover is made transparent.
            if (isOverviewScrolling)
            {
                blackCover.color = blackCover.color.OverrideAlpha(0);
                return;
            }
            if (isTargetScrolling)
            {
                blackCover.color = blackCover.color.OverrideAlpha(0);
                return;
            }
            
            // Kills any tween this map registered earlier so two scrolls never fight over the
            // position.
            ActiveTweenPool.Instance.Kill(GetHashCode());
            
            scrollRect.verticalNormalizedPosition = entryNormalizedPosition;
            
            var seq = DOTween.Sequence();
            // Input is blocked for the whole sequence and released just before CompletedScroll is
            // sent.
            seq.OnStart(() => inputBlock.SetActive(true));
            seq.OnComplete(() =>
            {
                inputBlock.SetActive(false);
                new CompletedScroll().Dispatch();
            });
            // Both tweens are joined, so they start together; the sequence ends when the longer
            // one does.
            seq.Join(DOTween.To(() => scrollRect.verticalNormalizedPosition, x => scrollRect.verticalNormalizedPosition = x, 0f, entryDuration).SetEase(entryEasing));
            seq.Join(blackCover.DOFade(0, 0.5f));
            seq.Play();
            ActiveTweenPool.Instance.Add(GetHashCode(), seq);
        }
        

        #endregion

        #region Tutorial Overview Scroll

        /// <summary>
        /// Scrolls from the bottom up to the top (normalized 1) with an OutCubic ease for the
        /// tutorial overview.
        /// </summary>
        [Button(ButtonSizes.Large)]
        public void TutorialOverviewMapScroll()
        {
            ActiveTweenPool.Instance.Kill(GetHashCode());

            // The tween reads its start value when it starts playing. The snap to 0 below, made
            // right after creation, therefore becomes its start point.
            var tweener = DOTween.To(() => scrollRect.verticalNormalizedPosition, x => scrollRect.verticalNormalizedPosition = x, 1, OVERVIEW_DURATION);
            tweener.SetEase(Ease.OutCubic);
            tweener.OnStart(() => inputBlock.SetActive(true));
            tweener.OnComplete(() =>
            {
                inputBlock.SetActive(false);
                isOverviewScrolling = false;
                new CompletedScroll().Dispatch();
            });

            ActiveTweenPool.Instance.Add(GetHashCode(), tweener);
            // Set before the snap so a CompletedTransition arriving meanwhile does not restart the
            // entry scroll.
            isOverviewScrolling = true;
            scrollRect.verticalNormalizedPosition = 0;
        }

        #endregion

        #region Move To Button

        /// <summary>
        /// Scrolls the content so the named child sits centered in the viewport. If no child has
        /// that name, nothing happens and no message is sent.
        /// </summary>
        public void MoveToButton(string name)
        {
            var destination = scrollRect.content.FindChildByName(name);

            if (destination != null)
            {
                ActiveTweenPool.Instance.Kill(GetHashCode());
                isTargetScrolling = true;

                var vec3 = destination.localPosition;
                var posY = vec3.y;
                var rectHeight = scrollRect.content.rect.height;
                var viewportHeight = scrollRect.viewport.rect.height;
                // Lowest allowed anchored Y. For 3000-high content in a 1000-high viewport this is
                // -2000.
                var gap = (rectHeight - viewportHeight) * -1f;
                // Target anchored Y that puts the child mid-viewport. For example, a child at
                // local y 800 in a 1000-high viewport gives -800 + 500 = -300.
                var pos = posY * -1 + ((scrollRect.viewport.rect.height) * 0.5f);
                // Clamped into the range from gap to 0 so the content never scrolls past its ends.
                // In the 3000/1000 example, a child at y 3000 gives -2500, clamped to -2000.
                var tween = scrollRect.content.DOAnchorPosY(Mathf.Clamp(pos, gap, 0), MOVE_TO_DURATION).SetEase(Ease.InOutCubic);
                // The scroll waits half a second; input is blocked only once the tween actually
                // starts.
                tween.SetDelay(0.5f);
                tween.OnStart(() => inputBlock.SetActive(true));
                tween.OnComplete(() =>
                {
                    isTargetScrolling = false;
                    inputBlock.SetActive(false);
                    new CompletedScroll().Dispatch();
                });
                ActiveTweenPool.Instance.Add(GetHashCode(), tween);
            }
        }

        #endregion

        #region Map Banner

        /// <summary>
        /// Adds the seasonal main-menu banner under eventBanner, unless attendance check is turned
        /// off.
        /// </summary>
        private void SetMainMenuBanner()
        {
            // 출석기능 꺼짐 업데이트
            TutorialModule module = Melvezo.GameSystem.FindModule<TutorialModule>();
            // Only an existing TutorialModule with attendance check disabled skips the banner.
            // Without that module the banner is still loaded.
            bool isIgnoreAttendanceCheck = module != null && !module.AttendanceCheckEnabled;
            
            if (isIgnoreAttendanceCheck == true)
                return;
            
            var sModule = Melvezo.GameSystem.FindModule<SeasonalControlModule>();
            if (sModule == null) return;
            var path = sModule.GetPrefabPath("MainMenuBanner");

            // An empty path from the seasonal module means this season has no banner.
            if (path.IsNullOrEmpty()) return;

            // 오브젝트 생성
            var prefabObj = BundleResources.Load<GameObject>(path);
            // Nothing is created if the bundle load fails or no parent is assigned.
            if (prefabObj != null && eventBanner != null)
            {
                Instantiate(prefabObj, eventBanner.transform);
            }
        }

        #endregion
    }
}

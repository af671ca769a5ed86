/*
 * Drives the arena entry on the battle screen. On an InitializeArenaButton message it picks one of
 * three states. It is Preparing with a local start date while the schedule has not begun, Unlock
 * with the season number and local end date once it has, or LowLevel when data is missing or the
 * phase is not Running, Preparing or Finishing. SetState pushes the state name to both status
 * selectors. A pending season reward then turns the glow on and switches the button group to
 * ReceiveRewards. Claiming the reward dispatches ReceiveArenaReward and reapplies the stored
 * State. BattleContentsSelect reads State to decide where this entry sits in its list.
 */
using System;
using System.Linq;
using ZenviRen.Localization;
using ZenviRen.Protocol;
using EvtaRel;
using Melvezo;
using SilvervineServerEngine;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Battle
{
    internal partial class ArenaButton : MVUIPartBehaviour
    {
        [SerializeField] private GameObject endTime;
        [SerializeField] private GameObject startTime;
        [SceneObject("./ButtonGroup/StartButton")]
        private Button startButton;

        [SceneObject("./ButtonGroup/ReceiveRewardsButton")]
        private Button rewardButton;

        [SceneObject("./ButtonGroup")]
        private StatusSelector buttonGroupStatusSelector;

        [SceneObject("./SeasonInfo_Preparing/DateText")]
        private Text startTimeText;

        [SceneObject("./SeasonInfo_Progress/StatusText")]
        private Text seasonStatusText;

        [SceneObject("./SeasonInfo_Progress/DateText")]
        private Text endTimeText;

        [SceneObject("AdvancedArena")]
        private StatusSelector statusSelector;

        /// <summary>
        /// Last state chosen by the handler, and None until the first message. ReceiveRewards is
        /// never stored here; it only appears on the button group, which lets the reward click
        /// restore the real state.
        /// </summary>
        public ArenaState State { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            State = ArenaState.None;
            this.startButton.onClick.AddListener(delegate ()
            {
                new BattleMessage.GoArena().Dispatch(null);
            });

            rewardButton.onClick.AddListener(delegate()
            {
                new BattleMessage.ReceiveArenaReward().Dispatch(null);
                // After claiming, the glow goes off and the stored State is pushed again, so the
                // button group leaves ReceiveRewards and shows the normal button for that state.
                statusSelector.Set("GlowOff");
                SetState(State);
            });
        }

        [Handler]
        private void OnHandler(InitializeArenaButton msg)
        {
            var season = msg.Season;
            var schedule = msg.Schedule;
            var isSeasonReward = msg.IsSeasonReward;

            // Every condition must hold: schedule and season present, an end time set, and one of
            // the three phases. Any other case falls through to LowLevel.
            if (schedule != null && season != null && season.endTime.HasValue &&
                (season.phase == SeasonPhase.Running || season.phase == SeasonPhase.Preparing || season.phase == SeasonPhase.Finishing))
            {
                // Strictly before the schedule start means Preparing. At or after the start, the
                // season end time is shown instead.
                if (Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC) < schedule.startTime)
                {
                    startTime.gameObject.SetActive(true);
                    endTime.gameObject.SetActive(false);

                    // The UTC schedule start is converted to the device's local time before
                    // formatting.
                    var startDate = TimeZone.CurrentTimeZone.ToLocalTime(schedule.startTime.ToDateTime(Timezone.UTC));
                    var startHour = startDate.Hour;
                    var startMeridiem = "AM";
                    // Converts to a 12-hour clock: hour 0 becomes 12AM, 12 becomes 12PM, and 15
                    // becomes 3PM.
                    if (startHour >= 12)
                    {
                        startHour -= 12;
                        startMeridiem = "PM";
                    }
                    if (startHour == 0)
                        startHour = 12;

                    // Month and day are unpadded, so March 7 at 21:00 local reads "STARTS ON 3/7
                    // 9PM" inside the colour tag.
                    FontManager.CheckDefaultFont(startTimeText).text = string.Format("STARTS ON <Color=#ffa200>{0}/{1} {2}{3}</color>", startDate.Month, startDate.Day, startHour, startMeridiem);

                    State = ArenaState.Preparing;
                    this.SetState(State);
                    statusSelector.Set("GlowOff");
                }
                else
                {
                    startTime.gameObject.SetActive(false);
                    endTime.gameObject.SetActive(true);

                    var endDate = TimeZone.CurrentTimeZone.ToLocalTime(season.endTime.Value.ToDateTime(Timezone.UTC));
                    var endHour = endDate.Hour;
                    var endMeridiem = "AM";
                    if (endHour >= 12)
                    {
                        endHour -= 12;
                        endMeridiem = "PM";
                    }
                    if (endHour == 0)
                        endHour = 12;

                    // The displayed season number is the last ':'-separated part of seasonKey,
                    // converted with ToInt(0), minus one. A key ending in ":5" shows "Season 4".
                    var seasonKeyParts = season.seasonKey.Split(':');
                    FontManager.CheckDefaultFont(seasonStatusText).text = string.Format("Season {0} in progress", seasonKeyParts.Last().ToInt(0) - 1);
                    FontManager.CheckDefaultFont(endTimeText).text = string.Format("ENDS ON <Color=#ffa200>{0}/{1} {2}{3}</color>", endDate.Month, endDate.Day, endHour, endMeridiem);

                    State = ArenaState.Unlock;
                    this.SetState(State);
                    statusSelector.Set("GlowOff");
                }
            } 
            else
            {
                // The fallback shows the start-time panel but writes no text into it.
                startTime.gameObject.SetActive(true);
                endTime.gameObject.SetActive(false);
                State = ArenaState.LowLevel;
                this.SetState(State);
                statusSelector.Set("GlowOff");
            }

            // Runs after every branch, so it overrides the glow and button-group status set above
            // while State keeps the branch's value.
            if(isSeasonReward)
            {
                statusSelector.Set("GlowOn");
                buttonGroupStatusSelector.Set(ArenaState.ReceiveRewards.ToString());
            }

        }

        /// <summary>
        /// The same enum name goes to both selectors, so their status names must match the
        /// ArenaState member names.
        /// </summary>
        private void SetState(ArenaState state)
        {
            statusSelector.Set(state.ToString());
            buttonGroupStatusSelector.Set(state.ToString());
        }

        public class InitializeArenaButton : MessageBase
        {
            public PVPSeason Season;
            public ScheduleRow Schedule;
            public bool IsSeasonReward;
        }

        /// <summary>
        /// Members are passed to the selectors by ToString(), so renaming one changes the status
        /// string sent. The numeric values are not used here.
        /// </summary>
        public enum ArenaState
        {
            LowLevel = 0,
            Preparing = 1,
            Unlock = 2,
            ReceiveRewards = 3,

            None = 4,
        }
    }
}

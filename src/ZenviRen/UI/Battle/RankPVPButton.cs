/*
 * Drives the ranked PVP entry button from season information. When a ReadSeasonInfoComplete
 * message arrives, the handler picks a display state and fills in the matching date text. It uses
 * the schedule start time while the season is preparing, and the last season's end time and number
 * once the schedule has started. SetState pushes the state's enum name into two status selectors,
 * so the scene must define statuses with those exact names. The start button dispatches a
 * GoRankPVP message.
 */
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using Melvezo;
using SilvervineServerEngine;
using ZenviRen.Localization;

namespace ZenviRen.UI.Battle
{
    public class RankPVPButton : MVUIPartBehaviour
    {
        public enum RankPVPState
        {
            LowLevel,
            Preparing,
            Unlock,
            None,
        }
        public RankPVPState State { private set; get; }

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
        [SceneObject("RankPVP")]
        private StatusSelector statusSelector;

        public float BandDuration = 10e0f;

        protected override void Awake()
        {
            base.Awake();
            // State stays None until the first season message arrives; the selectors are not
            // touched here.
            this.State = RankPVPState.None;
            this.startButton.onClick.AddListener(OnClickStart);
            this.rewardButton.onClick.AddListener(OnClickReward);
        }
        public void SetState(RankPVPState state)
        {
            this.State = state;
            this.statusSelector.Set(state.ToString());
            this.buttonGroupStatusSelector.Set(state.ToString());
            // This runs after the state name on the same selector, so GlowOff is applied last on
            // every state change.
            this.statusSelector.Set("GlowOff");
        }
        [Handler]
        private void OnReceiveRankInfo(ZenviRen.RankingManagerModule.ReadSeasonInfoComplete msg)
        {
            // A missing schedule is shown as LowLevel, just like a last season that lacks a start
            // or end time.
            if (msg.Schedule == null)
            {
                this.SetState(RankPVPState.LowLevel);
                return;
            }

            // Only a last season with both start and end times gives something to show.
            if (msg.LastSeason != null && msg.LastSeason.startTime.HasValue && msg.LastSeason.endTime.HasValue)
            {
                // Before the scheduled start, the panel counts down to the start; from the start
                // onward it shows the running season's end.
                if (Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC) < msg.Schedule.startTime)
                {
                    // The time is converted to a 12-hour clock: hour 0 becomes 12AM, 12 stays
                    // 12PM, and 13 becomes 1PM.
                    DateTime time = TimeZone.CurrentTimeZone.ToLocalTime(msg.Schedule.startTime.ToDateTime(Timezone.UTC));
                    int hour = time.Hour;
                    string ampm = "AM";
                    if (hour >= 12)
                    {
                        hour -= 12;
                        ampm = "PM";
                    }
                    if (hour == 0)
                        hour = 12;
                    FontManager.CheckDefaultFont(startTimeText).text = string.Format("STARTS ON <Color=#ffa200>{0}/{1} {2}{3}</color>", time.Month, time.Day, hour, ampm);
                    this.SetState(RankPVPState.Preparing);
                }
                else
                {
                    DateTime time = TimeZone.CurrentTimeZone.ToLocalTime(msg.LastSeason.endTime.Value.ToDateTime(Timezone.UTC));
                    int hour = time.Hour;
                    string ampm = "AM";
                    if (hour >= 12)
                    {
                        hour -= 12;
                        ampm = "PM";
                    }
                    if (hour == 0)
                        hour = 12;
                    // Only the segment after the last ':' is parsed as the season number, so a key
                    // ending in ":3" shows "Season 3".
                    var seasonData = msg.LastSeason.seasonKey.Split(':');
                    FontManager.CheckDefaultFont(seasonStatusText).text = string.Format("Season {0} in progress", seasonData.Last().ToInt());
                    FontManager.CheckDefaultFont(endTimeText).text = string.Format("ENDS ON <Color=#ffa200>{0}/{1} {2}{3}</color>", time.Month, time.Day, hour, ampm);
                    this.SetState(RankPVPState.Unlock);
                }
            }
            else
            {
                // A present schedule with an incomplete last season still falls back to LowLevel.
                this.SetState(RankPVPState.LowLevel);
            }
        }
        static void OnClickStart()
        {
            new ZenviRen.UI.Battle.BattleMessage.GoRankPVP().Dispatch();
        }
        static void OnClickReward()
        {
        }
    }
}

/*
 * Shows a popup listing the arena penalty and bonus values for a tier. Awake sets the OK button
 * and the background to close it and starts it hidden. The Show handler fills in the tier icon,
 * the win count, the leader HP, the opponent's resource and stat changes, the bonus points and a
 * reset time. It opens the popup only after all of these are set.
 */
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using Melvezo;
using SilvervineServerEngine;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.ArenaPreparation
{
    using static ZenviRen.Data.DB;
    public class ArenaPenaltyPopup : BasePopup
    {
        [SerializeField] private TextTranslator resetTimeText;
        [SerializeField] private TextTranslator winText;
        #region Classes

        /// <summary>
        /// Carries the values the handler shows; percentages arrive as floats and the tier is
        /// looked up by its string.
        /// </summary>
        public class Show : MessageBase
        {
            public string Tier;
            public int TodayWin;
            public float PlayerLeaderHPPer;
            public int OpponentAddDefaultResource;
            public float OpponentAddCharacterStatPer;
            public int WinningBonusPoint;
            public Timestamp PenaltyResetTime;
        }
        #endregion

        #region Fields
        
        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;

        [SceneObject("./TierIcon_LargeNew_V3")]
        private StateSelector.StateSelector_V3 tierIconSelector;

        [SceneObject("./Text_PlayerLeaderHp")]
        private Text playerLeaderHPText;

        [SceneObject("./Text_OpponentDefaultResource")]
        private Text opponentDefaultResourceText;

        [SceneObject("./Text_OpponentCharacterStat")]
        private Text opponentCharacterStatText;

        [SceneObject("./Text_WinningPoint")]
        private Text winningPointText;

        [SceneObject("./Button_OK")]
        private Button confirmButton;

        #endregion

        #region Unity

        /// <summary>
        /// The object is deactivated here, so it stays hidden until a Show message calls Open; both
        /// close paths play the same cancel sound.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            confirmButton.onClick.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel, bgTrigger);
            });
            gameObject.SetActive(false);

            bgTrigger.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel, bgTrigger);
            });
        }

        #endregion

        #region Handler

        [Melvezo.Handler]
        private void Handler(Show msg)
        {
            var tierData = AdvancedArenaDataRepository.GetTierData(msg.Tier);

            tierIconSelector.Set(tierData.Icon);
            winText.SetStringFormatArgs(msg.TodayWin);
            winText.ApplyTranslate();

            // float으로 받아오는 %는 다시 초기기준 계산해줌 99% -> -1%
            float playerLeaderHP = msg.PlayerLeaderHPPer - 100;
            // The stat value is shown unshifted, so 5 gives a blue "+5%" and -3 an orange "-3%";
            // HP uses the shifted value, so 99 gives "-1%".
            float opponentCharacterStat = msg.OpponentAddCharacterStatPer;

            int initialResourceDefault = 1;
            CommonConstants.TryGetValue("InitialResourceDefault", out initialResourceDefault);

            // The shown resource is the opponent's added amount plus the InitialResourceDefault
            // constant; for example, 2 added to a constant of 1 shows 3.
            int DefaultResource = msg.OpponentAddDefaultResource + initialResourceDefault;

            playerLeaderHPText.CheckDefaultFont().text = playerLeaderHP > 0 ? string.Format("<color=#0097ed>+{0}%</color>", playerLeaderHP): string.Format("<color=#ff5a19>-{0}%</color>", -playerLeaderHP);
            opponentDefaultResourceText.CheckDefaultFont().text = $"{DefaultResource}";
            opponentCharacterStatText.CheckDefaultFont().text = opponentCharacterStat >= 0 ? string.Format("<color=#0097ed>+{0}%</color>", opponentCharacterStat) : string.Format("<color=#ff5a19>-{0}%</color>", -opponentCharacterStat);
            // Only positive values get an explicit plus; negative values keep the minus from
            // integer formatting.
            winningPointText.CheckDefaultFont().text = $"{(msg.WinningBonusPoint > 0 ? "+" : string.Empty)}{msg.WinningBonusPoint}";
            
            int remain;

            // At 14:30 UTC, remain is 11, adding it gives 01:30 the next day, and removing the 30
            // minutes gives 01:00 UTC, which is then converted to local time.
            remain = 25 - DateTime.UtcNow.Hour;
            DateTime inner_temp = DateTime.UtcNow + TimeSpan.FromHours(remain);
            DateTime dtMidnightNext = inner_temp - TimeSpan.FromMinutes(DateTime.UtcNow.Minute);
            var localDateTime = TimeZone.CurrentTimeZone.ToLocalTime(dtMidnightNext);

            int hour;
            int minute;
            string amPM;

            hour = localDateTime.Hour;
            minute = localDateTime.Minute;

            amPM = "AM";

            // Twelve-hour label: a local 15:05 becomes "PM 03:05", and hours up to 12 keep "AM".
            if (hour > 12)
            {
                hour -= 12;
                amPM = "PM";
            }

            resetTimeText.SetStringFormatArgs($"{amPM} {hour:00}:{minute:00}");
            Open();
        }
        #endregion
    }
}

/*
 * Shows the guild level panel. A Show message carries one guild's detail data, which fills in the
 * name, level, member count, weekly support, notice and experience gauge. It also builds one
 * scroll row per entry of the guild level table, flagging rows at the guild's current level. Awake
 * wires the etc button to dispatch Call_GuildEtcPopup, initializes the scroll view and hides the
 * panel until Show arrives, and Hide deactivates it again. The etc button's new-mark state is read
 * from GuildModule.Guild_State on Show and whenever UpdateJoinRequestReddotUI is dispatched, so
 * both handlers must check the same flag.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.ReddotIndicator;
using ZenviRen.Sound;
using ZenviRen.UI;
using UnityEngine;
using UnityEngine.UI;
using static ZenviRen.UI.Guild.GuildMessage;
using Melvezo;
using static Melvezo.ToyModule;

namespace ZenviRen.UI.Guild
{
    using static ZenviRen.Data.DB;
    public class GuildLevelUI : MVUIPartBehaviour
    {
        [SceneObject("./GuildInfo/Emblem")]
        private Image emblem = null;
        [SceneObject("./GuildInfo/GuildName")]
        private Text guildNameText = null;
        [SceneObject("./GuildInfo/Text_Lv")]
        private Text guildLevelText = null;
        [SceneObject("./LevelGauge")]
        private MVProgressBar guildExpBar = null;
        [SceneObject("./LevelGauge/Text_Gauge")]
        private Text guildExpText = null;
        [SceneObject("./GuildInfo/Text_Members")]
        private Text guildMemberCountText = null;
        [SceneObject("./GuildInfo/Text_WeeklySupport")]
        private Text guildWeeklySupportText = null;
        [SceneObject("./GuildInfo/Text_Notice")]
        private Text guildNoticeText = null;
        [SceneObject("./EtcButton")]
        private Button etcButton = null;
        [SceneObject("./ScrollRect")]
        private MVScrollRect scrollRect = null;

        protected override void Awake()
        {
            base.Awake();

            etcButton.onClick.AddListener(() =>
            {
                new Call_GuildEtcPopup().Dispatch();
                SoundModule.PlayUISound(UISound.Click, etcButton.gameObject);
            });

            // The scroll view is initialized here, ahead of the SetData call in the Show handler,
            // and the panel then starts hidden.
            this.scrollRect.Init();
            this.gameObject.SetActive(value: false);
        }

        [Handler]
        private void OnHnadler(Show msg)
        {
            this.gameObject.SetActive(true);

            // DetailData and its BasicData and OptionData are read without null checks, so the
            // sender must fill them all in.
            var info = msg.DetailData;

            guildNameText.CheckDefaultFont().text = info.BasicData.GuildName;
            guildLevelText.CheckDefaultFont().text = string.Format("LV.{0}", info.GuildLevel);
            guildMemberCountText.CheckDefaultFont().text = string.Format("{0}/{1}", info.MemberCount, info.MaxMember);
            guildWeeklySupportText.CheckDefaultFont().text = info.WeeklySurpport.ToString();
            guildNoticeText.CheckDefaultFont().text = info.OptionData.Notice;

            // The check runs on the text after assignment, so a null or empty OptionData.Notice is
            // replaced by the localized EmptyNotice text.
            if (guildNoticeText.text.IsNullOrEmpty())
            {
                guildNoticeText.CheckDefaultFont().text = LocalizationDataRepository.TranslateText("Text/Guild/EmptyNotice");
            }

            // A positive MaxExp gives a ratio: GuildExp 250 of MaxExp 1000 sets the bar to 0.25
            // and the label to 25%, and 999 of 1000 floors to 99%. A MaxExp of zero or less skips
            // the division and shows a full bar at 100%.
            if (info.MaxExp > 0)
            {
                guildExpBar.Value = (float)info.GuildExp / (float)info.MaxExp;
                guildExpText.CheckDefaultFont().text = string.Format("{0}%", Mathf.FloorToInt((float)info.GuildExp / (float)info.MaxExp * 100f));
            }
            else
            {
                guildExpBar.Value = 1f;
                guildExpText.CheckDefaultFont().text = "100%";
            }

            var list = new List<IScrollItemData>();

            foreach (var levelData in GuildDataRepository.GuildLevelDataDic.Values)
            {
                var data = new GuildLevelScrollData();
                data.GuildLevelData = levelData;
                // IsMyGuild marks each row whose Level equals the guild's current level.
                data.IsMyGuild = (levelData.Level == info.GuildLevel);
                list.Add(data);
            }
            // Rows are shown in the reverse of the dictionary's enumeration order.
            list.Reverse();

            scrollRect.SetData(list);
            emblem.sprite = GuildEmblemDataTable.GetEmblem(info.OptionData.EmblemName);

            // The mark is NEW_MARK_ON while the GUILD_UI_ETC state flag is set; the
            // UpdateJoinRequestReddotUI handler below repeats this exact check.
            etcButton.GetComponent<StatusSelector>().Set(GuildModule.Guild_State[GUILD_STATE.GUILD_UI_ETC] ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);

            // Every Show dispatches a CreateTapjoyPlacement message with the fixed placement ID
            // EnterGuildLevel.
            var message = new Melvezo.ToyModule.CreateTapjoyPlacement();
            message.placementID = "EnterGuildLevel";
            message.Dispatch();
        }

        [Handler]
        private void OnHandler(Hide msg)
        {
            this.gameObject.SetActive(false);
        }

        [Handler]
        private void OnHandler(UpdateJoinRequestReddotUI msg)
        {
            etcButton.GetComponent<StatusSelector>().Set(GuildModule.Guild_State[GUILD_STATE.GUILD_UI_ETC] ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
        }

        public class Show : MessageBase
        {
            public GuildDetailData DetailData;
        }

        public class Hide : MessageBase
        {
        }
    }
}

/*
 * Shows a guild's details in a panel that stays hidden until a Show message arrives with guild
 * detail data. The Show handler fills the emblem, name, level, member count, weekly support,
 * notice and experience gauge. It also loads the member list into the scroll view, sets the etc
 * button's red-dot mark, dispatches a placement event and then activates the panel. Hide only
 * deactivates the panel. The join-request red-dot message refreshes only the etc button mark, and
 * it reads the same guild state flag that Show uses.
 */
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.ReddotIndicator;
using ZenviRen.Sound;
using Melvezo;
using static Melvezo.ToyModule;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    using static ZenviRen.Data.DB;
    public class GuildInfoUI : MVUIPartBehaviour
    {
        public class Show : MessageBase
        {
            public GuildDetailData DetailData;
        }

        public class Hide : MessageBase
        {

        }

        [SceneObject("./GuildInfo/Emblem")]
        Image emblem;

        [SceneObject("./GuildInfo/GuildName")]
        Text guildNameText;

        [SceneObject("./GuildInfo/Text_Lv")]
        Text guildLevelText;

        [SceneObject("./LevelGauge")]
        MVProgressBar guildExpBar;

        [SceneObject("./LevelGauge/Text_Gauge")]
        Text guildExpText;

        [SceneObject("./GuildInfo/Text_Members")]
        Text guildMemberCountText;

        [SceneObject("./GuildInfo/Text_WeeklySupport")]
        Text guildWeeklySupportText;

        [SceneObject("./GuildInfo/Text_Notice")]
        Text guildNoticeText;

        [SceneObject("./EtcButton")]
        Button etcButton;

        [SceneObject("./ScrollRect")]
        MVScrollRect scrollRect;

        protected override void Awake()
        {
            base.Awake();

            // The etc button opens the guild etc popup by dispatching a message rather than
            // calling the popup directly, then plays the click sound.
            etcButton.onClick.AddListener(() =>
            {
                new GuildMessage.Call_GuildEtcPopup().Dispatch();
                SoundModule.PlayUISound(UISound.Click, etcButton.gameObject);
            });

            // The scroll view is set up once here, not on every Show; each Show only replaces its
            // data through SetData.
            scrollRect.Init();

            // The panel starts inactive; only the Show handler turns it on.
            gameObject.SetActive(false);
        }

        [Handler]
        private void OnHnadler(Show msg)
        {
            var detailData = msg.DetailData;
            emblem.sprite = GuildEmblemDataTable.GetEmblem(detailData.OptionData.EmblemName);

            FontManager.CheckDefaultFont(guildNameText).text = detailData.BasicData.GuildName;
            FontManager.CheckDefaultFont(guildLevelText).text = string.Format("LV.{0}", detailData.GuildLevel);

            FontManager.CheckDefaultFont(guildMemberCountText).text = string.Format("{0}/{1}", detailData.MemberCount, detailData.MaxMember);
            FontManager.CheckDefaultFont(guildWeeklySupportText).text = detailData.WeeklySurpport.ToString();
            FontManager.CheckDefaultFont(guildNoticeText).text = detailData.OptionData.Notice;
            // This checks the text that was just assigned. A null or empty notice is replaced by
            // the localized empty-notice text.
            if (guildNoticeText.text.IsNullOrEmpty())
            {
                FontManager.CheckDefaultFont(guildNoticeText).text = LocalizationDataRepository.TranslateText("Text/Guild/EmptyNotice");
            }

            // A MaxExp of zero or less skips the division and shows a full bar at 100%. Otherwise
            // the bar gets the raw ratio and the label gets the floored percentage: 250/1000 gives
            // 0.25 and "25%", and 999/1000 gives 99.9, which floors to "99%".
            if (detailData.MaxExp > 0)
            {
                guildExpBar.Value = ((float)detailData.GuildExp / (float)detailData.MaxExp);
                FontManager.CheckDefaultFont(guildExpText).text = string.Format("{0}%", Mathf.FloorToInt(((float)detailData.GuildExp / (float)detailData.MaxExp) * 100f));
            }
            else
            {
                guildExpBar.Value = 1;
                FontManager.CheckDefaultFont(guildExpText).text = "100%";
            }

            // Members are copied into a list of the scroll item interface so that blank entries
            // can be added after them.
            var list = new List<IScrollItemData>();

            foreach (var member in msg.DetailData.MemberList)
            {
                list.Add(member);
            }

            // The list is padded with blank member entries up to the scroll view's minimum item
            // count. For example, 3 members with a minimum of 8 adds 5 blanks. If there are
            // already that many members or more, nothing is added.
            while (list.Count < scrollRect.MinItemCount)
            {
                list.Add(new GuildMemberScrollData { });
            }

            scrollRect.SetData(list);

            // The red-dot mark is on when the GUILD_UI_ETC guild state flag is true and off
            // otherwise.
            etcButton.GetComponent<StatusSelector>().Set(GuildModule.Guild_State[GUILD_STATE.GUILD_UI_ETC] ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);

            var evt = new CreateTapjoyPlacement();
            evt.placementID = "EnterGuildinfo";
            evt.Dispatch();

            // The panel is activated only after every field and the list have been filled.
            gameObject.SetActive(true);
        }

        [Handler]
        private void OnHandler(Hide msg)
        {
            gameObject.SetActive(false);
        }

        [Handler]
        private void OnHandler(GuildMessage.UpdateJoinRequestReddotUI msg)
        {
            // This is the same mark logic as in Show, so a join-request update and a fresh Show
            // set the button the same way.
            etcButton.GetComponent<StatusSelector>().Set(GuildModule.Guild_State[GUILD_STATE.GUILD_UI_ETC] ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
        }
    }
}

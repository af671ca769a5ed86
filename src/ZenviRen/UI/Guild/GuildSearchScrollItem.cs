/*
 * Each row of a guild list shows one guild's emblem, name, level and member count. A status
 * selector switches the row between empty, full and default looks. Clicking the row opens a guild
 * info popup with the same detail data. SetData has to run before a click, because OnClick sends
 * whatever data the last SetData stored.
 */
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.Sound;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    public class GuildSearchScrollData : IScrollItemData
    {
        public GuildDetailData DetailData;
    }

    public class GuildSearchScrollItem : ScrollItem
    {
        [SceneObject("./")]
        StatusSelector statusSelector;
        [SceneObject("./")]
        Button button;
        [SceneObject("./Emblem")]
        Image emblem;
        [SceneObject("./GuildNameText")]
        Text guildNameText;
        [SceneObject("./Text_LV")]
        Text levelText;
        [SceneObject("./Text_Member")]
        Text memberCountText;

        private GuildDetailData data;

        protected override void Awake()
        {
            base.Awake();
            button.onClick.AddListener(OnClick);
        }

        public override void SetData(IScrollItemData scrollData)
        {
            // The `as` cast gives null for any other item type, and reading DetailData then
            // throws. A wrapper whose DetailData is null is treated as an empty row.
            data = (scrollData as GuildSearchScrollData).DetailData;

            if (data == null)
            {
                statusSelector.Set("EmptyGuild");

                // Empty rows disable the button, so OnClick cannot send a popup with no guild.
                button.interactable = false;
                return;
            }

            emblem.sprite = GuildEmblemDataTable.GetEmblem(data.OptionData.EmblemName);
            guildNameText.CheckDefaultFont().text = data.BasicData.GuildName;
            levelText.CheckDefaultFont().text = data.GuildLevel.ToString();
            memberCountText.CheckDefaultFont().text = string.Format("{0}/{1}", data.MemberCount, data.MaxMember);

            // Only exact equality counts as full. For example, 30/30 selects "MaxMember", while
            // 29/30 or a count above the maximum selects "Default".
            statusSelector.Set(data.MemberCount == data.MaxMember ? "MaxMember" : "Default");

            button.interactable = true;
            return;
        }

        private void OnClick()
        {
            GuildInfoPopup.Show showMessage = new GuildInfoPopup.Show();
            // The popup gets the detail data from this row's most recent SetData.
            showMessage.DetailData = data;
            showMessage.Dispatch();

            SoundModule.PlayUISound(UISound.Click, button);
        }
    }
}

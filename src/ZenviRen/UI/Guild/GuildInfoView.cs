/*
 * Fills a compact guild summary from guild detail data when a caller invokes SetData; it handles
 * no messages itself. The name, level, member count, weekly support and location are written as
 * plain text. The open type is instead set through a translation key, so that label follows the
 * current localization.
 */
using ZenviRen.Localization;
using Melvezo;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    public class GuildInfoView : MVUIPartBehaviour
    {
        [SceneObject("./Emblem")]
        Image emblem;

        [SceneObject("./GuildName")]
        Text guildNameText;

        [SceneObject("./Text_LV")]
        Text guildLevelText;

        [SceneObject("./Text_Members")]
        Text memberCountText;

        [SceneObject("./Text_WeeklySupport")]
        Text weeklySupportText;

        [SceneObject("./Text_Location")]
        Text locationText;

        [SceneObject("./Text_OpenType")]
        Text openTypeText;

        public void SetData(GuildDetailData data)
        {
            emblem.sprite = ZenviRen.Data.GuildEmblemDataTable.GetEmblem(data.OptionData.EmblemName);

            FontManager.CheckDefaultFont(guildNameText).text = data.BasicData.GuildName;
            FontManager.CheckDefaultFont(guildLevelText).text = string.Format("LV.{0}", data.GuildLevel);

            FontManager.CheckDefaultFont(memberCountText).text = string.Format("{0}/{1}", data.MemberCount, data.MaxMember);
            FontManager.CheckDefaultFont(weeklySupportText).text = data.WeeklySurpport.ToString();
            FontManager.CheckDefaultFont(locationText).text = data.OptionData.Location;

            // Each known open type binds its own translation key. A value outside these three
            // cases leaves the label as it was before.
            switch (data.OptionData.OpenType)
            {
                case OpenType.Public:
                    openTypeText.SetTextTranslator("Text/Guild/OpenType/Public");
                    break;
                case OpenType.Private:
                    openTypeText.SetTextTranslator("Text/Guild/OpenType/Private");
                    break;
                case OpenType.InviteOnly:
                    openTypeText.SetTextTranslator("Text/Guild/OpenType/InviteOnly");
                    break;
            }
        }
    }
}

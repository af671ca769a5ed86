/*
 * Fills one rank list row from a PVPUserData: the rank number, the user name, a translated
 * win/lose score and, when present, the tier icon and tier name. Blank padding rows show as dashes
 * with no tier.
 */
using ZenviRen.Localization;
using ZenviRen.UI.PVP;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.PVP
{
    public class RankScrollItem : ScrollItem
    {
        #region scene object

        [SceneObject("./UserNameText")]
        Text userNameText;
        [SceneObject("./ScoreText")]
        Text scoreText;
        [SceneObject("./RankText")]
        Text rankText;
        [SceneObject("./TierNameText")]
        Text tierNameText;
        [SceneObject("./TierIcon_Small")]
        TierIcon tierIcon;

        #endregion

        #region life cycle

        public RankScrollItem()
        {
        }

        #endregion

        #region public

        /// <summary>
        /// The incoming data is read as a PVPUserData. Blank padding rows have Rank 0, so they show
        /// dashes instead of a number.
        /// </summary>
        public override void SetData(IScrollItemData scrollData)
        {
           PVPUserData data = scrollData as PVPUserData;
            this.rankText.CheckDefaultFont().text =
                data.Rank > 0 ? $"{data.Rank}" : $"------";
            this.userNameText.CheckDefaultFont().text =
                data.UserName;
            // The win and lose counts are passed into the translated text for this key, in that
            // order.
            scoreText.SetTextTranslator( "Text/RankStanby/WinLose", data.Win, data.Lose);
            // With no tier, the icon and tier name text are not set here and keep whatever they
            // last showed.
            if (data.Tier != null)
            {
                this.tierIcon.SetTier(data.Tier.Icon);
                this.tierNameText.CheckDefaultFont().text =
                    data.Tier.DisplayName;
            }
        }

        #endregion
    }
}

/*
 * Draws one mail row in the mail box scroll list: title, description, time left until expiry, and
 * either the first reward's icon and count or a confirm label. SetData fills the row from the
 * MailBoxScrollData the list gives it. The reward button sends a RequestMailReward message
 * carrying the row's mail, which the UI controller handles.
 */
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using ZenviRen.Localization;
using SilvervineServerEngine;
using ZenviRen.Sound;

namespace ZenviRen.UI
{
    using static ZenviRen.Data.DB;
    public class MailBoxScrollItem : ScrollItem
    {
        [SceneObject("./TitleText")]
        Text titleText;

        [SceneObject("./DescriptionText")]
        Text descriptionText;
        
        [SceneObject("./RemainTimeText")]
        Text remainTimeText;

        [SceneObject("./RewardButton")]
        Button rewardButton;

        [SceneObject("./RewardIcon")]
        RewardIcon rewardIcon;

        [SceneObject("./ValueText")]
        Text countText;

        MailUIData mailUIData;

        /// <summary>
        /// The listener is added once in Awake, while SetData may run many times on the same item,
        /// so a click always uses the mail from the latest SetData.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            rewardButton.onClick.AddListener(OnClickRewardButton);
        }

        public override void SetData(IScrollItemData scrollData)
        {
            // Expects a MailBoxScrollData; any other type makes the as-cast null and the member
            // access throws.
            mailUIData = (scrollData as MailBoxScrollData).MailUIData;

            titleText.CheckDefaultFont().text = mailUIData.Title;
            descriptionText.CheckDefaultFont().text = mailUIData.Description;

            // Remaining time is expiry minus the current UTC time, and the largest non-zero unit
            // decides the text. For example, 2 days 5 hours shows days, 0 days 3 hours 20 minutes
            // shows hours, and 12 minutes 30 seconds shows minutes and seconds.
            var remainTimeSpan = mailUIData.ExpireTime - Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);
            if (remainTimeSpan.Days > 0)
            {
                string formatTime = LocalizationDataRepository.TranslateText("Text/Time/Days");
                string exinText = string.Format(formatTime, remainTimeSpan.Days.ToString());
                remainTimeText.CheckDefaultFont().text = exinText;
            }
            else if (remainTimeSpan.Hours > 0)
            {
                string formatTime = LocalizationDataRepository.TranslateText("Text/Time/Hours");
                string exinText = string.Format(formatTime, remainTimeSpan.Hours.ToString());
                remainTimeText.CheckDefaultFont().text = exinText;
            }
            else if (remainTimeSpan.Minutes > 0)
            {
                string formatMinTime = LocalizationDataRepository.TranslateText("Text/Time/Miniutes");
                string minText = string.Format(formatMinTime, remainTimeSpan.Minutes.ToString());

                string formatSecTime = LocalizationDataRepository.TranslateText("Text/Time/Seconds");
                string secText = string.Format(formatSecTime, remainTimeSpan.Seconds.ToString());

                // Minutes and seconds are each translated separately and then joined with a colon.
                remainTimeText.CheckDefaultFont().text = string.Format("{0:00}:{1:00}", minText, secText);
            }

            // A mail without rewards shows a confirm label and hides the icon and count; a mail
            // with rewards turns them back on, as the item may be reused.
            if (mailUIData.RewardData.Any() == false)
            {
                Text rewardText = rewardButton.gameObject.FindChildByName<Text>("RewardText");
                Text rewardTextDisable = rewardButton.gameObject.FindChildByName<Text>("RewardTextDisable");

                rewardText.SetTextTranslator("Text/Button/Confirm");
                rewardTextDisable.SetTextTranslator("Text/Button/Confirm");
                
                rewardIcon.SetActive(false);
                countText.SetActive(false);
            }
            else
            {
                rewardIcon.SetActive(true);
                countText.SetActive(true);
                // Only the first product's type, name and count are shown, however many rewards
                // the mail holds.
                rewardIcon.SetData(mailUIData.FirstProductType, mailUIData.FirstProductName, null);
                countText.CheckDefaultFont().text = mailUIData.FirstProductCount.ToString();
            }
        }


        /// <summary>
        /// The reward request goes out before the click sound; the controller then delivers the
        /// mail and refreshes the list.
        /// </summary>
        private void OnClickRewardButton()
        {
            var msg = new MailBoxUIMessage.RequestMailReward();
            msg.MailUIData = mailUIData;
            msg.Dispatch();
            SoundModule.PlayUISound(UISound.Click, rewardButton.gameObject);
        }
    }
}

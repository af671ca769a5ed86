/*
 * Displays one chat entry in the guild chat list: the sender's card icon, name, message text and
 * how long ago it was sent. Height reports the laid-out text height plus fixed padding, so entries
 * of different lengths get different sizes.
 */
using ZenviRen.UI;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using EvtaRel.Data;
using Melvezo;
using SilvervineServerEngine;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    public class GuildChatScrollItem_Chat : ScrollItem, IHeight
    {
        [SceneObject("./CARD_Compact")]
        private CardView cardView;

        [SceneObject("./CharacterName")]
        private Text characterNameText;

        [SceneObject("./Text_ChatLog")]
        private Text chatText;

        [SceneObject("./Text_Date")]
        private Text dateText;

        /// <summary>
        /// Extra height added to the chat text's height; with the default 40 and a 60-unit text
        /// rect, Height returns 100.
        /// </summary>
        [SerializeField]
        private float itemHeight = 40f;

        public float Height
        {
            get
            {
                var transform = (chatText.transform as RectTransform);

                return transform.rect.height + itemHeight;
            }
        }

        public override void SetData(IScrollItemData data)
        {
            var chatData = data as ChatData_Chat;

            // Data of any other type leaves every field unchanged.
            if (data is ChatData_Chat)
            {
                // If the icon name is empty or no card matches it, the card view keeps whatever it
                // showed before.
                if (!chatData.CharacterIconName.IsNullOrEmpty())
                {
                    var card = CardDataRepository.GetCardData(chatData.CharacterIconName);

                    if (card != null)
                        cardView.Set(card, 1, 0);
                }

                FontManager.CheckDefaultFont(characterNameText).text = chatData.CharacterName;

                dateText.SetActive(true);

                Timestamp utcNow = Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);
                TimeSpan span = utcNow - chatData.dateTime;

                // The checks run from the longest span down, e.g. a message 2 h 15 min old hits
                // the hours branch with 2 and 15; anything under 10 minutes hides the date.
                if (span.TotalDays >= 30)
                {
                    dateText.SetTextTranslator("Text/Time/LongTimeAgo");
                }
                else if (span.TotalHours >= 24)
                {
                    dateText.SetTextTranslator("Text/Time/DaysAgo", span.Days, span.Hours);
                }
                else if (span.TotalHours >= 1)
                {
                    dateText.SetTextTranslator("Text/Time/HoursAgo", span.Hours, span.Minutes);
                }
                else if (span.TotalMinutes >= 10)
                {
                    dateText.SetTextTranslator("Text/Time/MiniutesAgo", span.Minutes);
                }
                else
                {
                    dateText.SetActive(false);
                }

                FontManager.CheckDefaultFont(chatText).text = chatData.ChatText;
            }
        }
    }
}

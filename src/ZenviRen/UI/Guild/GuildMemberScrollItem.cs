/*
 * Fills one member row from a GuildMemberScrollData. A row without a character name switches the
 * root selector to Empty and stops. Otherwise it shows Info with card, name, level and support
 * points. The connection label is either an online text or an offline text whose unit depends on
 * how long ago LastLogoutTime was.
 */
using System;
using EvtaRel.Data;
using SilvervineServerEngine;
using UnityEngine;
using UnityEngine.UI;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using Melvezo;

namespace ZenviRen.UI.Guild
{
    public class GuildMemberScrollItem : ScrollItem
    {
        [SceneObject("./")]
        private StatusSelector selector = null;
        [SceneObject("./ConnectSelector")]
        private StatusSelector connectSelector = null;
        [SceneObject("./CARD_Leader")]
        private CardView cardView = null;
        [SceneObject("./CharacterName")]
        private Text characterName = null;
        [SceneObject("./Text_LV")]
        private Text levelText = null;
        [SceneObject("./Text_Support")]
        private Text supportText = null;
        [SceneObject("./Text_Date")]
        private Text dateText = null;

        public override void SetData(IScrollItemData scrollData)
        {
            // Callers must pass a GuildMemberScrollData; the as cast yields null for any other
            // type.
            var data = scrollData as GuildMemberScrollData;

            if (data.CharacterName.IsNullOrEmpty())
            {
                selector.Set("Empty");
                return;
            }

            selector.Set("Info");

            // The card view is updated only when an image name is set and CardDataRepository finds
            // it; otherwise it keeps what it showed before.
            if (!data.CharacterImg.IsNullOrEmpty())
            {
                var cardData = CardDataRepository.GetCardData(data.CharacterImg);
                if (cardData != null)
                {
                    cardView.Set(cardData, 1, 0);
                }
            }

            characterName.CheckDefaultFont().text = data.CharacterName;
            levelText.CheckDefaultFont().text = data.Level.ToString();
            supportText.CheckDefaultFont().text = data.SupportPoint.ToString();

            if (data.isOnline)
            {
                TextTranslatorEx.SetTextTranslator(dateText, "Text/Guild/Connect/Online");
                connectSelector.Set("Online");
            }
            else
            {
                // Offline members need LastLogoutTime set, since Value is read unchecked; the
                // stamp is converted as UTC and compared with UtcNow.
                var dt = DateTime.UtcNow;
                var time = data.LastLogoutTime.Value;
                var diff = dt - time.ToDateTime(Timezone.UTC);

                // The largest whole unit wins: 45 days shows OfflineMonth, 3 days 5 hours shows
                // OfflineDay with 3, 2 hours 10 minutes shows OfflineHour with 2, and 40 minutes
                // shows OfflineMinute with 40. Hours and Minutes are components of the span and
                // are used only once the larger units are zero.
                if (diff.Days >= 30)
                {
                    TextTranslatorEx.SetTextTranslator(dateText, "Text/Guild/Connect/OfflineMonth");
                }
                else if (diff.Days >= 1)
                {
                    TextTranslatorEx.SetTextTranslator(dateText, "Text/Guild/Connect/OfflineDay", diff.Days);
                }
                else if (diff.Hours >= 1)
                {
                    TextTranslatorEx.SetTextTranslator(dateText, "Text/Guild/Connect/OfflineHour", diff.Hours);
                }
                else
                {
                    TextTranslatorEx.SetTextTranslator(dateText, "Text/Guild/Connect/OfflineMinute", diff.Minutes);
                }

                connectSelector.Set("Offline");
            }
        }
    }
}

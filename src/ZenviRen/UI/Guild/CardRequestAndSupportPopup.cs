/*
 * Shows a guild card popup in one of two modes, chosen by which message arrives: Show_RequestCard
 * sets the selector to "Request" and Show_SupportCard sets it to "Support". Each handler stores
 * the card row in fields, plus the user and chat index in support mode. It then fills the card
 * view, upgrade gauge and comment, and opens the popup. The request and support buttons later read
 * those same fields to dispatch a guild message, so a click only makes sense after its matching
 * Show handler has run. Cancel and the background close the popup without sending anything.
 */
using Melvezo;
using System.Collections;
using System.Collections.Generic;
using ZenviRen.UI;
using UnityEngine;
using UnityEngine.UI;
using EvtaRel.Data;
using ZenviRen.Localization;

namespace ZenviRen.UI.Guild
{
    using static ZenviRen.Data.DB;
    public class CardRequestAndSupportPopup : BasePopup
    {
        [SceneObject("./")]
        CanvasGroup canvasGroup;

        [SceneObject("./Background")]
        BackgroundTrigger bgTrigger;

        [SceneObject("./ContentsGroup")]
        StatusSelector selector;

        [SceneObject("./CARD_Detail")]
        CardView cardView;

        [SceneObject("./GaugeBar/Text")]
        Text upgradeCountText;

        [SceneObject("./GaugeBar")]
        MVProgressBar progressBar;

        [SceneObject("./GaugeBar")]
        StatusSelector upgradeGaugeStatus;

        [SceneObject("./Text_Comment")]
        Text commentText;

        [SceneObject("./CancelButton")]
        Button cancelButton;

        [SceneObject("./RequestButton")]
        Button requestButton;

        [SceneObject("./SupportButton")]
        Button supportButton;

        /// <summary>
        /// Set by whichever Show handler ran last and read by both button handlers.
        /// </summary>
        Protocol.CardRow cardRow;

        /// <summary>
        /// Only Show_SupportCard sets these, and OnClickSupportButton copies them into the support
        /// message.
        /// </summary>
        long userId;
        long chatIndex;

        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(() => 
            {
                Close();

                Sound.SoundModule.PlayUISound(Sound.UISound.Cancel, bgTrigger.gameObject);
            });

            cancelButton.onClick.AddListener(() =>
            {
                Close();
                Sound.SoundModule.PlayUISound(Sound.UISound.Cancel, cancelButton.gameObject);
            });

            requestButton.onClick.AddListener(OnClickRequestButton);
            supportButton.onClick.AddListener(OnClickSupportButton);

            // The popup starts hidden and only becomes active when a Show handler runs.
            gameObject.SetActive(false);
        }

        [Handler]
        IEnumerator OnHandler(Show_RequestCard msg)
        {
            // Alpha stays at zero while the object is active but not yet filled, and is set back
            // to 1 just before Open.
            canvasGroup.alpha = 0;
            gameObject.SetActive(true);

            yield return null;

            selector.Set("Request");

            cardRow = msg.CardRow;

            var cardData = CardDataRepository.GetCardData(cardRow.cardName.RawValue);
            var level = cardRow.level;
            var extra = cardRow.extra;
            var requiredCount = CardLevelUpRepository.GetRequiredCount(cardData.rarity, level);

            // At level 1, both the extra count and the required count are raised by one before the
            // gauge is drawn, e.g. extra 2 and required 4 show as 3/5.
            if (level == 1)
            {
                extra++;
                requiredCount++;
            }

            cardView.Set(cardData, level, 0);

            var canUpgrade = extra >= requiredCount;

            // When more than one is required, the gauge shows extra/required as a fraction and
            // cannot divide by zero; e.g. 3 of 5 gives text "3/5", value 0.6 and "UnUpgradeable".
            // Otherwise the bar is full and always marked unupgradeable, and the text is the extra
            // count with a "+" prefix only when it is positive.
            if (requiredCount > 1)
            {
                upgradeGaugeStatus.Set(canUpgrade ? "Upgradeable" : "UnUpgradeable");

                FontManager.CheckDefaultFont(upgradeCountText).text = string.Format("{0}/{1}", extra, requiredCount);
                progressBar.MaxWidth = 190f;
                progressBar.Value = (float)extra / requiredCount;
            }
            else
            {
                upgradeGaugeStatus.Set("UnUpgradeable");
                FontManager.CheckDefaultFont(upgradeCountText).text = (extra > 0 ? "+" : string.Empty) + extra;
                progressBar.MaxWidth = 190f;
                progressBar.Value = 1;
            }

            // The reset hour shown in the comment falls back to 6 when no server constant with
            // this key exists.
            var serverConstatntData = ServerContantsRepository.Find("GuildCardRequestResetTime");
            var hour = serverConstatntData == null ? 6 : serverConstatntData.Value.ToInt(50);

            var cardName = LocalizationDataRepository.TranslateText(cardData.currentAliasKey);
            commentText.SetTextTranslator("Text/Guild/CardRequest", cardName, hour);

            canvasGroup.alpha = 1;
            Open();
        }

        /// <summary>
        /// Sends the row stored by Show_RequestCard, hides the request list popup, then closes this
        /// one.
        /// </summary>
        void OnClickRequestButton()
        {
            GuildMessage.RequestCard msg = new GuildMessage.RequestCard();
            msg.CardRow = cardRow;
            msg.Dispatch();

            new RequestCardListPopup.Hide().Dispatch();

            Close();
            Sound.SoundModule.PlayUISound(Sound.UISound.Confirm, requestButton.gameObject);
        }

        [Handler]
        IEnumerator OnHandler(Show_SupportCard msg)
        {
            canvasGroup.alpha = 0;
            gameObject.SetActive(true);

            yield return null;

            selector.Set("Support");

            cardRow = msg.CardRow;
            userId = msg.UserId;
            chatIndex = msg.ChatIndex;

            var cardData = CardDataRepository.GetCardData(cardRow.cardName.RawValue);
            var level = cardRow.level;
            var extra = cardRow.extra;
            // Unlike the request view, no level-1 adjustment is applied, so the raw extra and
            // required counts are shown.
            var requiredCount = CardLevelUpRepository.GetRequiredCount(cardData.rarity, level);

            cardView.Set(cardData, cardRow.level, 0);

            var canUpgrade = extra >= requiredCount;

            if (requiredCount > 1)
            {
                upgradeGaugeStatus.Set(canUpgrade ? "Upgradeable" : "UnUpgradeable");

                FontManager.CheckDefaultFont(upgradeCountText).text = string.Format("{0}/{1}", extra, requiredCount);
                progressBar.MaxWidth = 190f;
                progressBar.Value = (float)extra / requiredCount;
            }
            else
            {
                upgradeGaugeStatus.Set("UnUpgradeable");
                FontManager.CheckDefaultFont(upgradeCountText).text = (extra > 0 ? "+" : string.Empty) + extra;
                progressBar.MaxWidth = 190f;
                progressBar.Value = 1;
            }

            var cardName = LocalizationDataRepository.TranslateText(cardData.currentAliasKey);
            commentText.SetTextTranslator("Text/Guild/CardSupport", cardName);

            canvasGroup.alpha = 1;
            Open();
        }

        /// <summary>
        /// Builds the support message from the fields stored by Show_SupportCard, sending only the
        /// card name rather than the whole row.
        /// </summary>
        void OnClickSupportButton()
        {
            GuildMessage.SupportCard msg = new GuildMessage.SupportCard();
            msg.UserID = userId;
            msg.ChatIndex = chatIndex;
            msg.CardName = cardRow.cardName.RawValue;
            msg.Dispatch();

            Close();
            Sound.SoundModule.PlayUISound(Sound.UISound.Confirm, supportButton.gameObject);
        }

        /// <summary>
        /// Message that opens the popup in request mode for the given card row.
        /// </summary>
        public class Show_RequestCard : Melvezo.MessageBase
        {
            public Protocol.CardRow CardRow;
        }

        /// <summary>
        /// Message that opens the popup in support mode; UserId and ChatIndex are passed unchanged
        /// into the support message.
        /// </summary>
        public class Show_SupportCard : Melvezo.MessageBase
        {
            public Protocol.CardRow CardRow;
            public long UserId;
            public long ChatIndex;
        }
    }
}

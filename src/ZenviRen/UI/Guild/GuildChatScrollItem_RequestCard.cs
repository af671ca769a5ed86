/*
 * Displays one guild card request as a scroll row, filled from ChatData_RequestCard by SetData,
 * which switches layout, gauge width, name text and support button between the viewer's own
 * request and another member's. A Chore created in Awake runs a once-per-second countdown to the
 * request's Expire time; it is restarted on every SetData and cancelled on destroy or when time
 * runs out. Clicking the support button dispatches a popup-show message with the current request's
 * card row, user id and chat index. When the countdown ends, the button is disabled and TimeOver
 * dispatches a message that removes the chat item by its index.
 */
namespace ZenviRen.UI.Guild
{
    using System.Collections;
    using System.Collections.Generic;
    using ZenviRen.Data;
    using ZenviRen.Localization;
    using Melvezo;
    using UnityEngine;
    using UnityEngine.UI;

    public class GuildChatScrollItem_RequestCard : ScrollItem, IHeight
    {
        /// <summary>
        /// Turned into an RGBA hex string and wrapped around another member's name as a rich-text
        /// color tag; white gives FFFFFFFF.
        /// </summary>
        [SerializeField] private Color nameColor = Color.white;
        [SceneObject("./")]
        private StatusSelector selector;
        [SceneObject("./CARD_Compact_RT")]
        private CardView cardView;
        [SceneObject("./Text_RequestName")]
        private Text playerNameText;
        [SceneObject("./Text_RemainTime")]
        private Text remainTimeText;
        [SceneObject("./RequestCardGauge")]
        private MVProgressBar progressBar;
        /// <summary>
        /// Bound to the same object as progressBar so the rect width can be set together with
        /// MaxWidth.
        /// </summary>
        [SceneObject("./RequestCardGauge")]
        private RectTransform progressBarRectTf;
        [SceneObject("./RequestCardGauge/Text")]
        private Text progressText;
        [SceneObject("./SupportCardButton")]
        private Button supportCardButton;
        [SceneObject("./SupportCardButton/RewardText")]
        private Text buttonText;
        [SceneObject("./SupportCardButton/RewardTextDisable")]
        private Text buttonDisableText;

        /// <summary>
        /// Gauge width for other members' requests; myGaugeWith is used for the viewer's own
        /// request, where the support button is hidden.
        /// </summary>
        [SerializeField]
        private float gaugeWith;
        [SerializeField]
        private float myGaugeWith;

        private Chore remainTimeChore;

        /// <summary>
        /// Set by SetData; the click listener and the countdown read whatever data is current at
        /// the time they run.
        /// </summary>
        private ChatData_RequestCard data;

        #region IHeight 멤버

        public float Height
        {
            // Reports the row's current laid-out height from its RectTransform.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return (this.transform as RectTransform).rect.height; }
        }

        #endregion IHeight 멤버

        #region Unity Event Functions

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void Awake()
        {
            base.Awake();

            // The lambda reads this.data when clicked, not when registered, so a reused row sends
            // its latest request.
            this.supportCardButton.onClick.AddListener(() =>
            {
                var arg = new CardRequestAndSupportPopup.Show_SupportCard();
                arg.CardRow = this.data.CardRow;
                arg.UserId = this.data.UserId;
                arg.ChatIndex = this.data.ChatIndex;
                arg.Dispatch();
            });

            this.remainTimeChore = Chore.Create(this.RemainTimeChore);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnDestroy()
        {
            base.OnDestroy();

            this.remainTimeChore.Cancel();
        }

        #endregion Unity Event Functions

        #region ScrollItem 멤버

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void SetData(IScrollItemData scrollData)
        {
            this.data = scrollData as ChatData_RequestCard;

            if (this.data.IsMyReqeust)
            {
                this.selector.Set("Me");
                this.progressBar.MaxWidth = this.myGaugeWith;
                this.progressBarRectTf.sizeDelta = this.progressBarRectTf.sizeDelta.OverrideX(this.myGaugeWith);
                this.supportCardButton.SetActive(false);
                this.playerNameText.SetTextTranslator("Text/Guild/Chat/CardRequest/Me");
            }
            else
            {
                this.selector.Set("OtherGuildMember");
                this.progressBar.MaxWidth = this.gaugeWith;
                this.progressBarRectTf.sizeDelta = this.progressBarRectTf.sizeDelta.OverrideX(this.gaugeWith);
                this.supportCardButton.SetActive(true);
                var nm = System.String.Format("<color=#{0}>{1}</color>", ColorUtility.ToHtmlStringRGBA(this.nameColor), this.data.UserName);
                this.playerNameText.SetTextTranslator("Text/Guild/Chat/CardRequest/Other", nm);
            }

            // Restarting here makes a reused row count down to the new request's expiry.
            this.remainTimeChore.Reset();
            this.remainTimeChore.Execute();

            var cardData = DB.CardDataRepository.GetCardData(this.data.CardName);
            this.cardView.Set(cardData, 1, 0);
            // Count 3 of MaxCount 5 gives 0.6; the float cast keeps this from being integer
            // division, which would give 0.
            this.progressBar.Value = (float)this.data.Count / this.data.MaxCount;
            FontManager.CheckDefaultFont(this.progressText).text = string.Format("{0}/{1}", this.data.Count, this.data.MaxCount);

            if (this.data.CardRow != null)
            {
                // Remaining time until expiry, with Expire read as UTC and compared to the current
                // UTC time.
                var ts = this.data.Expire.ToDateTime(SilvervineServerEngine.Timezone.UTC) - System.DateTime.UtcNow;
                // The button is usable only when the card row's extra is above zero, the gauge is
                // not exactly full (Count equals MaxCount gives 1) and time remains; the next line
                // also requires Dominateable.
                this.supportCardButton.interactable = this.data.CardRow.extra > 0 && this.progressBar.Value != 1f && ts.Ticks > 0;
                this.supportCardButton.interactable = this.supportCardButton.interactable && this.data.Dominateable;
                this.buttonText.SetTextTranslator("Text/Guild/Chat/Support", this.data.CardRow.extra);
                this.buttonDisableText.SetTextTranslator("Text/Guild/Chat/Support", this.data.CardRow.extra);
            }
            else
            {
                // With no card row the button stays disabled and both labels show a reward of 0.
                this.supportCardButton.interactable = false;
                this.buttonText.SetTextTranslator("Text/Guild/Chat/Support", 0);
                this.buttonDisableText.SetTextTranslator("Text/Guild/Chat/Support", 0);
            }
        }

        #endregion ScrollItem 멤버

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private IEnumerator RemainTimeChore()
        {
            // Computed before the loop so an already expired request goes straight to disabling
            // the button and TimeOver.
            var ts = this.data.Expire.ToDateTime(SilvervineServerEngine.Timezone.UTC) - System.DateTime.UtcNow;
            while (ts.Ticks > 0)
            {
                // Recomputed each pass: with 1 hour 5 minutes left the Hours branch shows 1 and 5;
                // under one minute no branch matches and the text is left as it was.
                ts = this.data.Expire.ToDateTime(SilvervineServerEngine.Timezone.UTC) - System.DateTime.UtcNow;
                if (ts.Days > 0)
                {
                    var txt = string.Format(DB.LocalizationDataRepository.TranslateText("Text/Time/Days"), ts.Days);
                    FontManager.CheckDefaultFont(this.remainTimeText).text = txt;
                }
                else if (ts.Hours > 0)
                {
                    var txt = string.Format(DB.LocalizationDataRepository.TranslateText("Text/Time/HoursAgo"), ts.Hours, ts.Minutes);
                    FontManager.CheckDefaultFont(this.remainTimeText).text = txt;
                }
                else if (ts.Minutes > 0)
                {
                    var txtMin = string.Format(DB.LocalizationDataRepository.TranslateText("Text/Time/Miniutes"), ts.Minutes);
                    var txtSec = string.Format(DB.LocalizationDataRepository.TranslateText("Text/Time/Seconds"), ts.Seconds);

                    // The translated minute and second texts are joined with a colon.
                    FontManager.CheckDefaultFont(this.remainTimeText).text = string.Format("{0:00}:{1:00}", txtMin, txtSec);
                }

                // One update per second until the remaining time reaches zero.
                yield return WaitFor.Seconds(1f);
            }

            // ts.TotalMilliseconds <= 0
            this.supportCardButton.interactable = false;

            // Runs once the loop exits, removing the expired request from the chat.
            this.TimeOver();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Sirenix.OdinInspector.Button]
        private void TimeOver()
        {
            // Guards against being triggered before any data has been set.
            if (this.data != null)
            {
                this.remainTimeChore.Cancel();

                // The removal message names the chat item only by its ChatIndex.
                var reqItem = new GuildMessage.RemoveChatItem();
                reqItem.ChatIndex = this.data.ChatIndex;
                reqItem.Dispatch();
            }
        }
    }
}

/*
 * Shows a detail popup for one deck-editor card, with the card view, an upgrade gauge, add-to-deck
 * or remove-from-deck buttons, a hint button for where to get the card, and scrolling summary
 * text. Initialize stores the card and flags, builds every part of the view and opens the popup.
 * Update messages later refresh only the card view and gauge through UpdateUI, and only while the
 * popup is active. Each button handler closes the popup and dispatches a message for other
 * modules. The open and close tweens switch the modal input block, and closing also turns off the
 * camera FxPro that Awake turned on.
 */
using System;
using EvtaRel.Data;
using ZenviRen.DeckEditor;
using ZenviRen.Localization;
using ZenviRen.ReddotIndicator;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using ZenviRen.UI.DeckEditor;
using DG.Tweening;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.DeckEditor
{
    using static ZenviRen.Data.DB;
    public class DeckEditorDetailCardPopup : BasePopup
    {
        /// <summary>
        /// Received by Handler, which passes these fields to UpdateUI.
        /// </summary>
        public class Update : MessageBase
        {
            public ZenviRen.DeckEditor.CardElement CardElement;
            public bool IsCardEnhanceIndicator;
            public bool IsCardNewIndicator;
        }

        /// <summary>
        /// Dispatched by AddToDeck with the current card; nothing in this class reacts to it.
        /// </summary>
        public class ClickedAddToDeck : MessageBase
        {
            public ZenviRen.DeckEditor.CardElement CardElement;
        }

        /// <summary>
        /// Returns null until Initialize or UpdateUI has stored a card element.
        /// </summary>
        public EvtaRel.Data.CardData CardData
        {
            get
            {
                if (this.cardElement == null)
                {
                    return null;
                }

                return this.cardElement.CardData;
            }
        }


        [SceneObject("./")]
        private ButtonGroupUIAnimation buttonUIAnimation;

        [SceneObject("./")]
        private DetailCardUIAnimation cardUIAnimation;

        [SceneObject("./CARD_Detail")]
        private CardViewDetailLayout card;

        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;

        [SceneObject("./CollectionHintButton")]
        private Button getInfoButton;

        [SceneObject("./UpgradeGauge")]
        private MVProgressBar progressBar;

        [SceneObject("./UpgradeGauge")]
        private StatusSelector upgradeGaugeStatus;

        [SceneObject("./UpgradeGauge/Text")]
        private Text upgradeCountText;

        [SceneObject("./UpgradeButton")]
        private Button upgradeButton;

        [SceneObject("./UpgradeButton")]
        private StatusSelector upgradeButtonStatusSelector;

        [SceneObject("./AddToDeckButton")]
        private Button addToDeckButton;

        [SceneObject("./RemoveFromDeckButton")]
        private Button removeFromDeckButton;

        [SceneObject("./InfoText")]
        private Text infoText;

        [SceneObject("./FlowText")]
        private FlowText flowText;

        /// <summary>
        /// SetupUpgrade reads both flags. The enhance flag lights the upgrade red dot only when the
        /// card can be upgraded, and the new flag marks the card as seen.
        /// </summary>
        private bool isCardEnhanceIndicator;

        private bool isCardNewIndicator;

        private CardElement cardElement;

        /// <summary>
        /// Start point for the card's open animation; only Initialize sets it.
        /// </summary>
        private Vector3 startPosition;

        /// <summary>
        /// Stays null when no Root/GameCamera object exists, which is why the close callback checks
        /// it.
        /// </summary>
        private FxPro fxPro;

        protected override void Awake()
        {
            // Each listener runs its action first and then plays its sound.
            this.bgTrigger.AddListener(delegate ()
            {
                this.Close();
                SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject);
            });
            this.upgradeButton.onClick.AddListener(delegate ()
            {
                this.CardLevelUp();
                SoundModule.PlayUISound(UISound.Click, upgradeButton.gameObject);
            });
            this.addToDeckButton.onClick.AddListener(delegate ()
            {
                this.AddToDeck();
                SoundModule.PlayUISound(UISound.Confirm, addToDeckButton.gameObject);
            });
            this.removeFromDeckButton.onClick.AddListener(delegate ()
            {
                this.RemoveFromDeck();
                SoundModule.PlayUISound(UISound.Confirm, removeFromDeckButton.gameObject);
            });
            base.Awake();

            // Turns FxPro on for as long as the popup is shown; the close sequence's completion
            // turns it off again.
            var camera = GameObject.Find("Root/GameCamera");
            if (camera != null)
            {
                this.fxPro = camera.GetComponent<FxPro>();
                this.fxPro.enabled = true;
            }

            getInfoButton.onClick.AddListener(delegate ()
            {
                this.ShowGetInfo();
                SoundModule.PlayUISound(UISound.Click, getInfoButton.gameObject);
            });
        }

        [Melvezo.Handler]
        private void Handler(DeckEditorDetailCardPopup.Update msg)
        {
            // Ignores updates while the popup is inactive, so a closed popup is not rebuilt.
            if (!base.gameObject.activeInHierarchy)
            {
                return;
            }
            this.UpdateUI(msg.CardElement, msg.IsCardEnhanceIndicator, msg.IsCardNewIndicator);
        }

        /// <summary>
        /// Opens the popup itself with Open, so callers do not need to open it separately.
        /// </summary>
        public void Initialize(CardElement cardElement, bool isCardEnhanceIndicator, bool isCardNewIndicator, Vector3 startPosition)
        {
            this.cardElement = cardElement;
            this.isCardEnhanceIndicator = isCardEnhanceIndicator;
            this.isCardNewIndicator = isCardNewIndicator;
            this.startPosition = startPosition;
            this.card.Set(cardElement.CardData, cardElement.Level, 0);
            new ZenviRen.DuelScene.GyroscopeDetailCard.Open(this.card.gameObject).Dispatch();
            // SetupUpgrade reads the two indicator fields, so they must be assigned above before
            // this call.
            this.SetupUpgrade(cardElement);
            var translateKey = string.Empty;
            // Only one of the add and remove buttons is shown, depending on whether the card is
            // already in the deck.
            if (cardElement.IsInDeck)
            {
                translateKey = "Text/DeckEditorDetailCardPopup_new/IsInDeck";
                addToDeckButton.SetActive(false);
                removeFromDeckButton.SetActive(true);
                infoText.SetTextTranslator(translateKey, new string[0]);
            }
            else
            {
                translateKey = "Text/DeckEditorDetailCardPopup_new/DeckIsNotFull";
                addToDeckButton.SetActive(true);
                removeFromDeckButton.SetActive(false);
                infoText.SetTextTranslator(translateKey, new string[0]);
            }

            { //Change CollectionHintButton interactable by Acquisition route
                var getAcquirableStageIdList = new CardModule.GetAcquirableStageIdList();
                getAcquirableStageIdList.CardName = cardElement.CardData.name;
                var result = getAcquirableStageIdList.Query();
                // The hint button is enabled if the query succeeds and returns at least one stage,
                // or if the card can be bought with gold. Otherwise it is disabled.
                getInfoButton.interactable = (result && (getAcquirableStageIdList.AcquirableStageIdList.Count > 0)) || cardElement.CardData.IsPurchasableByGold();
            }

            this.Open();
            // Stop clears any scroll left over from the last card before the new summary is
            // loaded. Event cards and hidden text are never set playing.
            this.flowText.Stop();
            this.flowText.Init(LocalizationDataRepository.TranslateText(cardElement.CardData.summaryKey));
            if (cardElement.CardData.cardType != CardType.EventCard && this.flowText.gameObject.activeInHierarchy)
            {
                this.flowText.Play();
            }
        }

        /// <summary>
        /// Refreshes only the card view, the gauge and the indicators. The deck buttons, info text,
        /// hint button, summary and start position keep the values Initialize gave them.
        /// </summary>
        public void UpdateUI(CardElement cardElement, bool isCardEnhanceIndicator, bool isCardNewIndicator)
        {
            this.cardElement = cardElement;
            this.isCardEnhanceIndicator = isCardEnhanceIndicator;
            this.isCardNewIndicator = isCardNewIndicator;
            this.card.Set(cardElement.CardData, cardElement.Level, 0);
            this.SetupUpgrade(cardElement);
        }

        /// <summary>
        /// The card and the buttons animate together from startPosition after a 0.2 s delay, and
        /// the input block is lifted when the sequence ends.
        /// </summary>
        public override Tween GetOpenSequence()
        {
            var sequence = DOTween.Sequence();
            sequence.Append(this.cardUIAnimation.Show(startPosition));
            sequence.Join(this.buttonUIAnimation.Show());
            var callback = new TweenCallback(() => new ModalModule.DisableInputBlock().Dispatch());
            sequence.OnComplete(callback);
            sequence.SetDelay(0.2f);
            return sequence;
        }

        public override Tween GetCloseSequence()
        {
            // This uses Unity's overloaded equality, so it is also true once the object has been
            // destroyed.
            if (this.gameObject == null)
            {
                return null;
            }

            var sequence = DOTween.Sequence();
            if (this.cardUIAnimation != null)
            {
                sequence.Join(this.cardUIAnimation.Hide());
            }

            if (this.buttonUIAnimation != null)
            {
                sequence.Join(this.buttonUIAnimation.Hide());
            }

            // Input stays blocked from the start of the close animation until it ends.
            sequence.OnComplete(() =>
            {
                if (this.fxPro != null)
                {
                    this.fxPro.enabled = false;
                }

                new ModalModule.DisableInputBlock().Dispatch();
            });

            sequence.OnStart(() =>
            {
                new ModalModule.EnableInputBlock().Dispatch();
            });

            return sequence;
        }

        /// <summary>
        /// For level 1 both the owned count and the needed count are raised by one, so the test is
        /// the same as Extra &gt;= NextLevelUpCount but the first copy is counted in the display.
        /// For example, level 1 with Extra 2 and NextLevelUpCount 4 shows "3/5", a bar of 0.6, and
        /// cannot be upgraded. Level 3 with Extra 5 and NextLevelUpCount 4 shows "5/4", a bar of
        /// 1.25, and can be upgraded.
        /// </summary>
        private void SetupUpgrade(CardElement cardElement)
        {
            int cardLevelUpCount;
            if (cardElement.Level == 1)
            {
                cardLevelUpCount = cardElement.Extra + 1;
            }
            else
            {
                cardLevelUpCount = cardElement.Extra;
            }

            int levelUpCount = cardLevelUpCount;
            int neededCardCount = cardElement.Level != 1 ? cardElement.NextLevelUpCount : cardElement.NextLevelUpCount + 1;
            bool isUpgradeable = levelUpCount >= neededCardCount;
            if (neededCardCount > 1)
            {
                this.upgradeGaugeStatus.Set(isUpgradeable ? "Upgradeable" : "UnUpgradeable");
                this.upgradeCountText.CheckDefaultFont().text = string.Format("{0}/{1}", levelUpCount, neededCardCount);
                this.progressBar.Value = ((float)levelUpCount / (float)neededCardCount);
            }
            else
            {
                this.upgradeGaugeStatus.Set("UnUpgradeable");
                this.upgradeCountText.CheckDefaultFont().text = (levelUpCount <= 0 ? string.Empty : "+") + levelUpCount;
                this.progressBar.Value = 1f;
            }

            // The button is disabled only when the needed count is 0 or less. Having too few
            // copies still leaves it clickable.
            this.upgradeButton.interactable = neededCardCount > 0;
            this.UpdateCardIndicator(isUpgradeable && this.isCardEnhanceIndicator, this.isCardNewIndicator);
        }

        private void CardLevelUp()
        {
            // The popup closes before any level-up path starts. When the feature is Off, the
            // level-up popup is opened. Otherwise a request is sent with the card's name and
            // current level.
            QuickClose();

            FeatureOption featureOption = FeatureMatrix.Get("CardLevelUp");
            if (featureOption == FeatureOption.Off)
            {
                ModalModule.OpenCardLevelUpPopup openCardLevelUpPopup = new ModalModule.OpenCardLevelUpPopup();
                openCardLevelUpPopup.CardElement = this.cardElement;
                openCardLevelUpPopup.Dispatch();
            }
            else
            {
                CardLevelUpModule.RequestCardLevelUp requestCardLevelUp = new CardLevelUpModule.RequestCardLevelUp();
                requestCardLevelUp.CardName = this.cardElement.CardData.name;
                requestCardLevelUp.Level = this.cardElement.Level;
                requestCardLevelUp.Dispatch();
            }
        }

        private void AddToDeck()
        {
            this.QuickClose();
            var msg = new ClickedAddToDeck();
            msg.CardElement = this.cardElement;
            msg.Dispatch();
        }

        private void RemoveFromDeck()
        {
            this.QuickClose();
            // The deck entry to remove is identified by the element's Index, not by the card's
            // name.
            new ZenviRen.UI.DeckEditor.DeckEditorMessage.RemoveFromDeck
            {
                CardIndex = this.cardElement.Index
            }.Dispatch();
        }

        /// <summary>
        /// Sets the upgrade red dot every time. When the new flag is set, it also adds the card's
        /// name to the module's RemoveNewCards on each call and dispatches the indicator-removal
        /// message.
        /// </summary>
        private void UpdateCardIndicator(bool upgardeIndicator, bool newindicator)
        {
            this.upgradeButtonStatusSelector.Set(upgardeIndicator ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);

            if (this.cardElement != null)
            {
                if (newindicator)
                {
                    var module = GameSystem.FindModule<CardModule>();
                    module.RemoveNewCards.Add(cardElement.CardData.name);
                    new ReddotMessage.RemoveCardIndicatorMessage().Dispatch();
                }
            }
        }

        private void ShowGetInfo()
        {
            // Does nothing when no card element has been set.
            if (cardElement == null)
            {
                return;
            }
            SoundModule.PlayUISound(UISound.Click, getInfoButton.gameObject);
            var msg = new ZenviRen.UI.Modal.ModalModule.OpenAcquirableStagePopupCall(cardElement.CardData.name);
            msg.Dispatch();

            return;
        }
    }
}

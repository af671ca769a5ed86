/*
 * Shows a card's details: the card view with its summary text, a button that asks where the card
 * can be obtained, and optionally an upgrade gauge. Both Initialize overloads store the card,
 * level and flags, refresh through UpdateUI and open the popup. Only the CardRow overload can show
 * the upgrade section, because UpdateUI builds a CardElement only from a row when setupUpgrade is
 * on. The upgrade button leads to CardLevelUp, which closes the popup and then either opens a
 * level-up popup or requests the level-up, depending on a feature flag.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Presentation;
using DG.Tweening;
using Melvezo;
using ZenviRen.Localization;

using static ZenviRen.Data.DB;
using EvtaRel.Data;
using ZenviRen.Protocol;
using ZenviRen.DeckEditor;
using static ZenviRen.UI.Modal.ModalModule;
using ZenviRen.ReddotIndicator;
using CardData = EvtaRel.Data.CardData;
using CardType = EvtaRel.Data.CardType;

namespace ZenviRen.UI.Modal
{
    public class DetailCardPopup : BasePopup
    {
        [SerializeField] private GameObject spaceUnderCard;
        [SerializeField] private GameObject upgradeGroup;
        /// <summary>
        /// Message that refreshes an open popup with a fresh row; the card data stays as Initialize
        /// stored it.
        /// </summary>
        public class Update : MessageBase
        {
            public CardRow CardRow;
        }

        [SceneObject("./CARD_Detail")]
        private CardView cardView;

        [SceneObject("./CARD_Detail")]
        private CardViewDetailLayout cardViewDetailLayout;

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

        [SceneObject("./CloseButton")]
        private Button closeButton;

        [SceneObject("./FlowText")]
        private FlowText flowText;

        [SceneObject("./Background")]
        private Button background;

        [SceneObject("./CollectionHintButton")]
        private Button getInfoButton;

        /// <summary>
        /// Null until an Initialize overload sets it; the hint button checks for that.
        /// </summary>
        private CardData cardData;
        private int level;
        /// <summary>
        /// Built from a row only when the upgrade section is set up; while it is null, CardLevelUp
        /// does nothing.
        /// </summary>
        private CardElement cardElement;
        private bool setupUpgrade;
        private bool isRelativeCardPopup;

        protected override void Awake()
        {
            base.Awake();

            // Clicks that come before any card is set are ignored; otherwise a popup for the
            // stages of this card name is requested.
            getInfoButton.onClick.AddListener(() =>
            {
                if (cardData == null) return;
                Sound.SoundModule.PlayUISound(Sound.UISound.Click, getInfoButton.gameObject);
                new ModalModule.OpenAcquirableStagePopupCall(cardData.name).Dispatch();
            });

            upgradeButton.onClick.AddListener(() =>
            {
                Sound.SoundModule.PlayUISound(Sound.UISound.Click, upgradeButton.gameObject);
                CardLevelUp();
            });

            closeButton.onClick.AddListener(Close);
            background.onClick.AddListener(Close);
            closeButton.onClick.AddListener(() => Sound.SoundModule.PlayUISound(Sound.UISound.Cancel, closeButton));
            background.onClick.AddListener(() => Sound.SoundModule.PlayUISound(Sound.UISound.Cancel, background));
        }

        [Handler]
        private void Handler(Update msg)
        {
            UpdateUI(msg.CardRow);
        }

        public void Initialize(CardData cardData, int level, bool setupUpgrade, bool isRelativeCardPopup = false)
        {
            this.cardData = cardData;
            this.level = level;
            this.setupUpgrade = setupUpgrade;
            this.isRelativeCardPopup = isRelativeCardPopup;
            UpdateUI();
            Open();
        }

        public void Initialize(CardRow cardRow, bool setupUpgrade, bool isRelativeCardPopup = false)
        {
            // The card data is looked up by the row's raw card name, and the row itself is passed
            // on so that the upgrade section can be built.
            cardData = CardDataRepository.GetCardData(cardRow.cardName.RawValue);
            level = cardRow.level;
            this.setupUpgrade = setupUpgrade;
            this.isRelativeCardPopup = isRelativeCardPopup;

            UpdateUI(cardRow);
            Open();
        }

        public override Tween GetOpenSequence()
        {
            var seq = DOTween.Sequence();
            // A 0.0001 second move to the current local position gives the popup an opening tween
            // with no visible motion.
            seq.Append(gameObject.transform.DOLocalMove(transform.localPosition, 0.0001f));
            return seq;
        }

        public override Tween GetCloseSequence()
        {
            // Returns no tween once Unity reports the object as destroyed.
            if (gameObject == null)
                return null;
            var seq = DOTween.Sequence();
            seq.Append(gameObject.transform.DOLocalMove(transform.localPosition, 0.0001f));
            return seq;
        }

        private void UpdateUI(CardRow cardRow = null)
        {
            cardViewDetailLayout.IsRelativeCardPopup = isRelativeCardPopup;
            // Shows the stored level; SetupUpgrade later sets the view again with the row's level.
            cardView.Set(cardData, level);
            new DuelScene.GyroscopeDetailCard.Open(cardView.gameObject).Dispatch();
            // Each refresh stops the flow text and restarts it with the translated summary only
            // for cards that are not event cards, so event cards leave it stopped.
            flowText.Stop();

            if (cardData.cardType != CardType.EventCard)
            {
                flowText.Init(cardData.summaryKey.TranslateText());
                flowText.Play();
            }

            var query = new CardModule.GetAcquirableStageIdList()
            {
                CardName = cardData.name
            };

            // && binds tighter than ||, so the button is interactable when the stage query
            // succeeds with at least one stage, or when the card can be bought with gold. A failed
            // query skips the count check.
            getInfoButton.interactable = query.Query() && query.AcquirableStageIdList.Count > 0 || cardData.IsPurchasableByGold();
            // Hidden while the game is in the Shop state.
            getInfoButton.SetActive(!(Melvezo.GameSystem.FindModule<MVStateModule>().CurrentState == MVStateModule.State.Shop));

            if (cardRow != null && setupUpgrade)
            {
                cardElement = new CardElement(cardRow);
                SetupUpgrade();
            }
            else
            {
                upgradeGroup.SetActive(false);
                spaceUnderCard.SetActive(true);
            }
        }

        private void SetupUpgrade()
        {
            upgradeGroup.SetActive(true);
            spaceUnderCard.SetActive(false);
            cardView.Set(cardData, cardElement.Level);

            // A level 1 card counts one more on both sides of the gauge. Example: level 1, Extra 2
            // and NextLevelUpCount 3 give "3/4", a 0.75 gauge and UnUpgradeable; level 2, Extra 5
            // and NextLevelUpCount 4 give "5/4" and Upgradeable.
            var upgradableCount = cardElement.Level == 1 ? (cardElement.Extra + 1) : (cardElement.Extra);  // 강화 횟수

            int nextUpgradeCount;

            if (cardElement.Level == 1)       // 다음 레벨 업에 필요한 횟수
            {
                nextUpgradeCount = cardElement.NextLevelUpCount + 1;
            }
            else
            {
                nextUpgradeCount = cardElement.NextLevelUpCount;
            }

            // Only a requirement above one shows a count gauge. Otherwise the text shows the
            // count, with a plus sign when it is positive (such as "+3"), next to a full bar.
            if (nextUpgradeCount > 1)
            {
                var levelUpPossible = upgradableCount >= nextUpgradeCount;
                upgradeGaugeStatus.Set(levelUpPossible ? "Upgradeable" : "UnUpgradeable");

                upgradeCountText.CheckDefaultFont().text = $"{upgradableCount}/{nextUpgradeCount}";
                progressBar.Value = (float)upgradableCount / nextUpgradeCount;

                var reddotModule = Melvezo.GameSystem.FindModule<ReddotIndicatorModule>();
                // The red dot needs enough count and also the indicator module's answer for this
                // card name and its next level-up gold cost.
                if (levelUpPossible && reddotModule.GetCardEnhanceIndicatorStatus(cardData.name, cardElement.NextLevelUpGold))
                {
                    upgradeButtonStatusSelector.Set(ReddotIndicatorModule.NEW_MARK_ON);
                }
                else
                {
                    upgradeButtonStatusSelector.Set(ReddotIndicatorModule.NEW_MARK_OFF);
                }
            }
            else
            {
                upgradeGaugeStatus.Set("UnUpgradeable");
                upgradeButtonStatusSelector.Set(ReddotIndicatorModule.NEW_MARK_OFF);
                upgradeCountText.CheckDefaultFont().text = $"{(upgradableCount <= 0 ? string.Empty : "+")}{upgradableCount}";
                progressBar.Value = 1;
            }

            // Interactable for any positive requirement, including 1, where the gauge reads
            // UnUpgradeable.
            upgradeButton.interactable = nextUpgradeCount > 0;
        }

        private void CardLevelUp()
        {
            if (cardElement == null)
                return;
            var levelUpOption = Melvezo.FeatureMatrix.Get("CardLevelUp");
            // Both paths close the popup first. When the feature is Disabled, a level-up popup
            // opens with the element; any other option sends a level-up request with the card name
            // and current level.
            switch (levelUpOption)
            {
                case FeatureOption.Disabled:
                    QuickClose();
                    var openPopupCall = new OpenCardLevelUpPopup();
                    openPopupCall.CardElement = cardElement;
                    openPopupCall.Dispatch();
                    break;

                default:
                    QuickClose();
                    var requestCall = new CardLevelUpModule.RequestCardLevelUp();
                    requestCall.CardName = cardElement.CardData.name;
                    requestCall.Level = cardElement.Level;
                    requestCall.Dispatch();
                    break;
            }
        }
    }
}

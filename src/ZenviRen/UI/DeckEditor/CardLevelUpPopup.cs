/*
 * Popup that previews a card upgrade and sends the request for it. Initialize takes a CardElement,
 * renders the before and after card views, and fills in gold and particle balances, prices and the
 * material gauge. It enables the upgrade button only when gold is enough and either extras or
 * particles cover the requirement. Initialize has to run before the upgrade button is used,
 * because the click handler reads the stored CardElement to build a RequestCardLevelUp. Both the
 * background tap and the button close the popup.
 */
using UIMessage = ZenviRen.UI.DeckEditor.DeckEditorMessage;
using ZenviRen.DeckEditor;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.Sound;
using EvtaRel;
using Melvezo;
using System;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using ZenviRen.UI.StateSelector;

namespace ZenviRen.UI.DeckEditor
{
    public class CardLevelUpPopup : BasePopup
    {
        [SceneObject("./Background")]
        BackgroundTrigger bgTrigger = null;

        // money text
        [SceneObject("./Bg_Money/ParticleIcon")]
        StateSelector_V3 haveParticleSelector = null;

        [SceneObject("./Bg_Money/ParticleCountText")]
        Text haveParticleCountText;

        [SceneObject("./Bg_Money/GoldCountText")]
        Text haveGoldCountText;

        [SceneObject("./CARD_Detail_Before")]
        GraphicRenderTexture beforeCard = null;

        [SceneObject("./CARD_Detail_After")]
        CardViewLayout afterCard = null;

        [SceneObject("./PriceGroup/Icon_Particle")]
        StateSelector_V3 priceParticleSelector = null;

        [SceneObject("./PriceGroup/Text_Particle")]
        Text priceParticleText = null;

        [SceneObject("./PriceGroup/Text_Gold")]
        Text priceGoldText = null;

        [SceneObject("./UpgradeGauge")]
        MVProgressBar progressBar = null;

        [SceneObject("./UpgradeGauge")]
        StatusSelector upgradeGaugeStatus;

        [SceneObject("./UpgradeGauge/Text")]
        Text upgradeCountText = null;

        [SceneObject("./UpgradeButton")]
        Button upgradeButton = null;

        /// <summary>
        /// Set by Initialize; the upgrade click reads the card name and the current level from it.
        /// </summary>
        CardElement cardElement;

        protected override void Awake()
        {
            base.Awake();

            // Restores the menu playlist that Initialize replaced with the upgrade waiting loop.
            bgTrigger.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject);
                SoundModule.ReturnToMenuPlaylist();
            });
            upgradeButton.onClick.AddListener(() =>
            {
                {
                    var msg = new CardLevelUpModule.RequestCardLevelUp();
                    msg.CardName = cardElement.CardData.name;
                    msg.Level = cardElement.Level;
                    msg.Dispatch();
                }

                // Disabled before closing, so this instance cannot send a second request until
                // Initialize evaluates the button again.
                upgradeButton.interactable = false;
                SoundModule.PlayUISound(UISound.Confirm, upgradeButton.onClick);

                Close();
            });
        }

        public void Initialize(CardElement card)
        {
            cardElement = card;
            var cardData = cardElement.CardData;
            var cardLevel = cardElement.Level;
            // The layout holds the current level while RenderNow runs and the next level
            // afterwards; reordering these calls changes which level it shows when the render is
            // taken.
            afterCard.Set(cardData, cardLevel);
            beforeCard.RenderNow();
            afterCard.Set(cardData, cardLevel + 1);

            //get exist money
            var getMainGold = new MoneyModule.GetMoneyQuery(MoneyType.Gold.RawValue);
            // The query result is ignored; Money is shown as it stands.
            getMainGold.Query();
            var haveGold = getMainGold.Money;
            FontManager.CheckDefaultFont(haveGoldCountText).text = ValueTextUpdater.GetLocaleValue(haveGold);
            FontManager.CheckDefaultFont(priceGoldText).text = cardElement.NextLevelUpGold.ToString();

            var goldEnough = false;
            if (haveGold >= cardElement.NextLevelUpGold)
            {
                goldEnough = true;
                priceGoldText.color = Color.white;
            }
            else
            {
                priceGoldText.color = Color.red;
            }

            var upgradable = false;

            // At level 1, one is added to both the owned count and the requirement; for example,
            // Extra 2 and NextLevelUpCount 3 display as 3/4.
            var haveExtra = (cardElement.Level != 1 ? cardElement.Extra : cardElement.Extra + 1);

            var upgradeCount = (cardElement.Level != 1 ? cardElement.NextLevelUpCount : cardElement.NextLevelUpCount + 1);

            // An adjusted requirement of 1 or less is shown as maxed: the gauge is full, the count
            // shows "+extra", and no particle price is shown.
            if (upgradeCount > 1)
            {
                upgradable = (haveExtra >= upgradeCount);

                upgradeGaugeStatus.Set(upgradable == false ? "UnUpgradeable" : "Upgradeable");
                FontManager.CheckDefaultFont(upgradeCountText).text = string.Format("{0}/{1}", haveExtra, upgradeCount);
                progressBar.Value = (float)haveExtra / (float)upgradeCount;
                // The particle price is shown only while extras fall short of the requirement.
                priceParticleText.SetActive(haveExtra < upgradeCount);
            }
            else
            {
                // 최대
                upgradeGaugeStatus.Set("UnUpgradeable");
                FontManager.CheckDefaultFont(upgradeCountText).text = "+" + haveExtra;
                progressBar.Value = 1.0f;
                priceParticleText.SetActive(false);
            }

            // card money
            var cardRarityData = CardRarityDataRepository.Data[card.CardData.rarity];
            var getMoney = new MoneyModule.GetMoneyQuery(cardRarityData.ParticleName);
            var moneyEnough = false;

            // A failed particle query is only logged, and the code goes on with whatever Money
            // holds.
            if (getMoney.Query() == false)
            {
                Trace.Error("Invalid Money Type - Particle");
            }

            // have money
            var haveParticle = getMoney.Money;
            FontManager.CheckDefaultFont(haveParticleCountText).text = ValueTextUpdater.GetLocaleValue(haveParticle);
            haveParticleSelector.Set(cardRarityData.ParticleName);

            // The shortfall uses the unadjusted values, but at level 1 the two +1 adjustments
            // cancel out, so it matches the gauge. For example, 3 - 2 = 1 missing, and with ratio
            // 5 the price is 5 particles.
            if (upgradable == false && upgradeCount > 1)
            {
                var requireParticleCount = cardElement.NextLevelUpCount - cardElement.Extra;
                var requireParticleValue = requireParticleCount * cardRarityData.RatioOfExtraToParticle;
                FontManager.CheckDefaultFont(priceParticleText).text = requireParticleValue.ToString();
                priceParticleSelector.Set(cardRarityData.ParticleName);

                if (haveParticle >= requireParticleValue)
                {
                    moneyEnough = true;
                    priceParticleText.color = Color.white;
                }
                else
                {
                    priceParticleText.color = Color.red;
                }
            }

            // In the maxed case upgradable stays false and moneyEnough is never set, so the button
            // is disabled.
            upgradeButton.interactable = goldEnough && (upgradable ? true : moneyEnough);

            // The upgrade path does not restore the playlist here; the level-up presentation's
            // completion in CardLevelUpModule returns to the menu playlist.
            SoundModule.PlayPlaylistSimple(Playlist.CardUpgradeWaitingLoop);

            Open();
        }
    }
}

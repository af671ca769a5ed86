/*
 * Shows one card in the deck editor's binder, with an upgrade gauge that slides and fades in over
 * the card. SetCard fills the gauge from the card's level counters and sets an upgrade status by
 * checking gold and particle balances. The flip sequences add a gauge show or hide tween to the
 * base card flip. Awake records the gauge's resting position, and ResetCard then parks the gauge
 * 20 units above it, fully transparent, so the show tween slides it down.
 */
using UnityEngine;
using ZenviRen.DeckEditor;
using DG.Tweening;
using Melvezo;
using UnityEngine.UI;
using ZenviRen.Localization;
using static ZenviRen.MoneyModule;
using EvtaRel;
using ZenviRen.Data;
using ZenviRen.ReddotIndicator;

namespace ZenviRen.UI.DeckEditor
{
    using static ZenviRen.Data.DB;
    public class BinderCardSlot : DeckEditorCardSlot
    {
        [Injection]
        CardModule cardModule;

        [SceneObject("./UpgradeGauge")]
        MVProgressBar progressBar;
        [SceneObject("./UpgradeGauge")]
        StatusSelector upgradeStatusSelector;
        [SceneObject("./UpgradeGauge")]
        CanvasGroup gaugeCanvasGroup;
        [SceneObject("./Card")]
        StatusSelector cardStatusSelector;
        [SceneObject("./UpgradeGauge/Text")]
        Text countText;

        [SerializeField, Sirenix.OdinInspector.FoldoutGroup("Gauge Animation")]
        float moveDuration;
        [SerializeField, Sirenix.OdinInspector.FoldoutGroup("Gauge Animation")]
        float alphaDuration;
        [SerializeField, Sirenix.OdinInspector.FoldoutGroup("Gauge Animation")]
        Ease showEase, hideEase;

        /// <summary>
        /// Gauge resting position, taken in Awake before any tween moves the bar.
        /// </summary>
        Vector3 gaugeStartPos;
        bool isNew;
        bool hasIndicator;
        bool isRecommand;

        /// <summary>
        /// The most recently built gauge show or hide sequence, killed in OnDestroy if still
        /// active.
        /// </summary>
        Sequence currentSequence;

        public override SlotType Type { get { return SlotType.Binder; } }

        protected override void Awake()
        {
            base.Awake();

            gaugeStartPos = progressBar.transform.localPosition;

            // Puts the slot in its hidden start state: card back side up, gauge hidden, raised and
            // transparent.
            ResetCard();
        }

        protected override void OnDestroy()
        {
            if(currentSequence != null && currentSequence.IsActive())
                currentSequence.Kill();
        }

        protected override void ResetCard()
        {
            base.ResetCard();

            progressBar.SetActive(false);
            cardView.IsBackSide = true;

            cardStatusSelector.Set(ReddotIndicatorModule.NEW_MARK_OFF);
            cardStatusSelector.Set("RecommendOff");

            gaugeCanvasGroup.alpha = 0;
            progressBar.transform.localPosition = gaugeStartPos + Vector3.up * 20;
        }

        public void SetCard(CardElement element, bool isTween)
        {
            SetCard(element);

            // With no tween, the final visible state is set directly instead of waiting for a flip
            // sequence.
            if (!isTween)
            {
                cardView.IsBackSide = false;

                gaugeCanvasGroup.alpha = 1;
                progressBar.transform.localPosition = gaugeStartPos;
            }
        }

        public override void SetCard(CardElement element)
        {
            base.SetCard(element);

            if (element == null)
                return;

            // Cards already in the deck can't be dragged.
            Dragable = !element.IsInDeck;
            isNew = element.IsNewCard;
            hasIndicator = element.HasIndicator;

            progressBar.SetActive(true);

            // At level 1 both counters are shifted up by one. For example, Level 1 with Extra 2
            // and NextLevelUpCount 4 shows 3 / 5 and fills 0.6, while Level 2 with the same values
            // shows 2 / 4.
            int current = element.Level != 1 ? element.Extra : element.Extra + 1;

            int max = element.Level != 1 ? element.NextLevelUpCount : element.NextLevelUpCount + 1;
            // A max of 1 or less hides the gauge and keeps the existing upgrade status.
            if (max > 1)
            {
                string upgradeStatus = "UnUpgradeable";
                
                GetMoneyQuery goldQuery = new GetMoneyQuery(MoneyType.Gold.RawValue);
                goldQuery.Query(null);
                int gold = goldQuery.Money;

                // A full gauge needs only gold. A higher gold balance than NextLevelUpGold gives
                // "Upgradeable"; a lower one gives "UpgradeableNoCost".
                if (current >= max)
                {
                    upgradeStatus = gold < element.NextLevelUpGold ? "UpgradeableNoCost" : "Upgradeable";
                }
                else
                {
                    CardRarityData rarityData = CardRarityDataRepository.Data[element.CardData.rarity];

                    GetMoneyQuery query = new GetMoneyQuery(rarityData.ParticleName);
                    // A failed query is only logged, and query.Money is still used as the balance.
                    if (!query.Query(null))
                        Trace.Error("Invalid Money Type - Particle");

                    int particleCount = query.Money;
                    int particleCost = max - current;
                    // Each missing count costs RatioOfExtraToParticle particles of the rarity's
                    // type. For example, current 3, max 5 and ratio 10 give need 20.
                    int need = particleCost * rarityData.RatioOfExtraToParticle;
                    if (particleCount >= need)
                    {
                        upgradeStatus = gold < element.NextLevelUpGold ? "UpgradeableNoCost" : "Upgradeable";
                    }
                }

                upgradeStatusSelector.Set(upgradeStatus);

                countText.CheckDefaultFont().text = string.Format("<Color=#ffffff>{0}</color> / {1}", current, max);
                progressBar.Value = (float)current / max;
            }
            else
            {
                progressBar.SetActive(false);
            }

            // Only cards outside the deck are marked as recommended.
            isRecommand = element.IsRecommend && !element.IsInDeck;
            cardStatusSelector.Set(isRecommand ? "RecommendOn" : "RecommendOff");
            cardStatusSelector.Set(isNew ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
        }

        public override Sequence GetFlipFrontsideSequence(bool isImmediatley = false)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.Append(base.GetFlipFrontsideSequence(isImmediatley));
            // Join runs the gauge tween at the same time as the base flip, not after it.
            sequence.Join(GetShowGaugeSequence(isImmediatley));

            return sequence;
        }

        public override Sequence GetFlipBacksideSequence(bool isImmediatley = false)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.Append(base.GetFlipBacksideSequence(isImmediatley));
            sequence.Join(GetHideGaugeSequence(isImmediatley));

            return sequence;
        }

        public override Sequence GetFlipEmptySequence(bool isImmediatley = false)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.Append(base.GetFlipEmptySequence(isImmediatley));
            sequence.Join(GetHideGaugeSequence(isImmediatley));
            return sequence;
        }

        private Sequence GetShowGaugeSequence(bool isImmediatley = false)
        {
            // Stops any earlier tweens registered under this slot's hash code, so two show
            // animations can't drive the gauge at once.
            ActiveTweenPool.Instance.Kill(this.GetHashCode());

            // The red dot is hidden while the gauge moves. OnComplete restores it, together with
            // the new and recommend marks, from the values SetCard stored.
            cardStatusSelector.Set("RedDotOff");

            // The immediate mode scales the move to almost zero length, so the gauge snaps into
            // place.
            float durationScale = isImmediatley ? 0.00001f : 1.0f;
            float duration = (moveDuration * 0.5f) * durationScale;

            Sequence result = DOTween.Sequence().OnComplete(() =>
            {
                cardStatusSelector.Set(isNew ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);

                if (hasIndicator)
                {
                    cardStatusSelector.Set("RedDotOn");
                }
                
                cardStatusSelector.Set(isRecommand ? "RecommendOn" : "RecommendOff");
            });

            currentSequence = result;
            ActiveTweenPool.Instance.Add(this.GetHashCode(), result);

            result.Append(progressBar.transform.DOLocalMove(gaugeStartPos, duration).SetEase(showEase));
            // Append runs the fade after the move finishes, not alongside it.
            result.Append(DOTween.To(() => gaugeCanvasGroup.alpha, a => gaugeCanvasGroup.alpha = a, 1, alphaDuration).SetEase(showEase));

            return result;
        }

        private Sequence GetHideGaugeSequence(bool isImmediatley = false)
        {
            float durationScale = isImmediatley ? 0.00001f : 1.0f;
            float duration = (moveDuration * 0.5f) * durationScale;

            // The new and recommend marks are cleared when the hide starts, not when it ends.
            Sequence result = DOTween.Sequence().OnStart(() =>
            {
                cardStatusSelector.Set(ReddotIndicatorModule.NEW_MARK_OFF);
                cardStatusSelector.Set("RecommendOff");
            });
            // Moves the gauge back to the raised position that ResetCard uses, then fades it out.
            // This sequence is not added to ActiveTweenPool.
            result.Append(progressBar.transform.DOLocalMove(gaugeStartPos + Vector3.up * 20, duration).SetEase(hideEase));
            result.Append(DOTween.To(() => gaugeCanvasGroup.alpha, a => gaugeCanvasGroup.alpha = a, 0, alphaDuration).SetEase(hideEase));

            currentSequence = result;

            return result;
        }
    }
}

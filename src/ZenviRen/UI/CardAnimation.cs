/*
 * Builds DOTween sequences that animate a card view. Each flip squashes the card's scale to (0,
 * yScale, 0), changes what the card shows while it is edge-on, then scales back to one. The front
 * and back flips reactivate the view and set IsBackSide, while the empty flip hides the view
 * instead. The scale-up and scale-down pops snap to a fixed scale when the sequence starts, then
 * ease back to one. cardView must be assigned before any method runs, as
 * CardAnimationEx.GetCardAnimation does, and the private Event_ methods apply the same end states
 * instantly.
 */
using EvtaRel.Data;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using Sirenix.OdinInspector;
using UnityEngine;

namespace ZenviRen.UI
{
    public class CardAnimation : MVUIPartBehaviour
    {
        /// <summary>
        /// Target whose transform is scaled and whose face is switched; every sequence and event
        /// method dereferences it, so it must be set before use.
        /// </summary>
        public CardView cardView;

        [SerializeField]
        [LabelText("Duration")]
        private float duration;
        [LabelText("Y Scale")]
        [SerializeField]
        private float yScale;
        [SerializeField]
        [LabelText("Open Ease")]
        private Ease openEase;
        [LabelText("Reverse Ease")]
        [SerializeField]
        private Ease reverseEase;

        public Sequence GetFlipFrontsideSequence(bool isImmediatley = false)
        {
            // Each flip is two equal halves: a duration of 0.4 gives 0.2 to collapse and 0.2 to
            // reopen. isImmediatley shrinks both halves to a tiny fraction, so the flip finishes
            // almost at once but still runs its midpoint callback.
            var halfDuration = duration * 0.5f * (isImmediatley ? 0.00001f : 1f);

            var seq = DOTween.Sequence();
            // Scaling toward Vector3.up * yScale zeroes x and z, so the card narrows to an edge
            // before the face changes.
            seq.Append(cardView.transform.DOScale(Vector3.up * yScale, halfDuration).SetEase(openEase));
            seq.AppendCallbackFix(() =>
            {
                cardView.SetActive(true);

                // The face is switched only after the first half has collapsed the card, so the
                // change happens while it is edge-on.
                cardView.IsBackSide = false;
            });
            seq.Append(cardView.transform.DOScale(Vector3.one, halfDuration).SetEase(reverseEase));

            return seq;
        }

        public Sequence GetFlipBacksideSequence(bool isImmediatley = false)
        {
            var halfDuration = duration * 0.5f * (isImmediatley ? 0.00001f : 1f);

            var seq = DOTween.Sequence();
            seq.Append(cardView.transform.DOScale(Vector3.up * yScale, halfDuration).SetEase(openEase));
            seq.AppendCallbackFix(() =>
            {
                cardView.SetActive(true);

                cardView.IsBackSide = true;
            });
            seq.Append(cardView.transform.DOScale(Vector3.one, halfDuration).SetEase(reverseEase));

            return seq;
        }

        public Sequence GetFlipEmptySequence(bool isImmediatley = false)
        {
            var halfDuration = duration * 0.5f * (isImmediatley ? 0.00001f : 1f);

            var seq = DOTween.Sequence();
            seq.Append(cardView.transform.DOScale(Vector3.up * yScale, halfDuration).SetEase(openEase));
            seq.AppendCallbackFix(() =>
            {
                // The empty flip only hides the view and leaves IsBackSide as it was.
                cardView.SetActive(false);
            });
            seq.Append(cardView.transform.DOScale(Vector3.one, halfDuration).SetEase(reverseEase));

            return seq;
        }
        
        public Sequence GetScaleUpSequence()
        {
            var seq = DOTween.Sequence();
            seq.OnStart(() => {
                // The scale is snapped in OnStart rather than when the sequence is built, so the
                // jump from 0.7 up to 1 happens when the sequence actually begins, even if it is
                // nested or delayed.
                cardView.transform.localScale = Vector3.one * 0.7f;
            });
            seq.Append(cardView.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack));
            return seq;
        }

        public Sequence GetScaleDownSequence()
        {
            var seq = DOTween.Sequence();
            seq.OnStart(() => {
                cardView.transform.localScale = Vector3.one * 1.7f;
            });
            seq.Append(cardView.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutCubic));
            return seq;
        }

        /// <summary>
        /// These inspector buttons play each sequence once, to preview changes to the serialized
        /// fields.
        /// </summary>
        [Button]
        private void FilpFrontSide()
        {
            GetFlipFrontsideSequence().Play();
        }

        [Button]
        private void FilpBackSide()
        {
            GetFlipBacksideSequence().Play();
        }

        [Button]
        private void FilpEmpty()
        {
            GetFlipEmptySequence().Play();
        }

        [Button]
        private void ScaleUp()
        {
            GetScaleUpSequence().Play();
        }


        [Button]
        private void ScaleDown()
        {
            GetScaleDownSequence().Play();
        }

        // DOTween애니메이션은 Clip으로 사용되지 못하기 때문에 이를 위한 이벤트 연결용 코드
        private void Event_CardImmediateFrontside()
        {
            cardView.SetActive(true);

            cardView.IsBackSide = false;
        }

        private void Event_CardImmediateBackside()
        {
            cardView.SetActive(true);

            cardView.IsBackSide = true;
        }

        private void Event_Empty()
        {
            cardView.SetActive(false);
        }

        private void Event_ScaleUp()
        {
            // Sets only the starting scale of the pop; no tween back to one follows here.
            cardView.transform.localScale = Vector3.one * 0.7f;
        }

        private void Event_ScaleDown()
        {
            cardView.transform.localScale = Vector3.one * 1.7f;
        }
    }
}

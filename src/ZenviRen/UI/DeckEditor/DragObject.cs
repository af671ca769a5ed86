/*
 * Animates the deck editor's drag visual: a selected card view that grows and fades in at a start
 * position, then returns there while fading and shrinking, plus a hovered card view that slides
 * between the centre and a side position. Every sequence is registered in ActiveTweenPool under
 * the hash code of the card view it animates. Each method kills that view's previous sequence
 * before building a new one, so show and hide calls can interrupt each other. The two data fields
 * record what is currently shown and gate the hover calls.
 */
using System;
using ZenviRen.Data;
using EvtaRel.Data;
using Melvezo;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;


namespace ZenviRen.UI.DeckEditor
{
    public class DragObject : MVUIPartBehaviour
    {
        [SceneObject("./")] private CanvasGroup canvasGroup;
        [SceneObject("./CurrentCardInDeck")] private CardView hoveredCard;
        [SceneObject("./SelectedCardView")] private CardView selectedCard;

        /// <summary>
        /// The getter reflects only the selected view. Setting false clears both data fields and
        /// hides both views at once, without tweening. Setting true only reactivates the selected
        /// view and leaves its data, position and alpha as they were.
        /// </summary>
        public bool IsShow
        {
            get => selectedCard.IsActive();
            set
            {
                if (value == false)
                {
                    selectedCardData = null;
                    hoveredCardData = null;

                    ActiveTweenPool.Instance.Kill(hoveredCard.GetHashCode());

                    selectedCard.SetActive(false);
                    hoveredCard.SetActive(false);
                }
                else
                {
                    selectedCard.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Where the drag began; HideSelectedObject moves the object back here.
        /// </summary>
        private Vector3 startPos;
        /// <summary>
        /// Authored local position of the hovered view, captured in Awake; PlayHoveredCard slides
        /// the view out to it.
        /// </summary>
        private Vector3 sideObjPos;

        [LabelText("Duration")] [SerializeField] [FoldoutGroup("카드 등장(공통)")] private float enter_duration;

        [LabelText("Start Value")] [SerializeField] [FoldoutGroup("카드 등장(Scale)")]
        private float enter_scale;

        [SerializeField] [LabelText("Ease")] [FoldoutGroup("카드 등장(Scale)")]
        private Ease enter_scale_ease;

        [LabelText("Start Value")] [SerializeField] [FoldoutGroup("카드 등장(Alpha)")]
        private float enter_alpha;

        [SerializeField] [LabelText("Ease")] [FoldoutGroup("카드 등장(Alpha)")]
        private Ease enter_alpha_ease;

        [LabelText("Duration Min")] [SerializeField] [FoldoutGroup("카드 퇴장(Move)")]
        private float move_duration_range_min;

        [LabelText("Duration Max")] [SerializeField] [FoldoutGroup("카드 퇴장(Move)")]
        private float move_duration_range_max;

        [LabelText("End Value")] [SerializeField] [FoldoutGroup("카드 퇴장(Scale)")]
        private float exit_scale;

        [LabelText("Duration")] [SerializeField] [FoldoutGroup("카드 퇴장(Scale)")]
        private float exit_scale_duration;

        [SerializeField] [LabelText("Ease")] [FoldoutGroup("카드 퇴장(Scale)")]
        private Ease exit_scale_ease;

        [LabelText("End Value")] [SerializeField] [FoldoutGroup("카드 퇴장(Alpha)")]
        private float exit_alpha;

        [LabelText("Duration")] [SerializeField] [FoldoutGroup("카드 퇴장(Alpha)")]
        private float exit_alpha_duration;

        [SerializeField] [LabelText("Ease")] [FoldoutGroup("카드 퇴장(Alpha)")]
        private Ease exit_alpha_ease;

        [LabelText("Duration")] [SerializeField] [FoldoutGroup("후버 카드")]
        private float hoveredCard_duration;

        [SerializeField] [LabelText("Ease")] [FoldoutGroup("후버 카드")]
        private Ease hoveredCard_Ease;

        private CardData selectedCardData;
        private CardData hoveredCardData;

        protected override void Awake()
        {
            base.Awake();

            // Must be read before HideHoveredCard, which tweens an active hovered view to local
            // zero and would lose this position.
            this.sideObjPos = hoveredCard.transform.localPosition;

            HideHoveredCard();
        }

        public void ShowSelectedObject(CardData cardData, int level, Vector3 start)
        {
            this.startPos = start;
            this.selectedCardData = cardData;

            // Stops a running hide sequence so its OnComplete cannot deactivate the card after
            // this show.
            ActiveTweenPool.Instance.Kill(selectedCard.GetHashCode());

            var seq = DOTween.Sequence();

            // When the sequence begins, the object is placed at startPos with enter_scale and
            // enter_alpha; the joined tweens then bring it to scale 1 and alpha 1 over
            // enter_duration.
            seq.OnStart(() =>
            {
                selectedCard.SetActive(true);

                selectedCard.Set(cardData, level);

                transform.position = startPos;
                transform.localScale = Vector3.one * enter_scale;

                canvasGroup.alpha = enter_alpha;
            });

            seq.Join(transform.DOScale(Vector3.one, enter_duration).SetEase(enter_scale_ease));
            seq.Join(DOTween.To(() => canvasGroup.alpha, (a) => canvasGroup.alpha = a, 1, enter_duration)
                .SetEase(enter_alpha_ease));

            seq.Play();

            ActiveTweenPool.Instance.Add(selectedCard.GetHashCode(), seq);
        }


        public float HideSelectedObject()
        {
            float moveDuration;

            var viewDistance = Mathf.Abs(Vector3.Distance(transform.position, startPos));
            var distanceRate = viewDistance / 10f;

            moveDuration = move_duration_range_max * distanceRate + move_duration_range_min * (1f - distanceRate);
            moveDuration = Mathf.Max(move_duration_range_min, moveDuration);

            hoveredCardData = null;

            ActiveTweenPool.Instance.Kill(hoveredCard.GetHashCode());
            HideHoveredCard();

            selectedCardData = null;

            moveDuration = Mathf.Min(moveDuration, move_duration_range_max);

            ActiveTweenPool.Instance.Kill(selectedCard.GetHashCode());

            var seq = DOTween.Sequence();

            seq.Join(transform.DOMove(startPos, moveDuration).SetEase(exit_scale_ease));

            // Insertion times make the fade and the shrink end together with the move. With
            // moveDuration 0.4 and exit_alpha_duration 0.1, the fade starts at 0.3.
            seq.Insert(moveDuration - exit_alpha_duration, DOTween.To(() => canvasGroup.alpha, (a) => canvasGroup.alpha = a, exit_alpha, exit_alpha_duration).SetEase(exit_alpha_ease));
            seq.Insert(moveDuration - exit_scale_duration, transform.DOScale(exit_scale, exit_scale_duration).SetEase(exit_scale_ease));


            // The view is deactivated only after the whole return animation; its data was already
            // cleared above.
            seq.OnComplete(() => selectedCard.SetActive(false));

            seq.Play();

            ActiveTweenPool.Instance.Add(selectedCard.GetHashCode(), seq);
            
            // Returned so callers can wait for the card to finish returning.
            return moveDuration;
        }

        public void ShowHoveredCard(CardData cardData, int level)
        {
            // Ignores a repeat of the card already hovered, and any hover while no card is
            // selected.
            if (hoveredCardData == cardData || selectedCardData == null)
                return;


            // If another card is showing, it slides back first and the new one plays from that
            // hide's completion. hoveredCardData is set right away, so repeated calls for the same
            // card during the hide are ignored.
            if (hoveredCardData != null && hoveredCard.IsActive())
            {
                HideHoveredCard(() => PlayHoveredCard(cardData, level));
            }
            else
            {
                PlayHoveredCard(cardData, level);
            }

            hoveredCardData = cardData;

        }

        /// <summary>
        /// When the view is already inactive this returns without invoking onComplete.
        /// </summary>
        public void HideHoveredCard(Action onComplete = null)
        {
            if (hoveredCard.IsActive() == false)
                return;

            hoveredCardData = null;

            ActiveTweenPool.Instance.Kill(hoveredCard.GetHashCode());

            var seq = DOTween.Sequence();

            seq.Join(hoveredCard.transform.DOLocalMove(Vector3.zero, hoveredCard_duration).SetEase(hoveredCard_Ease));
            seq.OnComplete(() =>
            {
                // The callback runs before this view is deactivated.
                onComplete?.Invoke();
                hoveredCard.SetActive(false);
            });

            seq.Play();

            ActiveTweenPool.Instance.Add(hoveredCard.GetHashCode(), seq);
        }

        /// <summary>
        /// Slides the hovered view from local zero out to sideObjPos.
        /// </summary>
        void PlayHoveredCard(CardData cardData, int level)
        {
            ActiveTweenPool.Instance.Kill(hoveredCard.GetHashCode());

            var seq = DOTween.Sequence();
            seq.OnStart(() =>
            {
                hoveredCard.SetActive(true);
                hoveredCard.Set(cardData, level);
                hoveredCard.transform.localPosition = Vector3.zero;
            });

            seq.Join(hoveredCard.transform.DOLocalMove(sideObjPos, hoveredCard_duration).SetEase(hoveredCard_Ease));

            seq.Play();

            ActiveTweenPool.Instance.Add(hoveredCard.GetHashCode(), seq);
        }
    }
}

/*
 * Shows one leader card and swaps it for another by cycling a queue of child card views. Awake
 * queues the child cards, moves each to outPossitionX and hides it. InitLeader then shows the
 * front card at x = 0 with no animation. SetLeader dequeues the front card and slides and fades it
 * out, while the next card slides to inPossitionX and fades in. The outgoing card goes back to the
 * end of the queue. Each swap's sequence is stored in ActiveTweenPool under this object's hash
 * code, so the next call kills it before starting.
 */
using System.Collections.Generic;
using EvtaRel.Data;
using DG.Tweening;
using Newtonsoft.Json;
using MVTCG.Network;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Sound;
using Sirenix.OdinInspector;
using ZenviRen.Data;
using Melvezo;
using ZenviRen.Localization;
using EvtaRel;

namespace ZenviRen.UI.DeckEditor
{
    public class LeaderCardSlot : MVUIPartBehaviour
    {
        #region Leader Animation

        [FoldoutGroup("Leader Animation")][SerializeField] private float outPossitionX; // 뒤에서 나오는 카드의 앞으로 이동하는 위치
        [SerializeField][FoldoutGroup("Leader Animation")] private float inPossitionX; // 뒤에서 나오는 카드가 나타날 위치 (이외는 alpha = 0)
        [SerializeField][FoldoutGroup("Leader Animation")] private float duration;
        [SerializeField][FoldoutGroup("Leader Animation")] private float delay; // 두 애니메이션 간의 delay
        [FoldoutGroup("Leader Animation")][SerializeField] private Ease outEase;
        [SerializeField][FoldoutGroup("Leader Animation")] private Ease inEase;
        #endregion

        /// <summary>
        /// The front of the queue is the card on show; the others wait hidden, and SetLeader moves
        /// the front card to the back.
        /// </summary>
        private Queue<CardViewLayout> leaderCardQueue;

        protected override void Awake()
        {
            base.Awake();

            leaderCardQueue = new Queue<CardViewLayout>(GetComponentsInChildren<CardViewLayout>(transform));

            foreach (var card in leaderCardQueue)
            {
                // Every card starts at the out position with alpha 0, so only a card brought in by
                // InitLeader or SetLeader is visible; adding the CanvasGroup here lets SetLeader
                // fetch it with GetComponent.
                card.transform.localPosition = card.transform.localPosition.OverrideX(outPossitionX);
                card.GetOrAddComponent<CanvasGroup>().alpha = 0;
            }
        }

        public void InitLeader(CardData data)
        {
            // Peek rather than Dequeue keeps the shown card at the front, so the next SetLeader
            // animates this card out.
            var card = leaderCardQueue.Peek();
            card.Set(data, 1, 0);
            card.transform.localPosition = card.transform.localPosition.OverrideX(0);
            card.GetOrAddComponent<CanvasGroup>().alpha = 1;
        }

        public void SetLeader(CardData data)
        {
            var hashCode = GetHashCode();
            // Tweens from an earlier swap are killed first so two swaps never drive the same cards
            // at once.
            ActiveTweenPool.Instance.Kill(hashCode, true);
            CardViewLayout outCard = leaderCardQueue.Dequeue();
            var outCanvasGroup = outCard.GetComponent<CanvasGroup>();
            var outSequence = DOTween.Sequence();
            outSequence.Append(outCard.transform.DOLocalMoveX(outPossitionX, duration).SetEase(outEase));
            outSequence.Join(DOTween.To(() =>outCanvasGroup.alpha ,x => outCanvasGroup.alpha = x, 0, duration).SetEase(outEase));

            // Peek right after Dequeue needs at least two child cards; with only one, the queue is
            // empty here and Peek throws.
            CardViewLayout inCard = leaderCardQueue.Peek();
            var inCanvasGroup = inCard.GetComponent<CanvasGroup>();
            var inSequence = DOTween.Sequence();
            inSequence.Append(inCard.transform.DOLocalMoveX(inPossitionX, duration).SetEase(inEase));
            inSequence.Join(DOTween.To(() =>inCanvasGroup.alpha ,x => inCanvasGroup.alpha = x, 1, duration).SetEase(inEase));

            var sequence = DOTween.Sequence();
            sequence.Append(outSequence);
            // The in-sequence starts delay seconds after the out-sequence begins, e.g. with
            // duration 0.3 and delay 0.1 the cards move together from 0.1 to 0.3 and the whole
            // swap takes 0.4.
            sequence.Insert(delay, inSequence);
            sequence.Play();
            
            // The new data is set while the card is still transparent, so the change shows as it
            // fades in.
            inCard.Set(data, 1, 0);

            // With two child cards this makes them take turns as outgoing and incoming card.
            leaderCardQueue.Enqueue(outCard);
            ActiveTweenPool.Instance.Add(hashCode, sequence);
        }
    }
}

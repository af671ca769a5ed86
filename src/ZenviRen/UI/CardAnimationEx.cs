/*
 * Chains per-card flips into one sequence that turns a set of cards over, refreshes their contents
 * and turns them face up again. GetCardAnimation supplies the CardAnimation for each view.
 * GetOrderedSequence staggers the first flips by Interval, waits Delay, applies each new CardData
 * and Level, then staggers the front flips the same way. Entries with null CardData are flipped to
 * empty and skipped afterwards.
 */
using System.Collections.Generic;
using EvtaRel.Data;
using Melvezo;
using DG.Tweening;
using IxmeZa;

namespace ZenviRen.UI
{
    public static class CardAnimationEx
    {
        /// <summary>
        /// This is the stagger between cards: card i starts at i * 0.015 seconds, so the fourth
        /// card (i = 3) starts at 0.045.
        /// </summary>
        public static readonly float Interval = 0.015f;

        public static readonly float Delay = 0.01f;

        public struct CardViewData
        {
            public CardView CardView;
            public CardData CardData;
            public int Level;
        }

        public static CardAnimation GetCardAnimation(this CardView cardView)
        {
            // The component is added on first use, and cardView is reassigned on every call, so
            // the returned animation targets this view.
            var anim = cardView.GetOrAddComponent<CardAnimation>();
            anim.cardView = cardView;
            return anim;
        }

        // 빈 카드뷰 -> 표면으로 회전하는 시퀀스
        // 표면 -> 뒷면으로 회전하는 시퀀스
        public static Sequence GetOrderedSequence(List<CardViewData> list)
        {
            // 먼저 전체적으로 뒤집기
            var backsideSeq = DOTween.Sequence();
            for (var i = 0; i < list.Count; i++)
            {
                var cardViewData = list[i];

                var cardView = cardViewData.CardView;

                // Null CardData marks a slot with no card, so that view collapses and is hidden
                // instead of showing a back.
                var flipSeq = list[i].CardData == null
                            ? cardView.GetCardAnimation().GetFlipEmptySequence()
                            : cardView.GetCardAnimation().GetFlipBacksideSequence();

                backsideSeq.Insert(i * Interval, flipSeq);
            }

            // 모두 뒤집을 때 까지 Wait하고
            var changeViewSeq = DOTween.Sequence();
            // This tween of nothing from 0 to 0 only spends Delay seconds after the last back
            // flip.
            changeViewSeq.Append(DOTween.To(() => 0,
                                v =>
                                {
                                },
                                0,
                                Delay));
            changeViewSeq.AppendCallbackFix(() =>
                                            {
                                                for (var i = 0; i < list.Count; i++)
                                                {
                                                    if (list[i].CardData == null)
                                                        continue;

                                                    list[i].CardView.Set(list[i].CardData, list[i].Level);
                                                }
                                            });

            // card view를 필요한 데이터에 맞춰서 업데이트
            // 그 후 뒷면에서 표면 순서대로 뒤집기
            var frontsideSeq = DOTween.Sequence();
            for (var i = 0; i < list.Count; i++)
            {
                var cardViewData = list[i];

                if (cardViewData.CardData == null)
                    continue;

                var cardView = cardViewData.CardView;

                var flipSeq = cardView.GetCardAnimation().GetFlipFrontsideSequence();

                // The stagger uses the list index, not a count of non-null cards, so skipped slots
                // keep their gap: with [A, null, C], C starts at 0.03.
                frontsideSeq.Insert(i * Interval, flipSeq);
            }

            // 시퀀스들을 연달아 실행
            var seq = DOTween.Sequence();
            seq.Append(backsideSeq);
            seq.Append(changeViewSeq);
            seq.Append(frontsideSeq);

            return seq;
        }
    }
}

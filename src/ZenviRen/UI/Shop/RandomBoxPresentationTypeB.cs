/*
 * Shows the cards from a random box one at a time. Initialize turns the card ids into a queue of
 * card data and takes the first card off it as the current card. A tap on a closed card opens it
 * at double speed. A tap on an open card, or a long enough drag, brings in the next queued card,
 * and once the queue is empty it calls OnComplete. While an animation runs, SetInputLock keeps
 * input blocked and is released from the animation's callback, and each tween is added to
 * TweenKeeper.
 */
using System.Collections.Generic;
using EvtaRel.Data;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using UnityEngine;


namespace ZenviRen.UI.Shop
{
    class RandomBoxPresentationTypeB : RandomBoxPresentationBase
    {
        private RandomBoxItemController currentCard;
        private int currentCardCount;
        private RandomBoxItemController nextCard;
        /// <summary>
        /// Holds the cards that are still queued, and its count is what decides whether a next card
        /// exists.
        /// </summary>
        private List<CardData> notCreatedCardDataList;
        private int totalCardCount;
        public RandomBoxPresentationTypeB(RandomBoxComponent root, RandomBoxPresentationData data) : base(root, data)
        {
        }


        /// <summary>
        /// cardList must hold at least one entry, because GetNextCardData reads index 0. With one
        /// card the counter stays hidden.
        /// </summary>
        public override void Initialize(List<string> cardList)
        {
            currentCardCount = 1; // 현재 카드 갯수는 1개로 시작
            totalCardCount = cardList.Count;
            
            SetCardCount(currentCardCount); // 카드 갯수 텍스트 설정
            notCreatedCardDataList = GetCardDatas(cardList); // 전체 카드 데이터를 불러와서 1개의 카드를 뺀 나머지를 notCreated에 넣는다
            if(cardList.Count != 1)
            {
                Root.CardCountText.SetActive(true);
            }

            var cardData = GetNextCardData(); // 1개의 카드 데이터를 가져온다
            currentCard = CreateItem(cardData);

            InputLockCount = 0;
            HideUpgradeIndicators();
            SetShareButtonActive(false);
        }


        /// <summary>
        /// Both anchors are cleared because a card switch may still be in progress, leaving
        /// nextCard set.
        /// </summary>
        public override void Clear()
        {
            PreClear();

            ClearCardAnchor(currentCard);
            ClearCardAnchor(nextCard);

            PostClear();
        }


        public override RandomBoxItemController GetCurrentItem()
        {
            return currentCard;
        }


        /// <summary>
        /// The card moves to slot 0, and input is unlocked at once rather than when the tween ends.
        /// The loop playlist starts only when the move completes.
        /// </summary>
        public override void PlayAppear()
        {
            currentCard.Canvas.sortingOrder = 5;

            var pos = currentCard.InitializePosition(0, 0, 5); // 가상 위치를 구하고
            var tween = currentCard.transform.DOLocalMove(pos, Data.CardMoveDuration).OnComplete(() => // 제자리로 이동시킨다
            {
                Sound.SoundModule.PlayPlaylistWithFadeOverride(Playlist.RandomBoxLoop, 7); // 루프 플레이리스트로 변경한다
            });
            SetInputLock(false);
            TweenKeeper.Add(tween);
        }


        public override void OnSkip()
        {
            Root.CardCountText.SetActive(false);
        }


        public override bool IsClickable()
        {
            // Stays false until Initialize has created the first card.
            return currentCard != null;
        }


        public override void OnClickScreen()
        {
            currentCard.SetPushed(false);
            if(currentCard.IsOpen == false)
            {
                OpenCardFast(2f);
            }
            else // 다음 카드로 넘어간다
            {
                // This branch only runs once the last card is open, so OnComplete fires on the tap
                // after the last card has been revealed.
                if(notCreatedCardDataList.Count == 0) // 다음 카드가 없으면 닫기 버튼 등을 보여준다
                {
                    if(OnComplete != null)
                    {
                        OnComplete();
                    }
                    return;
                }
                MoveToNextNotCreatedList(); // 다음 카드 표시 로직
                return;
            }
        }


        public override void OnDown()
        {
            currentCard.SetPushed(true);
        }


        public override void OnDrag(Vector2 origin, Vector2 delta)
        {
            // The vertical offset follows the finger at a third of its movement, so dragging up 90
            // units gives 30. The angle used here is half of the angle matching the distance.
            EndPosition = origin + delta;
            MoveXDistance = StartPosition.x - EndPosition.x;
            MoveYDistance = -(StartPosition.y - EndPosition.y) / 3f;

            // 현재 거리를 새로운 각도로 계산한 다음, 기존 각도와의 차이만큼 위치를 기존 위치에 더한다
            float newAngle = DistanceToAngle(MoveXDistance) / 2;
            Vector3 checkPos = currentCard.CalculatePosition(currentCard.CurrentAngle - newAngle, true);
            checkPos = checkPos.OverrideY(MoveYDistance);
            currentCard.transform.localPosition = checkPos;
        }


        public override void OnDragRelease()
        {
            currentCard.CurrentAngle = currentCard.CurrentAngle - DistanceToAngle(MoveXDistance);
            // moveDirection is 1 when MoveXDistance is positive, meaning the drag ended to the
            // left of where it started.
            int moveDirection = MoveXDistance / Mathf.Abs(MoveXDistance) > 0 ? 1 : -1; // 1이면 오른쪽으로 넘어감, -1이면 왼쪽으로 넘어감
            // 일정 거리 이상 움직인 상태인지 체크한다
            bool isFarEnough = Mathf.Abs(MoveXDistance) > Screen.width / 4f;
            
            // 다음 카드 애니
            if(currentCard.IsOpen == true && isFarEnough == true && notCreatedCardDataList.Count != 0)
            {
                // Only direction 1 with input unlocked moves to the next card. Every other release
                // goes back to the origin.
                if(moveDirection == 1 && InputLockCount < 1) // 오른쪽 방향 + 입력이 잠겨있지 않은 상태
                {
                    MoveToNextNotCreatedList();
                    PlayBackgroundEffect(moveDirection);
                    return;
                }
            }

            // 원상태로 돌리는 애니
            MoveCurrentCardToOrigin();
            return;
        }


        /// <summary>
        /// Input stays locked for the whole rotate-back animation plus 0.1 seconds of margin.
        /// </summary>
        private void MoveCurrentCardToOrigin()
        {
            SetInputLock(true);
            currentCard.Rotate(0, true, MoveYDistance); // 원상태로 돌리는 애니
            Sequence squence = IxmeZa.DOVirtualEx.DelayedCallFix(Data.CardMoveDuration + 0.1f, () =>
            {
                SetInputLock(false);
            });
            TweenKeeper.Add(squence);
            Sound.SoundModule.PlaySoundGroup("UI_Deck_Cardslot_RollOver");
        }


        /// <summary>
        /// Removes the card data from the front of the queue, so each card is shown once and in
        /// order. The caller must make sure the queue is not empty.
        /// </summary>
        private CardData GetNextCardData()
        {
            var cardData = notCreatedCardDataList[0];
            notCreatedCardDataList.RemoveAt(0);
            return cardData;
        }


        private void SetCardCount(int opened)
        {
            Root.SetCardCountText(opened, totalCardCount);
        }


        /// <summary>
        /// The new card is placed at slot +1 and both cards rotate by one slot. currentCard keeps
        /// pointing at the old card until the delayed callback despawns it and promotes nextCard.
        /// </summary>
        private void MoveToNextNotCreatedList()
        {
            SetInputLock(true);
            HideUpgradeIndicators();
            SetShareButtonActive(false);
            var cardData = GetNextCardData();
            nextCard = CreateItem(cardData);

            ShuffleAnimationElaspedTime(nextCard);

            currentCard.InitializePosition(0, 0, 5);
            nextCard.InitializePosition(+1, 0, 5);

            currentCard.Rotate(1, true);
            nextCard.Rotate(1, true);
            Sequence sequence = IxmeZa.DOVirtualEx.DelayedCallFix(Data.CardMoveDuration + 0.1f, () =>
            {
                SetInputLock(false);

                nextCard.Canvas.sortingOrder = 5;

                currentCard.Clear();
                EffectPrefabPool.Despawn(currentCard);

                currentCard = nextCard;
                nextCard = null;
            });
            TweenKeeper.Add(sequence);
            Sound.SoundModule.PlaySoundGroup("UI_Deck_Cardslot_RollOver");
            // The counter goes up right away, before the slide animation ends.
            currentCardCount += 1;
            SetCardCount(currentCardCount);
        }


        private void OpenCardFast(float timeScale)
        {
            // 카드를 빠르게 오픈한다
            SetInputLock(true);
            // IsOpen is set before the animation plays, so a tap during the open animation counts
            // as a tap on an open card.
            currentCard.IsOpen = true;
            var timeline = PlayCardOpen(currentCard);
            timeline.SetTimeScale(timeScale);
            timeline.SetOnComplete(() =>
            {
                SetInputLock(false);

                // 마지막이었으면
                if(notCreatedCardDataList.Count == 0)
                {
                    Root.ExitButton.SetActive(true);
                    Root.OpenAllButton.SetActive(false);
                    Root.CardCountText.SetActive(false);
                }

                // The speed is set back to 1 after the fast open so that later playback runs at
                // normal speed.
                timeline.SetTimeScale(1);
            });

            var effectObject = PlayCardOpenEffect(currentCard.CardData.rarity);
            var effectController = effectObject.GetComponent<EffectController>();
            // 이펙트
            effectController.SetTimeScale(timeScale);
        }
    }
}

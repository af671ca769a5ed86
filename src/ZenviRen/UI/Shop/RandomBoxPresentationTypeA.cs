/*
 * Runs a card-reveal presentation in which the drawn cards sit on a ring and one card at a time is
 * in front. Initialize builds the items. PlayAppear plays a timeline that drives the first five
 * items and the camera, then tweens the cards into ring positions and spins them once. Screen taps
 * open the front card or, once it is open, turn the ring to the nearest closed card. Drags turn
 * the whole ring and snap one step when pulled far enough. Each motion raises an input lock that
 * its delayed callback lowers, and every timer goes into TweenKeeper.
 */
using System.Collections.Generic;
using System.Linq;
using EvtaRel.Data;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Playables;
using ZenviRen.CommonTools;
using ZenviRen.Presentation;
using ZenviRen.Sound;

namespace ZenviRen.UI.Shop
{
    public class RandomBoxPresentationTypeA : RandomBoxPresentationBase
    {
        private PlayableDirectorHelper appearTimeline;
        private List<RandomBoxItemController> cardAnchorList;
        /// <summary>
        /// Index into cardAnchorList of the front card; it is reset to 0 in Initialize and changed
        /// only by Move.
        /// </summary>
        private int currentFront;
        public RandomBoxPresentationTypeA(RandomBoxComponent root, RandomBoxPresentationData data) : base(root, data)
        {
            cardAnchorList = new List<RandomBoxItemController>();
        }

        public override void Initialize(List<string> cardList)
        {
            List<CardData> cardDatas = GetCardDatas(cardList);
            // Sorting happens before CreateItems, so the order of cardAnchorList, and therefore
            // the ring order, follows the sorted card order.
            SortCardRarityOrderAsce(cardDatas);
            cardAnchorList.AddRange(CreateItems(cardDatas));
            currentFront = 0;
            Root.CardCountText.SetActive(false);
            // Clears any lock count left from earlier use so the first drag is not refused.
            InputLockCount = 0;
            HideUpgradeIndicators();
            SetShareButtonActive(false);
        }

        public override void Clear()
        {
            PreClear();
            ClearCardAnchors(cardAnchorList);
            PostClear();
        }

        public override RandomBoxItemController GetCurrentItem()
        {
            if (cardAnchorList != null && currentFront < cardAnchorList.Count)
            {
                return cardAnchorList[currentFront];
            }

            return null;
        }

        public override void PlayAppear()
        {
            SetInputLock(true);
            ShuffleAnimationsElaspedTime(cardAnchorList);
            Root.OpenAllButton.interactable = true;
            Root.MainCanvas.renderMode = RenderMode.WorldSpace;
            appearTimeline = DirectorTool.PlayOnce("Prefabs/Cutscene/RandomBox/ShardMove_5", Root.MainCanvas.transform, null, null, true);

            // Exactly five items are bound to slots 0 to 4 whatever the card count, so this path
            // needs at least five cards or indexing throws; slot 6 takes the camera.
            for (int i = 0; i < 5; i++)
            {
                RandomBoxItemController anchor = cardAnchorList[i];
                appearTimeline.SetGenericBinding(i, anchor.gameObject);
            }

            appearTimeline.SetGenericBinding(6, Root.MainCamera.gameObject);
            // The camera is unbound from slot 6 before shaking so the timeline stops driving it
            // while ShakeCamera moves it; the shake's completion then runs the Epic-card effects.
            appearTimeline.ActionPool["ShakeCamera"] = duration =>
            {
                appearTimeline.SetGenericBinding(6, null);
                ShakeCamera(Data.FirstShakeDuration, Data.FirstShakeStrength, Data.FirstShakeVibrator, OnShakeCompletePlayEffects);
            };
            appearTimeline.Play();
            // The reference is nulled so a later OnSkip does nothing. Half a second later the
            // backdrop fades to 0.38, and the cards move to their ring slots and then spin.
            appearTimeline.AddOnComplete(() =>
            {
                appearTimeline = null;
                var timer = DOVirtualEx.DelayedCallFix(0.50f, new TweenCallback(() =>
                {
                    Root.InterBlack.DOFade(0.38f, Data.CardMoveDuration + 0.01f);
                    Root.OpenAllButton.interactable = true;
                    var sequence = DOTween.Sequence();
                    sequence.Append(MoveShardsToInitialPosition());
                    sequence.Append(RotateShardsOnce());
                    TweenKeeper.Add(sequence);
                }));
                TweenKeeper.Add(timer);
            }
            );
        }

        public override void OnSkip()
        {
            // Only a timeline that is still playing is paused and destroyed; after completion the
            // field is already null.
            if (appearTimeline != null)
            {
                if (appearTimeline.IsPlaying)
                {
                    appearTimeline.Pause();
                    appearTimeline.gameObject.DestroySelf();
                }
            }
        }

        public override bool IsClickable()
        {
            // False on an empty list or once currentFront has run past the last item.
            return cardAnchorList != null && cardAnchorList.Count > currentFront;
        }

        public override void OnClickScreen()
        {
            // The pushed state set in OnDown is released on every tap before branching: a closed
            // front card opens, an open one either finishes the whole box when all cards are open
            // or turns to a closed card.
            cardAnchorList[currentFront].SetPushed(false);

            if (cardAnchorList[currentFront].IsOpen)
            {
                if (cardAnchorList.All(comp => comp.IsOpen))
                {
                    OnComplete?.Invoke();
                }
                else
                {
                    MoveToUnopenedCard();
                }
            }
            else
            {
                OpenCard();
            }
        }

        public override void OnDown()
        {
            cardAnchorList[currentFront].SetPushed(true);
        }

        public override void OnDrag(Vector2 origin, Vector2 delta)
        {
            // X distance is positive when dragging left; Y is inverted and scaled to a third. For
            // example, start (500,300) and end (400,360) give MoveX 100 and MoveY -(300-360)/3 =
            // 20.
            EndPosition = origin + delta;
            MoveXDistance = StartPosition.x - EndPosition.x;
            MoveYDistance = -(StartPosition.y - EndPosition.y) / 3f;

            for (int i = 0; i < cardAnchorList.Count; i++)
            {
                bool isFront = i == currentFront;
                RandomBoxItemController comp = cardAnchorList[i];
                // Every card turns by the full drag angle, the same offset OnDragRelease commits.
                var offset = DistanceToAngle(MoveXDistance);
                // The positions are only a preview; CurrentAngle is not changed until
                // OnDragRelease.
                var position = comp.CalculatePosition(comp.CurrentAngle - offset, true);
                if (isFront)
                {
                    position = position.OverrideY(MoveYDistance);
                }

                comp.transform.localPosition = position;
            }
        }

        public override void OnDragRelease()
        {
            // Commits the drag angle to every card so Move starts from the dragged pose instead of
            // jumping back.
            var offset = DistanceToAngle(MoveXDistance);
            foreach (var comp in cardAnchorList)
            {
                comp.CurrentAngle -= offset;
            }

            // A positive distance gives 1 and anything else gives -1; a zero distance gives NaN
            // here, which also yields -1, but it cannot pass the threshold below.
            int move = MoveXDistance / Mathf.Abs(MoveXDistance) > 0 ? 1 : -1;
            // The threshold is a quarter of the screen width: on a 1080-pixel-wide screen the drag
            // must exceed 270 pixels.
            bool isOverHalfWindow = Mathf.Abs(MoveXDistance) > Screen.width / 4f;
            // With a single card or a held lock, Move(0) snaps the ring back to its slots.
            if (isOverHalfWindow && cardAnchorList.Count != 1 && InputLockCount < 1)
            {
                Move(move, MoveYDistance);
                PlayBackgroundEffect(move);
            }
            else
            {
                Move(0, MoveYDistance);
            }

        }

        /// <summary>
        /// Every item rotates by move steps, but only the front item starts from frontStartY, its
        /// dragged height. The new front is raised to sorting order 5 at once, while the former
        /// front drops to 0 only after half the move duration, so both draw above the others during
        /// the swap.
        /// </summary>
        private void Move(int move, float? frontStartY = 0f)
        {
            var formerFront = currentFront;

            SetInputLock(true);

            for (int index = 0; index < cardAnchorList.Count; index++)
            {
                RandomBoxItemController anchor = cardAnchorList[index];
                anchor.Rotate(move, true, index == currentFront ? frontStartY : null);
            }

            currentFront = GetRotationIndex(currentFront, move, cardAnchorList.Count);
            cardAnchorList[currentFront].Canvas.sortingOrder = 5;

            // An open front card refreshes its level now, but its indicators and share button
            // appear only in the delayed callback, after the motion settles.
            if (cardAnchorList[currentFront].IsOpen)
            {
                cardAnchorList[currentFront].UpdateLevel();
            }
            else
            {
                HideUpgradeIndicators();
                SetShareButtonActive(false);
            }

            var timer = DOVirtualEx.DelayedCallFix(Data.CardMoveDuration / 2, () =>
                {
                    var anchor = cardAnchorList[currentFront];

                    SetInputLock(false);

                    if (anchor.IsOpen)
                    {
                        SetupUpgradeIndicators(anchor.CardData, anchor);
                        SetShareButtonActive(true);
                    }

                    if (formerFront != currentFront)
                    {
                        cardAnchorList[formerFront].Canvas.sortingOrder = 0;
                    }
                }
            );
            TweenKeeper.Add(timer);
            SoundModule.PlaySoundGroup("UI_Deck_Cardslot_RollOver");
        }

        void OnShakeCompletePlayEffects()
        {
            // Only Epic cards get effects. Each one plays a burst and ramps its mesh emission from
            // 0 to 1 over 0.5 s, then back down after 0.5 s; the glow plays at once while the
            // bursts start after a 0.1 s delay.
            List<RandomBoxItemController> anchors = cardAnchorList.FindAll(c => c.CardData.rarity == CardRarity.Epic);
            
            if (anchors.Count == 0) return;
            
            var sequence = DOTween.Sequence();
            foreach (var anchor in anchors)
            {
                sequence.AppendCallbackFix(() =>
                {
                    EffectTool.PlayOnce("Prefabs/Cutscene/RandomBox/Fx_RandomBox_Shard_R04_Burst", anchor.Shard.transform, true, null, null, false);
                    anchor.SetMeshEmission(0f, 1f, 0.5f);
                    var timer = DOVirtualEx.DelayedCallFix(0.50f, new TweenCallback(() =>
                    {
                        anchor.SetMeshEmission(1f, 0f, 0.5f);
                    }));
                    TweenKeeper.Add(timer);
                });
            }
            sequence.SetDelay(0.10f);
            EffectTool.PlayOnce("Prefabs/Cutscene/RandomBox/Fx_RandomBox_Shard_R04_Glow", Root.UiCanvas.transform, true, null, null, false);
            TweenKeeper.Add(sequence);
        }
        
        /// <summary>
        /// The moves themselves are fire-and-forget tweens; the returned sequence is just an
        /// interval of CardMoveDuration, so the caller's sequence waits for them before spinning.
        /// </summary>
        Tween MoveShardsToInitialPosition()
        {
            for (var i = 0; i < cardAnchorList.Count; i++)
            {
                var anchor = cardAnchorList[i];
                var to = anchor.InitializePosition(i, currentFront, cardAnchorList.Count);
                anchor.transform.DOLocalMove(to, Data.CardMoveDuration);
            }

            var sequence = DOTween.Sequence();
            sequence.AppendIntervalFix(Data.CardMoveDuration);
            return sequence;
        }

        /// <summary>
        /// Each item rotates by as many steps as there are cards; input unlocks, the front card is
        /// raised and the loop playlist starts only after rotateTime has elapsed.
        /// </summary>
        Sequence RotateShardsOnce()
        {
            var sequence = DOTween.Sequence();
            var rotateTime = Data.RotateTime;

            sequence.AppendCallbackFix(() =>
            {
                // Play Sound
                SoundModule.PlaySoundGroup("Scene_CardGenerate_07_Whoosh");

                foreach (var anchor in cardAnchorList)
                {
                    anchor.Rotate(cardAnchorList.Count, rotateTime, Data.RotateEasing, true);
                }
            });

            sequence.AppendIntervalFix(rotateTime);
            sequence.AppendCallbackFix(() =>
            {
                SetInputLock(false);
                cardAnchorList[currentFront].Canvas.sortingOrder = 5;


                SoundModule.PlayPlaylistSimple(Playlist.RandomBoxLoop);
            });
            return sequence;
        }

        void OpenCard()
        {
            SetInputLock(true);
            // IsOpen is set before the open animation runs, and the lock held until it completes
            // blocks taps meanwhile; the all-open check in the completion swaps the open-all
            // button for the exit button.
            cardAnchorList[currentFront].IsOpen = true;

            var anchor = cardAnchorList[currentFront];
            PlayableDirectorHelper pdh = PlayCardOpen(anchor);
            pdh.SetOnComplete(() =>
            {
                SetInputLock(false);
                if (cardAnchorList.All(comp => comp.IsOpen))
                {
                    Root.ExitButton.SetActive(true);
                    Root.OpenAllButton.SetActive(false);
                }
            });

            PlayCardOpenEffect(anchor.CardData.rarity);
        }

        /// <summary>
        /// Searches outward from the front, checking i steps forward before i steps back, so ties
        /// go forward. With five cards where cards 0 and 1 are open and the card one step back is
        /// closed, i=0 finds the front open and continues, and i=1 finds card 1 open and moves -1.
        /// </summary>
        void MoveToUnopenedCard()
        {
            for (int i = 0; i <= cardAnchorList.Count / 2; ++i)
            {
                var prevIdx = GetRotationIndex(currentFront, i, cardAnchorList.Count);
                if (cardAnchorList[prevIdx].IsOpen)
                {
                    var nextIdx = GetRotationIndex(currentFront, -i, cardAnchorList.Count);
                    if (!cardAnchorList[nextIdx].IsOpen)
                    {
                        HideUpgradeIndicators();
                        Move(-i);
                        break;
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    HideUpgradeIndicators();
                    Move(i);
                    break;
                }
            }
        }
    }
}

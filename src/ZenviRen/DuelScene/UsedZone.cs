/*
 * Shows one player's pile of used cards in the duel scene and keeps a list that pairs each card
 * object with its duel card ID, in stacking order. Initialize sets the player, creates the list
 * and registers with Handlers, which must happen before any message arrives. Each [Handler] method
 * acts only when the message's player, or the card owner looked up through DuelModule, matches
 * this zone. Cards enter in two ways: a freshly spawned sprite drops onto the top of the pile, or
 * an existing card object is tweened into a slot. Cards leave one at a time while the rest close
 * the gap, or all together as a chain of sequences. Every tween is passed to Holder.
 */
using UnityEngine;
using System.Collections.Generic;
using Melvezo;
using EvtaRel;
using ZenviRen.Presentation;
using IxmeZa;
using System;
using ZenviRen.Sound;
using DG.Tweening;
using EvtaRel.Data;
using static ZenviRen.Data.DB;

namespace ZenviRen.DuelScene
{
    public partial class UsedZone : MonoBehaviour
    {
        [SerializeField] private GameObject cardSprite;
        [SerializeField] private float scale = 1f;
        /// <summary>
        /// Local Z gap between stacked cards: the card at list index i rests at offset * i, so with
        /// 0.01 the fourth card (i = 3) sits at 0.03.
        /// </summary>
        [SerializeField] private float offset = 0.01f;
        /// <summary>
        /// Height above its stack slot where a newly added card starts before Drop lowers it.
        /// </summary>
        [SerializeField] private float startHeight = 1f;
        [SerializeField] private float dropTweenDuration = 0.2f;
        [SerializeField] private Ease dropEase = Ease.OutQuad;
        [SerializeField] private float removeTweenDuration = 0.3f;
        [SerializeField] private Ease removeEase = Ease.OutQuad;
        /// <summary>
        /// Per-axis durations for Move's X, Y and Z tweens; moveTweenDelay holds the matching
        /// per-axis delays.
        /// </summary>
        [SerializeField] private Vector3 moveTweenDuration = new Vector3(0.3f, 0.3f, 0.3f);
        [SerializeField] private Vector3 moveTweenDelay;
        [SerializeField] private Ease moveEaseX = Ease.OutQuad;
        [SerializeField] private Ease moveEaseY = Ease.OutQuad;
        [SerializeField] private Ease moveEaseZ = Ease.OutQuad;
        [SerializeField] private float scaleDuration = 0.3f;
        [SerializeField] private float scaleDelay;
        [SerializeField] private Ease scaleEase = Ease.OutQuad;
        [SerializeField] private float rotationTweenDuration = 0.3f;
        [SerializeField] private float rotationDelay;
        [SerializeField] private Ease rotationEase = Ease.OutQuad;
        [SerializeField] private float flipDuration = 0.3f;
        [SerializeField] private float flipDelay;
        [SerializeField] private Ease flipEase = Ease.OutQuad;
        private PlayerNo player;
        private DuelModule duelModule;
        /// <summary>
        /// Index 0 is the bottom of the pile. The list is created by Initialize, so Count and the
        /// handlers fail if Initialize has not run.
        /// </summary>
        private List<UsedZoneHolder> cardGOList;

        /// <summary>
        /// Links a displayed card object to its duel card ID so that removal by ID can find it.
        /// </summary>
        private class UsedZoneHolder
        {
            public GameObject Object;

            public int CardID;
        }

        /// <summary>
        /// Looks up DuelModule on first use and caches it; the lookup repeats for as long as it
        /// returns null.
        /// </summary>
        private DuelModule DuelModule
        {
            get
            {
                if (duelModule == null)
                {
                    duelModule = GameSystem.FindModule<DuelModule>();
                }
                return duelModule;
            }
        }

        public int Count => cardGOList.Count;

        public void Initialize(PlayerNo playerNo)
        {
            player = playerNo;
            cardGOList = new List<UsedZoneHolder>();
            Handlers.Add(this);
        }

        [Handler]
        private void OnHandlePresentation(AddCardToUsedZoneMessage msg)
        {
            // Add and remove messages carry only a card ID, so the owner is looked up to decide
            // which player's zone reacts.
            PlayerNo nO = this.DuelModule.Duel.GetCardOwner(msg.CardID);
            
            if (player == nO)
            {
                AddUsedCard(msg.CardID);
            }
        }

        [Handler]
        private void OnHandlePresentation(RemoveUsedZoneCardMessage msg)
        {
            PlayerNo nO = this.DuelModule.Duel.GetCardOwner(msg.CardID);
            if (player == nO)
            {
                RemoveUsedCard(msg.CardID);
            }
        }

        [Handler]
        private void OnHandlePresentation(ClearUsedZoneMessage msg)
        {
            if (player == msg.Player)
            {
                RemoveUsedCards();
            }
        }

        /// <summary>
        /// Writes Output and returns true only for this zone's player; otherwise it returns false
        /// and leaves Output untouched.
        /// </summary>
        [Handler]
        private bool OnHandlePresentation(CountCardInUsedZoneQuery msg)
        {
            if (player == msg.Player)
            {
                msg.Output = Count;
                return true;
            }
            return false;
        }

        [Handler]
        private void OnHandlePresentation(MoveToUsedZoneMessage msg)
        {
            if (player == msg.PlayerNo)
            {
                Move(msg.CardObject, msg.TargetIndex, msg.CardID);
            }
        }

        /// <summary>
        /// Drop reads the list count to choose the slot, so it must run before the holder is added.
        /// With 3 cards already in the pile, the new card lands at offset * 3.
        /// </summary>
        public void AddUsedCard(int cardID)
        {
            CardDesc cardDesc = DuelModule.Duel.FindCardDesc(cardID);
            GameObject cardObject = UnityEngine.Object.Instantiate(cardSprite, base.gameObject.transform);
            CardView cardView = cardObject.GetComponent<CardView>();
            CardData cardData = CardDataRepository.GetCardData(cardDesc.Name);
            cardView.Set(cardData, cardDesc.Level);
            SoundModule.PlaySoundGroup("Card_Gotolibrary");
            Drop(cardObject);
            UsedZoneHolder item = new UsedZoneHolder
            {
                Object = cardObject,
                CardID = cardID
            };
            cardGOList.Add(item);
        }

        /// <summary>
        /// Only the first holder with a matching ID is removed, and an unknown ID does nothing. The
        /// object is destroyed at once, and the remaining cards are re-tweened to offset * i so
        /// that the gap closes.
        /// </summary>
        private void RemoveUsedCard(int cardID)
        {
            UsedZoneHolder usedZoneHolder = null;
            foreach (UsedZoneHolder cardGO in cardGOList)
            {
                if (cardGO.CardID == cardID)
                {
                    usedZoneHolder = cardGO;
                    break;
                }
            }

            if (!(usedZoneHolder == null))
            {
                GameObject removedObject = usedZoneHolder.Object;
                cardGOList.Remove(usedZoneHolder);
                Sequence sequence = DOTween.Sequence();
                // The tweens are joined and run together. For example, 0.3 seconds with 3 cards
                // left gives 0.1 seconds each. If the removed card was the last one, this divides
                // by zero and gives Infinity, but the loop then adds no tween.
                float stepDuration = removeTweenDuration / (float)cardGOList.Count;
                UnityEngine.Object.Destroy(removedObject);
                for (int i = 0; i < cardGOList.Count; i++)
                {
                    GameObject cardObject = cardGOList[i].Object;
                    sequence.Join(cardObject.transform.DOLocalMoveZ(offset * (float)i, stepDuration).SetEase(removeEase));
                }
                Holder.Add(sequence);
            }
        }

        /// <summary>
        /// Clears the pile from the bottom up. The per-step time is the total divided by the
        /// starting count, so 0.3 seconds over 3 cards gives 0.1 seconds per step and about 0.3
        /// seconds overall. On an empty list, RemoveRecursive returns before the Infinity result is
        /// used.
        /// </summary>
        public void RemoveUsedCards()
        {
            float inTime = removeTweenDuration / (float)cardGOList.Count;
            RemoveRecursive(inTime);
        }

        /// <summary>
        /// Tweens the wrapper obj to slot index in this zone. When it finishes, only the CardView
        /// object found inside obj is kept.
        /// </summary>
        public void Move(GameObject obj, int index, int cardID)
        {
            Transform movingTransform = null;
            CardView cardView = null;
            GameObject cardObj = null;
            Vector3 endPosition = default(Vector3);
            Quaternion endRotation = default(Quaternion);
            Vector3 endScale = default(Vector3);
            movingTransform = obj.transform;
            cardView = obj.GetComponentInChildren<CardView>();
            cardObj = cardView.gameObject;
            Transform cardTr = cardObj.transform;
            SoundModule.PlaySoundGroup("Card_Gotolibrary");
            Vector3 localPosition = new Vector3(0f, 0f, offset * (float)index);
            Vector3 uniformScale = new Vector3(scale, scale, scale);
            // The copy is posed in this zone's local space and then reparented to the moving
            // object's parent. SetParent keeps the world pose by default, so the copy's local
            // values give the target pose in the space the tweens use.
            GameObject endPoseCopy = UnityEngine.Object.Instantiate(obj, base.transform);
            endPoseCopy.transform.localPosition = localPosition;
            endPoseCopy.transform.localRotation = Quaternion.identity;
            endPoseCopy.transform.localScale = uniformScale;
            endPoseCopy.transform.SetParent(movingTransform.parent);
            endPosition = endPoseCopy.transform.localPosition;
            // For a back-facing card, the root's end rotation gains 180° about Y, while the child
            // card gets an opposite -180° local turn further down.
            endRotation = endPoseCopy.transform.localRotation * ((!cardView.IsBackSide) ? Quaternion.identity : Quaternion.Euler(0f, 180f, 0f));
            endScale = endPoseCopy.transform.localScale;
            UnityEngine.Object.Destroy(endPoseCopy);
            Sequence sequence = DOTween.Sequence();
            // The callback placed first clears grayscale and glow as the sequence starts; each
            // Join after it starts at the same point, so all the move, scale and rotate tweens run
            // in parallel with their own delays.
            DOTweenEx.AppendIntervalFix(sequence, 0f);
            DOTweenEx.AppendCallbackFix(sequence, delegate
            {
                cardView.IsGrayscale = false;
                cardView.VisibleGlow = false;
            });
            sequence.Join(movingTransform.DOLocalMoveX(endPosition.x, moveTweenDuration.x).SetEase(moveEaseX).SetDelay(moveTweenDelay.x));
            sequence.Join(movingTransform.DOLocalMoveY(endPosition.y, moveTweenDuration.y).SetEase(moveEaseY).SetDelay(moveTweenDelay.y));
            sequence.Join(movingTransform.DOLocalMoveZ(endPosition.z, moveTweenDuration.z).SetEase(moveEaseZ).SetDelay(moveTweenDelay.z));
            sequence.Join(movingTransform.DOScale(endScale, scaleDuration).SetEase(scaleEase).SetDelay(scaleDelay));
            sequence.Join(movingTransform.DOLocalRotate(endRotation.eulerAngles, rotationTweenDuration).SetEase(rotationEase).SetDelay(rotationDelay));
            if (cardView.IsBackSide)
            {
                sequence.Join(cardTr.DOLocalRotate(new Vector3(0f, -180f, 0f), flipDuration, RotateMode.LocalAxisAdd).SetEase(flipEase).SetDelay(flipDelay));
            }
            // Reparents the card under this zone at sibling position index, has the hand module
            // despawn it, and destroys the wrapper obj.
            sequence.OnComplete(delegate
            {
                cardTr.SetParent(base.transform);
                cardTr.SetSiblingIndex(index);
                GameSystem.FindModule<MyPlayerHandModule>().DespawnCard(cardObj.name, cardView);
                UnityEngine.Object.Destroy(obj);
            });
            Holder.Add(sequence);
            sequence.Play();
            // The card is listed before its tween ends and is appended rather than inserted at
            // index, so the list order follows the order of calls.
            UsedZoneHolder item = new UsedZoneHolder
            {
                Object = cardObj,
                CardID = cardID
            };
            cardGOList.Add(item);
        }

        /// <summary>
        /// Places the card at the top slot (offset * Count) with Z scale flattened to 0, starting
        /// startHeight higher. For example, with 2 cards, offset 0.01 and startHeight 1, it starts
        /// at 1.02 and falls to 0.02.
        /// </summary>
        private void Drop(GameObject obj)
        {
            float stackHeight = offset * (float)cardGOList.Count;
            obj.transform.localScale = new Vector3(scale, scale, 0f);
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localPosition = new Vector3(0f, 0f, startHeight + stackHeight);
            Tweener item = obj.transform.DOLocalMoveZ(stackHeight, dropTweenDuration).SetEase(dropEase);
            Holder.Add(item);
        }

        /// <summary>
        /// Takes the bottom card and lowers every remaining card by one offset from its current Z.
        /// When that sequence completes, it destroys the removed object and repeats, so the removed
        /// card stays visible during its step and the chain ends once the list is empty.
        /// </summary>
        private void RemoveRecursive(float duration)
        {
            if (cardGOList.Count <= 0)
            {
                return;
            }
            UsedZoneHolder removeTarget = cardGOList[0];
            cardGOList.RemoveAt(0);
            Sequence sequence = DOTween.Sequence();
            foreach (UsedZoneHolder cardGO in cardGOList)
            {
                GameObject @object = cardGO.Object;
                Vector3 localPosition = @object.transform.localPosition;
                float z = localPosition.z;
                sequence.Join(@object.transform.DOLocalMoveZ(z - offset, duration).SetEase(removeEase));
            }
            sequence.OnComplete(delegate
            {
                UnityEngine.Object.Destroy(removeTarget.Object);
                RemoveRecursive(duration);
            });
            Holder.Add(sequence);
        }
    }
}

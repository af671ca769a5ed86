/*
 * Keeps the local player's hand model and its on-screen cards in step during a duel. Initialize
 * must run first: it builds the Hand model and the HandCardPool, and it passes the pool to the
 * hand behaviour. Until then most handlers return early because hand is null. Presentation
 * messages add cards to the model and then ask the behaviour to show them. After that,
 * UpdateDisable works out each card's IsAvailable and dispatches one UpdateDisable message per
 * card. Clicks on a hand card open the detail view, and a ReplaceCardQuery becomes a duel action
 * only if the duel module accepts it as valid.
 */
namespace ZenviRen.DuelScene
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using EvtaRel;
    using EvtaRel.Duel;
    using Melvezo;
    using static Leader;
    using static MVUIInputModule;
    using UnityEngine;
    using UnityEngine.UI;
    using Object = UnityEngine.Object;

    public partial class MyPlayerHandModule : Module
    {
        public enum CardUsage
        {
            Hand,
            Dummy,
            Detail
        }

        [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public PlayerNo PlayerNo { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        /// <summary>
        /// Set from outside this class and read by UpdateDisable and the click handler; while it is
        /// false, every card in the hand is made unavailable.
        /// </summary>
        [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsMyTurnAndPhase { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Looked up in Initialize; a null value means the scene is not in observe mode, which is
        /// what IsObserveMode tests.
        /// </summary>
        private ObserverDuelModule observerDuelModule;
        [Injection]
        private ZenviRen.UI.DetailCardModule detailCardModule;
        [Injection]
        private BattlefieldModule battlefield;

        [SceneObject("Root/MyPlayerHandLayer")]
        private Transform myPlayerHandLayer;

        public Transform Layer => myPlayerHandLayer;

        private Hand hand;
        private HandCardPool pool;
        [SceneObject("Root/MyPlayerHandLayer/MyPlayerHand")]
        private MyPlayerHandBehaviour handBehaviour;

        /// <summary>
        /// Changed only by InputLock messages and read through IsInputLocked; nothing in this class
        /// blocks input on it.
        /// </summary>
        private bool inputLock = false;

        public bool IsObserveMode => observerDuelModule != null;

        public bool IsObserveModeShowHand => IsObserveMode && observerDuelModule.IsObserveModeShowHand;

        private DuelModule duelModule;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize(DuelModule duelModule_, PlayerNo playerNo)
        {
            observerDuelModule = GameSystem.FindModule<ObserverDuelModule>();
            // With reversed graphics not ignored, the raycaster still hits graphics that face away
            // from the camera, so flipped cards can still be clicked.
            myPlayerHandLayer.GetComponent<GraphicRaycaster>().ignoreReversedGraphics = false;
            duelModule = duelModule_;
            PlayerNo = playerNo;

            var discardVisualize = duelModule.Duel.DuelType.IsDiscardVisualized();
            // The pool hides visible cards when discards are visualized or the stage is anything
            // but 100001; for example, stage 100001 without discard visualization gives false.
            var visibleCardHide = discardVisualize || duelModule.Duel.StageID != 100001;
            hand = new Hand();
            pool = new HandCardPool(visibleCardHide);
            handBehaviour.Initialize(pool, discardVisualize);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Preload(List<KeyValuePair<string, int>> myCards)
        {
            pool.Preload(myCards);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PreloadEnd()
        {
            pool.PreloadEnd();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DespawnCard(string name, CardView cardView)
        {
            pool.DespawnCard(name, cardView);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<int> GetDiscardIDList()
        {
            var resultList = new List<int>();

            // The result follows the hand's enumeration order and is empty when no card is marked
            // for discard.
            foreach (var card in hand)
            {
                if (card.IsMarkedDiscard)
                    resultList.Add(card.CardId);
            }

            return resultList;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Vector3 GetHandCardPosition(int index, int? overrideHandCount = null)
        {
            // overrideHandCount lets a caller get a position as if the hand held a different
            // number of cards; without a behaviour the result falls back to Vector3.zero.
            if (handBehaviour != null)
                return handBehaviour.GetHandCardPosition(index, overrideHandCount);
            return Vector3.zero;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsAboveHand(int cardId)
        {
            if (handBehaviour == null)
                return false;

            return handBehaviour.IsAboveHand(cardId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HandCard GetCard(int cardId)
        {
            // Returns null before Initialize has created the hand.
            return hand?.GetHandCard(cardId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HandCardBehaviour GetHandCardBehaviour(int cardId)
        {
            if (handBehaviour == null)
                return null;

            return handBehaviour.GetCard(cardId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GameObject GetCardObject(int cardId)
        {
            if (handBehaviour == null)
                return null;

            return handBehaviour.GetCardObject(cardId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsAvailable(int cardId)
        {
            if (hand == null)
                return false;
            // A linear search that answers for the first card with a matching id; an unknown id
            // gives false.
            foreach (var card in hand)
            {
                if (card.CardId == cardId)
                {
                    return card.IsAvailable;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsInputLocked()
        {
            return inputLock;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsHide()
        {
            return handBehaviour.IsHide;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RecoverHandCardOnFailure(EvtaRel.CardDesc card)
        {
            if (handBehaviour == null)
                return;

            var handCardObj = handBehaviour.GetCardObject(card.CardId);
            // A card is re-added only when the view has no object for its id, so a card that is
            // still shown is not doubled. The message goes to this class's own
            // AddMyHandCardMessage handler with no animation.
            if (handCardObj == null)
            {
                new ZenviRen.Presentation.AddMyHandCardMessage
                {
                    CardToAdd = card,
                    Level = card.Level,
                    ShowAnimation = false
                }.Dispatch();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateDisable()
        {
            if (hand == null)
                return;

            foreach (var card in hand)
            {
                // Valid slots are asked of the duel module for each card on every pass, so the
                // count reflects the current board.
                var validSlotCount = duelModule.GetValidatedSlotList(PlayerNo, card.CardId).Count;
                // A non-empty checkCardName limits play to the card with that exact name, and
                // every other card counts as blocked.
                var isBlockedByScript = !duelModule.Duel.checkCardName.IsNullOrEmpty()
                    && duelModule.Duel.checkCardName != card.Name;

                // The turn check comes first. For example, on my turn a card with 2 valid slots,
                // no name restriction and no discard mark is available; the same card becomes
                // unavailable if checkCardName names a different card.
                if (!IsMyTurnAndPhase)
                    card.IsAvailable = false;
                else if (isBlockedByScript || validSlotCount == 0 || card.IsMarkedDiscard)
                    card.IsAvailable = false;
                else
                    card.IsAvailable = true;

                // Dispatched for every card whether or not it is available, carrying the raw
                // inputs plus the behaviour's glow time and back-cycle state so listeners can pick
                // the visual.
                var update = new UpdateDisable();
                update.IsBlockedByScript = isBlockedByScript;
                update.IsMyTurnAndPhase = IsMyTurnAndPhase;
                update.ValidSlotCount = validSlotCount;
                update.CurrentGlowTime = handBehaviour.CurrentGlowTime;
                update.IsAtBackcyle = handBehaviour.IsAtBackCycle;
                update.Card = card;
                update.Dispatch();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(ZenviRen.Presentation.DrawMyCardMessage msg)
        {
            if (hand == null) return;
            if (handBehaviour == null) return;
            var smallCard = hand.AddCard(msg.CardToDraw);
            // The new card's index is hand.Count - 1, worked out after AddCard, which is the last
            // slot of the grown hand.
            handBehaviour.DrawCard(msg.CardToDraw, msg.LibraryCount, this.hand.Count - 1, smallCard, ZenviRen.Sound.DrawSound.Single);
            // Availability is worked out again so the new card and the others reflect the changed
            // hand.
            UpdateDisable();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(ZenviRen.Presentation.AddMyHandCardMessage msg)
        {
            if (hand == null)
                return;
            HandCard handCard;
            {
                // Returning before AddCard stops the model from gaining a card that has no view.
                if (handBehaviour == null)
                {
                    return;
                }
                handCard = hand.AddCard(msg.CardToAdd);
            }
            handBehaviour.PutCard(msg.CardToAdd, handCard, msg.ShowAnimation);
            this.UpdateDisable();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(InputLock msg)
        {
            inputLock = msg.Value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(BlockAnotherAction msg)
        {
            // Blocking another action changes nothing here except a fresh availability pass.
            UpdateDisable();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private bool OnQuery(AskFlag query)
        {
            // Always answers the query, with the flag read from the duel.
            query.HasFlag = this.HasFlag(query.DuelFlag);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private bool OnQuery(ReplaceCardQuery msg)
        {
            // ReplaceCard takes a list, so the single id is wrapped. An invalid action returns
            // false and is not queued.
            var cardIdList = new List<int>();
            cardIdList.Add(msg.CardId);
            var action = new EvtaRel.Duel.Action.ReplaceCard(PlayerNo, cardIdList);
            if (!duelModule.IsValidAction(action))
                return false;

            duelModule.AddDuelAction(action);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(ZenviRen.Presentation.ShowCenterCardFromLibraryMessage msg)
        {
            if (handBehaviour == null)
                return;

            // Library reveals for the other player are ignored.
            if (msg.Player != PlayerNo)
                return;

            handBehaviour.ShowCenterCardFromLibrary(msg.CardToShow, msg.OnInitialize, msg.OnComplete, msg.IsRemove, msg.RemoveDelay);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(UseCard msg)
        {
            if (hand == null)
                return;

            // Only the model is updated here; the card's view is not touched by this handler.
            hand.RemoveCard(msg.CardID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(RemoveCard msg)
        {
            // A discard makes the local leader speak a CardSwitch line for 2.5 seconds before the
            // card leaves the model.
            if (msg.IsDiscard)
            {
                var speech = new LeaderNormalSpeech();
                speech.SpeechType = SpeechType.CardSwitch;
                speech.Duration = 2.5f;
                speech.BubbleType = ZenviRen.Cutscene.SpeechBubbleType.Talk;
                speech.SpeechTarget = SpeechTarget.My;
                speech.LeaderName = battlefield.MyLeader.Name;
                speech.Dispatch();
            }
            hand.RemoveCard(msg.CardID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler("CardSprite")]
        private void OnHandle(MVUIClick msg)
        {
            // Searching the parents lets a click on any child sprite of a card reach its
            // HandCardBehaviour.
            var handCardBehaviour = msg.GameObject.GetComponentInParent<HandCardBehaviour>();
            if (handCardBehaviour == null)
                return;

            // A click that ends a drag does not open the detail view.
            if (handCardBehaviour.IsDragging())
                return;

            // BUG #32577, #32579 관전 중 상대 손패 클릭 시 핸드상 위에 변형 카드의 경우 입수정보가 노출되는 이슈가 있음. 클라에서 차단
            if (IsObserveMode && handCardBehaviour.isFlipped)
                return;

            var card = this.GetCard(handCardBehaviour.CardId);
            if (card == null)
                return;

            // Cards marked for discard never open the detail view.
            if (card.IsMarkedDiscard)
                return;
            // Using the card needs valid slots, my turn and no observe mode. Replacing it needs
            // the card to allow it, the duel to lack DisableCardReplace, and no observe mode.
            detailCardModule.Open(
                card.GetCardDesc(),
                card.GetValidSlotCount(duelModule) > 0 && IsMyTurnAndPhase && !IsObserveMode, // useFunctionEnabled,
                false, // isContradiction
                !IsObserveMode, // isSocimeoterionMode
                card.IsAbleToReplace && !HasFlag(EvtaRel.Duel.DuelFlag.DisableCardReplace) && !IsObserveMode, // isReplaceMode
                msg.GameObject.transform.position // inputPosition
                );

            // 상세보기 카드 바뀌었을 때 카드 배경 클릭할 때 사이드 팔레트 뜨는 문제 해결
            handCardBehaviour.SetDetail();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler("DetailCard")]
        private void DetailClick(MVUIClick msg)
        {
            // Clicking the detail card opens the character modal for the name the detail module
            // currently shows, then plays the click sound.
            var openAboutCharacter = new ZenviRen.UI.Modal.ModalModule.OpenAboutCharacter();
            openAboutCharacter.CardName = detailCardModule.GetCardName();
            openAboutCharacter.IsRelativeCardPopup = true;
            openAboutCharacter.Dispatch();

            ZenviRen.Sound.SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click, this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandlePresentation(ZenviRen.Presentation.ShowCenterCardFromHandMessage msg)
        {
            // Only requests for this module's own player are shown.
            if (msg.Player == PlayerNo)
                handBehaviour.ShowCenterCardFromHand(msg.CardToShow);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasFlag(EvtaRel.Duel.DuelFlag flag)
        {
            // Flags live on the duel itself; this only forwards the lookup.
            return duelModule.Duel.HasFlag(flag);
        }
    }
}

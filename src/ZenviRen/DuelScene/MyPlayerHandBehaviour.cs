/*
 * Presents the local player's hand: it spawns card views from a pool, animates draws from the
 * library, lays cards out along a slanted line, and handles message-driven removal, discard,
 * hiding and drag-to-swap. Draw requests go through a queue that Update drains one at a time,
 * spaced by a configured delay, and each draw goes through a face-up path with a detail card and
 * change effect or a face-down path for observers. The hand's child order under this transform is
 * the layout order: CalculatePosition turns a sibling index and the child count into a local slot,
 * and RearrangeAll tweens every settled card to its slot. Cards that leave are moved under
 * removeRoot before they are destroyed, and their release points are cached so later disappear
 * effects can still be placed.
 */
using System;
using System.Collections.Generic;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Localization;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using ZenviRen.UI;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using static MVUIInputModule;
using UnityEngine;
using DrawSound = ZenviRen.Sound.DrawSound;

namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    internal partial class MyPlayerHandBehaviour : MonoBehaviour
    {
        /// <summary>
        /// One queued draw request, holding the DrawCard arguments until Update dequeues it and
        /// passes them to the draw path.
        /// </summary>
        public struct DrawParameter
        {
            public CardDesc CardDesc;
            public int LibraryCount;
            public int Index;
            public HandCard AddedCard;
            public DrawSound Sound;
        }

        /// <summary>
        /// Cards this component tracks, in the order they were added rather than in layout order;
        /// lookups by card id return the first match.
        /// </summary>
        private List<HandCardBehaviour> cards;
        private HandCardPool cardPool;
        private RectTransform handDrawRoot;
        /// <summary>
        /// Release point of each card id that left the hand through UseCard or RemoveCard, so
        /// GetReleasedPoint still has a position after the card object is gone; DrawCard and
        /// PutCard drop the entry when that id comes back.
        /// </summary>
        private Dictionary<int, Vector2> releasedPositionCache;
        private Queue<DrawParameter> drawCardQueue;
        /// <summary>
        /// Seconds left before the next queued draw may start; Update counts it down and only
        /// dequeues once it is zero or below.
        /// </summary>
        private float drawDelay;
        [SceneObject("Root/MyPlayerHandLayer/RemoveRoot")] private Transform removeRoot;
        [SceneObject("Root/GameCamera")] private Camera gameCamera;
        [SceneObject("Root/Front Layers")] private Canvas frontLayersCanvas;
        private bool isHide;
        /// <summary>
        /// Set while a discard animation runs and cleared when its final sequence completes;
        /// Collide refuses swaps while it is set.
        /// </summary>
        private bool isDiscardingSomething;
        /// <summary>
        /// Set from the isPvp argument of Initialize; together with observe-show-hand mode it
        /// decides whether spawned hand cards show their watch marker.
        /// </summary>
        private bool isWatchVisualized;
        private MyPlayerHandModule module;
        private DetailCardDragHandler handler;
        private ParticleSystem cardInReadyEffect;
        private CanvasGroup cardInReadyCanvasGroup;

        /// <summary>
        /// Seconds into the current glow cycle, wrapped at the configured GlowTime in Update.
        /// </summary>
        public float CurrentGlowTime { get; private set; }

        /// <summary>
        /// Flips each time CurrentGlowTime wraps, so it alternates between true and false on every
        /// glow cycle.
        /// </summary>
        public bool IsAtBackCycle { get; private set; }

        public bool IsHide
        {
            get
            {
                return this.isHide;
            }
        }

        /// <summary>
        /// Built lazily on first use, this root holds the dummy cards that fly in during draws; it
        /// sits right after "OpponentDetailCardShow" in sibling order and copies this hand's local
        /// position, rotation and scale so dummies and hand cards share one coordinate frame.
        /// </summary>
        private RectTransform HandDrawRoot
        {
            get
            {
                if (this.handDrawRoot == null)
                {
                    GameObject rootObject = new GameObject("HandDrawRoot", new Type[]
                    {
                        typeof(RectTransform)
                    });
                    DuelSceneMainModule duelSceneMainModule = GameSystem.FindModule<DuelSceneMainModule>();
                    Transform detailCardShow = duelSceneMainModule.FrontLayersTransform.FindChildByName("OpponentDetailCardShow");
                    this.handDrawRoot = rootObject.GetComponent<RectTransform>();
                    this.handDrawRoot.SetParent(detailCardShow.parent);
                    this.handDrawRoot.SetSiblingIndex(detailCardShow.GetSiblingIndex() + 1);
                    RectTransform handRect = base.gameObject.GetComponent<RectTransform>();
                    this.handDrawRoot.localPosition = handRect.localPosition;
                    this.handDrawRoot.localRotation = handRect.localRotation;
                    this.handDrawRoot.localScale = handRect.localScale;
                }
                return this.handDrawRoot;
            }
        }

        /// <summary>
        /// Counts every child of the hand transform, not only tracked cards, so any object parented
        /// here (such as a library-to-center holder) shifts the computed slots until it is removed
        /// or reparented.
        /// </summary>
        private int Count
        {
            get
            {
                return base.transform.childCount;
            }
        }

        private MyPlayerHandModule Module
        {
            get
            {
                return this.module ?? (this.module = GameSystem.FindModule<MyPlayerHandModule>());
            }
        }

        private void Awake()
        {
            GameSystem.RegisterObject(this, null);
            this.cards = new List<HandCardBehaviour>();
            this.CurrentGlowTime = 0f;
            this.IsAtBackCycle = false;
            this.drawDelay = 0f;
            this.drawCardQueue = new Queue<MyPlayerHandBehaviour.DrawParameter>();
            this.releasedPositionCache = new Dictionary<int, Vector2>();
        }

        private void OnDestroy()
        {
            GameSystem.UnregisterObject(this, null);
        }

        private void Update()
        {
            // Nothing runs until the data tables are loaded, because both the glow time and the
            // draw spacing come from presentation data.
            if (DB.IsInitialized)
            {
                this.CurrentGlowTime += Time.deltaTime;
                // The ratio check wraps the timer only after it passes one full cycle; with
                // GlowTime 2 and the timer at 2.1, it becomes 0.1 and IsAtBackCycle flips.
                if (this.CurrentGlowTime / PresentationDataRepository.Data.PlayerHand.GlowTime > 1f)
                {
                    this.CurrentGlowTime %= PresentationDataRepository.Data.PlayerHand.GlowTime;
                    this.IsAtBackCycle = !this.IsAtBackCycle;
                }
                if (this.drawDelay > 0f)
                {
                    this.drawDelay -= Time.deltaTime;
                }
                else
                {
                    // At most one queued draw starts per expired delay; three queued draws with
                    // AddMyHandCardDuration 0.3 start roughly at 0, 0.3 and 0.6 seconds.
                    if (this.drawCardQueue.Count > 0)
                    {
                        MyPlayerHandBehaviour.DrawParameter drawParameter = this.drawCardQueue.Dequeue();
                        // The face-down observer path runs only in observe mode, for a card that
                        // is not visible, when the observer is not allowed to see the hand;
                        // everything else gets the full face-up draw.
                        if (this.Module.IsObserveMode && !drawParameter.CardDesc.IsVisible && !this.Module.IsObserveModeShowHand)
                        {
                            this.DrawCardObserve(drawParameter.CardDesc, drawParameter.LibraryCount, drawParameter.Index, drawParameter.AddedCard, drawParameter.Sound);
                        }
                        else
                        {
                            this.DrawCardInternal(drawParameter.CardDesc, drawParameter.LibraryCount, drawParameter.Index, drawParameter.AddedCard, drawParameter.Sound);
                        }
                        // The delay is set only when more draws are waiting, so a lone draw after
                        // an empty queue starts on the next frame without waiting.
                        if (this.drawCardQueue.Count > 0)
                        {
                            this.drawDelay = PresentationDataRepository.Data.PlayerHand.AddMyHandCardDuration;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Must run before any card is created: CreateHandCard logs and returns null without the
        /// pool, and every HandCardBehaviour is initialized with the shared ready effect and its
        /// canvas group created here.
        /// </summary>
        public void Initialize(HandCardPool pool, bool isPvp)
        {
            this.cardPool = pool;
            this.isWatchVisualized = isPvp;
            Transform handLayer = GameObjectEx.Find<Transform>("Root/MyPlayerHandLayer");
            this.cardInReadyEffect = EffectPrefabPool.Instantiate("Prefabs/FX/Fx_Handcard_loop", handLayer, null).GetComponent<ParticleSystem>();
            this.cardInReadyCanvasGroup = this.cardInReadyEffect.GetOrAddComponent<CanvasGroup>();
            this.cardInReadyEffect.gameObject.SetActive(false);
            this.handler = base.GetComponent<DetailCardDragHandler>();
            this.handler.Initialize();
        }

        public void DrawCard(CardDesc cardDesc, int libraryCount, int index, HandCard addedCard, DrawSound sound = DrawSound.Single)
        {
            MyPlayerHandBehaviour.DrawParameter item = default(MyPlayerHandBehaviour.DrawParameter);
            item.CardDesc = cardDesc;
            item.LibraryCount = libraryCount;
            item.Index = index;
            item.AddedCard = addedCard;
            item.Sound = sound;
            this.drawCardQueue.Enqueue(item);
            // The card id is re-entering the hand, so any release point cached from an earlier
            // exit no longer applies.
            this.releasedPositionCache.Remove(cardDesc.CardId);
        }

        /// <summary>
        /// Adds a card straight to the hand without the library flight; with showAnimation it
        /// starts a quarter of the screen height below its slot and tweens up over
        /// NoLibraryDuration, otherwise it is placed and set neutral at once.
        /// </summary>
        public void PutCard(CardDesc cardDesc, HandCard handCard, bool showAnimation = true)
        {
            CardData cardData = CardDataRepository.GetCardData(cardDesc.Name);
            this.releasedPositionCache.Remove(cardDesc.CardId);
            GameObject cardObject = this.CreateHandCard(cardDesc, cardData, handCard);
            CardView cardView = cardObject.GetComponentInChildren<CardView>();
            HandCardBehaviour behaviour = cardObject.GetComponent<HandCardBehaviour>();
            this.cards.Add(behaviour);
            float cardScale = PresentationDataRepository.Data.PlayerHand.CardScale;
            // SetParent in CreateHandCard makes the new card the last child, so this is the last
            // slot in a hand that already counts the new card.
            Vector3 slotPosition = this.CalculatePosition(cardObject.transform.GetSiblingIndex(), null);
            if (showAnimation)
            {
                cardObject.transform.localPosition = slotPosition - new Vector3(0f, (float)Screen.height / 4f, 0f);
            }
            else
            {
                cardObject.transform.localPosition = slotPosition;
            }
            cardObject.transform.localRotation = Quaternion.identity;
            cardObject.transform.localScale = new Vector3(cardScale, cardScale, 1f);
            AskFlag askFlag = new AskFlag
            {
                DuelFlag = DuelFlag.UseHandCardEffect
            };
            // The mask effect and hidden card info apply only when the flag query succeeds and the
            // flag is set; a failed query leaves the card looking normal.
            if (askFlag.Query(null) && askFlag.HasFlag)
            {
                cardView.SetVisibleCardInfo(false);
                GameObject maskEffect = EffectPrefabPool.Spawn("Prefabs/FX/Fx_Handcard_Mask_001", cardView.gameObject.FindChild("temporary").transform, null);
                maskEffect.transform.localPosition = Vector3.zero;
                maskEffect.transform.localRotation = Quaternion.identity;
                maskEffect.transform.localScale = Vector3.one;
            }
            // The new card is excluded so it keeps its own start position and tween while the
            // other cards slide to make room.
            this.RearrangeAll(behaviour, null);
            if (showAnimation)
            {
                Sequence sequence = DOTween.Sequence();
                Tweener tweener = cardObject.transform.DOLocalMove(slotPosition, PresentationDataRepository.Data.PlayerHand.NoLibraryDuration, false).SetEase(PresentationDataRepository.Data.PlayerHand.NoLibraryEase);
                sequence.Join(tweener);
                sequence.OnComplete(delegate()
                {
                    behaviour.SetNeutral();
                });
                global::ZenviRen.Presentation.Holder.Add(sequence);
                sequence.Play<Sequence>();
            }
            else
            {
                behaviour.SetNeutral();
            }
        }

        /// <summary>
        /// Swaps the hand card for a detail card at the same world position, turned -180 degrees on
        /// Y, destroys the hand card and the detail card's HitBox component, and hands the detail
        /// card to the hand-to-center animation.
        /// </summary>
        public void ShowCenterCardFromHand(CardDesc cardDesc)
        {
            HandCardBehaviour card = this.GetCard(cardDesc.CardId);
            CardData cardData = CardDataRepository.GetCardData(cardDesc);
            CardView cardView = this.CreateDetailCard(cardDesc, cardData, base.transform);
            Transform detailTransform = cardView.transform;
            detailTransform.localScale = Vector3.one * PresentationTimingConstants.FitDetailToHandScale;
            detailTransform.position = card.transform.position;
            detailTransform.localRotation = Quaternion.identity;
            detailTransform.Rotate(0f, -180f, 0f);
            UnityEngine.Object.Destroy(card.gameObject);
            MVUIAssistant hitBox = cardView.transform.FindChildByPath<MVUIAssistant>("HitBox");
            UnityEngine.Object.Destroy(hitBox);
            Sequence sequence = HandSequence.HandToCenter(detailTransform);
            global::ZenviRen.Presentation.Holder.Add(sequence);
        }

        /// <summary>
        /// Shows a library card flying to the center without it joining the hand: it builds the
        /// same holder, detail, loop effect and dummy set as the face-up draw, then destroys the
        /// holder and dummy after the flight plus removeDelay seconds (1 if none is given).
        /// </summary>
        public void ShowCenterCardFromLibrary(CardDesc cardDesc, Action<GameObject> onInit, Action onComplete, bool isRemove, float? removeDelay)
        {
            CardData cardData = CardDataRepository.GetCardData(cardDesc.Name);
            GameObject holder = this.CreateHandCard(cardDesc, cardData, new HandCard(cardDesc));
            holder.SetActive(false);
            CardView detail = this.CreateDetailCard(cardDesc, cardData, holder.transform);
            detail.transform.localScale = Vector3.one * PresentationTimingConstants.FitDetailToHandScale;
            detail.SetActive(false);
            GameObject handcardEffect = EffectTool.PlayLoop("Prefabs/FX/Fx_Handcard", holder.transform, null);
            handcardEffect.transform.localPosition = Vector3.zero;
            handcardEffect.transform.localRotation = Quaternion.identity;
            handcardEffect.transform.localScale = Vector3.one;
            handcardEffect.SetActive(false);
            // onInit is called twice, first with the holder and then with the dummy, so callers
            // see both objects before any animation starts.
            if (onInit != null)
            {
                onInit(holder);
            }
            GameObject dummy = new GameObject("Dummy: " + cardDesc.Name, new Type[]
            {
                typeof(RectTransform)
            });
            dummy.transform.SetParent(this.HandDrawRoot);
            dummy.transform.SetAsFirstSibling();
            CardView dummyCardView = this.CreateDummyCard(cardDesc, cardData, dummy.transform);
            dummy.SetActive(false);
            if (onInit != null)
            {
                onInit(dummy);
            }
            // Hit boxes on the holder, detail and dummy are turned off so none of them take
            // pointer input during the flight; nothing here turns them back on because the objects
            // are destroyed at the end.
            foreach (MVUIAssistant mvuiAssistant in new List<MVUIAssistant>
            {
                holder.transform.FindChildByPath<MVUIAssistant>("HitBox"),
                detail.transform.FindChildByPath<MVUIAssistant>("HitBox"),
                dummyCardView.transform.FindChildByPath<MVUIAssistant>("HitBox")
            })
            {
                mvuiAssistant.enabled = false;
            }
            Sequence sequence = HandSequence.LibraryToCenter(holder.transform, dummy.transform, base.transform);
            sequence.AppendIntervalFix(removeDelay.HasValue ? removeDelay.Value : 1f);
            sequence.AppendCallbackFix(delegate()
            {
                if (onComplete != null)
                {
                    onComplete();
                }
                UnityEngine.Object.Destroy(dummy);
                UnityEngine.Object.Destroy(holder);
                // With isRemove, a card-destroy effect plays on the front layers canvas at
                // anchored position (0, 91) scaled by 3 once the holder is gone.
                if (isRemove)
                {
                    PlayableDirectorHelper playableDirectorHelper = DirectorTool.PlayOnce("Prefabs/FX/Fx_Duel_CardDestroy", this.frontLayersCanvas.transform, null, null, true);
                    RectTransform effectRect = playableDirectorHelper.GetOrAddComponent<RectTransform>();
                    effectRect.anchoredPosition = new Vector2(0f, 91f);
                    effectRect.localScale = Vector3.one * 3f;
                }
            });
            // The holder is moved to the last child of the hand, after the sequence was built, and
            // is never added to cards, so RearrangeAll does not move it.
            holder.transform.SetAsLastSibling();
            global::ZenviRen.Presentation.Holder.Add(sequence);
        }

        /// <summary>
        /// Returns false both when the card is not above the hand and when no tracked card has this
        /// id.
        /// </summary>
        public bool IsAboveHand(int cardId)
        {
            foreach (HandCardBehaviour handCardBehaviour in this.cards)
            {
                if (handCardBehaviour.CardId == cardId)
                {
                    return handCardBehaviour.IsAboveHand;
                }
            }
            return false;
        }

        public HandCardBehaviour GetCard(int cardId)
        {
            foreach (HandCardBehaviour handCardBehaviour in this.cards)
            {
                if (handCardBehaviour.CardId == cardId)
                {
                    return handCardBehaviour;
                }
            }
            return null;
        }

        public GameObject GetCardObject(int cardId)
        {
            foreach (HandCardBehaviour handCardBehaviour in this.cards)
            {
                if (handCardBehaviour.CardId == cardId)
                {
                    return handCardBehaviour.gameObject;
                }
            }
            return null;
        }

        /// <summary>
        /// Converts the local slot into world space; overrideHandCount lets a caller ask where a
        /// slot would be in a hand of a different size.
        /// </summary>
        public Vector3 GetHandCardPosition(int index, int? overrideHandCount = null)
        {
            return base.transform.TransformPoint(this.CalculatePosition(index, overrideHandCount));
        }

        /// <summary>
        /// Face-up draw: the card flies from the library to the center as a dummy, holds for
        /// HoldDuration, then travels to its hand slot while a change effect swaps the detail view
        /// for the hand view partway through.
        /// </summary>
        private void DrawCardInternal(CardDesc cardDesc, int libraryCount, int index, HandCard addedCard, DrawSound sound)
        {
            CardData cardData = CardDataRepository.GetCardData(cardDesc.Name);
            GameObject cardObject = this.CreateHandCard(cardDesc, cardData, addedCard);
            CardView handView = cardObject.GetComponentInChildren<CardView>();
            HandCardBehaviour behaviour = cardObject.GetComponent<HandCardBehaviour>();
            // The hand card, its detail card and the loop effect all start inactive; the sequences
            // and the change effect are what reveal them.
            cardObject.SetActive(false);
            CardView detailView = this.CreateDetailCard(cardDesc, cardData, cardObject.transform);
            detailView.transform.localScale = Vector3.one * PresentationTimingConstants.FitDetailToHandScale;
            Melvezo.ComponentExtMethod.SetActive(detailView, false);
            GameObject effectObj = EffectTool.PlayLoop("Prefabs/FX/Fx_Handcard", cardObject.transform, null);
            effectObj.transform.localPosition = Vector3.zero;
            effectObj.transform.localRotation = Quaternion.identity;
            effectObj.transform.localScale = Vector3.one;
            effectObj.SetActive(false);
            GameObject dummy = new GameObject("Dummy: " + cardDesc.Name, new Type[]
            {
                typeof(RectTransform)
            });
            dummy.transform.SetParent(this.HandDrawRoot);
            dummy.transform.SetAsFirstSibling();
            CardView dummyCardView = this.CreateDummyCard(cardDesc, cardData, dummy.transform);
            dummy.SetActive(false);
            // The dummy is recorded on the card behaviour, tying the hand card to the object that
            // stands in for it during the flight.
            behaviour.RelatedDummy = dummy;
            float holdDuration = PresentationDataRepository.Data.PlayerHand.HoldDuration;
            Sequence seq = DOTween.Sequence();
            List<MVUIAssistant> uiAssistants = new List<MVUIAssistant>();
            uiAssistants.Add(cardObject.transform.FindChildByPath<MVUIAssistant>("HitBox"));
            uiAssistants.Add(detailView.transform.FindChildByPath<MVUIAssistant>("HitBox"));
            uiAssistants.Add(dummyCardView.transform.FindChildByPath<MVUIAssistant>("HitBox"));
            // All three hit boxes stay off for the whole draw and are turned back on in the final
            // OnComplete.
            foreach (MVUIAssistant mvuiassistant in uiAssistants)
            {
                mvuiassistant.enabled = false;
            }
            // The card is tracked at once so GetCard and RemoveCard can find it mid-draw;
            // RearrangeAll skips cards that report IsDrawing.
            this.cards.Add(behaviour);
            Sequence sequence = HandSequence.LibraryToCenter(cardObject.transform, dummy.transform, base.transform);
            // Moving the card to the last child before computing its target gives it the last slot
            // in the hand.
            cardObject.transform.SetAsLastSibling();
            Sequence toHandSequence = HandSequence.CenterToMyHand(cardObject.transform, dummy.transform, this.CalculatePosition(cardObject.transform.GetSiblingIndex(), null));
            // When the flight to the hand ends, the dummy's card view goes back to the pool and
            // the dummy object is destroyed.
            toHandSequence.OnComplete(delegate()
            {
                this.cardPool.DespawnCard(dummyCardView.gameObject.name, dummyCardView);
                UnityEngine.Object.Destroy(dummy.gameObject);
            });
            seq.Append(sequence);
            seq.AppendIntervalFix(holdDuration);
            // After the hold, the detail view is shown and the other cards are laid out for index
            // + 1 cards; with index 3 they are spaced as a hand of 4.
            seq.AppendCallbackFix(delegate()
            {
                Melvezo.ComponentExtMethod.SetActive(detailView, true);
                this.RearrangeAll(behaviour, index + 1);
            });
            // toHandSequence is joined to the step just appended, so it runs alongside the
            // post-hold callback rather than after a further gap.
            seq.Join(toHandSequence);
            bool changeDone = false;
            seq.OnUpdate(delegate()
            {
                // ElapsedPercentage runs from 0 to 1, so ChangeToHandCardTiming is a fraction of
                // the whole sequence; changeDone makes the change effect start only once even
                // though OnUpdate fires every frame.
                if (seq.ElapsedPercentage(true) > PresentationDataRepository.Data.PlayerHand.ChangeToHandCardTiming)
                {
                    if (!changeDone)
                    {
                        GameObject detailObj = detailView.gameObject;
                        changeDone = true;
                        HandSequence.ChangingEffect(detailObj, handView.gameObject, effectObj, delegate()
                        {
                            // The detail card goes back to the pool only if its object still
                            // exists when the change effect finishes; the loop effect is destroyed
                            // either way.
                            if (detailObj != null)
                            {
                                this.cardPool.DespawnCard(detailView.gameObject.name, detailView);
                            }
                            EffectTool.Destroy(effectObj);
                        }).Play<Sequence>();
                    }
                }
            });
            // The module is read into a local before the callback, and the null check inside lets
            // the callback end cleanly if no module was found.
            MyPlayerHandModule playerHand = this.Module;
            seq.OnComplete(delegate()
            {
                foreach (MVUIAssistant mvuiassistant2 in uiAssistants)
                {
                    mvuiassistant2.enabled = true;
                }
                // The box collider was created disabled in CreateHandCard; enabling it here is
                // what lets Collide raycasts find this card after the draw.
                behaviour.Collider.enabled = true;
                behaviour.SetNeutral();
                MyPlayerHandModule playerHandModule = playerHand;
                if (playerHandModule != null)
                {
                    playerHandModule.UpdateDisable();
                }
            });
            seq.Play<Sequence>();
            global::ZenviRen.Presentation.Holder.Add(seq);
        }

        /// <summary>
        /// Face-down draw for observers: no detail card or change effect, the card is marked
        /// flipped, and a single library-to-hand flight replaces the center stop and hold.
        /// </summary>
        private void DrawCardObserve(CardDesc cardDesc, int libraryCount, int index, HandCard addedCard, DrawSound sound)
        {
            CardData cardData = CardDataRepository.GetCardData(cardDesc.Name);
            GameObject cardObject = this.CreateHandCard(cardDesc, cardData, addedCard);
            HandCardBehaviour behaviour = cardObject.GetComponent<HandCardBehaviour>();
            cardObject.SetActive(false);
            GameObject dummy = new GameObject("Dummy: " + cardDesc.Name, new Type[]
            {
                typeof(RectTransform)
            });
            dummy.transform.SetParent(this.HandDrawRoot);
            dummy.transform.SetAsFirstSibling();
            CardView dummyCardView = this.CreateDummyCard(cardDesc, cardData, dummy.transform);
            dummy.SetActive(false);
            behaviour.RelatedDummy = dummy;
            behaviour.isFlipped = true;
            Sequence sequence = DOTween.Sequence();
            List<MVUIAssistant> uiAssistants = new List<MVUIAssistant>();
            uiAssistants.Add(cardObject.transform.FindChildByPath<MVUIAssistant>("HitBox"));
            uiAssistants.Add(dummyCardView.transform.FindChildByPath<MVUIAssistant>("HitBox"));
            foreach (MVUIAssistant mvuiassistant in uiAssistants)
            {
                mvuiassistant.enabled = false;
            }
            this.cards.Add(behaviour);
            // The target slot is computed before SetAsLastSibling; the card is already the last
            // child of the hand from CreateHandCard, so it is the last slot.
            Sequence toHandSequence = HandSequence.LibraryToHand(cardObject.transform, dummy.transform, base.transform, this.CalculatePosition(cardObject.transform.GetSiblingIndex(), null));
            cardObject.transform.SetAsLastSibling();
            toHandSequence.OnComplete(delegate()
            {
                this.cardPool.DespawnCard(dummyCardView.gameObject.name, dummyCardView);
                UnityEngine.Object.Destroy(dummy.gameObject);
            });
            // The rearrange callback is appended first so the other cards start moving, laid out
            // for index + 1 cards, as the flight begins.
            sequence.AppendCallbackFix(delegate()
            {
                this.RearrangeAll(behaviour, index + 1);
            });
            sequence.Join(toHandSequence);
            MyPlayerHandModule playerHand = this.Module;
            sequence.OnComplete(delegate()
            {
                foreach (MVUIAssistant mvuiassistant2 in uiAssistants)
                {
                    mvuiassistant2.enabled = true;
                }
                behaviour.Collider.enabled = true;
                behaviour.SetNeutral();
                MyPlayerHandModule playerHandModule = playerHand;
                if (playerHandModule != null)
                {
                    playerHandModule.UpdateDisable();
                }
            });
            sequence.Play<Sequence>();
            global::ZenviRen.Presentation.Holder.Add(sequence);
        }

        /// <summary>
        /// Builds the container that every hand card lives in: a RectTransform object parented to
        /// this hand, a disabled box collider for swap raycasts, a pooled hand card view and a
        /// HandCardBehaviour; it returns null and logs an error if any input or the pool is
        /// missing.
        /// </summary>
        private GameObject CreateHandCard(CardDesc cardDesc, CardData cardData, HandCard card)
        {
            if (cardDesc == null || cardData == null || card == null)
            {
                Trace.Error(string.Concat(new object[]
                {
                    "입력 인자가 null입니다: ",
                    cardDesc == null,
                    " ",
                    cardData == null,
                    " ",
                    card == null
                }));
                return null;
            }
            if (this.cardPool == null)
            {
                Trace.Error("카드풀이 없습니다");
                return null;
            }
            GameObject cardObject = new GameObject("CardSprite: " + cardDesc.Name, new Type[]
            {
                typeof(RectTransform)
            });
            cardObject.transform.SetParent(base.transform);
            BoxCollider boxCollider = cardObject.AddComponent<BoxCollider>();
            // The collider size is taken as given; it stays disabled until a draw finishes and
            // turns it on.
            boxCollider.size = new Vector3(130f, 230f, 1f);
            boxCollider.enabled = false;
            CardView cardView = this.cardPool.SpawnCard(cardDesc.Name, cardDesc.Level, cardData, MyPlayerHandModule.CardUsage.Hand, cardObject.transform);
            // The watch marker is shown only in PvP or when an observer may see the hand, and then
            // it follows the card's visibility flag.
            if (this.isWatchVisualized || this.Module.IsObserveModeShowHand)
            {
                cardView.VisibleWatchMarker = cardDesc.IsVisible;
            }
            HandCardBehaviour handCardBehaviour = cardObject.AddComponent<HandCardBehaviour>();
            handCardBehaviour.Initialize(card, this.cardInReadyEffect, this.cardInReadyCanvasGroup);
            return cardObject;
        }

        /// <summary>
        /// Detail and dummy cards come from the same pool as hand cards and differ only in the
        /// usage value passed to SpawnCard.
        /// </summary>
        private CardView CreateDetailCard(CardDesc cardDesc, CardData cardData, Transform holder)
        {
            return this.cardPool.SpawnCard(cardDesc.Name, cardDesc.Level, cardData, MyPlayerHandModule.CardUsage.Detail, holder);
        }

        private CardView CreateDummyCard(CardDesc cardDesc, CardData cardData, Transform holder)
        {
            return this.cardPool.SpawnCard(cardDesc.Name, cardDesc.Level, cardData, MyPlayerHandModule.CardUsage.Dummy, holder);
        }

        private Vector3 CalculatePosition(int index, int? overrideHandCount = null)
        {
            int handCount = overrideHandCount ?? this.Count;
            // Unit vector tilted by CardAngle degrees. Each card steps
            // CardGap along this vector, so the hand lies on a slanted line, not a horizontal one.
            Vector3 direction = new Vector3(1f, Mathf.Tan(PresentationDataRepository.Data.PlayerHand.CardAngle * Mathf.Deg2Rad), 0f);
            direction.Normalize();
            // Index offsets are centred on zero: in a hand of 5, index 0 gives -2 and index 4
            // gives +2; in a hand of 4, index 0 gives -1.5.
            float offsetFromCenter = (float)index - ((float)handCount - 1f) / 2f;
            return PresentationDataRepository.Data.PlayerHand.CenterPosition + PresentationDataRepository.Data.PlayerHand.CardGap * direction * offsetFromCenter;
        }

        /// <summary>
        /// Tweens one card to the slot of its current sibling index; the tween is returned so
        /// RearrangeAll can join it into one sequence.
        /// </summary>
        private Tween Rearrange(HandCardBehaviour target, int? overrideHandCount = null)
        {
            Vector3 targetPosition = this.CalculatePosition(target.transform.GetSiblingIndex(), overrideHandCount);
            Tweener tweener = target.transform.DOLocalMove(targetPosition, PresentationDataRepository.Data.PlayerHand.OtherCardsMoveDuration, false);
            tweener.SetEase(PresentationDataRepository.Data.PlayerHand.OtherCardsMoveEase);
            return tweener;
        }

        /// <summary>
        /// Moves every tracked card to its slot at once, except the given card, cards still drawing
        /// and the card being dragged, so those keep following their own animation or the pointer.
        /// </summary>
        private void RearrangeAll(HandCardBehaviour exception = null, int? overrideHandCount = null)
        {
            Sequence sequence = DOTween.Sequence();
            foreach (HandCardBehaviour handCardBehaviour in this.cards)
            {
                if (!(handCardBehaviour == exception))
                {
                    if (!handCardBehaviour.IsDrawing())
                    {
                        if (!handCardBehaviour.IsDragging())
                        {
                            Tween tween = this.Rearrange(handCardBehaviour, overrideHandCount);
                            sequence.Join(tween);
                        }
                    }
                }
            }
            global::ZenviRen.Presentation.Holder.Add(sequence);
        }

        /// <summary>
        /// Sends a hand card back to the library: it flips and leaves the hand, rises by
        /// LocalMoveY, then is replaced by a clone of the library's bottom card that flies, turns
        /// and scales onto the library before it is destroyed.
        /// </summary>
        private void Discard(HandCardBehaviour target)
        {
            this.isDiscardingSomething = true;
            Transform libraryCard = GameSystem.FindModule<BattlefieldModule>().MyLibrary.GetBottomTransform();
            PlayerHandPresentationData playerHand = PresentationDataRepository.Data.PlayerHand;
            float localMoveY = playerHand.LocalMoveY;
            float localMoveDuration = playerHand.LocalMoveDuration;
            Ease localMoveEase = playerHand.LocalMoveEase;
            float duration = playerHand.ToLibraryMoveDuration;
            float rotateDuration = playerHand.ToLibraryRotateDuration;
            Ease moveEase = playerHand.ToLibraryMoveEase;
            Ease rotateEase = playerHand.ToLibraryRotateEase;
            Ease scaleEase = playerHand.ToLibraryScaleEase;
            Tweener tween = target.transform.DOLocalRotate(new Vector3(0f, 180f, 0f), 0.15f, RotateMode.Fast);
            global::ZenviRen.Presentation.Holder.Add(tween);
            target.SetDiscard();
            // Removing from the list and reparenting under removeRoot take the card out of both
            // the tracked cards and the child count at once, so later layouts ignore it while it
            // animates.
            this.cards.Remove(target);
            target.transform.SetParent(this.removeRoot);
            Tweener tweener = target.transform.DOLocalMoveY(localMoveY, localMoveDuration, false);
            tweener.SetRelative<Tweener>().SetEase(localMoveEase).OnComplete(delegate()
            {
                // The clone starts at the hand card's world pose turned 180 degrees on Y; its
                // scale is the card's scale times 100, and it is parented under the library card
                // as its first child before tweening to that card's position, rotation and scale.
                Transform instance = UnityEngine.Object.Instantiate<Transform>(libraryCard, target.transform.parent);
                instance.position = target.transform.position;
                instance.rotation = target.transform.rotation;
                instance.Rotate(0f, 180f, 0f);
                instance.localScale = target.transform.localScale * 100f;
                instance.SetParent(libraryCard.transform);
                instance.SetAsFirstSibling();
                this.cardPool.DespawnCard(target.CardView.gameObject.name, target.CardView);
                UnityEngine.Object.Destroy(target.gameObject);
                Sequence sequence = DOTween.Sequence();
                sequence.Join(instance.DOMove(libraryCard.position, duration, false).SetEase(moveEase));
                sequence.Join(instance.DORotate(libraryCard.rotation.eulerAngles, rotateDuration, RotateMode.Fast).SetEase(rotateEase));
                sequence.Join(instance.DOScale(libraryCard.localScale, duration).SetEase(scaleEase));
                sequence.OnComplete(delegate()
                {
                    // Clearing the flag only when the clone arrives keeps card swaps blocked for
                    // the whole discard animation.
                    this.isDiscardingSomething = false;
                    UnityEngine.Object.Destroy(instance.gameObject);
                });
                global::ZenviRen.Presentation.Holder.Add(sequence);
            });
            global::ZenviRen.Presentation.Holder.Add(tweener);
            AskFlag askFlag = new AskFlag
            {
                DuelFlag = DuelFlag.DisableDiscardSound
            };
            // The throw sound plays only when the flag query succeeds and discard sound is not
            // disabled.
            if (askFlag.Query(null) && !askFlag.HasFlag)
            {
                SoundModule.PlaySoundGroup("Bf_Card_Throw", 1f, null, 0f, null, null, false, false);
            }
        }

        /// <summary>
        /// Drag-to-swap: while a card is dragged, it takes the sibling index of any other hand card
        /// under the pointer and the rest of the hand is laid out again around it.
        /// </summary>
        private void Collide(HandCardBehaviour holder)
        {
            AskFlag askFlag = new AskFlag
            {
                DuelFlag = DuelFlag.DisableCardSwap
            };
            // Swapping proceeds only when no discard is running, the flag query succeeds and
            // swapping is not disabled.
            if (!(this.isDiscardingSomething || !(askFlag.Query(null) && !askFlag.HasFlag)))
            {
                Ray ray = this.gameCamera.ScreenPointToRay(Input.mousePosition);
                // The ray reaches 100 units from the game camera and returns every hit, so several
                // hand cards under the pointer can each trigger a swap in one call.
                RaycastHit[] hits = Physics.RaycastAll(ray, 100f);
                for (int i = 0; i < hits.Length; i++)
                {
                    RaycastHit raycastHit = hits[i];
                    HandCardBehaviour hitCard = raycastHit.transform.GetComponent<HandCardBehaviour>();
                    if (!(hitCard == null || holder.CardId == hitCard.CardId))
                    {
                        BoxCollider boxCollider = hitCard.Collider;
                        // The hit card's collider stays off until 70% of the rearrange duration
                        // has passed, so the card sliding away under the pointer cannot trigger
                        // another swap during most of its move.
                        boxCollider.enabled = false;
                        int siblingIndex = hitCard.transform.GetSiblingIndex();
                        // Setting the dragged card's sibling index shifts the cards between the
                        // two positions by one, and RearrangeAll then moves them to their new
                        // slots.
                        holder.transform.SetSiblingIndex(siblingIndex);
                        this.RearrangeAll(holder, null);
                        float otherCardsMoveDuration = PresentationDataRepository.Data.PlayerHand.OtherCardsMoveDuration;
                        Tween tween = DOVirtualEx.DelayedCallFix(otherCardsMoveDuration * 0.7f, delegate()
                        {
                            boxCollider.enabled = true;
                        }, false);
                        global::ZenviRen.Presentation.Holder.Add(tween);
                    }
                }
            }
        }

        /// <summary>
        /// Prefers the live card's release point, falls back to the cache filled when a card leaves
        /// the hand, and returns Vector2.zero if the id is in neither.
        /// </summary>
        private Vector2 GetReleasedPoint(int cardId)
        {
            HandCardBehaviour card = this.GetCard(cardId);
            return (card == null) ? this.releasedPositionCache.GetOrDefault(cardId, Vector2.zero) : card.ReleasedPoint;
        }

        [Handler]
        private void OnHandle(HideMyHand msg)
        {
            // The isHide guard keeps repeated hide messages from moving the hand down again, since
            // the 500-unit move is relative.
            if (!this.isHide)
            {
                this.isHide = true;
                Tweener tween = base.transform.DOLocalMoveY(-500f, PresentationTimingConstants.HudAppearDuration, false);
                tween.SetRelative<Tweener>().SetEase(Ease.OutBack);
                global::ZenviRen.Presentation.Holder.Add(tween);
            }
        }

        [Handler]
        private void OnHandle(ShowMyHand msg)
        {
            // Mirrors the hide handler: only a hidden hand moves back up, so the two relative
            // moves always cancel out.
            if (this.isHide)
            {
                this.isHide = false;
                Tweener tween = base.transform.DOLocalMoveY(500f, PresentationTimingConstants.HudAppearDuration, false);
                tween.SetRelative<Tweener>().SetEase(Ease.OutBack);
                global::ZenviRen.Presentation.Holder.Add(tween);
            }
        }

        [Handler]
        private void OnHandle(RearrangeCards msg)
        {
            this.RearrangeAll(null, null);
        }

        [Handler]
        private void OnHandle(ReleaseCard msg)
        {
            // Places the released card 300 units from its slot, on the side where it currently is:
            // a card at (0, 1000) with its slot at (0, 0) jumps to (0, 300).
            GameObject cardObject = this.GetCardObject(msg.CardId);
            Vector3 targetPosition = this.CalculatePosition(cardObject.transform.GetSiblingIndex(), null);
            Vector3 localPosition = cardObject.transform.localPosition;
            Vector3 toSlot = (targetPosition - localPosition).normalized;
            Vector3 awayFromSlot = -toSlot.normalized;
            cardObject.transform.localPosition = targetPosition + awayFromSlot * 300f;
        }

        [Handler]
        private void OnHandle(UseCard msg)
        {
            HandCardBehaviour card = this.GetCard(msg.CardID);
            if (!(card == null))
            {
                // The release point is cached before the card is destroyed so disappear and
                // reusable effects can still be placed at it.
                this.releasedPositionCache.Add(card.CardId, card.ReleasedPoint);
                this.cards.Remove(card);
                // Reparenting first removes the card from this hand's children at once, so
                // RearrangeAll lays out the remaining cards for the smaller count in this same
                // frame.
                card.transform.SetParent(this.removeRoot);
                this.cardPool.DespawnCard(card.CardView.gameObject.name, card.CardView);
                UnityEngine.Object.Destroy(card.gameObject);
                this.RearrangeAll(null, null);
            }
        }

        [Handler]
        private void OnHandle(RemoveCard msg)
        {
            HandCardBehaviour card = this.GetCard(msg.CardID);
            this.cards.Remove(card);
            if (!(card == null))
            {
                this.releasedPositionCache.Add(card.CardId, card.ReleasedPoint);
                // A card removed mid-draw is recovered from its draw state and forced onto the
                // immediate-removal path instead of the discard animation.
                if (card.IsDrawing())
                {
                    card.RemoveFailureRecover();
                    msg.IsDiscard = false;
                }
                // Every raycast target under the card is deactivated so the leaving card cannot be
                // hit while it is discarded or removed.
                RaycastTarget[] raycastTargets = card.GetComponentsInChildren<RaycastTarget>();
                int i = 0;
                while (i < raycastTargets.Length)
                {
                    RaycastTarget raycastTarget = raycastTargets[i];
                    raycastTarget.gameObject.SetActive(false);
                    i++;
                }
                if (msg.IsDiscard)
                {
                    this.Discard(card);
                }
                else
                {
                    card.transform.SetParent(this.removeRoot);
                    this.cardPool.DespawnCard(card.CardView.gameObject.name, card.CardView);
                    UnityEngine.Object.Destroy(card.gameObject);
                    this.RearrangeAll(null, null);
                }
            }
        }

        [Handler("CardSprite")]
        private void OnHandle(MVUIDrag msg)
        {
            // Drags are ignored in observe mode; otherwise the dragged object's HandCardBehaviour,
            // found on it or its parents, drives the swap check.
            if (!this.Module.IsObserveMode)
            {
                HandCardBehaviour draggedCard = msg.GameObject.GetComponentInParent<HandCardBehaviour>();
                this.Collide(draggedCard);
            }
        }

        [Handler]
        private void OnHandle(ChangeLanguageMessage msg)
        {
        }

        [Handler]
        private void OnHandle(PlayDisappearCard msg)
        {
            // The destroy effect is parented to removeRoot at the card's release point and scaled
            // to 1.05 times the selected-card scale.
            PlayableDirectorHelper playableDirectorHelper = DirectorTool.PlayOnce("Prefabs/FX/Fx_Duel_CardDestroy", this.removeRoot, null, null, true);
            RectTransform effectRect = playableDirectorHelper.GetOrAddComponent<RectTransform>();
            effectRect.anchoredPosition = this.GetReleasedPoint(msg.CardId);
            effectRect.localScale = Vector3.one * 1.05f * PresentationDataRepository.Data.PlayerHand.SelectCardScale;
        }

        [Handler]
        private void OnHandle(PlayReusableCard msg)
        {
            // Uses the same release point, parent and scale as the disappear effect, passed
            // through a presentation object that is dispatched rather than played here.
            PlayReuseableCardPresentation playReuseableCardPresentation = new PlayReuseableCardPresentation();
            playReuseableCardPresentation.CardPosition = this.GetReleasedPoint(msg.CardId);
            playReuseableCardPresentation.TargetTransform = this.removeRoot;
            playReuseableCardPresentation.CardScale = Vector3.one * 1.05f * PresentationDataRepository.Data.PlayerHand.SelectCardScale;
            playReuseableCardPresentation.Dispatch(null);
        }
    }
}

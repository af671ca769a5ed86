/*
 * Runs one card in the local player's hand through press, drag, release and discard marking,
 * driven by UI input messages on its "CardSprite". Press on the hit box moves Neutral to Down, and
 * a drag start moves it to Drag. Each drag update moves the card with the pointer, then
 * AttachGhost crossfades the card into a particle ghost as it rises above the hand, and
 * FlipIfPossible turns it face-down when pulled below. On pointer up, Release either marks the
 * card for replacement, dispatches ReleaseCard or returns it to the hand. UpdateDisable messages
 * separately set its grayscale and glow.
 */
using static ZenviRen.Data.DB;
using ZenviRen.Sound;
using ZenviRen.UI;
using EvtaRel.Duel;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using static MVUIInputModule;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    public partial class HandCardBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Draw is set by Initialize. Down and Drag are entered only from the press and drag-start
        /// handlers. Detail, Discard and Neutral are also set from outside through the Set methods.
        /// </summary>
        public enum State { Neutral, Draw, Down, Drag, Detail, Discard }

        private State state;
        private HandCard card;
        private RectTransform rect;
        private RectTransform parentRect;
        private ParticleSystem ghost;
        private CanvasGroup ghostCanvasGroup;
        private CanvasGroup canvasGroup;
        private Camera worldCamera;
        private DetailCardModule detailCard;
        private DuelSceneMainModule main;
        private MyPlayerHandModule handModule;
        /// <summary>
        /// Anchored position at drag start. AttachGhost and FlipIfPossible measure every drag
        /// offset from it.
        /// </summary>
        private Vector2 origin;
        /// <summary>
        /// Offset between the card and the pointer, kept for the whole drag so the card does not
        /// jump to the pointer.
        /// </summary>
        private Vector2 downPoint;
        /// <summary>
        /// Slope of the sloped line that decides "above the hand" and "below the hand". The line
        /// rises by this factor for each unit of horizontal drag.
        /// </summary>
        private float thresholdConst;
        private float selectedScale;
        private float selectedDuration;
        private Ease selectedEase;
        /// <summary>
        /// Null until GlowTime is first read, then it caches the repository value.
        /// </summary>
        private float? glowTime;
        private Ease? glowEase;
        private bool inputLock;

        #region Properties
        [HideInInspector]
        public int CardId { get; private set; }
        [HideInInspector]
        public CardView CardView { get; private set; }
        [HideInInspector]
        public bool IsAboveHand { get; private set; }
        [HideInInspector]
        public BoxCollider Collider { get; private set; }
        [HideInInspector]
        public GameObject HitBox { get; private set; }
        [HideInInspector]
        public GameObject RelatedDummy { get; set; }
        [HideInInspector]
        public Vector2 ReleasedPoint => state != State.Drag ? Vector2.zero : rect.anchoredPosition;

        public bool isFlipped { get; set; }
        /// <summary>
        /// The ??= pattern reads the repository only once and reuses the cached value afterwards.
        /// </summary>
        private float GlowTime => glowTime ??
            (glowTime = PresentationDataRepository.Data.PlayerHand.GlowTime).Value;
        private Ease GlowEase => glowEase ??
            (glowEase = PresentationDataRepository.Data.PlayerHand.GlowEase).Value;
        #endregion

        #region Methods
        /// <summary>
        /// Initializes the hand card with its card data and drag ghost.
        /// </summary>
        public void Initialize(HandCard card_, ParticleSystem ghost_, CanvasGroup ghostCanvasGroup_)
        {
            card = card_;
            CardId = card.CardId;
            // New cards start in Draw, so press handling ignores them until something sets them to
            // Neutral.
            state = State.Draw;

            ghost = ghost_;
            ghostCanvasGroup = ghostCanvasGroup_;

            Collider = GetComponent<BoxCollider>();
            HitBox = transform.FindChildByName("HitBox").gameObject;
            rect = GetComponent<RectTransform>();
            canvasGroup = GetComponentInChildren<CanvasGroup>();
            parentRect = transform.parent.GetComponent<RectTransform>();

            worldCamera = GameObjectEx.Find<Canvas>("Front Layers").worldCamera;

            detailCard = GameSystem.FindModule<DetailCardModule>();
            main = GameSystem.FindModule<DuelSceneMainModule>();
            handModule = GameSystem.FindModule<MyPlayerHandModule>();
            // The collider stays off until a press reaches this card, and pointer up turns it off
            // again.
            if (Collider != null)
            {
                Collider.enabled = false;
            }

            selectedScale = PresentationDataRepository.Data.PlayerHand.SelectCardScale;
            selectedDuration = PresentationDataRepository.Data.PlayerHand.SelectCardDuration;
            selectedEase = PresentationDataRepository.Data.PlayerHand.SelectCardEase;

            // Example: CardAngle 10 gives about 0.176, so 200 units of horizontal drag raise the
            // thresholds by about 35.
            thresholdConst = Mathf.Tan(PresentationDataRepository.Data.PlayerHand.CardAngle * Mathf.Deg2Rad);
        }

        /// <summary>
        /// If canceled from server, remove dummy.
        /// </summary>
        public void RemoveFailureRecover()
        {
            // The RelatedDummy reference is left set after the object is destroyed.
            if (RelatedDummy != null)
            {
                Destroy(RelatedDummy);
            }
        }

        /// <summary>
        /// return whether current status is drawing.
        /// </summary>
        public bool IsDrawing() => state == State.Draw;

        /// <summary>
        /// return whether current status is dragging.
        /// </summary>
        public bool IsDragging() => state == State.Drag;

        /// <summary>
        /// return whether current status is neutral.
        /// </summary>
        public bool IsNeutral() => state == State.Neutral;

        /// <summary>
        /// transit current status to Detail.
        /// </summary>
        public void SetDetail() => state = State.Detail;

        /// <summary>
        /// transit current status to Discard.
        /// </summary>
        public void SetDiscard() => state = State.Discard;

        /// <summary>
        /// transit current status to Neutral.
        /// </summary>
        public void SetNeutral() => state = State.Neutral;

        /// <summary>
        /// Makes effects of dragging.
        /// </summary>
        public void SimulateDrag(Vector2 origin_)
        {
            // The card position is not changed. The ghost and flip state are computed once from
            // the current offset against this origin.
            origin = origin_;
            state = State.Drag;
            AttachGhost();
            FlipIfPossible();
        }

        private void Awake()
        {
            CardView = GetComponentInChildren<CardView>();
            // Registered on Awake and unregistered in OnDestroy, so the pair covers the
            // component's whole life.
            GameSystem.RegisterObject(this);
        }

        private void OnDestroy()
        {
            GameSystem.UnregisterObject(this);
        }

        private Vector2 ScreenPointToLocalPoint(Vector2 currentPosition)
        {
            // Converts a screen point into parentRect's local space with the "Front Layers"
            // camera. The boolean result of the call is ignored.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                parentRect, currentPosition, worldCamera, out var point);

            return point;
        }

        private void AttachGhost()
        {
            // Runs once. The loop only allows break as an early exit, a pattern also used by the
            // handlers below.
            while (true)
            {
                if (state != State.Drag)
                    break;

                ghost.transform.position = transform.position;
                ghost.transform.localRotation = Quaternion.identity;
                ghost.transform.localScale = transform.localScale;

                // The ghost is turned on only for available cards and only once per drag. Pointer
                // up turns it off after its fade ends.
                if (card.IsAvailable && !ghost.gameObject.activeSelf)
                {
                    ghost.gameObject.SetActive(true);
                    ghost.Play();
                }

                Vector2 originRect = rect.anchoredPosition;
                var xDelta = originRect.x - origin.x;
                Vector2 originPoint = rect.anchoredPosition;
                var yDelta = originPoint.y - origin.y;
                // Example: thresholdConst 0.176, xDelta 200 and yDelta 180 give threshold 135.2,
                // so IsAboveHand is true.
                var threshold = thresholdConst * xDelta + 100f;
                
                IsAboveHand = yDelta > threshold;

                var alpha = 1f;

                if (card.IsAvailable && !card.IsMarkedDiscard && IsAboveHand)
                {
                    // Fades 0.01 per unit above the line. In the example, 44.8 units above gives
                    // alpha 0.552. Only the upper end is clamped.
                    alpha = -0.01f * (yDelta - threshold) + 1f;
                    
                    if (alpha > 1f)
                        alpha = 1f;
                }

                canvasGroup.alpha = alpha;
                // Card and ghost alphas always add up to 1, so one fades in as the other fades
                // out.
                ghostCanvasGroup.alpha = 1f - alpha;
                break;
            }
        }

        public void FlipIfPossible()
        {
            AskFlag askFlag = new AskFlag();
            askFlag.DuelFlag = DuelFlag.DisableCardReplace;

            // Stops without changes if the flag query fails. If the flag is set, replacing is
            // disabled.
            if (!askFlag.Query(null))
                return;

            Vector2 originPoint = rect.anchoredPosition;
            var xDelta = originPoint.x - origin.x;
            Vector2 originRect = rect.anchoredPosition;
            var yDelta = originRect.y - origin.y;
            var threshold = thresholdConst * xDelta - 100f;

            if (askFlag.HasFlag || !card.IsAbleToReplace)
                return;

            // For a card already marked for discard, the directions are swapped. Going below the
            // line turns it face-up, and going more than 10 units above turns it face-down again.
            if (card.IsMarkedDiscard)
            {
                if (isFlipped && yDelta < threshold)
                {
                    transform.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.15f);
                    isFlipped = false;
                }

                if (!isFlipped && threshold + 10f < yDelta)
                {
                    transform.DOLocalRotate(new Vector3(0f, 180f, 0f), 0.15f);
                    isFlipped = true;
                }
                return;
            }

            // Going below the line flips the card to its back. It flips back only at 10 units
            // above the line, and this gap stops it toggling near the line.
            if (!isFlipped && yDelta < threshold)
            {
                transform.DOLocalRotate(new Vector3(0f, 180f, 0f), 0.15f);
                isFlipped = true;
            }

            if (isFlipped && threshold + 10f < yDelta)
            {
                transform.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.15f);
                isFlipped = false;
            }
        }

        private void Release(bool forced = false)
        {
            if (!forced)
            {
                // The face-down state at release decides the mark. A forced release keeps the
                // existing mark.
                card.IsMarkedDiscard = isFlipped;
            }

            AskFlag askFlag = new AskFlag();
            askFlag.DuelFlag = DuelFlag.DisableCardMark;

            // If the query fails, the method stops before the scale, rotation and hand are reset.
            if (!askFlag.Query(null))
                return;

            if (askFlag.HasFlag)
            {
                card.IsMarkedDiscard = false;
            }

            ReplaceCardQuery replaceCard = new ReplaceCardQuery();
            replaceCard.CardId = CardId;

            // If a marked card's replacement query succeeds, the method ends here. The card keeps
            // its drag scale and rotation, and the hand is not rearranged.
            if (card.IsMarkedDiscard && replaceCard.Query(null))
            {
                return;
            }

            var scale = PresentationDataRepository.Data.PlayerHand.CardScale;
            var duration = PresentationDataRepository.Data.PlayerHand.SelectCardDuration;
            var tw1 = transform.DOScale(new Vector3(scale, scale, 1f), duration);
            tw1.SetEase(PresentationDataRepository.Data.PlayerHand.SelectCardEase);

            // The alpha still reflects the drag because pointer up starts its fade only after this
            // call. Above 0.75, meaning less than 25 units above the line, the card just goes back
            // to the hand. Otherwise ReleaseCard is dispatched.
            if (canvasGroup.alpha > 0.75f)
            {
                new RearrangeCards().Dispatch();
            }
            else
            {
                var releaseCard_ = new ReleaseCard();
                releaseCard_.CardId = this.CardId;
                releaseCard_.Dispatch();
                new RearrangeCards().Dispatch();
            }

            // A card still marked for discard stays face-down.
            if (card.IsMarkedDiscard)
            {
                return;
            }

            transform.DOLocalRotate(Vector3.zero, 0.15f);
        }
        #endregion

        #region Handlers
        [Handler]
        private void OnHandle(UpdateDisable msg)
        {
            while (true)
            {
                if (CardId != msg.Card.CardId)
                    break;

                // Cards are gray with no glow outside the player's turn or phase, and also when a
                // script blocks them, no slot is valid or they are marked for discard.
                if (!msg.IsMyTurnAndPhase)
                {
                    CardView.IsGrayscale = true;
                    CardView.VisibleGlow = false;
                    break;
                }

                if (msg.IsBlockedByScript || msg.ValidSlotCount == 0 || msg.Card.IsMarkedDiscard)
                {
                    CardView.IsGrayscale = true;
                    CardView.VisibleGlow = false;
                    break;
                }
                CardView.IsGrayscale = false;

                // Returning when the glow is already visible stops the fade from restarting on
                // repeated updates.
                if (CardView.VisibleGlow)
                    break;

                if (msg.IsAtBackcyle)
                {
                    // Waits for the rest of the current cycle, then fades from zero. Example:
                    // GlowTime 1 and CurrentGlowTime 0.3 start the fade after 0.7 and show the
                    // glow 1 later. Otherwise the fade starts at the current time.
                    var interval = GlowTime - msg.CurrentGlowTime;
                    var seq = DOTween.Sequence();
                    seq.AppendDelayedCallback(interval, () =>
                    {
                        CardView.SetFade(GlowTime, GlowEase, 0f);
                    });
                    seq.AppendDelayedCallback(GlowTime, () =>
                    {
                        CardView.VisibleGlow = true;
                        CardView.VisibleShadow = true;
                    });
                    seq.Play();
                    break;
                }

                CardView.SetFade(GlowTime, GlowEase, msg.CurrentGlowTime);
                CardView.VisibleGlow = true;
                CardView.VisibleShadow = true;

                break;
            }
        }

        [Handler]
        private void OnHandle(InputLock msg) => inputLock = msg.Value;

        [Handler("CardSprite")]
        private void OnHandle(MVUIDown msg)
        {
            while (true)
            {
                if (state != State.Neutral)
                {
                    break;
                }

                if (inputLock)
                {
                    break;
                }

                // Presses are ignored unless the detail card module exists and is closed and not
                // in use or move mode.
                if (!(detailCard != null && !detailCard.IsUseMode() && !detailCard.IsMoveMode() && !detailCard.IsOpen()))
                {
                    break;
                }

                // The collider is turned on before the hit box check, so a press elsewhere also
                // turns it on.
                if (Collider != null)
                {
                    Collider.enabled = true;
                }

                if (msg.GameObject != HitBox)
                    break;

                main.UpdateRecommendSlot(CardId);
                state = State.Down;
                break;
            }
        }

        [Handler("CardSprite")]
        private void OnHandle(MVUIBeginDrag msg)
        {
            while (true)
            {
                if (state != State.Down)
                    break;

                if (handModule.IsObserveMode)
                {
                    return;
                }

                state = State.Drag;
                transform.DOScale(new Vector3(selectedScale, selectedScale, 1f), selectedDuration).SetEase(selectedEase);
                SoundModule.PlaySoundGroup("Bf_Card_Hold");

                // Example: with origin (100,0) and the pointer at (120,10), the card keeps an
                // offset of (-20,-10) from the pointer.
                origin = rect.anchoredPosition;
                var currentPosition = ScreenPointToLocalPoint(msg.Origin);
                downPoint = (origin - currentPosition) + new Vector2(parentRect.rect.width, 0);
                break;
            }
        }

        [Handler("CardSprite")]
        private void OnHandle(MVUIDrag msg)
        {
            while (true)
            {
                if (!(state == State.Drag))
                    break;

                if (handModule.IsObserveMode)
                {
                    return;
                }

                Vector2 point = ScreenPointToLocalPoint(msg.Origin);
                // The parent width added on drag start is subtracted here, so it cancels out.
                // Continuing the example, the pointer at (220,60) puts the card at (200,50).
                rect.anchoredPosition = point - new Vector2(parentRect.rect.width, 0) + downPoint;
                AttachGhost();
                FlipIfPossible();
                break;
            }
        }

        [Handler("CardSprite", HandlerPriority.Late)]
        private void OnHandle(MVUIUp msg)
        {
            // In observe mode the method returns before any reset, so the state, collider and
            // offset stay as they are.
            if (handModule.IsObserveMode)
            {
                return;
            }

            // Returns to Neutral unless the detail view is open for this card while in Detail.
            if (!(detailCard != null && detailCard.IsOpen() && detailCard.GetCardId() == CardId && state == State.Detail))
            {
                state = State.Neutral;
            }

            downPoint = Vector2.zero;

            IsAboveHand = false;

            if (Collider != null)
            {
                Collider.enabled = false;
            }

            if (msg.GameObject != HitBox)
                return;

            // A card being used skips Release but still has its fades reset.
            if (!card.IsBeingUsed)
            {
                Release();
            }

            canvasGroup.DOFade(1f, 0.3f);
            // The ghost is turned off only after it has faded out.
            ghostCanvasGroup.DOFade(0f, 0.3f).OnComplete(() =>
            {
                ghost.gameObject.SetActive(false);
            });
        }

        [Handler]
        private void OnHandle(SetNeutral msg)
        {
            while (true)
            {
                // Only the card with the matching CardId reacts.
                if (msg.CardId != CardId)
                    break;

                SetNeutral();
                break;
            }
        }
        #endregion
    }
}

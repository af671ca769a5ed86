/*
 * Keeps the opponent's hand on screen and animates every change to it during a duel, driven by
 * presentation messages and input handlers. Draw and discard messages start staggered animations
 * between the opponent's library and the hand, and then add or remove real card objects. Those
 * objects are tracked by card name in cardDictionary and laid out along a slanted line by
 * CalculatePosition. Cards the opponent reveals travel along a camera-facing cubic Bézier path to
 * the middle of the view, flip face up, wait and fade. A drag zooms the hand in or out, and a
 * click on a face-up card opens its detail view. Initialize must run before any draw, because it
 * decides whether real card objects are built at all.
 */
namespace ZenviRen.DuelScene
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using ZenviRen.CommonTools;
    using ZenviRen.Data;
    using static ZenviRen.Data.DB;
    using ZenviRen.Presentation;
    using ZenviRen.Sound;
    using ZenviRen.UI;
    using EvtaRel;
    using EvtaRel.Data;
    using Melvezo;
    using DG.Tweening;
    using IxmeZa;
    using MVTCG.UI;
    using UnityEngine;
    using UnityEngine.UI;

    public partial class OpponentPlayerHandModule : Module
    {
        /// <summary>
        /// Sent to slide the hand off screen; handled below, where isHide_ keeps repeated sends
        /// from stacking offsets.
        /// </summary>
        public class HideHandMessage : PresentationMessageBase
        {
        }

        /// <summary>
        /// Sent to slide a hidden hand back; it only has an effect after a HideHandMessage has been
        /// handled.
        /// </summary>
        public class ShowHandMessage : PresentationMessageBase
        {
        }

        /// <summary>
        /// Parent for the card-destroy effect and the reusable-card presentation.
        /// </summary>
        [SceneObject("Root/Front Layers")]
        private Transform frontLayers;

        /// <summary>
        /// Maps a card's Name to its hand card object. It is filled only when the hand is
        /// visualized, so in other duels it stays empty and lookups by name find nothing.
        /// </summary>
        private Dictionary<string, GameObject> cardDictionary;
        /// <summary>
        /// Backing field for CardSpritePrefab_; it is loaded on first use.
        /// </summary>
        private GameObject cardSpritePrefab;

        /// <summary>
        /// A revealed card is reparented here after its starting pose is set, so its flight to the
        /// centre is drawn on this layer.
        /// </summary>
        [SceneObject("Root/Front Layers/OpponentDetailCardShow")]
        private RectTransform opponentDetailCardShow;

        [Injection]
        private DetailCardModule detailCardModule_;

        /// <summary>
        /// Backing field for DetailcardPrefab_; it is loaded on first use.
        /// </summary>
        private CardView detailcardPrefab_;

        /// <summary>
        /// Only its worldCamera is used, as the camera for screen-to-local conversion in
        /// ScreenPointToLocalPoint.
        /// </summary>
        [SceneObject("Root/Back Layers")]
        private Canvas backLayersCanvas;

        /// <summary>
        /// The same scene object is bound twice: here as the hand component and below as its
        /// RectTransform.
        /// </summary>
        [SceneObject("OpponentPlayerHandLayer/OpponentPlayerHand")]
        private OpponentPlayerHand opponentPlayerHand_;

        [SceneObject("OpponentPlayerHandLayer/OpponentPlayerHand")]
        private RectTransform opponentPlayerHandRect_;

        /// <summary>
        /// Reference for the Bézier paths and for the corner rays in CheckContainsAndCallback.
        /// </summary>
        [SceneObject("GameCamera")]
        private Camera gameCamera;

        /// <summary>
        /// Set by Initialize; messages that carry a Player are ignored unless it matches this
        /// value.
        /// </summary>
        private PlayerNo playerNo_;

        /// <summary>
        /// The hand's own transform, cached in OnRegistered. Its children are the hand cards, so
        /// childCount drives every layout calculation.
        /// </summary>
        private Transform transform_;

        /// <summary>
        /// True while the hand is zoomed in; drag input, the ten-second timer and the scale of
        /// newly added cards all read it.
        /// </summary>
        private bool isFocused_ = false;

        /// <summary>
        /// Guards the hide and show moves so each 500-unit shift is applied only once per state
        /// change.
        /// </summary>
        private bool isHide_ = false;

        /// <summary>
        /// When false, draws play only the flying card backs and no hand card objects are created.
        /// </summary>
        private bool isVisualized_ = false;

        /// <summary>
        /// May be null outside observer mode; isObserveModeShowHand_ checks for that.
        /// </summary>
        private ObserverDuelModule observerDuelModule_;

        /// <summary>
        /// The running ten-second auto-unfocus timer. A new focus cancels the old timer before
        /// starting another.
        /// </summary>
        private Chore countChore_ = null;

        public OpponentPlayerHandModule()
        {
            this.cardDictionary = new Dictionary<string, GameObject>();
        }

        /// <summary>
        /// Back-side prefab; its height times CardScale gives the on-screen hand card height used
        /// in ShowCenterCard.
        /// </summary>
        private GameObject CardSpritePrefab_ => BundleResources.LoadIfNull(ref this.cardSpritePrefab, "Prefabs/UI/Card/CARD_Hand_Back"); // 적 Hand sprite prefab

        private CardView DetailcardPrefab_ => BundleResources.LoadIfNull(ref this.detailcardPrefab_, "Prefabs/UI/Card/CARD_Detail");

        /// <summary>
        /// Falls back to a scene lookup by path when the bound field is null, and logs an error if
        /// the hand still cannot be found. Callers are not protected from the null result.
        /// </summary>
        private OpponentPlayerHand OpponentPlayerHand_
        {
            get
            {
                if (this.opponentPlayerHand_ == null)
                {
                    this.opponentPlayerHand_ = GameObjectEx.Find<OpponentPlayerHand>("OpponentPlayerHandLayer/OpponentPlayerHand");
                    if (this.opponentPlayerHand_ == null)
                    {
                        Trace.Error("적 핸드가 없습니다");
                    }
                }

                return this.opponentPlayerHand_;
            }
        }

        /// <summary>
        /// True only when an observer module exists and it asks for the hand to be shown; in that
        /// mode every card is drawn face up.
        /// </summary>
        private bool isObserveModeShowHand_ => this.observerDuelModule_ != null && this.observerDuelModule_.IsObserveModeShowHand;

        /// <summary>
        /// Caches the hand transform and pins it to its anchor. Everything else in the module
        /// assumes transform_ is set here.
        /// </summary>
        public override void OnRegistered()
        {
            this.transform_ = this.OpponentPlayerHand_.transform;
            // A GraphicRaycaster is needed so UI clicks and drags can hit the hand cards'
            // hitboxes.
            this.transform_.GetOrAddComponent<GraphicRaycaster>();
            this.transform_.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        }

        /// <summary>
        /// Must be called before any draw message. isVisualized_ is fixed here and later decides
        /// whether draws create real card objects.
        /// </summary>
        public void Initialize(
            PlayerNo pno,
            bool isPvp)
        {
            this.playerNo_ = pno;
            // The observer module is looked up once; later observer checks read this cached
            // reference.
            this.observerDuelModule_ = GameSystem.FindModule<ObserverDuelModule>();
            // Example: in a PvE duel without observer show-hand, isVisualized_ is false and the
            // hand only shows the flying backs.
            this.isVisualized_ = isPvp || this.isObserveModeShowHand_;
        }

        /// <summary>
        /// Drag events arrive under the same event name that CreateHandCardView gives each hitbox.
        /// Delta.y is compared against the hand's DragLimit in both directions.
        /// </summary>
        [Handler("EnemyReplacedCard")]
        private void OnHandle(MVUIInputModule.MVUIDrag msg)
        {
            // A drag down by more than DragLimit zooms in, and a drag up by more than DragLimit
            // zooms out. Smaller drags, or a drag in the direction that matches the current state,
            // do nothing.
            if (this.isFocused_ == false && msg.Delta.y < -this.OpponentPlayerHand_.DragLimit)
            {
                this.isFocused_ = true;
                MakeFocusTween();
            }
            else if (this.isFocused_ == true && msg.Delta.y > this.OpponentPlayerHand_.DragLimit)
            {
                this.isFocused_ = false;
                MakeFocusOutTween();
            }
        }

        /// <summary>
        /// Click handler for the same hitbox event. The clicked object is the hitbox, so its parent
        /// is the card that carries CardView and HandCardElement.
        /// </summary>
        [Handler("EnemyReplacedCard")]
        private void HandCardPushed(MVUIInputModule.MVUIClick msg)
        {
            // Face-down cards must not reveal their details, so clicks on them are dropped.
            if (msg.GameObject.transform.parent.GetComponent<CardView>().IsBackSide == true)
            {
                return;
            }

            Transform cardSpriteTransform = msg.GameObject.transform.parent;
            CardDesc cardDesc = cardSpriteTransform.GetComponent<HandCardElement>().CardDesc;
            // The four false flags are passed to DetailCardModule.Open as they stand.
            this.detailCardModule_.Open(cardDesc, false, false, false, false);
        }

        /// <summary>
        /// Removes the discarded cards by name and, when the cards go back to the library, plays
        /// one back-side card flying from the hand to the library per discarded card.
        /// </summary>
        [Handler]
        private void OnHandlePresentation(DiscardOpponentCardMessage msg)
        {
            // RemoveCard ignores names it does not track, so in non-visualized duels this loop
            // removes nothing.
            foreach (CardDesc cardDesc in msg.CardsToDiscard)
            {
                RemoveCard(cardDesc.Name);
            }

            if (!msg.MoveToLibrary)
            {
                return;
            }

            // The animation duration is reused as the stagger between cards. Example: a duration
            // of 0.3 with 4 cards gives start delays of 0, 0.3, 0.6 and 0.9.
            float gap = DB.PresentationDataRepository.Data.PlayerHand.AddOpponentHandCardDuration;
            int drawCount = msg.CardsToDiscard.Count;
            // Only a discard of more than three cards gets a sound value, and only the first card
            // carries it.
            DrawSound sound = drawCount > 3 ? DrawSound.Single : DrawSound.None;

            for (int i = 0; i < drawCount; ++i)
            {
                DrawSound cardSound = i == 0 ? sound : DrawSound.None;
                // libraryCount 0 is passed, so each card dispatches UpdateLibraryMessage with
                // Count 0. inverse true makes the card fly from the hand to the library.
                Chore.Execute(this.MoveLibraryToHand(i * gap, 0, cardSound, true));
            }
        }

        /// <summary>
        /// Filters out cards whose CardId is already in the hand, then animates the rest as draws.
        /// </summary>
        [Handler]
        private void OnHandlePresentation(DrawOpponentCardMessage msg)
        {
            List<CardDesc> newCards = new List<CardDesc>();

            foreach (CardDesc card in msg.Cards)
            {
                // This searches only existing HandCardElements, so when the hand is not visualized
                // no card is ever skipped.
                if (this.FindHandCardElementByCardID(card.CardId) != null)
                {
                    // 이미 핸드에 있는 카드면 넘어간다.
                    continue;
                }

                newCards.Add(card);
            }

            // LibraryCount is the library size after the draw; DrawCard counts back up from it for
            // the staggered updates.
            DrawCard(newCards, msg.LibraryCount);
        }

        private void OnHandlePresentation(AddOpponentHandCardMessage msg)
        {
        }

        [Handler]
        private void OnHandlePresentation(ShowCenterCardFromHandMessage msg) // 핸드에서 카드값 알릴 때
        {
            if (msg.Player != this.playerNo_)
            {
                return;
            }

            // Unknown cards fall back to index 0, which is the default when the hand is not
            // visualized.
            int handIndex = this.GetCardSiblingIndex(msg.CardToShow);

            ShowCenterCard(handIndex, msg.CardToShow, msg.AIPenaltyAddStatRatioAIPenalty, msg.IsReUsable);
        }

        /// <summary>
        /// Reveals a card straight from the opponent's library rather than from the hand, for this
        /// player only.
        /// </summary>
        [Handler]
        private void OnHandle(ShowCenterCardFromLibraryMessage msg)
        {
            if (msg.Player != this.playerNo_)
            {
                return;
            }

            this.ShowCenterCardFromLibrary(msg.CardToShow, msg.OnInitialize, msg.OnComplete, msg.IsRemove, msg.RemoveDelay);
        }

        /// <summary>
        /// Moves the hand up by 500 local units relative to where it is now. The guard keeps a
        /// second hide from moving it further.
        /// </summary>
        [Handler]
        private void OnHandle(HideHandMessage msg)
        {
            if (this.isHide_ == true)
            {
                return;
            }

            this.isHide_ = true;
            // SetRelative turns the value into an offset, so the hide and show moves cancel out
            // exactly.
            Tweener tween = this.transform_.DOLocalMoveY(500f, PresentationTimingConstants.HudAppearDuration);
            tween.SetRelative();
            tween.SetEase(Ease.OutBack);
            Holder.Add(tween);
        }

        /// <summary>
        /// Mirror of the hide handler: moves the hand down by 500 local units, but only while it is
        /// hidden.
        /// </summary>
        [Handler]
        private void OnHandle(ShowHandMessage msg)
        {
            if (this.isHide_ == false)
            {
                return;
            }

            this.isHide_ = false;
            Tweener tween = this.transform_.DOLocalMoveY(-500f, PresentationTimingConstants.HudAppearDuration);
            tween.SetRelative();
            tween.SetEase(Ease.OutBack);
            Holder.Add(tween);
        }

        // 상대가 뽑은 카드가 점점 카드 패 포지션으로 다가옴
        private IEnumerator MoveLibraryToHand(
            float delay,
            int libraryCount,
            DrawSound sound,
            bool inverse = false)
        {
            // Waits for the stagger delay first, so the BattlefieldModule lookup and library
            // update happen when this card's turn comes.
            yield return WaitFor.Seconds(delay);

            // Without a battlefield there is no library to fly from or to, so nothing is spawned.
            BattlefieldModule battlefieldModule = GameSystem.FindModule<BattlefieldModule>();
            if (battlefieldModule == null)
            {
                yield break;
            }

            Library libraryUI = battlefieldModule.OpponentLibrary;
            Transform libraryIconUI = libraryUI.GetTopTransform();

            // Each staggered card sets the library counter to its own value, so with staggered
            // draws the number counts down card by card.
            new UpdateLibraryMessage
                {
                    Count = libraryCount,
                    Player = this.playerNo_,
                }.Dispatch();

            // Spawned under the hand first so the local offset can be computed in hand space;
            // childCount at this moment already includes this instance.
            GameObject instance = UnityEngine.Object.Instantiate(this.CardSpritePrefab_, this.transform_);
            instance.layer = 0;
            // Starts 200 units above slot 0, where slot 0 is the position CalculatePosition gives
            // to hand index 0.
            instance.transform.localPosition = this.CalculatePosition(0) + new Vector3(0, 200, 0);
            instance.transform.localRotation = Quaternion.identity;
            instance.transform.localScale = this.OpponentPlayerHand_.CardScale * Vector3.one;
            // SetParent keeps world placement, so the card stays where it was while its local
            // values become library-relative. This lets both tween ends be written in library
            // space.
            instance.transform.SetParent(libraryUI.transform);
            // Placed right after the library's top card in sibling order, so it draws above that
            // card.
            instance.transform.SetSiblingIndex(libraryIconUI.GetSiblingIndex() + 1);

            Vector3 toLocalPosition;
            Quaternion toLocalRotation;
            Vector3 toLocalScale;

            // Inverse (discard) flies from the current spot to the library top and shrinks to 1%
            // of its scale. Otherwise the current pose becomes the target and the card starts at
            // the library top at 1% scale.
            if (inverse == true)
            {
                toLocalPosition = libraryIconUI.localPosition;
                toLocalRotation = libraryIconUI.localRotation;
                toLocalScale = libraryIconUI.localScale * 0.01f;
            }
            else
            {
                toLocalPosition = instance.transform.localPosition;
                toLocalRotation = instance.transform.localRotation;
                toLocalScale = instance.transform.localScale;
                instance.transform.localPosition = libraryIconUI.localPosition;
                instance.transform.localRotation = libraryIconUI.localRotation;
                instance.transform.localScale = libraryIconUI.localScale * 0.01f;
            }

            // Assumes DuelSceneMainModule is present; its HUD is used both for overlap checks and
            // for sorting order.
            DuelSceneMainModule presentationModule = GameSystem.FindModule<DuelSceneMainModule>();
            Canvas hudCanvas = presentationModule.OpponentPlayerHUD.GetComponentInParent<Canvas>();

            // Once any corner of the flying card overlaps the opponent HUD, the card gets its own
            // canvas sorted one below the HUD. This keeps the HUD drawn over it. The null check
            // covers a card already destroyed by the tween.
            Chore.Execute(
                this.CheckContainsAndCallback(
                    true,
                    instance.GetComponent<RectTransform>(),
                    presentationModule.OpponentPlayerHUD.GetComponent<RectTransform>(),
                    () =>
                    {
                        if (instance != null)
                        {
                            Canvas canvas = instance.GetOrAddComponent<Canvas>();
                            canvas.overrideSorting = true;
                            canvas.sortingOrder = hudCanvas.sortingOrder - 1;
                        }
                    }));

            // The same duration and ease drive the flight and the hand relayout in
            // MakePositionTween.
            float duration = DB.PresentationDataRepository.Data.PlayerHand.AddOpponentHandCardDuration;
            Ease ease = DB.PresentationDataRepository.Data.PlayerHand.AddOpponentHandCardEase;

            Sequence cardPositionSequence = DOTween.Sequence();

            cardPositionSequence.Join(
                instance.transform.DOLocalMove(
                                      toLocalPosition,
                                      duration)
                                  .SetEase(ease));

            // Rotation finishes in half the move time, so the card is aligned before it lands.
            cardPositionSequence.Join(
                instance.transform.DOLocalRotate(
                                      toLocalRotation.eulerAngles,
                                      duration / 2,
                                      RotateMode.Fast)
                                  .SetEase(ease));

            cardPositionSequence.Join(
                instance.transform.DOScale(
                                      toLocalScale,
                                      duration)
                                .SetEase(ease));

            // The flying card is only a visual; the real hand card is added separately by
            // DrawCard.
            cardPositionSequence.OnComplete(
                () =>
                {
                    UnityEngine.Object.Destroy(instance);
                });

            Holder.Add(cardPositionSequence);
            // The draw sound plays unless the duel disables it, and only in visualized duels.
            if (presentationModule.Duel.HasFlag(EvtaRel.Duel.DuelFlag.DisableDrawSound) == false)
            {
                if (this.isVisualized_ == true)
                {
                    SoundModule.PlaySoundGroup("Bf_Card_Enemy_Draw");
                }
            }
        }

        /// <summary>
        /// Moves every hand child to its layout slot over the add-card duration. It is called after
        /// adds and removes so the fan closes up or spreads out.
        /// </summary>
        private Sequence MakePositionTween()
        {
            float duration = DB.PresentationDataRepository.Data.PlayerHand.AddOpponentHandCardDuration;
            Ease ease = DB.PresentationDataRepository.Data.PlayerHand.AddOpponentHandCardEase;

            Sequence sequence = DOTween.Sequence();

            // Sibling i goes to slot childCount-1-i. Example with 3 children: sibling 0 goes to
            // slot 2 (offset -1), sibling 1 to slot 1 (offset 0), sibling 2 to slot 0 (offset +1).
            for (int i = 0; i < this.transform_.childCount; ++i)
            {
                Transform tr = this.transform_.GetChild(i);

                sequence.Join(
                    tr.DOLocalMove(
                        this.CalculatePosition(this.transform_.childCount - i - 1),
                        duration).SetEase(ease));
            }

            return sequence;
        }

        /// <summary>
        /// 적 핸드 커짐
        /// </summary>
        private Sequence MakeFocusTween()
        {
            // Each card's scale is animated from 1 to FocusRatio times HandScale, all in parallel.
            // When the zoom finishes, a fresh ten-second timer starts.
            Sequence sequence = DOTween.Sequence();
            for (int i = 0; i < this.transform_.childCount; ++i)
            {
                Transform tr = this.transform_.GetChild(i);
                bool isBackSide = tr.GetComponent<CardView>().IsBackSide;

                // The setter writes uniform scale directly. Example: HandScale 0.5 and FocusRatio
                // 1.6 end at 0.8.
                sequence.Join(
                    DOTweenEx.ToFloat(
                        1f,
                        this.OpponentPlayerHand_.FocusRatio,
                        this.OpponentPlayerHand_.FocusDuration,
                        (scale) =>
                        {
                            float handScale = this.OpponentPlayerHand_.HandScale;
                            tr.localScale = new Vector3(handScale * scale, handScale * scale, handScale * scale);
                        }).SetEase(this.OpponentPlayerHand_.FocusEase));
            }

            // Any earlier timer is cancelled first, so only the latest focus can trigger the
            // automatic zoom-out.
            sequence.OnComplete(
                () =>
                {
                    if (this.countChore_ != null)
                    {
                        this.countChore_.SafeCancel();
                        this.countChore_ = null;
                    }

                    this.countChore_ = Chore.Execute(this.CountTenSecond);
                });
            return sequence;
        }

        /// <summary>
        /// Zooms out automatically ten seconds after a zoom-in ends, unless a drag already zoomed
        /// out.
        /// </summary>
        private IEnumerator CountTenSecond()
        {
            yield return WaitFor.Seconds(10f);
            if (this.isFocused_)
            {
                this.isFocused_ = false;
                this.MakeFocusOutTween();
            }
        }

        /// <summary>
        /// Reverse of the zoom-in, from FocusRatio back to 1 times HandScale. It returns null if
        /// the hand is gone.
        /// </summary>
        private Sequence MakeFocusOutTween()
        {
            if (this.transform_ == null || this.OpponentPlayerHand_ == null)
            {
                return null;
            }

            Sequence sequence = DOTween.Sequence();
            for (int i = 0; i < this.transform_.childCount; ++i)
            {
                Transform tr = this.transform_.GetChild(i);

                sequence.Join(
                    DOTweenEx.ToFloat(
                        this.OpponentPlayerHand_.FocusRatio,
                        1f,
                        this.OpponentPlayerHand_.FocusDuration,
                        (scale) =>
                        {
                            float handScale = this.OpponentPlayerHand_.HandScale;
                            tr.localScale = new Vector3(handScale * scale, handScale * scale, handScale * scale);
                        })
                      .SetEase(this.OpponentPlayerHand_.FocusEase));
            }

            return sequence;
        }

        /// <summary>
        /// Converts a screen point into the hand rectangle's local space, using the back layers
        /// canvas camera. The result is left at its default when the conversion fails.
        /// </summary>
        private Vector2 ScreenPointToLocalPoint(Vector2 currentPosition)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                this.opponentPlayerHandRect_,
                currentPosition,
                this.backLayersCanvas.worldCamera,
                out Vector2 localPosition);
            return localPosition;
        }

        /// <summary>
        /// Creates one real hand card. Hidden cards become the first sibling and are turned to
        /// their back; visible cards become the last sibling. Its slot, scale and rotation are set
        /// here, and it is registered by name.
        /// </summary>
        private void AddCard(CardDesc cardDesc)
        {
            // A card is shown face up when it is visible or when the observer wants the hand
            // shown; otherwise it is inverted.
            var isInversed = !(cardDesc.IsVisible == true || this.isObserveModeShowHand_ == true);
            CardView cardView = this.CreateHandCardView(cardDesc, cardDesc.Level, this.transform_);

            if (isInversed == true)
            {
                cardView.transform.SetAsFirstSibling();
            }
            else
            {
                cardView.transform.SetAsLastSibling();
            }

            // Read after the sibling move, so the card is placed according to its final order.
            int index = cardView.transform.GetSiblingIndex(); // 현재 위치

            cardView.transform.localPosition = this.CalculatePosition(index);
            // New cards match the current zoom. Example: in a focused hand with HandScale 0.5 and
            // FocusRatio 1.6, the new card starts at 0.8.
            cardView.transform.localScale = this.OpponentPlayerHand_.HandScale * (!this.isFocused_ ? 1f : this.OpponentPlayerHand_.FocusRatio) * Vector3.one;
            // A 180° turn around Y shows the back face.
            cardView.transform.Rotate(0f, isInversed ? 180f : 0, 0f);

            // In observer show-hand the whole card is also turned 180° around Z, and cards that
            // were really visible get the watch marker.
            if (this.isObserveModeShowHand_ == true)
            {
                cardView.transform.Rotate(0f, 0f, 180f);

                if (cardDesc.IsVisible == true)
                {
                    cardView.VisibleWatchMarker = true;
                }
            }

            // The hitbox gets the same Y turn on top of the card's, so its total Y rotation is 0°
            // or 360°.
            Transform hitboxTransform = cardView.transform.FindChildByName("HitBox");
            if (hitboxTransform != null)
            {
                hitboxTransform.Rotate(0f, isInversed ? 180f : 0, 0f);
            }

            // HandCardPushed reads this flag to refuse clicks on face-down cards.
            cardView.IsBackSide = isInversed;

            // Keys are card names, so two cards with one name share a single entry and the later
            // object is the one stored.
            this.cardDictionary[cardDesc.Name] = cardView.gameObject;
        }

        /// <summary>
        /// Destroys the tracked hand card with this name and relayouts the rest; unknown names are
        /// ignored.
        /// </summary>
        private void RemoveCard(string cardName)
        {
            if (this.cardDictionary.ContainsKey(cardName) == false)
            {
                return;
            }

            GameObject obj = this.cardDictionary[cardName];
            this.cardDictionary.Remove(cardName);
            // Detaching before Destroy drops the object from childCount at once. Without it, the
            // relayout just below would still leave a slot for it.
            obj.transform.SetParent(null, false);
            UnityEngine.Object.Destroy(obj.gameObject);
            this.MakePositionTween();
        }

        /// <summary>
        /// Starts one staggered flight per drawn card, then adds all real cards in one batch after
        /// the last flight has begun.
        /// </summary>
        private void DrawCard(List<CardDesc> cards, int libraryCount)
        {
            int cardDrawnAmount = cards.Count;

            float gap = DB.PresentationDataRepository.Data.PlayerHand.AddOpponentHandCardGap;
            // Example: libraryCount 20 and 3 cards give 23, and the flights set the counter to 22,
            // 21 and then 20.
            int defaultLibraryCount = libraryCount + cardDrawnAmount;
            for (int i = 0; i < cardDrawnAmount; ++i)
            {
                // Draws of more than three cards use a single sound for the first card and the
                // group sound for the rest. Smaller draws use the single sound for each card.
                DrawSound sound = cardDrawnAmount > 3
                                      ? (i == 0
                                             ? DrawSound.Single
                                             : DrawSound.Group)
                                      : DrawSound.Single;
                Chore.Execute(this.MoveLibraryToHand(i * gap, defaultLibraryCount - i - 1, sound, false));
            }

            // Adds the cards only in visualized duels, but always relayouts the hand.
            void RunActionForEachCards()
            {
                if (this.isVisualized_ == true)
                {
                    foreach (CardDesc cardDesc in cards)
                    {
                        this.AddCard(cardDesc);
                    }
                }

                this.MakePositionTween();
            }

            // Example: gap 0.1 and 3 cards run the batch at 0.4 seconds, 0.1 after the last flight
            // has started.
            IxmeZa.DOVirtualEx.DelayedCallFix(
                gap * cardDrawnAmount + 0.1f,
                () =>
                {
                    RunActionForEachCards();
                });
        }

        /// <summary>
        /// Builds a hand card from the right-side prefab, hooks its hitbox to the EnemyReplacedCard
        /// event used by the input handlers, and attaches a HandCardElement holding the CardDesc.
        /// </summary>
        private CardView CreateHandCardView(CardDesc cardDesc, int level, Transform parent)
        {
            CardView cardView = UnityEngine.Object.Instantiate(BundleResources.Load<GameObject>("Prefabs/UI/Card/CARD_Hand_RT"), parent).GetComponent<CardView>();

            cardView.SetActive(true);
            cardView.transform.localPosition = Vector3.zero;
            CardData cardData = DB.CardDataRepository.GetCardData(cardDesc.Name);

            cardView.gameObject.GetOrAddComponent<CanvasGroup>();
            // The prefab must contain a HitBox child; without it, this line throws.
            GameObject hitboxGameObj = cardView.transform.FindChildByName("HitBox").gameObject;
            HandCardAssistant handCardAssistant = hitboxGameObj.GetOrAddComponent<HandCardAssistant>();
            handCardAssistant.SetEventName("EnemyReplacedCard");
            cardView.Set(cardData, level);

            // FindHandCardElementByCardID and HandCardPushed both depend on this component.
            HandCardElement cardImgChild = cardView.gameObject.AddComponent<HandCardElement>();
            cardImgChild.Initialize(cardDesc, this.playerNo_);

            return cardView;
        }

        /// <summary>
        /// Returns the card's sibling index, or 0 when its name is not tracked.
        /// </summary>
        private int GetCardSiblingIndex(CardDesc cardDesc)
        {
            int index = 0;
            if (this.cardDictionary.ContainsKey(cardDesc.Name) == true)
            {
                GameObject obj = this.cardDictionary[cardDesc.Name];
                index = obj.transform.GetSiblingIndex();
            }

            return index;
        }

        /// <summary>
        /// Reveals a hand card. A detail card is spawned over the card's slot at the same on-screen
        /// height, then flies to the camera centre while flipping. It waits and fades out, playing
        /// the event-card effect when it applies.
        /// </summary>
        private void ShowCenterCard(
            int handIndex,
            CardDesc cardDesc,
            int aIPenaltyAddStatRatioAIPenalty,
            bool isReUsable = false)
        {
            DuelSceneMainModule presentationDuelScene = GameSystem.FindModule<DuelSceneMainModule>();

            // Hand card height = CardScale × prefab height. Example: a height of 300 and CardScale
            // 0.5 give 150.
            RectTransform handCardTransform = this.CardSpritePrefab_.GetComponent<RectTransform>();
            float handCardHeight = this.OpponentPlayerHand_.CardScale * handCardTransform.sizeDelta.y;

            CardData cardData = DB.CardDataRepository.GetCardData(cardDesc);
            // Spawned under the hand so CalculatePosition works in hand space; childCount already
            // includes this card.
            CardView cardView = UnityEngine.Object.Instantiate(this.DetailcardPrefab_, this.transform_);
            cardView.gameObject.layer = 0;
            cardView.Set(cardData, cardDesc.Level, aIPenaltyAddStatRatioAIPenalty);
            RectTransform cardViewTransform = cardView.GetComponent<RectTransform>();

            cardViewTransform.localPosition = this.CalculatePosition(handIndex);

            cardViewTransform.localRotation = Quaternion.identity;

            // Pre-flipped 180° around X so the back faces the viewer; the rotation tween below
            // adds +180° to turn it face up.
            cardViewTransform.Rotate(-180f, 0f, 0f);

            // Example: a hand height of 150 and a detail sizeDelta.y of 600 give scale 0.25, so
            // both cards look the same height.
            cardViewTransform.localScale = handCardHeight / cardViewTransform.sizeDelta.y * Vector3.one;

            Vector2 worldSize = cardViewTransform.GetWorldSize();

            float cardHeight = worldSize.y;

            // SetParent keeps the world pose, so the card moves to the detail layer without
            // jumping.
            cardViewTransform.SetParent(this.opponentDetailCardShow);
            MVUIAssistant hitbox = cardView.transform.FindChildByPath<MVUIAssistant>("HitBox");
            // The hitbox component is removed so the flying card takes no input.
            UnityEngine.Object.Destroy(hitbox);

            // Camera.fieldOfView is vertical, so half of it gives the view's half-height angle.
            float fieldOfView = this.gameCamera.fieldOfView * 0.5f;
            // At this distance the view's half-height equals cardHeight, so the card covers half
            // the screen height. Example: 60° gives tan 30° ≈ 0.577, and a card height of 2 gives
            // ≈ 3.46.
            float distanceToPathEnd = cardHeight / Mathf.Tan(Mathf.Deg2Rad * fieldOfView);

            // The start point and the up vector are sampled once. The other control points are
            // rebuilt every step, so the path follows a moving camera.
            Vector3 initialPosition = cardViewTransform.position;
            Vector3 initialUpVector = cardViewTransform.up;
            Vector3[] initialControlPoints = new Vector3[4];

            initialControlPoints[0] = cardViewTransform.position;

            float t = 0;

            Tweener tween = DOTween.To(
                                       () => t,
                                       (t_) =>
                                       {
                                           t = t_;

                                           // x is the start point's depth along the camera's
                                           // forward axis.
                                           Vector3 fromTargetPositionToCamera = this.gameCamera.transform.position - initialPosition;
                                           float x = Vector3.Dot(this.gameCamera.transform.forward, -fromTargetPositionToCamera);
                                           float y = Vector3.Dot(this.gameCamera.transform.position - initialPosition, this.gameCamera.transform.up) / Vector3.Dot(-initialUpVector, this.gameCamera.transform.up);

                                           // y is chosen so P1, reached by moving along the card's
                                           // down direction, lies at the camera's height on its up
                                           // axis.
                                           initialControlPoints[1] = initialPosition - initialUpVector * y;
                                           // P2 sits on the camera's forward axis at the same
                                           // depth as the start point.
                                           initialControlPoints[2] = this.gameCamera.transform.position + this.gameCamera.transform.forward * x;
                                           // The end point is straight ahead at distanceToPathEnd,
                                           // raised by one eighth of the card's height.
                                           initialControlPoints[3] = this.gameCamera.transform.position + this.gameCamera.transform.forward * distanceToPathEnd + this.gameCamera.transform.up * cardHeight / 8;

                                           float oneMinusT = 1f - t;

                                           // Cubic Bernstein weights; they always add up to 1. At
                                           // t = 0.5 they are 0.125, 0.375, 0.375 and 0.125.
                                           float term0 = oneMinusT * oneMinusT * oneMinusT;
                                           float term1 = 3 * oneMinusT * oneMinusT * t;
                                           float term2 = 3 * oneMinusT * t * t;
                                           float term3 = t * t * t;

                                           cardViewTransform.position = term0 * initialControlPoints[0]
                                                                        + term1 * initialControlPoints[1]
                                                                        + term2 * initialControlPoints[2]
                                                                        + term3 * initialControlPoints[3];
                                       },
                                       1f,
                                       DB.PresentationDataRepository.Data.PlayerHand.CenterPositionDuration).SetEase(DB.PresentationDataRepository.Data.PlayerHand.CenterPositionEase);

            // The flip runs over the same time as the path; with InExpo most of the turn happens
            // near the end.
            Tweener rotation = cardViewTransform.DOLocalRotate(new Vector3(180f, 0, 0), DB.PresentationDataRepository.Data.PlayerHand.CenterPositionDuration, RotateMode.LocalAxisAdd)
                                                .SetEase(Ease.InExpo);

            // The card is sorted one below the HUD canvas while it overlaps the HUD, so the HUD
            // stays on top.
            Canvas hudCanvas = presentationDuelScene.OpponentPlayerHUD.GetComponentInParent<Canvas>();

            Canvas cardViewCanvas = cardView.GetOrAddComponent<Canvas>();

            cardViewCanvas.overrideSorting = true;
            cardViewCanvas.sortingOrder = hudCanvas.sortingOrder - 1;

            // With contains false, the override canvas is removed as soon as no corner overlaps
            // the HUD any more, and the card falls back to its inherited sorting.
            Chore.Execute(
                this.CheckContainsAndCallback(
                    false,
                    cardViewTransform,
                    presentationDuelScene.OpponentPlayerHUD.GetComponent<RectTransform>(),
                    () =>
                    {
                        UnityEngine.Object.Destroy(cardViewCanvas);
                    }));

            // The path and the flip run together, then a hold, the event-card effect, a fade-out
            // and finally destruction.
            Sequence sequence = DOTween.Sequence();

            // 카드 앞으로 이동
            sequence.Join(tween);

            // 카드 뒤집기
            sequence.Join(rotation);

            CanvasGroup cardCanvasGroup = cardView.GetOrAddComponent<CanvasGroup>();
            DOTweenEx.AppendIntervalFix(sequence, DB.PresentationDataRepository.Data.Common.ShowCenterCardWaitDuration);

            // Only event cards trigger an effect: the reusable presentation when isReUsable is
            // set, otherwise the destroy effect.
            DOTweenEx.AppendCallbackFix(
                sequence,
                () =>
                {
                    if (cardData.cardType == CardType.EventCard)
                    {
                        if (isReUsable)
                        {
                            this.PlayCardReusable();
                        }
                        else
                        {
                            this.PlayCardDestroy();
                        }
                    }
                });
            sequence.Append(cardCanvasGroup.DOFade(0f, DB.PresentationDataRepository.Data.Common.ShowCenterCardFadeOutDuration));

            // Destroys the whole detail card once the fade completes.
            sequence.OnComplete(() =>
                                {
                                    UnityEngine.Object.Destroy(cardView.gameObject);
                                });
            Holder.Add(sequence);

            SoundModule.PlaySoundGroup("Bf_Stage_OppCardView");
        }

        /// <summary>
        /// Waits a frame, then checks once per frame whether the smaller rect overlaps the larger
        /// one. The callback fires the first time overlap equals contains. If either rect is
        /// destroyed first, it ends without calling back.
        /// </summary>
        private IEnumerator CheckContainsAndCallback(
            bool contains,
            RectTransform smaller,
            RectTransform larger,
            Action callback)
        {
            Vector3[] cornersToCheck = new Vector3[4];

            yield return WaitFor.Update();

            while (smaller != null
                   && larger != null)
            {
                smaller.GetWorldCorners(cornersToCheck);

                bool isContain = false;
                // A ray is cast from the camera through each of the four world corners, and
                // overlap means at least one ray hits the larger rect.
                foreach (Vector3 cornerToCheck in cornersToCheck)
                {
                    Vector3 directionToLargerRect = cornerToCheck - this.gameCamera.transform.position;
                    Vector3 directionToLargerRectNormalized = directionToLargerRect.normalized;
                    isContain |= larger.Raycast(new Ray(this.gameCamera.transform.position, directionToLargerRectNormalized));
                }

                // The XOR is false exactly when isContain equals contains. Example: contains true
                // waits until a corner hits, while false waits until none do.
                if ((isContain ^ contains) == false)
                {
                    callback();
                    yield break;
                }

                yield return WaitFor.Update();
            }
        }

        /// <summary>
        /// Places hand slot handIndex on a line tilted by CardAngle through CenterPosition, CardGap
        /// apart and centred on the current child count.
        /// </summary>
        private Vector3 CalculatePosition(int handIndex)
        {
            Vector3 direction = new Vector3(1, Mathf.Tan(this.OpponentPlayerHand_.CardAngle * Mathf.Deg2Rad), 0);
            direction.Normalize();
            // Example with 5 children: indices 0 to 4 get offsets 2, 1, 0, -1, -2. With 4 children
            // the offsets are 1.5, 0.5, -0.5, -1.5.
            float offsetFromCenter = -(handIndex - (transform_.childCount - 1) / 2f);
            return this.OpponentPlayerHand_.CenterPosition + this.OpponentPlayerHand_.CardGap * direction * offsetFromCenter;
        }

        /// <summary>
        /// Reveals a card from the library. The card flies out of the library to the centre, stays
        /// for removeDelay seconds (1 by default), then runs onComplete and is destroyed, with the
        /// destroy effect played when isRemove is set.
        /// </summary>
        public void ShowCenterCardFromLibrary(
            CardDesc cardDesc,
            Action<GameObject> onInit,
            Action onComplete,
            bool isRemove = false,
            float? removeDelay = null)
        {
            CardData cardData = DB.CardDataRepository.GetCardData(cardDesc.Name);
            // The holder's children must be created in this order, because MakeDrawTween reads
            // child 0 as baseCard and child 1 as displayCard. The effect becomes child 2.
            GameObject holder = new GameObject($"CardSprite: {cardDesc.Name}", typeof(RectTransform));

            holder.transform.SetParent(this.transform_);

            // The holder stays inactive; only the dummy below is shown, and it copies the holder's
            // transform every update.
            holder.SetActive(false);
            CardView baseCard = UnityEngine.Object.Instantiate(BundleResources.Load<GameObject>("Prefabs/UI/Card/CARD_Detail"), holder.transform).GetComponent<CardView>();
            baseCard.Set(cardData, cardDesc.Level);
            baseCard.gameObject.SetActive(true);
            baseCard.EnableAutoFlip();
            // The second detail card is scaled by FitDetailToHandScale.
            CardView displayCard = UnityEngine.Object.Instantiate(BundleResources.Load<GameObject>("Prefabs/UI/Card/CARD_Detail"), holder.transform).GetComponent<CardView>();

            displayCard.Set(cardData, cardDesc.Level);
            displayCard.transform.localScale = Vector3.one * PresentationTimingConstants.FitDetailToHandScale;
            displayCard.gameObject.SetActive(true);

            // The looping hand-card effect is created under the holder and then switched off.
            GameObject fx = EffectTool.PlayLoop("Prefabs/FX/Fx_Handcard", holder.transform);
            fx.transform.localPosition = Vector3.zero;
            fx.transform.localRotation = Quaternion.identity;
            fx.transform.localScale = Vector3.one;
            fx.SetActive(false);

            // The dummy is a separate visible copy under the hand with its own canvas at sorting
            // order 50. It starts inactive and is switched on by the first tween update.
            GameObject dummyHolder = new GameObject($"Dummy: {cardDesc.Name}", typeof(RectTransform));
            dummyHolder.transform.SetParent(this.OpponentPlayerHand_.transform);
            dummyHolder.transform.SetAsFirstSibling();

            Canvas canvas = dummyHolder.GetOrAddComponent<Canvas>();
            canvas.sortingOrder = 50;
            canvas.overrideSorting = true;

            CardView dummyCard = UnityEngine.Object.Instantiate(BundleResources.Load<GameObject>("Prefabs/UI/Card/CARD_Detail"), dummyHolder.transform).GetComponent<CardView>();

            dummyCard.gameObject.SetActive(true);
            dummyCard.Set(cardData, cardDesc.Level);

            dummyHolder.SetActive(false);

            // Callers get the dummy before the animation, so they can attach their own effects.
            onInit?.Invoke(dummyHolder);

            // Hitboxes on the copies are switched off so the revealed card cannot be clicked.
            List<MVUIAssistant> disabledInputCards = new List<MVUIAssistant>();
            disabledInputCards.Add(baseCard.transform.FindChildByPath<MVUIAssistant>("HitBox"));
            disabledInputCards.Add(dummyCard.transform.FindChildByPath<MVUIAssistant>("HitBox"));
            foreach (MVUIAssistant disabledInputCard in disabledInputCards)
            {
                disabledInputCard.enabled = false;
            }

            // Library count 0 is dispatched by MakeDrawTween here.
            Sequence sequence = this.MakeDrawTween(holder.transform, dummyHolder.transform, 0);
            Sequence reverseSequence = DOTween.Sequence();
            reverseSequence.Append(sequence);

            // A null removeDelay falls back to 1 second of hold after the flight.
            DOTweenEx.AppendIntervalFix(reverseSequence, removeDelay ?? 1f);
            // onComplete runs before both objects are destroyed.
            DOTweenEx.AppendCallbackFix(
                reverseSequence,
                () =>
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }

                    UnityEngine.Object.Destroy(dummyHolder);
                    UnityEngine.Object.Destroy(holder);

                    if (isRemove)
                    {
                        this.PlayCardDestroy();
                    }
                });

            Holder.Add(reverseSequence);
        }

        /// <summary>
        /// Poses the holder on the library's top card, then returns a sequence that flies it to the
        /// camera centre. The sequence also straightens it and turns its cards face up, while an
        /// update hook copies its pose onto the dummy.
        /// </summary>
        private Sequence MakeDrawTween(
            Transform holderTransform,
            Transform dummyTransform,
            int libraryCount)
        {
            Sequence sequence = DOTween.Sequence();
            Library opponentLibrary = GameSystem.FindModule<BattlefieldModule>().OpponentLibrary;
            var libraryCardTransform = opponentLibrary.GetTopTransform();
            // Sets the library counter to the given value before the card leaves.
            new UpdateLibraryMessage
                {
                    Count = libraryCount,
                    Player = this.playerNo_,
                }.Dispatch();
            // Parenting to the library first lets the top card's local pose be copied directly;
            // the 0.01 factor starts the card at 1% of that scale.
            holderTransform.SetParent(opponentLibrary.transform);

            holderTransform.localPosition = libraryCardTransform.localPosition;
            holderTransform.localRotation = libraryCardTransform.localRotation;
            holderTransform.localScale = libraryCardTransform.localScale * 0.01f;
            // Both children start turned 180° around Y (back out) and later get -180° added, which
            // ends at 0°.
            Transform childCardTransform = holderTransform.GetChild(0);
            childCardTransform.localPosition = Vector3.zero;
            childCardTransform.localRotation = Quaternion.Euler(0, 180, 0);

            var detailCardTransform = holderTransform.GetChild(1);

            detailCardTransform.localPosition = Vector3.zero;
            detailCardTransform.localRotation = Quaternion.Euler(0, 180, 0);
            // The name is used as a run-once flag: the dummy is activated on the first update
            // only.
            bool onComplete = false;

            dummyTransform.SetAsFirstSibling();
            dummyTransform.GetChild(0).localPosition = Vector3.zero;
            // Moving back under the hand keeps the world pose. transform_ is
            // OpponentPlayerHand_.transform, the dummy's parent too, so copying local values gives
            // the same pose.
            holderTransform.SetParent(this.transform_);
            // baseCard is hidden; its rotation is still animated, but only detailCard's rotation
            // and scale are mirrored.
            childCardTransform.gameObject.SetActive(false);

            // The path, the holder straightening to zero rotation and both child flips run in
            // parallel; the flips start after CenterRotationStartDelay.
            sequence.Join(MakeShowCenterPathTween(holderTransform));
            Tweener rotateHolder = holderTransform.transform.DOLocalRotate(Vector3.zero, DB.PresentationDataRepository.Data.PlayerHand.CenterPositionDuration)
                                                  .SetEase(DB.PresentationDataRepository.Data.PlayerHand.CenterPositionEase);
            sequence.Join(rotateHolder);
            Tweener childRotate = childCardTransform.DOLocalRotate(new Vector3(0, -180, 0), DB.PresentationDataRepository.Data.PlayerHand.CenterRotationDuration, RotateMode.LocalAxisAdd)
                                                    .SetDelay(DB.PresentationDataRepository.Data.PlayerHand.CenterRotationStartDelay)
                                                    .SetEase(DB.PresentationDataRepository.Data.PlayerHand.CenterRotationEase);
            sequence.Join(childRotate);
            sequence.Join(detailCardTransform.DOLocalRotate(new Vector3(0, -180, 0), DB.PresentationDataRepository.Data.PlayerHand.CenterRotationDuration, RotateMode.LocalAxisAdd)
                                             .SetDelay(DB.PresentationDataRepository.Data.PlayerHand.CenterRotationStartDelay)
                                             .SetEase(DB.PresentationDataRepository.Data.PlayerHand.CenterRotationEase));
            // Each update copies the holder's local transform and the detail card's rotation and
            // scale onto the dummy, so the visible copy follows the hidden holder.
            sequence.OnUpdate(
                () =>
                {
                    if (onComplete == false)
                    {
                        dummyTransform.gameObject.SetActive(true);
                        onComplete = true;
                    }

                    dummyTransform.localPosition = holderTransform.localPosition;
                    dummyTransform.localRotation = holderTransform.localRotation;
                    dummyTransform.localScale = holderTransform.localScale;

                    dummyTransform.GetChild(0).localRotation = detailCardTransform.localRotation;
                    dummyTransform.GetChild(0).localScale = detailCardTransform.localScale;
                });

            return sequence;
        }

        /// <summary>
        /// Builds the same camera-facing cubic Bézier as ShowCenterCard, but it aligns the second
        /// control point using the right vectors of the card and the camera instead of their up
        /// vectors.
        /// </summary>
        private Tween MakeShowCenterPathTween(Transform holderTransform)
        {
            float t = 0;
            Vector3 initialPosition;
            Vector3 initialRightVector;
            Vector3[] initialControlPoints = new Vector3[4];
            float distanceToPathEnd;

            CardView cardView = holderTransform.GetComponentInChildren<CardView>();
            RectTransform rectTransform = cardView.GetComponent<RectTransform>();
            Vector2 worldSize = rectTransform.GetWorldSize();
            float cardHeight = worldSize.y;
            // As in ShowCenterCard, the end distance makes the card's height equal the view's
            // half-height.
            float fieldOfView = this.gameCamera.fieldOfView * 0.5f;
            distanceToPathEnd = cardHeight / Mathf.Tan(Mathf.Deg2Rad * fieldOfView);
            initialPosition = holderTransform.position;
            // The start and right vector are fixed when the tween is built; the camera-based
            // points are rebuilt every step.
            initialRightVector = holderTransform.right;

            initialControlPoints[0] = initialPosition;

            t = 0;

            // 뒤집으면서 중앙으로 이동 
            Tween tween = DOTween.To(
                                     () => t,
                                     (t_) =>
                                     {
                                         t = t_;
                                         Vector3 fromTargetPositionToCamera = this.gameCamera.transform.position - initialPosition;
                                         float x = Vector3.Dot(this.gameCamera.transform.forward, -fromTargetPositionToCamera);
                                         // y puts P1, moved along the card's left direction, at
                                         // the camera's position on its right axis.
                                         float y = Vector3.Dot(this.gameCamera.transform.position - initialPosition, this.gameCamera.transform.right) / Vector3.Dot(-initialRightVector, this.gameCamera.transform.right);

                                         initialControlPoints[1] = initialPosition - initialRightVector * y;
                                         initialControlPoints[2] = this.gameCamera.transform.position + this.gameCamera.transform.forward * x;
                                         initialControlPoints[3] = this.gameCamera.transform.position + this.gameCamera.transform.forward * distanceToPathEnd + this.gameCamera.transform.up * cardHeight / 8;
                                         float oneMinusT = 1f - t;

                                         float term0 = oneMinusT * oneMinusT * oneMinusT;
                                         float term1 = 3 * oneMinusT * oneMinusT * t;
                                         float term2 = 3 * oneMinusT * t * t;
                                         float term3 = t * t * t;

                                         holderTransform.position = term0 * initialControlPoints[0]
                                                                    + term1 * initialControlPoints[1]
                                                                    + term2 * initialControlPoints[2]
                                                                    + term3 * initialControlPoints[3];
                                     },
                                     1f,
                                     DB.PresentationDataRepository.Data.PlayerHand.CenterPositionDuration).SetEase(DB.PresentationDataRepository.Data.PlayerHand.CenterPositionEase);

            return tween;
        }

        /// <summary>
        /// Plays the card-destroy effect once under frontLayers, at (0, 91) and three times its
        /// scale, matching PlayCardReusable.
        /// </summary>
        private void PlayCardDestroy()
        {
            PlayableDirectorHelper fx = DirectorTool.PlayOnce("Prefabs/FX/Fx_Duel_CardDestroy", this.frontLayers);
            RectTransform rectTransform = fx.GetOrAddComponent<RectTransform>();
            rectTransform.anchoredPosition = new Vector2(0, 91);
            rectTransform.localScale = Vector3.one * 3;
        }

        /// <summary>
        /// Dispatches the reusable-card presentation with the same position, parent and scale as
        /// PlayCardDestroy.
        /// </summary>
        private void PlayCardReusable()
        {
            new PlayReuseableCardPresentation
                {
                    CardPosition = new Vector2(0, 91),
                    TargetTransform = this.frontLayers,
                    CardScale = Vector3.one * 3,
                }.Dispatch();
        }

        // 맞는 고유번호를 가진 핸드카드 유닛 찾기
        private HandCardElement FindHandCardElementByCardID(int cardID)
        {
            // Only direct children of the hand are searched; children without a HandCardElement,
            // such as flying or revealed cards, are skipped.
            foreach (Transform transform in this.transform_)
            {
                HandCardElement cardElement = transform.GetComponent<HandCardElement>();
                if (cardElement != null && cardElement.GetCardID() == cardID)
                {
                    return cardElement;
                }
            }

            return null;
        }

        /// <summary>
        /// Lets other modules read whether the hand is currently moved off screen by
        /// HideHandMessage.
        /// </summary>
        public bool IsHide()
        {
            return this.isHide_;
        }
    }
}

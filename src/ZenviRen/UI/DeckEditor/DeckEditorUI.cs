/*
 * Runs drag and drop between a scrolling card binder and a deck area in the deck editor. Awake
 * adds EventTriggers to the binder viewport, the binder drop area and the deck area, and routes
 * their pointer events into the handlers below. A drag that picks up a card stores the source slot
 * and area and shows a floating DragObject. Other binder drags go to the scroll rect instead.
 * Drops dispatch deck messages and then clear the shared drag state through DragCancel, while
 * OnEndDrag fades the highlights and gives back any slot that no drop consumed. PlayAreaEffect
 * fades the area glows and records currentArea, which OnDrag reads to choose the hint text.
 */
using Melvezo;
using ZenviRen.Sound;
using ZenviRen.UI;
using ZenviRen.DeckEditor;
using EvtaRel.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZenviRen.Localization;
using DG.Tweening;

namespace ZenviRen.UI.DeckEditor
{
    public partial class DeckEditorUI : MVUIPartBehaviour
    {
        /// <summary>
        /// Takes Drop and hover events for the binder, and marks selectedGroup for drags that start
        /// in the binder.
        /// </summary>
        [SerializeField] private GameObject binderDragArea;
        /// <summary>
        /// Receives the full drag lifecycle for binder cards, so a drag here either picks up a card
        /// or scrolls.
        /// </summary>
        [SerializeField] private GameObject binderViewport;
        /// <summary>
        /// One trigger on this object handles every deck event, and it also marks selectedGroup for
        /// drags that start in the deck.
        /// </summary>
        [SerializeField] private GameObject deckDragArea;
        /// <summary>
        /// Holds the area where the current card drag began, or null when none is active.
        /// OnDrop_Binder removes a card only when this is deckDragArea.
        /// </summary>
        private GameObject selectedGroup;
        #region SceneObject
        [SceneObject("./DeckContainer")]
        DeckContainer deckContainer;

        [SceneObject("./BinderContainer/ScrollRect")] private MVScrollRect binderScrollRect;
        [SceneObject("./BinderContainer/FocusAreaGlow")] private CanvasGroup binderAreaEffect;
        [SceneObject("./DeckContainer/FocusAreaGlow")] private CanvasGroup deckAreaEffect;

        [SceneObject("./DragObject")] private DragObject dragObject;
        [SceneObject("./SelectedCardView/DragDescriptionText")]
        private Text dragDescriptionText;
        #endregion

        /// <summary>
        /// Set when any drag begins, even one that picks nothing, and cleared in OnEndDrag. The
        /// pointer-enter handlers do nothing while it is false.
        /// </summary>
        private bool isDrag;
        /// <summary>
        /// True when a binder drag goes to the scroll rect instead of picking up a card. OnDrag
        /// forwards movement only in that case.
        /// </summary>
        private bool isScroll;
        /// <summary>
        /// The slot being dragged, with its Dragable set to false. When it is null, both drop
        /// handlers return at once and OnEndDrag skips restoring the slot.
        /// </summary>
        private DeckEditorCardSlot selectedSlot;
        /// <summary>
        /// The area last passed to PlayAreaEffect, whether it was faded in or out, so fading out
        /// the deck on exit still leaves this equal to deckAreaEffect.
        /// </summary>
        private CanvasGroup currentArea;
        /// <summary>
        /// Its planeDistance gives the floating card's z, so the card stays on the canvas plane.
        /// </summary>
        private Canvas canvas;

        #region Unity Methods

        protected override void Awake()
        {
            base.Awake();

            // The triggers are created at runtime, so the handlers below are reached only through
            // these registrations.
            InitDeckEditorTrigger();
            InitDeckTrigger();

            canvas = GetComponentInParent<Canvas>();
        }
        #endregion

        #region Handler

        [Handler]
        void Handler(DeckEditorMessage.SetDeckCardList msg)
        {
            var cardCount = 0;
            foreach (var item in msg.CardElemList)
            {
                if (item == null) continue;
                cardCount++;
            }
        }

        [Handler]
        void Handler(DeckEditorMessage.SetBinderCardList msg)
        {
            // A new binder card list cancels any drag in progress: the drag object hides and the
            // selected slot, group and area are cleared.
            DragCancel();
        }

        #endregion

        /// <summary>
        /// Hides the drag object, clears selectedSlot, selectedGroup and currentArea, and kills
        /// pooled tweens keyed by this component's hash code. It leaves isDrag and isScroll alone.
        /// Because selectedSlot becomes null, a later OnEndDrag returns before touching the slot.
        /// </summary>
        void DragCancel()
        {
            dragObject.IsShow = false;
            selectedSlot = null;
            selectedGroup = null;
            currentArea = null;
            ActiveTweenPool.Instance.Kill(GetHashCode(), false);
        }

        #region Drag Operations

        void InitDeckEditorTrigger()
        {
            var binderDragTrigger = binderViewport.AddComponent<EventTrigger>();

            // EndDrag and Drag use the same handlers as the deck, so these two must handle drags
            // from either area.
            SetEventTrigger(binderDragTrigger, EventTriggerType.BeginDrag, OnBeginDrag_Binder);
            SetEventTrigger(binderDragTrigger, EventTriggerType.EndDrag, OnEndDrag);
            SetEventTrigger(binderDragTrigger, EventTriggerType.Drag, OnDrag);
            SetEventTrigger(binderDragTrigger, EventTriggerType.Drop, OnDrop_Binder);

            // This area takes only drop and hover, so a drop here or on the viewport both reach
            // OnDrop_Binder.
            var binderDragEndTrigger = binderDragArea.AddComponent<EventTrigger>();
            SetEventTrigger(binderDragEndTrigger, EventTriggerType.Drop, OnDrop_Binder);

            SetEventTrigger(binderDragEndTrigger, EventTriggerType.PointerEnter, OnPointerEnter_Binder);
            SetEventTrigger(binderDragEndTrigger, EventTriggerType.PointerExit, OnPointerExit_Binder);
        }

        void InitDeckTrigger()
        {
            var deckDragTrigger = deckDragArea.AddComponent<EventTrigger>();
            SetEventTrigger(deckDragTrigger, EventTriggerType.BeginDrag, OnBeginDrag_Deck);
            SetEventTrigger(deckDragTrigger, EventTriggerType.EndDrag, OnEndDrag);
            SetEventTrigger(deckDragTrigger, EventTriggerType.Drag, OnDrag);
            SetEventTrigger(deckDragTrigger, EventTriggerType.Drop, OnDrop_Deck);
            SetEventTrigger(deckDragTrigger, EventTriggerType.PointerEnter, OnPointerEnter_Deck);
            SetEventTrigger(deckDragTrigger, EventTriggerType.PointerExit, OnPointerExit_Deck);
        }

        /// <summary>
        /// Wraps the typed callback for UnityEvent. The cast relies on every registered event type
        /// supplying PointerEventData.
        /// </summary>
        void SetEventTrigger(EventTrigger trigger, EventTriggerType eventID, System.Action<PointerEventData> callBack)
        {
            var entry = new EventTrigger.Entry();
            entry.eventID = eventID;
            entry.callback.AddListener((data) => callBack((PointerEventData)data));
            trigger.triggers.Add(entry);
        }

        #region Binder Drag

        void OnBeginDrag_Binder(PointerEventData data)
        {
            isDrag = true;

            // The angle from press point to current point decides between pickup and scroll. For
            // example, dir (5,40) gives about 82.9°, inside 45–135, so a card is picked up; dir
            // (40,5) gives about 7.1°, so the drag scrolls. Downward drags such as (5,-40) also
            // pass because the absolute value is used.
            var dir = data.position - data.pressPosition;
            var angle = Mathf.Atan2(dir.y, dir.x);
            var degree = angle / Mathf.PI * 180f;
            var degreeabs = Mathf.Abs(degree);
            var isDirection = (45f < degreeabs && degreeabs < 135f);

            // A pickup is considered only when the pressed object sits under a ScrollRect. Any
            // other press falls through to scrolling below.
            if (data.selectedObject && data.selectedObject.GetComponentInParent<ScrollRect>())
            {
                var cardSlot = data.selectedObject.GetComponentInParent<DeckEditorCardSlot>();
                if (cardSlot && cardSlot.Dragable && isDirection)
                {
                    // Points the event's selected object at the slot itself instead of the child
                    // that was pressed.
                    data.selectedObject = cardSlot.gameObject;

                    selectedGroup = binderDragArea;
                    isScroll = false;

                    selectedSlot = cardSlot;
                    // Blocks a second drag of this slot until OnEndDrag or OnDrop_Deck sets it
                    // back to true.
                    selectedSlot.Dragable = false;
                    var selectedCardData = selectedSlot.CardData;
                    var selectedCardLevel = selectedSlot.Level;
                    var touchPos = selectedSlot.transform.TransformDirection(selectedSlot.transform.position);
                    dragObject.ShowSelectedObject(selectedCardData, selectedCardLevel, touchPos);
                    PlayAreaEffect(binderAreaEffect, 1);
                }
                else
                {
                    // The press was on a non-card, a slot that can't be dragged, or a mostly
                    // sideways drag, so the binder scrolls.
                    isScroll = true;
                    binderScrollRect.OnBeginDrag(data);
                    SoundModule.PlaySoundGroup("UI_Page_TurnOver");
                }

                return;
            }

            // The selected object is missing or sits outside any ScrollRect, so the drag scrolls
            // the binder.
            isScroll = true;
            binderScrollRect.OnBeginDrag(data);
            SoundModule.PlaySoundGroup("UI_Page_TurnOver");
        }

        #endregion

        #region Deck Drag

        void OnBeginDrag_Deck(PointerEventData data)
        {
            isDrag = true;

            if (data.selectedObject == null) return;

            if (!data.selectedObject.GetComponentInParent<DeckEditorCardSlot>())
            {
                return;
            }

            var cardSlot = data.selectedObject.GetComponentInParent<DeckEditorCardSlot>();
            // Unlike the binder, the deck has no scroll fallback: a locked deck or a slot that
            // can't be dragged leaves the drag doing nothing.
            if (cardSlot.Dragable && !deckContainer.LockDrag)
            {
                data.selectedObject = cardSlot.gameObject;

                selectedGroup = deckDragArea;

                selectedSlot = cardSlot;
                selectedSlot.Dragable = false;
                var selectedCardData = selectedSlot.CardData;
                var selectedCardLevel = selectedSlot.Level;
                var touchPos = selectedSlot.transform.TransformDirection(selectedSlot.transform.position);
                dragObject.ShowSelectedObject(selectedCardData, selectedCardLevel, touchPos);
                PlayAreaEffect(deckAreaEffect, 1);

                new DeckEditorMessage.DragBinderCard
                {
                    IsDrag = true
                }.Dispatch();
            }
        }

        #endregion

        #region Common

        void OnDrag(PointerEventData data)
        {
            // With no card being dragged, movement goes to the scroll rect only when the drag
            // began as a scroll.
            if (!data.selectedObject || dragObject.IsShow == false)
            {
                if (isScroll == true)
                {
                    binderScrollRect.OnDrag(data);
                }

                return;
            }

            // Follows Input.mousePosition, not data.position, and then clamps z to the canvas
            // plane.
            dragObject.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            dragObject.transform.position = dragObject.transform.position.OverrideZ(canvas.planeDistance);
            
            // The hint depends on the source slot type, currentArea and the hovered slot. For
            // example, a binder card held over a filled deck slot shows ChangeCardInDeck and a
            // preview of that slot's card.
            if (data.pointerEnter != null)
            {
                if (selectedSlot.Type == DeckEditorCardSlot.SlotType.Deck)
                {
                    if (currentArea == deckAreaEffect)
                    {
                        var targetSlot = data.pointerEnter.GetComponentInParent<DeckEditorCardSlot>();
                        if (targetSlot != null)
                        {
                            if (targetSlot.State == DeckEditorCardSlot.SlotState.Card)
                            {
                                // The deck card is hovering over its own or an equal card, so the
                                // hint reads as a return and no preview is shown.
                                if (targetSlot.CardData == selectedSlot.CardData)
                                {
                                    TextTranslatorEx.SetTextTranslator(dragDescriptionText, "Text/Deckeditor/Drag/RetunToDeck");

                                    dragObject.HideHoveredCard();
                                }
                                else
                                {
                                    TextTranslatorEx.SetTextTranslator(dragDescriptionText, "Text/Deckeditor/Drag/SwapToSlot");
                                    dragObject.ShowHoveredCard(targetSlot.CardData, targetSlot.Level);
                                }
                            }
                            else
                            {
                                TextTranslatorEx.SetTextTranslator(dragDescriptionText, "Text/Deckeditor/Drag/AddToSelectedSlot");
                                dragObject.HideHoveredCard();
                            }
                        }
                        else
                        {
                            TextTranslatorEx.SetTextTranslator(dragDescriptionText, "Text/Deckeditor/Drag/RetunToDeck");
                            dragObject.HideHoveredCard();
                        }
                    }
                    else
                    {
                        // currentArea is not the deck glow, so a deck card outside the deck area
                        // reads as removal.
                        TextTranslatorEx.SetTextTranslator(dragDescriptionText, "Text/Deckeditor/Drag/RemoveFromDeck");
                        dragObject.HideHoveredCard();
                    }
                }
                else if (selectedSlot.Type == DeckEditorCardSlot.SlotType.Binder)
                {
                    if (currentArea == deckAreaEffect)
                    {
                        var targetSlot = data.pointerEnter.GetComponentInParent<DeckEditorCardSlot>();
                        if (targetSlot != null)
                        {
                            if (targetSlot.State == DeckEditorCardSlot.SlotState.Card)
                            {
                                TextTranslatorEx.SetTextTranslator(dragDescriptionText, "Text/Deckeditor/Drag/ChangeCardInDeck");
                                dragObject.ShowHoveredCard(targetSlot.CardData, targetSlot.Level);
                            }
                            else
                            {
                                TextTranslatorEx.SetTextTranslator(dragDescriptionText, "Text/Deckeditor/Drag/AddToSelectedSlot");
                                dragObject.HideHoveredCard();
                            }
                        }
                        else
                        {
                            // Over the deck area but not over a slot: when the deck holds 12
                            // cards, the hint says the card goes back to the binder; otherwise it
                            // fills an empty slot.
                            if (deckContainer.GetDeckCardListCount() == 12)
                            {
                                TextTranslatorEx.SetTextTranslator(dragDescriptionText, "Text/Deckeditor/Drag/RetunToBinder");
                            }
                            else
                            {
                                TextTranslatorEx.SetTextTranslator(dragDescriptionText, "Text/Deckeditor/Drag/AddToEmptySlot");
                            }

                            dragObject.HideHoveredCard();
                        }
                    }
                    else
                    {
                        // This branch keeps any hovered-card preview shown earlier.
                        TextTranslatorEx.SetTextTranslator(dragDescriptionText, "Text/Deckeditor/Drag/RetunToBinder");
                    }
                }
                else
                {
                    FontManager.CheckDefaultFont(dragDescriptionText).text = string.Empty;
                }
            }
            else
            {
                FontManager.CheckDefaultFont(dragDescriptionText).text = string.Empty;
            }
        }

        void OnPointerEnter_Binder(PointerEventData data)
        {
            // Highlights and sounds happen only during a drag that is showing a card.
            if (isDrag == false)
            {
                return;
            }

            if (dragObject.IsShow == false) return;

            PlayAreaEffect(binderAreaEffect, 1);

            SoundModule.PlaySoundGroup("UI_Deck_Cardslot_RollOver", 1);
        }

        void OnPointerEnter_Deck(PointerEventData data)
        {
            if (isDrag == false)
            {
                return;
            }

            if (dragObject.IsShow == false) return;

            PlayAreaEffect(deckAreaEffect, 1); //area highlight

            // Entering the deck dispatches IsDrag true, and leaving it dispatches false, so
            // listeners can follow whether a card is over the deck.
            new DeckEditorMessage.DragBinderCard
            {
                IsDrag = true
            }.Dispatch();
            SoundModule.PlaySoundGroup("UI_Deck_Cardslot_RollOver", 1);
        }

        void OnPointerExit_Binder(PointerEventData data)
        {
            PlayAreaEffect(binderAreaEffect, 0);
        }

        void OnPointerExit_Deck(PointerEventData data)
        {
            PlayAreaEffect(deckAreaEffect, 0);

            var dragInfoMessage = new DeckEditorMessage.DragBinderCard();
            dragInfoMessage.IsDrag = false;
            dragInfoMessage.Dispatch();
        }

        void OnDrop_Binder(PointerEventData data)
        {
            if (selectedSlot == null) return;

            // Only cards taken from the deck are removed here. A binder card dropped back on the
            // binder is left for OnEndDrag to restore.
            if (selectedGroup == deckDragArea)
            {
                selectedGroup = null;

                //remove from deck
                selectedSlot.Dragable = false;
                var message = new DeckEditorMessage.RemoveFromDeck();
                message.CardIndex = selectedSlot.CardIndex;
                message.Dispatch();

                SoundModule.PlaySoundGroup("UI_Deck_Cardslot_Eject");

                // DragCancel nulls selectedSlot, so OnEndDrag will not set Dragable back to true
                // for the removed slot.
                DragCancel();
            }
        }

        void OnDrop_Deck(PointerEventData data)
        {
            // Accepts cards from either area: a binder card is added and a deck card is moved,
            // both as AddToDeck.
            if (selectedSlot == null) return;

            selectedGroup = null;
            // Restored here because DragCancel below nulls selectedSlot before OnEndDrag can
            // restore it.
            selectedSlot.Dragable = true;
            var targetSlot = data.pointerEnter.GetComponentInParent<DeckEditorCardSlot>();
            // -1 marks a drop in the deck area that is not over any slot.
            var slotIndex = targetSlot != null ? targetSlot.SlotIndex : -1;
            var message = new DeckEditorMessage.AddToDeck();
            message.SlotIndex = slotIndex;
            message.CardIndex = selectedSlot.CardIndex;
            message.Dispatch();

            SoundModule.PlaySoundGroup("UI_Deck_Cardslot_Release");

            DragCancel();
        }

        /// <summary>
        /// Resets the scroll state, both glows, the hint text and the DragBinderCard state on every
        /// drag end, whether or not a card was dragged.
        /// </summary>
        void OnEndDrag(PointerEventData data)
        {
            var anim = 0f;
            isDrag = false;

            isScroll = false;
            binderScrollRect.OnEndDrag(data);
            PlayAreaEffect(binderAreaEffect, 0);
            PlayAreaEffect(deckAreaEffect, 0);

            FontManager.CheckDefaultFont(dragDescriptionText).text = string.Empty;

            var message = new DeckEditorMessage.DragBinderCard();
            message.IsDrag = false;
            message.Dispatch();

            // selectedSlot is already null after either drop handler, so only drags that no drop
            // consumed reach the restore below.
            if (selectedSlot != null)
            {
                anim = dragObject.HideSelectedObject();
            }
            else
            {
                return;
            }

            selectedSlot.Dragable = true;
            // Passes 30% of the value HideSelectedObject returns; for example, 0.5 gives 0.15.
            selectedSlot.PlayCardScaleUp(anim * 0.3f);
            selectedSlot = null;
        }

        /// <summary>
        /// Kills the tween already running on this area, keyed by the area's hash code, so a
        /// fade-in and a fade-out never run together. It then tweens alpha over 0.2s with OutBack
        /// and registers the new sequence under the same key.
        /// </summary>
        void PlayAreaEffect(CanvasGroup area, float alpha)
        {
            currentArea = area;
            ActiveTweenPool.Instance.Kill(area.GetHashCode(), false);
            var seq = DOTween.Sequence();
            seq.Join(DOTween.To(() => area.alpha, (x) => area.alpha = x, alpha, 0.2f).SetEase(Ease.OutBack));
            seq.Play();
            ActiveTweenPool.Instance.Add(area.GetHashCode(), seq);
        }
        #endregion

        #endregion
    }
}

// Stand-in for UnityEngine.UI.Selectable and Button: interactable state (with parent CanvasGroups), selection, colour tint, click to onClick.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Selectable", 35)]
    [DisallowMultipleComponent]
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }

        // Unity's default ColorTint colours for the states.
        static readonly Color s_NormalColor = new Color(1f, 1f, 1f, 1f);
        static readonly Color s_HighlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f);
        static readonly Color s_PressedColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 1f);
        static readonly Color s_DisabledColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 0.5019608f);

        Transition m_Transition = Transition.ColorTint;
        bool m_Interactable = true;
        Graphic m_TargetGraphic;
        [System.NonSerialized] bool m_EnableCalled;

        public Transition transition { get => m_Transition; set { m_Transition = value; OnSetProperty(); } }
        public Graphic targetGraphic { get => m_TargetGraphic; set { m_TargetGraphic = value; OnSetProperty(); } }

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
                OnSetProperty();
            }
        }

        [System.NonSerialized] bool isPointerInside;
        [System.NonSerialized] bool isPointerDown;
        [System.NonSerialized] bool hasSelection;

        protected Selectable() { }

        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }

        protected override void Awake()
        {
            if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
        }

        /// <summary>False when a CanvasGroup above (up to one with ignoreParentGroups) is not interactable.</summary>
        bool ParentGroupAllowsInteraction()
        {
            // This walk runs on every IsInteractable call, so a CanvasGroup change counts at once.
            // Unity computes it in OnCanvasGroupChanged and caches the result.
            for (var t = transform; t != null; t = t.parent)
            {
                foreach (var group in t.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled) continue;
                    if (!group.interactable) return false;
                    if (group.ignoreParentGroups) return true;
                }
            }
            return true;
        }

        public virtual bool IsInteractable() => m_Interactable && ParentGroupAllowsInteraction();

        protected override void OnCanvasGroupChanged() => OnSetProperty();

        protected override void OnDidApplyAnimationProperties() => OnSetProperty();

        protected override void OnEnable()
        {
            if (m_EnableCalled) return;
            base.OnEnable();
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                hasSelection = true;
            isPointerDown = false;
            DoStateTransition(currentSelectionState, true);
            m_EnableCalled = true;
        }

        protected override void OnTransformParentChanged()
        {
            base.OnTransformParentChanged();
            OnCanvasGroupChanged();
        }

        void OnSetProperty() => DoStateTransition(currentSelectionState, false);

        protected override void OnDisable()
        {
            if (!m_EnableCalled) return;
            InstantClearState();
            base.OnDisable();
            m_EnableCalled = false;
        }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable()) return SelectionState.Disabled;
                if (isPointerDown) return SelectionState.Pressed;
                if (hasSelection) return SelectionState.Selected;
                if (isPointerInside) return SelectionState.Highlighted;
                return SelectionState.Normal;
            }
        }

        protected virtual void InstantClearState()
        {
            isPointerInside = false;
            isPointerDown = false;
            hasSelection = false;
            if (m_Transition == Transition.ColorTint) StartColorTween(Color.white, true);
        }

        /// <summary>ColorTint: the target graphic takes the state's colour (Unity's default tints).</summary>
        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            // Only ColorTint acts here; SpriteSwap and Animation do nothing, while Unity swaps the
            // target image's sprite or sets an animator trigger for them. The tints are also
            // fixed, with no ColorBlock or colour multiplier to change them.
            if (!gameObject.activeInHierarchy || m_Transition != Transition.ColorTint) return;
            Color tintColor;
            switch (state)
            {
                case SelectionState.Highlighted:
                case SelectionState.Selected: tintColor = s_HighlightedColor; break;
                case SelectionState.Pressed: tintColor = s_PressedColor; break;
                case SelectionState.Disabled: tintColor = s_DisabledColor; break;
                default: tintColor = s_NormalColor; break;
            }
            StartColorTween(tintColor, instant);
        }

        void StartColorTween(Color targetColor, bool instant)
        {
            if (m_TargetGraphic == null) return;
            m_TargetGraphic.CrossFadeColor(targetColor, instant ? 0f : 0.1f, true, true);
        }

        protected bool IsHighlighted() => IsActive() && IsInteractable() && isPointerInside && !isPointerDown && !hasSelection;
        protected bool IsPressed() => IsActive() && IsInteractable() && isPointerDown;

        void EvaluateAndTransitionToSelectionState()
        {
            if (!IsActive() || !IsInteractable()) return;
            DoStateTransition(currentSelectionState, false);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            // Unity selects on press only when the navigation mode is not None. This stub has no
            // navigation, so it always selects an interactable object here.
            if (IsInteractable() && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            isPointerDown = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            isPointerDown = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            isPointerInside = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            isPointerInside = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            hasSelection = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            hasSelection = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting) return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    /// <summary>
    /// Unlike Unity's Button, this one does not implement ISubmitHandler, so a submit input on the
    /// selected button does not invoke onClick.
    /// </summary>
    [AddComponentMenu("UI/Button", 30)]
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        protected Button() { }

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }
    }
}

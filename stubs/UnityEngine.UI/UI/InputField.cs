// Stand-in for UnityEngine.UI.InputField: text with character limit and onValueChanged/onEndEdit listeners, focus on select/click, label shown in its Text; no on-screen keyboard.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Legacy/Input Field", 103)]
    public class InputField : Selectable, IPointerClickHandler, ICanvasElement
    {
        [Serializable] public class EndEditEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        Text m_TextComponent;
        Graphic m_Placeholder;
        int m_CharacterLimit;
        EndEditEvent m_OnEndEdit = new EndEditEvent();
        OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        protected string m_Text = string.Empty;
        [System.NonSerialized] bool m_AllowInput;

        protected InputField() { }

        /// <summary>Keeps what the character limit lets through; onValueChanged when it changed.</summary>
        public string text
        {
            get => m_Text;
            set
            {
                if (m_Text == value) return;
                value = (value ?? "").Replace("\0", string.Empty);
                m_Text = m_CharacterLimit > 0 && value.Length > m_CharacterLimit ? value.Substring(0, m_CharacterLimit) : value;
                m_OnValueChanged.Invoke(m_Text);
                UpdateLabel();
            }
        }

        public bool isFocused => m_AllowInput;
        public Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; UpdateLabel(); } }
        public EndEditEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public int characterLimit
        {
            get => m_CharacterLimit;
            set
            {
                m_CharacterLimit = Math.Max(0, value);
                if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit) text = m_Text.Substring(0, m_CharacterLimit);
            }
        }

        /// <summary>Shows the text in the text component and the placeholder when empty.</summary>
        void UpdateLabel()
        {
            if (m_TextComponent != null) m_TextComponent.text = m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            // Focus takes effect at once here, and no touch keyboard opens. Unity sets focus on
            // the next LateUpdate and opens the on-screen keyboard on devices that use one.
            m_AllowInput = true;
        }

        /// <summary>Losing focus ends the edit: onEndEdit gets the text.</summary>
        public void DeactivateInputField()
        {
            if (!m_AllowInput) return;
            m_AllowInput = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            ActivateInputField();
        }

        /// <summary>
        /// Empty here. In Unity the LatePreRender pass builds the caret and selection highlight.
        /// </summary>
        public virtual void Rebuild(CanvasUpdate update) { }
        public virtual void LayoutComplete() { }
        public virtual void GraphicUpdateComplete() { }
    }
}

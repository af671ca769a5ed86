// Stand-in for UnityEngine.UI.Scrollbar: a 0..1 value with onValueChanged listeners (a ScrollRect follows the scrollbar it is given).
using System;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Scrollbar", 34)]
    [RequireComponent(typeof(RectTransform))]
    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        float m_Value;
        float m_Size = 0.2f;
        ScrollEvent m_OnValueChanged = new ScrollEvent();

        public float value
        {
            get => m_Value;
            set
            {
                float v = Mathf.Clamp01(value);
                if (m_Value == v) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }

        public float size { get => m_Size; set => m_Size = Mathf.Clamp01(value); }
        public ScrollEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        protected Scrollbar() { }

        /// <summary>Sets the value without telling the listeners (what a ScrollRect does when its content moves).</summary>
        public virtual void SetValueWithoutNotify(float input) => m_Value = Mathf.Clamp01(input);
    }
}

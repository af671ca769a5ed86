/*
 * Reflects a Selectable's state on a StatusSelector through serialized state names. Pointer events
 * set Highlighted, Pressed or Normal. Update polls interactable and Toggle.isOn and sets
 * Disabled/Enabled or ToggleOn/ToggleOff only when they change. Without a Selectable on the
 * object, every handler returns early and only toggle polling can act.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ZenviRen.UI
{
    partial class StatusSelectorButtonAssistant : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        // The state names set on the StatusSelector for each state of the button or toggle.
        [SerializeField] private string Normal = "Normal";
        [SerializeField] private string Highlighted = "Highlighted";
        [SerializeField] private string Pressed = "Pressed";
        [SerializeField] private string Disabled = "Disabled";
        [SerializeField] private string Enabled = "Enabled";
        [SerializeField] private string ToggleOn = "ToggleOn";
        [SerializeField] private string ToggleOff = "ToggleOff";
        private Selectable button;
        private bool interactable;
        private bool isOn;
        private bool isPressed;
        private StatusSelector statusSelector;
        private Toggle toggle;
        /// <summary>
        /// statusSelector is assigned only here, from a StatusSelector on the same object when one
        /// exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Reset()
        {
            if (GetComponent<StatusSelector>() != null)
            {
                statusSelector = GetComponent<StatusSelector>();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Awake()
        {
            button = GetComponent<Selectable>();
            toggle = GetComponent<Toggle>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Start()
        {
            if (button == null)
            {
                return;
            }

            UpdateInteractable();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Update()
        {
            // The loop always breaks after one pass, so it acts as a single check that runs only
            // while a Selectable is present.
            while (button)
            {
                // interactable holds the last applied value, so the selector is set only when the
                // button's state changes.
                if (interactable != button.interactable)
                {
                    UpdateInteractable();
                }
                break;
            }
            // isOn starts false, so a toggle that begins on gets ToggleOn on the first Update. A
            // toggle that begins off gets no ToggleOff until it changes. This check runs after the
            // interactable update, so the toggle state is the last one set in a frame.
            if (toggle && toggle.isOn != isOn)
            {
                UpdateToggle();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (button == null)
            {
                return;
            }
            if (!button.IsInteractable())
            {
                return;
            }
            // A pointer that leaves while held and re-enters shows Pressed again, because exiting
            // does not clear isPressed.
            if (isPressed)
            {
                statusSelector.Set(Pressed);
                return;
            }
            statusSelector.Set(Highlighted);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnPointerExit(PointerEventData eventData)
        {
            if (button == null)
            {
                return;
            }
            if (!button.IsInteractable())
            {
                return;
            }
            statusSelector.Set(Normal);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnPointerUp(PointerEventData eventData)
        {
            if (button == null)
            {
                return;
            }
            if (!button.IsInteractable())
            {
                return;
            }

            // Releasing sets Normal rather than Highlighted, even when the pointer is still over
            // the control.
            isPressed = false;
            statusSelector.Set(Normal);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnPointerDown(PointerEventData eventData)
        {
            if (button == null)
            {
                return;
            }
            if (!button.IsInteractable())
            {
                return;
            }

            isPressed = true;
            statusSelector.Set(Pressed);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void UpdateInteractable()
        {
            interactable = button.interactable;
            if (!interactable)
            {
                // Disabled is set regardless of any pointer state. Later pointer events are
                // ignored until the Selectable becomes interactable again.
                statusSelector.Set(Disabled);
                return;
            }

            // When Set returns false for Enabled, Normal is set instead.
            var result = statusSelector.Set(Enabled);
            if (!result)
            {
                statusSelector.Set(Normal);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void UpdateToggle()
        {
            isOn = toggle.isOn;
            if (isOn)
            {
                statusSelector.Set(ToggleOn);
                return;
            }
            statusSelector.Set(ToggleOff);
        }
    }
}

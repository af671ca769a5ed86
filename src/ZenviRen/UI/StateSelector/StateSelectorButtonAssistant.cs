/*
 * Drives a state selector on the same GameObject from a uGUI Selectable. Pointer events choose the
 * Highlighted, Pressed or Normal state. The interactable flag chooses Enabled or Disabled, and a
 * Toggle's value chooses ToggleOn or ToggleOff. Awake caches the components and pushes the initial
 * states. Update then compares the cached flags with the components every frame and reapplies a
 * state only when one differs. Every state is a string name handed to the selector's Set method.
 */
using ZenviRen.UI.StateSelector;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenviRen.UI.StateSelector
{
    [DisallowMultipleComponent]
    public class StateSelectorButtonAssistant : UIBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        // Interactable = Enabled & Uninteractable = Disabled.

        [SerializeField, ValueDropdown("StateDropdownList")]
        private string Normal;

        [SerializeField, ValueDropdown("StateDropdownList")]
        private string Highlighted;

        [SerializeField, ValueDropdown("StateDropdownList")]
        private string Pressed;

        [SerializeField, ValueDropdown("StateDropdownList")]
        private string  Enabled;

        [SerializeField, ValueDropdown("StateDropdownList")]
        private string Disabled;

        /// <summary>
        /// The toggle state names appear in the inspector only when the IsShowToggle condition is
        /// true, and they are used only when a Toggle component is found.
        /// </summary>
        [SerializeField, ValueDropdown("StateDropdownList"), ShowIf("IsShowToggle", true)]
        private string ToggleOn;

        [SerializeField, ValueDropdown("StateDropdownList"), ShowIf("IsShowToggle", true)]
        private string ToggleOff;

        /// <summary>
        /// Resolved from this GameObject in Awake; every state change goes through its Set call by
        /// name.
        /// </summary>
        private IStateSelectorEditor stateSelector;
        private Selectable button;
        private Toggle toggle;
        /// <summary>
        /// Last interactable value applied; Update compares it with the Selectable so Enabled or
        /// Disabled is set only on a change.
        /// </summary>
        private bool interactable;
        /// <summary>
        /// Set on pointer down and cleared on pointer up. Exiting does not clear it, so re-entering
        /// while still held shows Pressed again.
        /// </summary>
        private bool isPressed;
        /// <summary>
        /// Last toggle value applied, compared with the Toggle each frame in the same way as the
        /// interactable flag.
        /// </summary>
        private bool isOn;
        
        protected override void Awake()
        {
            base.Awake();
            InitComponent();
        }

        private void Update()
        {
            if (!button)
            {
                return;
            }
            
            if (interactable != button.interactable)
            {
                UpdateInteractable();
            }

            if (toggle && toggle.isOn != isOn)
            {
                UpdateToggle();
            }
        }

        private void InitComponent()
        {
            stateSelector = GetComponent<IStateSelectorEditor>();
            button = GetComponent<Selectable>();
            toggle = GetComponent<Toggle>();
            // The toggle state is applied after the interactable state, so at start the selector's
            // last Set is a toggle name whenever a Toggle is present.
            UpdateInteractable();
            UpdateToggle();
        }

        private void UpdateInteractable()
        {
            if (button == null)
            {
                return;
            }
            
            interactable = button.interactable;
            
            if (interactable)
            {
                // When Set returns false for the Enabled name, Normal is set as a fallback, so an
                // interactable button still gets a state.
                var result = stateSelector.Set(Enabled);
                if (result == false)
                {
                    stateSelector.Set(Normal);
                }
            }
            else
            {
                stateSelector.Set(Disabled);
            }
        }
        
        private void UpdateToggle()
        {
            if(toggle == null)
            {
                return;
            }
            
            isOn = toggle.isOn;

            if(isOn)
            {
                stateSelector.Set(ToggleOn);
            }
            else
            {
                stateSelector.Set(ToggleOff);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (button == null)
            {
                return;
            }
            
            // IsInteractable also accounts for parent CanvasGroups, unlike the interactable flag
            // Update polls, so pointer events can be ignored while Update still treats the button
            // as enabled.
            if (button.IsInteractable() == false)
            {
                return;
            }
            
            // Pressed is kept when the pointer comes back over the button while it is still held
            // down.
            if (isPressed)
            {
                stateSelector.Set(Pressed);
            }
            else
            {
                stateSelector.Set(Highlighted);
            }
            
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (button == null)
            {
                return;
            }
            
            if (button.IsInteractable() == false)
            {
                return;
            }
                        
            // Normal is set even while the pointer is held; isPressed stays true.
            stateSelector.Set(Normal);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (button == null)
            {
                return;
            }
            
            if (button.IsInteractable() == false)
            {
                return;
            }

            isPressed = false;
            
            // Pointer up returns to Normal rather than Highlighted, even if the pointer is still
            // over the button.
            stateSelector.Set(Normal);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (button == null)
            {
                return;
            }
            
            if (button.IsInteractable() == false)
            {
                return;
            }
                        
            isPressed = true;
            stateSelector.Set(Pressed);
        }
    }
}

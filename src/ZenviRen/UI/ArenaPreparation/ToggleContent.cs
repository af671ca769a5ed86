/*
 * Switches between content objects with a group of child toggles: turning a toggle on activates
 * the content at that toggle's sibling index and hides the previous one, and OnSelect fires on
 * each switch unless suppressed. The muteSound flag, set around each public call, stops the toggle
 * listener from playing the UI click.
 */
using Melvezo;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using ZenviRen.Sound;

namespace ZenviRen.UI.ArenaPreparation
{
    public class ToggleContent : MVUIPartBehaviour
    {
        [SerializeField] private System.Collections.Generic.List<GameObject> contents = new System.Collections.Generic.List<GameObject>();
        int currentIndex;
        public int CurrentIndex { get { return currentIndex; } }
        
        Toggle[] toggles;

        bool muteSound;

        public UnityEvent OnSelect;

        protected override void Awake()
        {
            base.Awake();

            toggles = transform.GetComponentsInChildren<Toggle>();

            foreach (Toggle toggle in toggles)
            {
                toggle.onValueChanged.AddListener((isOn) =>
                {
                    // Sibling index is used as the content index, so toggles and contents are
                    // expected to share the same order.
                    int siblingIndex = toggle.transform.GetSiblingIndex();
                    if (isOn && currentIndex != siblingIndex)
                        ChangeContent(siblingIndex);

                    if (isOn && !muteSound)
                        SoundModule.PlayUISound(UISound.CheckboxUp, toggle.gameObject);
                });
            }

            foreach (GameObject content in contents)
                content.SetActive(false);

            // The first content is selected silently at start-up.
            muteSound = true;
            ChangeContent(0);
            muteSound = false;
        }

        public void SetIndex(int index, bool muteSound = false)
        {
            this.muteSound = muteSound;
            if (index < toggles.Length)
                ChangeContent(index);
            this.muteSound = false;
        }

        public void SetToggle(int index, bool muteSound = false)
        {
            this.muteSound = muteSound;
            // Same as SetIndex, but without invoking OnSelect.
            if (index < toggles.Length)
                ChangeContent(index, false);
            this.muteSound = false;
        }

        public void SetToggleStatus(int index, bool isEnable, bool muteSound = false)
        {
            this.muteSound = muteSound;
            if (index < toggles.Length)
            {
                toggles[index].interactable = isEnable;
                // Enabling also turns the toggle on, which through its listener switches to that
                // content; disabling only turns it off, and the listener ignores that.
                toggles[index].isOn = isEnable;
            }
            this.muteSound = false;
        }

        void ChangeContent(int index, bool isInvoke = true)
        {
            contents[currentIndex].SetActive(false);

            // currentIndex is updated before setting isOn, so the listener fired by isOn sees the
            // index already matching and does not re-enter ChangeContent.
            currentIndex = index;
            toggles[index].isOn = true;

            GameObject content = contents[index];

            content.SetActive(true);

            if (content.GetComponent<ScrollRect>())
                content.GetComponent<ScrollRect>().verticalNormalizedPosition = 2.0f;

            if (isInvoke)
                OnSelect.Invoke();
        }
    }
}

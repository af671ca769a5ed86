/*
 * Builds a sort-choice popup with one button per SortType value, each cloned from a sample button
 * in Awake. A Show message opens it, moves the menu to the requesting button and highlights the
 * current sort. Choosing a different entry dispatches SortCardBook with the new type. Awake must
 * run before any Show, since it fills buttonSelectors.
 */
using System.Collections.Generic;
using Melvezo;
using ZenviRen.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public class CardBookSortPopup : BasePopup
    {
        [SceneObject("./Background")] private BackgroundTrigger bgTrigger;
        [SceneObject("./SortMenu")] private Transform sortMenu;
        [SceneObject("./SortMenu")] private StatusSelector sortMenuStatusSelector;
        [SceneObject("./Content")] private Transform content;
        [SceneObject("./SampleButton")] private Button sampleButton;

        /// <summary>
        /// One selector per cloned button, in the order Enum.GetValues returns SortType values; the
        /// fixed indices and the highlight loop rely on that order.
        /// </summary>
        private List<StatusSelector> buttonSelectors = new List<StatusSelector>();
        /// <summary>
        /// Sort in effect when last shown; a click on the same type sends nothing.
        /// </summary>
        private SortType sortType;

        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(Close);

            foreach (SortType sortType in System.Enum.GetValues(typeof(SortType)))
            {
                Button cloneButton = Instantiate(sampleButton, content);
                cloneButton.SetActive(true);
                cloneButton.GetComponentInChildren<Text>().text = CardListHelper.GetSortText(sortType);
                // Each foreach iteration has its own sortType, so each listener reports its own
                // button's value.
                cloneButton.GetComponent<Button>().onClick.AddListener(() => OnClickButton(sortType));
                buttonSelectors.Add(cloneButton.GetComponent<StatusSelector>());
            }

            // These positions stay hidden, so their sort types cannot be picked.
            buttonSelectors[11].SetActive(false);
            buttonSelectors[1].SetActive(false);

            buttonSelectors[3].SetActive(false);
            buttonSelectors[10].SetActive(false);
            gameObject.SetActive(false);
        }

        [Handler]
        private void OnShowPopup(Show msg)
        {
            Open();
            sortMenuStatusSelector.Set("Show");
            sortType = msg.SortType;
            sortMenu.position = msg.Button.position;

            for (int i = 0; i < buttonSelectors.Count; i++)
            {
                // Button i is Selected when the stored type's integer value is i, e.g. value 2
                // marks the third button.
                buttonSelectors[i].Set(i == (int)sortType ? "Selected" : "UnSelected");
            }
        }

        private void OnClickButton(SortType type)
        {
            // Close and sound come first, so re-picking the active sort still dismisses the popup.
            Close();

            SoundModule.PlayUISound(UISound.Click, gameObject);

            if (sortType == type)
            {
                return;
            }

            var message = new SortCardBook();
            message.SortType = type;
            message.Dispatch();
        }

        public class Show : MessageBase
        {
            public SortType SortType;
            public Transform Button;
        }

        public class SortCardBook : MessageBase
        {
            public SortType SortType;
        }
    }
}

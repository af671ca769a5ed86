/*
 * Offers the deck editor's binder sort choices as a popup of buttons cloned from a sample, one per
 * SortType value. Showing it places the menu at the requesting button, highlights the current
 * sort, and queries the deck editor's filter data to decide whether the buttons at positions 5 to
 * 7 appear. Choosing a new sort dispatches SortBinder with that type, while choosing the current
 * one only closes the popup.
 */
using System.Collections.Generic;
using ZenviRen.DeckEditor;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Sound;

namespace ZenviRen.UI.DeckEditor
{
    public class BinderSortPopup : BasePopup
    {
        [SceneObject("./Background")] private BackgroundTrigger bgTrigger;
        [SceneObject("./SortMenu")] private Transform sortMenu;
        [SceneObject("./SortMenu")] private StatusSelector sortMenuStatusSelector;
        [SceneObject("./Content")] private Transform content;
        [SceneObject("./SampleButton")] private Button sampleButton;

        /// <summary>
        /// Holds selectors in Enum.GetValues order, so a list position names the same button in
        /// Awake and in the show handler.
        /// </summary>
        private List<StatusSelector> buttonSelectors = new List<StatusSelector>();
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
                // The per-iteration loop variable gives each listener the sort type of its own
                // button.
                cloneButton.GetComponent<Button>().onClick.AddListener(() => OnClickButton(sortType));
                buttonSelectors.Add(cloneButton.GetComponent<StatusSelector>());
            }

            // Positions 11, 1 and 3 are hidden for the popup's lifetime; 5 to 7 are instead set on
            // every show.
            buttonSelectors[11].SetActive(false);
            buttonSelectors[1].SetActive(false);

            buttonSelectors[3].SetActive(false);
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
                // Selection matches list position i against the stored type's integer value.
                buttonSelectors[i].Set(i == (int)sortType ? "Selected" : "UnSelected");
            }

            // When Query returns false or FilterData is null, the else branch shows all three
            // buttons.
            DeckEditorMessage.GetFilterData filterData = new DeckEditorMessage.GetFilterData();
            if (filterData.Query() && filterData.FilterData != null)
            {
                // The buttons appear only when CardType has bit value 1 or 2 set: CardType 4 gives
                // 0 on both tests and hides them, while 2 or 3 shows them.
                bool showRow = (filterData.FilterData.CardType & 1) > 0
                    || (filterData.FilterData.CardType & 2) > 0;

                // Recomputed on every show, so a filter change between openings is reflected.
                buttonSelectors[5].SetActive(showRow);
                buttonSelectors[6].SetActive(showRow);
                buttonSelectors[7].SetActive(showRow);
            }
            else
            {
                buttonSelectors[5].SetActive(true);
                buttonSelectors[6].SetActive(true);
                buttonSelectors[7].SetActive(true);
            }
        }

        private void OnClickButton(SortType type)
        {
            // Closing first means even an unchanged choice dismisses the popup.
            Close();

            SoundModule.PlayUISound(UISound.Click, gameObject);

            if (sortType == type)
            {
                return;
            }

            var message = new SortBinder();
            message.SortType = type;
            message.Dispatch();
        }

        public class Show : MessageBase
        {
            public SortType SortType;
            public Transform Button;
        }

        public class SortBinder : MessageBase
        {
            public SortType SortType;
        }
    }
}

/*
 * Offers the card-list sort orders as buttons and reports the player's choice by message. Awake
 * builds one button per SortType value from a template button, hides a few of them, and starts the
 * popup inactive. A Show message activates it with the current order highlighted. Clicking a
 * different order closes it and dispatches Sort.
 */
namespace ZenviRen.UI
{
    using Melvezo;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;

    public class RequestCardListSortPopup : BasePopup
    {
        [SceneObject("./")]
        private CanvasGroup canvasGroup;
        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;
        [SceneObject("./Content")]
        private Transform content;
        [SceneObject("./SampleButton")]
        private Button sampleButton;

        /// <summary>
        /// Holds one entry per SortType, in the order Enum.GetValues returns them. Highlighting
        /// treats a selector's position as the enum's integer value, so the values must run 0, 1, 2
        /// and so on.
        /// </summary>
        private readonly System.Collections.Generic.List<StatusSelector> buttonSelectors = new System.Collections.Generic.List<StatusSelector>();
        private SortType sortType;

        protected override void Awake()
        {
            base.Awake();
            bgTrigger.AddListener(this.Close);

            foreach (SortType sortType in System.Enum.GetValues(typeof(SortType)))
            {
                Button button = Instantiate(sampleButton, content);
                button.SetActive(true);
                button.GetComponentInChildren<Text>().text = CardListHelper.GetSortText(sortType);
                // The foreach variable is fresh on each pass, so every button's lambda keeps its
                // own sort type.
                button.GetComponent<Button>().onClick.AddListener(() => this.OnClickButton(sortType));
                this.buttonSelectors.Add(button.GetComponent<StatusSelector>());
            }

            // These positions must exist, so SortType needs at least twelve values or Awake
            // throws.
            this.buttonSelectors[11].SetActive(false);
            this.buttonSelectors[1].SetActive(false);
            this.buttonSelectors[3].SetActive(false);
            this.buttonSelectors[9].SetActive(false);

            gameObject.SetActive(false);
        }

        [Handler]
        private IEnumerator OnShowPopup(Show msg)
        {
            // The popup is active but transparent for one frame and becomes visible only after the
            // selector states are set.
            this.canvasGroup.alpha = 0f;
            this.gameObject.SetActive(true);
            yield return null;

            this.sortType = msg.SortType;
            for (int index = 0; index < this.buttonSelectors.Count; ++index)
            {
                this.buttonSelectors[index].Set(index == (int)this.sortType ? "Selected" : "UnSelected");
            }

            this.canvasGroup.alpha = 1f;
            this.Open();
        }

        private void OnClickButton(SortType type)
        {
            this.Close();
            Sound.SoundModule.PlayUISound(Sound.UISound.Click, this.gameObject);

            // Choosing the order that is already current only closes the popup without sending
            // Sort.
            if (this.sortType != type)
            {
                new Sort()
                {
                    SortType = type
                }.Dispatch();
            }
        }

        public class Show : MessageBase
        {
            public SortType SortType;
        }

        public class Sort : MessageBase
        {
            public SortType SortType;
        }
    }
}

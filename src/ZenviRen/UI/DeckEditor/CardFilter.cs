/*
 * Runs a deck editor's card filter popup and its level filter, which a two-handle slider sets.
 * Initialize hides the popup and waits one frame. It then loads each group's bitmask from the
 * given FilterData through SetFilter, or resets every group if none was given, and shows the
 * popup. A second coroutine checks every frame whether any group or the search text differs from
 * its default, and enables the reset button only then. Apply reads every group's GetFilter bitmask
 * into a new FilterData, dispatches it as an ApplyFilter message and closes the popup.
 */
using System.Collections;
using System.Collections.Generic;
using ZenviRen.Localization;
using ZenviRen.Sound;
using Melvezo;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.DeckEditor
{
    public class CardFilterLevelGroup : CardFilterGroup
    {
        [SceneObject("./RangeText")]
        Text rangeText;
        [SceneObject("./DoubleSlider")]
        DoubleSlider doubleSlider;

        Text sliderLeftValueText;
        Text sliderRightValueText;

        public override FilterType FilterType => FilterType.Level;
        /// <summary>
        /// True only when both handles sit at the slider's ends, meaning no level is excluded.
        /// </summary>
        public override bool IsAllOn => doubleSlider.LeftValue == doubleSlider.minValue && doubleSlider.RightValue == doubleSlider.maxValue;

        protected override void Awake()
        {
            base.Awake();
            InitSlider();
        }

        protected override void Start()
        {
            // Fills the handle labels with the starting values, using the label references
            // InitSlider found during Awake.
            FontManager.CheckDefaultFont(sliderLeftValueText).text = doubleSlider.LeftValue.ToString();
            FontManager.CheckDefaultFont(sliderRightValueText).text = doubleSlider.RightValue.ToString();
        }

        public override void Initialize()
        {
            base.Initialize();
            // Widens the range to the full span, then calls the slider's Initialize so it shows
            // the new values.
            doubleSlider.LeftValue = doubleSlider.minValue;
            doubleSlider.RightValue = doubleSlider.maxValue;
            doubleSlider.Initialize();
        }

        /// <summary>
        /// Builds a contiguous mask in which bit i stands for level i, from the left handle to the
        /// right handle inclusive, with both values truncated to int. For example, left 2 and right
        /// 4 set bits 2, 3 and 4, giving 28.
        /// </summary>
        public override int GetFilter()
        {
            int filter = 0;
            for (int i = (int)doubleSlider.LeftValue; i <= (int)doubleSlider.RightValue; i++)
            {
                filter |= 1 << i;
            }
            return filter;
        }

        public override void SetFilter(int filter)
        {
            // A zero mask leaves the slider as it is, so nothing gets reset.
            if (filter == 0)
            {
                return;
            }

            // Starts from the full range, so a mask with no set bits inside the slider's range
            // leaves the handles at min and max.
            doubleSlider.LeftValue = doubleSlider.minValue;
            doubleSlider.RightValue = doubleSlider.maxValue;
            bool allTrue = true;
            // allTrue stays true until the first set bit is found. That bit becomes the left
            // value, and the first clear bit after it sets the right value to the level before it.
            // For mask 28 with a 0 to 10 range, bit 2 gives left 2 and clear bit 5 gives right 4.
            // Set bits after that gap are ignored, and a run that reaches max leaves right at max.
            for (int i = (int)doubleSlider.minValue; i <= doubleSlider.maxValue; i++)
            {
                if (allTrue && (filter & (1 << i)) > 0)
                {
                    allTrue = false;
                    doubleSlider.LeftValue = i;
                }
                else if(!allTrue && (filter & (1 << i)) == 0)
                {
                    doubleSlider.RightValue = i - 1;
                    break;
                }
            }
            doubleSlider.Initialize();
        }

        void InitSlider()
        {
            // Each handle's value label is the first Text found under that handle.
            sliderLeftValueText = doubleSlider.leftSlider.GetComponentInChildren<Text>();
            sliderRightValueText = doubleSlider.rightSlider.GetComponentInChildren<Text>();

            doubleSlider.leftSlider.onValueChanged.AddListener(delegate(float value)
            {
                FontManager.CheckDefaultFont(sliderLeftValueText).text = value.ToString();
                FontManager.CheckDefaultFont(sliderRightValueText).text = doubleSlider.RightValue.ToString();
            });
            doubleSlider.rightSlider.onValueChanged.AddListener(delegate(float value)
            {
                FontManager.CheckDefaultFont(sliderLeftValueText).text = doubleSlider.LeftValue.ToString();
                FontManager.CheckDefaultFont(sliderRightValueText).text = value.ToString();
            });
            // UpdateText is added after the two label listeners, so on each change it runs after
            // them and can blank the labels they just wrote.
            doubleSlider.leftSlider.onValueChanged.AddListener(UpdateText);
            doubleSlider.rightSlider.onValueChanged.AddListener(UpdateText);

            doubleSlider.leftSlider.onValueChanged.AddListener(delegate(float value)
            {
                // MuteSound stops drag sounds while the popup resets groups in code.
                if (!MuteSound)
                {
                    SoundModule.PlayUISound(UISound.Drag);
                }
            });
            doubleSlider.rightSlider.onValueChanged.AddListener(delegate(float value)
            {
                if (!MuteSound)
                {
                    SoundModule.PlayUISound(UISound.Drag);
                }
            });
        }

        void UpdateText(float value)
        {
            // When the handles are fewer than 4 apart, the handle labels are cleared and only the
            // range text shows the values, for example "3~5" for left 3 and right 5.
            if (doubleSlider.RightValue - doubleSlider.LeftValue < 4f)
            {
                FontManager.CheckDefaultFont(sliderLeftValueText).text = string.Empty;
                FontManager.CheckDefaultFont(sliderRightValueText).text = string.Empty;
            }

            FontManager.CheckDefaultFont(rangeText).text = string.Format("{0}~{1}", doubleSlider.LeftValue,
                doubleSlider.RightValue);
        }
    }

    public class CardFilterPopup : BasePopup
    {
        [SerializeField] private Transform contentGroup;
        public class ApplyFilter : MessageBase
        {
            public FilterData FilterData;
        }

        [SceneObject("./")]
        private CanvasGroup canvasGroup;
        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;

        [SceneObject("./CardSearchInputField")]
        private InputField inputField;

        [SceneObject("./InitializetButton")]
        private Button InitializetButton;
        [SceneObject("./ApplyButton")]
        private Button applyButton;
        
        /// <summary>
        /// Holds every CardFilterGroup under contentGroup, including inactive ones because Awake
        /// passes true. Apply and load both send values through this list by FilterType.
        /// </summary>
        private List<CardFilterGroup> filterGroupList;

        private FilterData filterData;

        protected override void Awake()
        {
            base.Awake();
            InitializetButton.onClick.AddListener(InitializeFilterSetting);
            applyButton.onClick.AddListener(ApplyFilterSetting);

            this.filterGroupList = new List<CardFilterGroup>(contentGroup.GetComponentsInChildren<CardFilterGroup>(true));

            bgTrigger.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel);
            });
        }

        public void Initialize(FilterData filterData)
        {
            // Keeps the popup invisible until InitializeCoroutine has loaded the stored values and
            // set alpha back to 1.
            canvasGroup.alpha = 0;
            this.filterData = filterData;
            StartCoroutine(InitializeCoroutine());
            StartCoroutine(InitializeCheck());
        }

        void InitializeFilterSetting()
        {
            foreach (var group in filterGroupList)
            {
                // Mutes each group around its reset so the slider changes made in code play no
                // drag sound.
                group.MuteSound = true;
                group.Initialize();
                group.MuteSound = false;
            }

            inputField.text = string.Empty;
        }

        void ApplyFilterSetting()
        {
            FilterData filterData = new FilterData();
            // UseFilter copies the reset button's interactable state. InitializeCheck enables that
            // button only when some group is narrowed or a search name is typed.
            filterData.UseFilter = InitializetButton.interactable;
            filterData.CardName = inputField.text;

            var applyFilter = new ApplyFilter();
            // A group whose FilterType has no case here adds nothing, so its field keeps the value
            // a new FilterData starts with.
            foreach (var group in filterGroupList)
            {
                switch (group.FilterType)
                {
                    case FilterType.Cost:
                        filterData.Cost = group.GetFilter();
                        break;
                    case FilterType.Rarity:
                        filterData.Rarity = group.GetFilter();
                        break;
                    case FilterType.Level:
                        filterData.Level = group.GetFilter();
                        break;
                    case FilterType.CardType:
                        filterData.CardType = group.GetFilter();
                        break;
                    case FilterType.Ability:
                        filterData.Ability = group.GetFilter();
                        break;
                    case FilterType.Season:
                        filterData.Season = group.GetFilter();
                        break;
                    default:
                        break;
                }
            }

            applyFilter.FilterData = filterData;
            applyFilter.Dispatch();
            Close();
            SoundModule.PlayUISound(UISound.Confirm);
        }

        IEnumerator InitializeCoroutine()
        {
            // Values are loaded one frame after Initialize, and only then is the popup made
            // visible.
            yield return null;

            // When no FilterData was passed, every group is reset the same way as with the reset
            // button.
            if (filterData != null)
            {
                foreach (var group in filterGroupList)
                {
                    switch (group.FilterType)
                    {
                        case FilterType.Cost:
                            group.SetFilter(filterData.Cost);
                            break;
                        case FilterType.Rarity:
                            group.SetFilter(filterData.Rarity);
                            break;
                        case FilterType.Level:
                            group.SetFilter(filterData.Level);
                            break;
                        case FilterType.CardType:
                            group.SetFilter(filterData.CardType);
                            break;
                        case FilterType.Ability:
                            group.SetFilter(filterData.Ability);
                            break;
                        case FilterType.Season:
                            group.SetFilter(filterData.Season);
                            break;
                        default:
                            break;
                    }
                }

                inputField.text = filterData.CardName;
            }
            else
            {
                InitializeFilterSetting();
            }

            canvasGroup.alpha = 1;
            Open();
        }

        IEnumerator InitializeCheck()
        {
            // The loop runs once per frame for as long as this coroutine lives, so the reset
            // button keeps up with slider moves and search text typed while the popup is open.
            while (true)
            {
                var check = true;
                foreach (var group in filterGroupList)
                {
                    if (!group.IsAllOn)
                    {
                        check = false;
                        break;
                    }
                }

                if (!inputField.text.IsNullOrEmpty())
                {
                    check = false;
                }

                InitializetButton.interactable = !check;
                yield return null;
            }
        }
    }
}

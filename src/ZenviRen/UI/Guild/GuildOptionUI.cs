/*
 * Builds and runs a guild settings panel that serves both guild creation and option editing,
 * chosen by the serialized state. Awake runs InitContents, which clones one toggle per emblem,
 * wires the location popup button, the join-limit and open-type toggle groups and the level range
 * slider. The toggle listeners write the chosen values into fields, and the SelectLocation handler
 * writes the location; GetData and GetGuildName read those fields back. SetData and ResetOption
 * push values into the controls with muteSound raised, so the listeners that fire still update the
 * fields but skip the toggle sound.
 */
using Melvezo;
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    public class GuildOptionUI : MVUIPartBehaviour
    {
        /// <summary>
        /// Create makes the input field edit the guild name, while Option makes it edit the notice
        /// and keeps the name passed to SetData.
        /// </summary>
        public enum State
        {
            Create,
            Option,
        }

        /// <summary>
        /// Template toggle, cloned once per emblem under emblemRoot.
        /// </summary>
        [SceneObject("./ToggleEmblem")]              private Toggle emblemToggleSample;
        [SceneObject("./SelectEmblem/ToggleRoot")]   private Transform emblemRoot;

        [SceneObject("./InputField")]                private InputField inputField;
        [SceneObject("./Dropdown_Location")]         private Button locationButton;
        [SceneObject("./Dropdown_Location/Text")]    private Text locationText;
        [SceneObject("./LoccationPopupRoot")]        private Transform popupRoot;

        [SceneObject("./SelectJoinLimitType")]       private Transform limitTypeRoot;
        [SceneObject("./SelectOpenType")]            private Transform openTypeRoot;

        [SceneObject("./SelectLevelLimited/NumberText")]       private Text             levelLimitText;
        [SceneObject("./SelectLevelLimited/DoubleSlider")]     private DoubleSlider     levelLimitSlider;
        [SceneObject("./SelectLevelLimited/DoubleSlider/CurrentMinLevelText")]     private Text levelLimitMinText;
        [SceneObject("./SelectLevelLimited/DoubleSlider/CurrentMaxLevelText")]     private Text levelLimitMaxText;

        [SerializeField] private State state;

        /// <summary>
        /// emblemList and emblemToggleList are index-aligned, and the emblem listener maps a
        /// toggle's sibling index back into emblemList, so the clones must be emblemRoot's only
        /// children and keep their order.
        /// </summary>
        private Sprite           selectedEmblem;
        private List<Sprite>     emblemList;
        private List<Toggle>     emblemToggleList;

        private string                selectedLocation;

        /// <summary>
        /// Set only by the toggle listeners, from the toggle's sibling index; the same holds for
        /// openType.
        /// </summary>
        private LimitType             limitType;
        private List<Toggle>          limitTypeToggleList;

        private OpenType              openType;
        private List<Toggle>          openTypeToggleList;

        private string          guildName;

        private bool            initialize = false;
        /// <summary>
        /// Raised while values are set from code, so listeners skip the toggle sound.
        /// </summary>
        private bool            muteSound  = false;
        /// <summary>
        /// Keeps InitLevelLimitSlider from adding the slider listeners more than once, since it is
        /// also called on every switch to LimitType.Level.
        /// </summary>
        private bool            levelLimitSliderListening = false;

        protected override void Awake()
        {
            base.Awake();
            InitContents();
        }

        /// <summary>
        /// Updates the stored location and its label together, so GetData returns what the label
        /// shows.
        /// </summary>
        [Handler]
        private void OnSelectLocation(GuildMessage.SelectLocation msg)
        {
            selectedLocation = msg.SelectedLocation;
            FontManager.CheckDefaultFont(locationText).text = msg.SelectedLocation;
        }
        
        public void SetData(GuildOptionData data, string guildName)
        {
            {
                // Expects Awake to have built the toggle lists.
                muteSound = true;

                {
                    var emblem = GuildEmblemDataTable.GetEmblem(data.EmblemName);

                    // If the emblem is not in the list, the first toggle is turned on instead.
                    var findIndex = emblemList.FindIndex(sprite => sprite == emblem);
                    if (findIndex != -1)
                    {
                        emblemToggleList[findIndex].isOn = true;
                    }
                    else
                    {
                        emblemToggleList[0].isOn = true;
                    }

                    // Assigned directly because a Unity Toggle raises onValueChanged only when its
                    // value changes, so an already-on toggle would not run the listener.
                    selectedEmblem = emblem;
                }
            }

            this.guildName = guildName;

            // In Create the field is prefilled with the guild name, in Option with the notice.
            switch (state)
            {
                case State.Create:
                {
                    inputField.text = guildName;
                }
                break;

                case State.Option:
                {
                    inputField.text = data.Notice;
                }
                break;
            }
            {
                FontManager.CheckDefaultFont(locationText).text = data.Location;
                selectedLocation = data.Location;
            }
            {
                // The enum value is used as the toggle index. limitType and openType change only
                // through the listeners, so they keep their previous value when the target toggle
                // is already on.
                limitTypeToggleList[(int)data.LimitType].isOn = true;
                openTypeToggleList [(int)data.OpenType ].isOn = true;
            }
            {
                // Interactability comes straight from the data, not from the limitType field.
                levelLimitSlider.interactable = data.LimitType == LimitType.Level;
                levelLimitSlider.LeftValue  = data.MinLimitLevel;
                levelLimitSlider.RightValue = data.MaxLimitLevel;
            }

            muteSound = false;
        }
        
        /// <summary>
        /// Notice is empty in Create. selectedEmblem.name needs an emblem chosen by a toggle or by
        /// SetData. The slider values are truncated by the int cast, for example 7.9 becomes 7.
        /// </summary>
        public GuildOptionData GetData()
        {
            var guildOptionData           = new GuildOptionData();
            guildOptionData.EmblemName    = selectedEmblem.name;
            guildOptionData.Notice        = state == State.Option ? inputField.text : string.Empty;
            guildOptionData.Location      = selectedLocation;
            guildOptionData.LimitType     = limitType;
            guildOptionData.OpenType      = openType;
            guildOptionData.MinLimitLevel = (int)levelLimitSlider.LeftValue;
            guildOptionData.MaxLimitLevel = (int)levelLimitSlider.RightValue;
            return guildOptionData;
        }

        /// <summary>
        /// In Create the name is whatever was typed. In Option it is the name given to SetData, and
        /// the trailing return covers any other state.
        /// </summary>
        public string GetGuildName()
        {
            switch (state)
            {
                case State.Create:
                {
                    return inputField.text;
                }

                case State.Option:
                {
                    return guildName;
                }
            }
            return guildName;
        }

        public void ResetOption()
        {
            // Skipped before Awake has run InitContents, since the lists do not exist yet.
            if (initialize == false)
            {
                return;
            }

            muteSound = true;

            inputField.text = null;
            
            emblemToggleList[0].isOn = true;

            // If the query fails, selectedLocation and the label keep their current value. On
            // success the first entry is used, so that list must not be empty.
            var getLocationList = new GuildMessage.GetLocationList();
            if (getLocationList.Query())
            {
                selectedLocation = getLocationList.LocationDataList[0].name;
                FontManager.CheckDefaultFont(locationText).text = getLocationList.LocationDataList[0].name;
            }

            limitTypeToggleList[0].isOn = true;
            openTypeToggleList [0].isOn = true;

            // Reads the limitType field, which reflects toggle 0 only if its listener ran above.
            levelLimitSlider.interactable = limitType == LimitType.Level;

            // Default range is 1 to 20. The labels follow only if the slider raises its
            // onValueChanged events.
            levelLimitSlider.LeftValue  = 1;
            levelLimitSlider.RightValue = 20;

            muteSound = false;
        }

        private void InitContents()
        {
            // The flag is set before the init calls run, so a ResetOption issued while they run
            // would not return early.
            initialize = true;
            InitEmblemButton();
            InitLocationButton();
            InitJoinLimitTypeToggle();
            InitLevelLimitSlider();
            InitOpenTypeToggle();
        }

        private void InitEmblemButton()
        {
            emblemToggleList = new List<Toggle>();

            emblemList = GuildEmblemDataTable.GuildEmblemList();
                        
            foreach (var emblem in emblemList)
            {
                // Each clone is activated, and its Icon child shows the emblem at the same index.
                var instance = Instantiate(emblemToggleSample, emblemRoot);
                instance.SetActive(true);
                
                instance.transform.FindChildByName<Image>("Icon").sprite = emblem;
                
                instance.onValueChanged.AddListener(isOn =>
                {
                    if (isOn == false)
                    {
                        return;
                    }

                    // Sibling index equals the emblem's position in emblemList.
                    selectedEmblem = emblemList[instance.transform.GetSiblingIndex()];

                    if (muteSound == false)
                    {
                        SoundModule.PlayToggleSound();
                    }
                });

                emblemToggleList.Add(instance);
            }

            // The first emblem toggle is made interactable.
            emblemToggleList[0].interactable = true;
        }

        private void InitLocationButton()
        {
            // The starting location is whatever text the label already holds.
            selectedLocation = locationText.text;
            // The popup receives the current selection and popupRoot as its parent. A second
            // listener plays the click sound on every press.
            locationButton.onClick.AddListener(() =>
            {
                var selectLocationPopup = new SelectLocationPopup.Show();
                selectLocationPopup.SelectedLocation = selectedLocation;
                selectLocationPopup.PopupRoot = popupRoot;
                selectLocationPopup.Dispatch();
            });
            locationButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click, locationButton.gameObject);
            });
        }

        private void InitJoinLimitTypeToggle()
        {
            limitTypeToggleList = new List<Toggle>(limitTypeRoot.GetComponentsInChildren<Toggle>());

            foreach (var toggle in limitTypeToggleList)
            {
                toggle.onValueChanged.AddListener(isOn =>
                {
                    if (isOn == false)
                    {
                        return;
                    }

                    // Sibling order must match the LimitType values, and only LimitType.Level
                    // enables the slider.
                    limitType = (LimitType)toggle.transform.GetSiblingIndex();
                    
                    levelLimitSlider.interactable = limitType == LimitType.Level;

                    if (limitType == LimitType.Level)
                    {
                        // InitLevelLimitSlider refreshes the range label. The slider listeners are
                        // added only on its first call.
                        InitLevelLimitSlider();
                    }

                    if (muteSound == false)
                    {
                        SoundModule.PlayToggleSound();
                    }
                });
            }
            
            // The starting interactability comes from the second toggle's initial isOn, before any
            // listener has run.
            levelLimitSlider.interactable = limitTypeToggleList[1].isOn;
        }

        private void InitOpenTypeToggle()
        {
            openTypeToggleList = new List<Toggle>(openTypeRoot.GetComponentsInChildren<Toggle>());

            foreach (var toggle in openTypeToggleList)
            {
                toggle.onValueChanged.AddListener(isOn =>
                {
                    if (isOn == false)
                    {
                        return;
                    }

                    // Sibling order must match the OpenType values.
                    openType = (OpenType)toggle.transform.GetSiblingIndex();

                    if (muteSound == false)
                    {
                        SoundModule.PlayToggleSound();
                    }
                });
            }
        }

        /// <summary>
        /// Rewrites the range label, for example "1~20", on every call. The guard below adds the
        /// slider listeners only once.
        /// </summary>
        private void InitLevelLimitSlider()
        {
            FontManager.CheckDefaultFont(levelLimitText).text = string.Format("{0}~{1}", levelLimitSlider.LeftValue, levelLimitSlider.RightValue);
            if (levelLimitSliderListening)
            {
                return;
            }
            levelLimitSliderListening = true;
            levelLimitSlider.leftSlider .onValueChanged.AddListener(value =>
            {
                // Hides the per-thumb labels when the thumbs are within 3 of each other. At 10 and
                // 12 the difference is 2, so they are hidden; at 10 and 15 they are shown.
                if (Mathf.Abs(levelLimitSlider.LeftValue - levelLimitSlider.RightValue) <= 3)
                {
                    levelLimitMinText.SetActive(false);
                    levelLimitMaxText.SetActive(false);
                }
                else
                {
                    levelLimitMinText.SetActive(true);
                    levelLimitMaxText.SetActive(true);
                }

                FontManager.CheckDefaultFont(levelLimitText   ).text = string.Format("{0}~{1}", levelLimitSlider.LeftValue, levelLimitSlider.RightValue);
                // The left thumb's own label shows the raw slider value, without the int cast that
                // GetData applies.
                FontManager.CheckDefaultFont(levelLimitMinText).text = value.ToString();
                // The drag sound is not gated by muteSound, so slider changes made by SetData or
                // ResetOption also play it whenever the event fires.
                SoundModule.PlayUISound(UISound.Drag);
            });
            // Mirrors the left-thumb listener but writes the right thumb's label.
            levelLimitSlider.rightSlider.onValueChanged.AddListener(value =>
            {
                if (Mathf.Abs(levelLimitSlider.LeftValue - levelLimitSlider.RightValue) <= 3)
                {
                    levelLimitMinText.SetActive(false);
                    levelLimitMaxText.SetActive(false);
                }
                else
                {
                    levelLimitMinText.SetActive(true);
                    levelLimitMaxText.SetActive(true);
                }

                FontManager.CheckDefaultFont(levelLimitText   ).text = string.Format("{0}~{1}", levelLimitSlider.LeftValue, levelLimitSlider.RightValue);
                FontManager.CheckDefaultFont(levelLimitMaxText).text = value.ToString();
                SoundModule.PlayUISound(UISound.Drag);
            });
        }
    }
}

/*
 * Shows a popup of language radio toggles and turns a toggle switched on into a language change.
 * Only languages named in the "LanguageList" config entry are shown, or every language when none
 * of its entries parse. Awake builds that allowed set before wiring the toggles, because each
 * toggle's visibility and listener depend on it. Initialize marks the current language's toggle
 * and opens the popup. A change either goes through a confirm dialogue that saves and restarts,
 * or, when "LanguageChangeNow" is on, is applied and saved at once.
 */
using System.Collections.Generic;
using ZenviRen.Localization;
using ZenviRen.Sound;
using Melvezo;
using static Melvezo.ToyModule;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Modal
{
    using static Melvezo.GameSystem;
    using static ZenviRen.Data.DB;
    public class SelectLanguagePopup : BasePopup
    {
        [SceneObject("./Background")] 
        private BackgroundTrigger bgTrigger;

        [SceneObject("./Radio_KO")] 
        private Toggle radio_KO;
        [SceneObject("./Radio_EN")] 
        private Toggle radio_EN;
        [SceneObject("./Radio_ES")]
        private Toggle radio_ES;
        [SceneObject("./Radio_JP")] 
        private Toggle radio_JP;
        [SceneObject("./Radio_CH1")] 
        private Toggle radio_SM; // 중국 간체
        [SceneObject("./Radio_CH2")] 
        private Toggle radio_TR; // 중국 번체
        [SceneObject("./Radio_DE")] 
        private Toggle radio_DE;
        [SceneObject("./Radio_FR")] 
        private Toggle radio_FR;
        [SceneObject("./Radio_TH")] 
        private Toggle radio_TH;
        [SceneObject("./Radio_PO")] 
        private Toggle radio_PO;

        private bool muteSound = false;
        /// <summary>
        /// Languages whose toggles are shown and wired; filled by InitializeLanguageList and read
        /// by SetLanguageToggle.
        /// </summary>
        private HashSet<Language> languageHashSet = new HashSet<Language>();
        
        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(Close);
            
            // Must come before the SetLanguageToggle calls, which all read languageHashSet; with
            // an empty set every toggle would be hidden.
            InitializeLanguageList();

            SetLanguageToggle(radio_KO, Language.Korean);
            SetLanguageToggle(radio_EN, Language.English);
            SetLanguageToggle(radio_ES, Language.Spanish);
            SetLanguageToggle(radio_JP, Language.Japanese);
            SetLanguageToggle(radio_SM, Language.Simplified_Chinese);

            SetLanguageToggle(radio_TR, Language.Traditional_Chinese);
            SetLanguageToggle(radio_DE, Language.German);
            SetLanguageToggle(radio_FR, Language.French);
            SetLanguageToggle(radio_TH, Language.Thai);
            SetLanguageToggle(radio_PO, Language.Portuguese);
        }

        private void SetLanguageToggle(Toggle toggle, Language language)
        {
            // A language outside the set gets a hidden toggle and no listener, so it can never
            // trigger ChangeLanguage.
            toggle.SetActive(languageHashSet.Contains(language));
                    
            // The listener reacts only to a toggle turning on, so the radio it turns off in the
            // group does not trigger a change.
            if (languageHashSet.Contains(language))
                toggle.onValueChanged.AddListener(isOn => { if(isOn) ChangeLanguage(language);});
        }

        public void Initialize()
        {
            // Setting isOn fires the toggle's listener when the value changes, which reaches
            // ChangeLanguage and stops at its equal-language check.
            ChangeToggle(LocalizationDataRepository.TargetLanguage);
            Open();
        }

        private void InitializeLanguageList()
        {
            languageHashSet.Clear();

            if (Config.Contain("LanguageList"))
            {
                // Example: "korean, english,,xyz" splits on commas and spaces, dropping empties,
                // into "korean", "english" and "xyz"; the case-insensitive parse adds Korean and
                // English, and "xyz" is skipped if no Language member matches.
                var list = Config.Get("LanguageList")
                    .Split(new[] { ',', ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                
                foreach (var elem in list)
                {
                    if (EnumEx.IsParsable(typeof(Language), elem, true))
                    {
                        languageHashSet.Add((Language) EnumEx.Parse(typeof(Language), elem, true));
                    }
                }
            }

            // Reached when the key is missing, empty or has no parsable entry; the popup then
            // offers every value of LanguageEx.Values.
            if (languageHashSet.Count == 0)
            {
                foreach (var language in LanguageEx.Values)
                {
                    languageHashSet.Add(language);
                }
            }
        }

        private void ChangeLanguage(Language selectLanguage)
        {
            if (!muteSound)
                SoundModule.PlayUISound(UISound.CheckboxUp);

            // Picking the language already in use, including ChangeToggle re-marking it, only
            // plays the sound.
            if (LocalizationDataRepository.TargetLanguage == selectLanguage)
                return;
            
            if (!Config.IsConfigOn("LanguageChangeNow"))
            {
                new ModalModule.OpenDialogueMessage
                {
                    // The translated text is used as a format string, with the selected language
                    // passed as its argument.
                    Description = string.Format(KoreanFormatter.CurrentInfo,
                        LocalizationDataRepository.TranslateText("Text/Description/ChangeLanguage"),
                        selectLanguage),
                    
                    ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                    CancelText = LocalizationDataRepository.TranslateText("Text/Button/Cancel"),
                    OnConfirmAction = () =>
                    {
                        // The choice is written to PlayerPrefs before RestartManager.Restart is
                        // called.
                        SaveLanguage(selectLanguage);
                        RestartManager.Restart();
                        LocalizationDataRepository.TargetLanguage = selectLanguage;
                    },
                    
                    OnCancelAction = () =>
                    {
                        // Puts the radio back on the current language; its listener then reaches
                        // ChangeLanguage, which returns at the equal-language check.
                        ChangeToggle(LocalizationDataRepository.TargetLanguage);
                    },
                }.Dispatch();
                return;
            }
            
            // Immediate path: no dialogue and no restart.
            LocalizationDataRepository.TargetLanguage = selectLanguage;
            SaveLanguage(selectLanguage);
        }

        private void SaveLanguage(Language language)
        {
            // Stored as the enum's integer value; PlayerPrefs.Save writes it out right away.
            PlayerPrefs.SetInt("TargetLanguage",(int) language);
            PlayerPrefs.Save();
            
            new SetToyLocale() { language = language}.Dispatch();
        }
        
        private void ChangeToggle(Language language)
        {
            // Turns on the radio for the given language; any language without a case falls back to
            // the English radio.
            switch (language)
            {
                case Language.English:
                    radio_EN.isOn = true;
                    break;
                case Language.Korean:
                    radio_KO.isOn = true;
                    break;
                case Language.Traditional_Chinese:
                    radio_TR.isOn = true;
                    break;
                case Language.Simplified_Chinese:
                    radio_SM.isOn = true;
                    break;
                case Language.Japanese:
                    radio_JP.isOn = true;
                    break;
                case Language.German:
                    radio_DE.isOn = true;
                    break;
                case Language.Spanish:
                    radio_ES.isOn = true;
                    break;
                case Language.French:
                    radio_FR.isOn = true;
                    break;
                case Language.Thai:
                    radio_TH.isOn = true;
                    break;
                case Language.Portuguese:
                    radio_PO.isOn = true;
                    break;
                default:
                    radio_EN.isOn = true;
                    break;
            }
        }
    }
}

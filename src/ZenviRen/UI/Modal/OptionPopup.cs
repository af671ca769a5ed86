/*
 * Runs the options popup, whose settings cover sound, language, graphics quality, screen mode,
 * extra downloads, credits, account actions, coupons and leaving a duel. Awake wires every control
 * once and sends a login-type request whose reply sets up the account section. Initialize opens
 * the popup and copies the current sound, graphics, resolution and bundle state into the controls.
 * While Initialize assigns toggle values, muteSound is set so the resulting onValueChanged events
 * play no click sounds. Message handlers keep the language label and the voice toggle current
 * while the popup exists.
 */
using ZenviRen.AssetBundle;
using ZenviRen.Cutscene;
using ZenviRen.DebugMenu;
using ZenviRen.DuelScene;
using ZenviRen.Localization;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using static ZenviRen.UI.Modal.ModalModule;
using ZenviRen.UI.Shop;
using EvtaRel.Duel;
using Melvezo;
using static Melvezo.ToyModule;
using static MVStateModule;
using MVTCG.Network;
using NPA;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Modal
{
    using static ZenviRen.Data.DB;
    /// <summary>
    /// The three tab roots are assigned in the inspector, and each control below carries a
    /// SceneObject attribute with a relative path.
    /// </summary>
    public class OptionPopup : BasePopup
    {
        /// <summary>
        /// Initialize shows battleTab only in a duel outside the tutorial, Awake hides devTab when
        /// the Debug feature is off, and Awake hides languageTab when the Language feature is off.
        /// </summary>
        [SerializeField] private GameObject battleTab;
        [SerializeField] private GameObject devTab;
        [SerializeField] private GameObject languageTab;
        #region Member Variables
        [SceneObject("./VoiceToggle")]
        Toggle voiceToggle;
        [SceneObject("./BGMToggle")]
        Toggle bgmToggle;
        [SceneObject("./SFXToggle")]
        Toggle sfxToggle;
        [SceneObject("./SelectCountry")]
        Button languageButton;
        [SceneObject("./SpecificationLv1")]
        Toggle specificationLv1Toggle;
        [SceneObject("./SpecificationLv2")]
        Toggle specificationLv2Toggle;
        [SceneObject("./SpecificationLv3")]
        Toggle specificationLv3Toggle;
        [SceneObject("./Button_AccountLink")]
        Button accountLinkButton;
        [SceneObject("./Button_Help1")]
        Button serviceButton;
        [SceneObject("./Button_CheckPoint")]
        Button checkPointButton;
        [SceneObject("./CurrentAccountGroup")]
        StatusSelector accountSelector;
        [SceneObject("./Button_ChangeAccount")]
        Button changeAccountButton;
        [SceneObject("./Button_AccountLogout")]
        Button accountLogoutButton;
        [SceneObject("./Button_LeaveAccount")]
        Button leaveAccountButton;
        [SceneObject("./Button_InputCoupon")]
        Button inputCouponButton;
        [SceneObject("./Button_DevMenu")]
        Button devButton;
        [SceneObject("./ExitButton")]
        Button duelExitButton;
        [SceneObject("./ConfirmButton")]
        Button confirmButton;
        [SceneObject("./Background")]
        Button background;
        [SceneObject("./VersionText")]
        Text versionText;
        [SceneObject("./ShowSoftButtonToggle")]
        Toggle showSoftButtonToggle;
        [SceneObject("./Button_ResourceDownload")]
        Button additionalDownloadButton;
        [SceneObject("./Button_Credits")]
        Button creditsButton;

        /// <summary>
        /// Only the download button's click uses this injected field, while Initialize fetches its
        /// own AssetBundleModule through FindModule.
        /// </summary>
        [Injection]
        AssetBundleModule assetBundleModule;

        /// <summary>
        /// Initialize stores this value, and the dev button reads it when clicked to choose the
        /// debug menu over the test menu.
        /// </summary>
        bool isDuel = false;
        /// <summary>
        /// This flag is true only while Initialize assigns isOn values, which silences the sound
        /// listeners; ToggleVoice, ToggleBGM, ToggleSFX and the quality level calls do not check
        /// it, so they still run during that sync.
        /// </summary>
        bool muteSound = false;
        #endregion
        #region Scene Event-Handlers
        /// <summary>
        /// Listeners are added once here, and Unity's Toggle raises onValueChanged only when isOn
        /// really changes, so assigning the value it already holds triggers nothing.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // Each sound toggle gets two listeners, which run in the order added: the first
            // applies the setting and the second plays the toggle sound unless muteSound is set.
            voiceToggle.onValueChanged.AddListener(ToggleVoice);
            voiceToggle.onValueChanged.AddListener((bool isOn) =>
            {
                if (!muteSound)
                {
                    SoundModule.PlayToggleSound(isOn);
                }
            });

            bgmToggle.onValueChanged.AddListener(ToggleBGM);
            bgmToggle.onValueChanged.AddListener((bool isOn) =>
            {
                if (!muteSound)
                {
                    SoundModule.PlayToggleSound(isOn);
                }
            });

            sfxToggle.onValueChanged.AddListener(ToggleSFX);
            sfxToggle.onValueChanged.AddListener((bool isOn) =>
            {
                if (!muteSound)
                {
                    SoundModule.PlayToggleSound(isOn);
                }
            });

            // The language button is only wired when the Language feature is enabled; otherwise
            // its whole tab is hidden.
            if (FeatureMatrix.Get("Language") == FeatureOption.Enable)
            {
                languageButton.onClick.AddListener(() => {
                    new OpenSelectLanguagePopup().Dispatch();
                    Sound.SoundModule.PlayUISound(UISound.Click, languageButton.gameObject);
                });
            }
            else
            {
                languageTab.SetActive(false);
            }

            // The dev button first closes this popup with QuickClose, then dispatches the debug
            // menu (in a duel) or the test menu after a 0.2 second delay.
            if (FeatureMatrix.Get("Debug") == FeatureOption.Enable)
            {
                devButton.onClick.AddListener(() =>
                {
                    QuickClose();
                    if (isDuel)
                    {
                        new DebugMenuMessage().DelayedDispatch(0.2f, "OpenDebugMenu");
                    }
                    else
                    {
                        new OpenTestMenu().DelayedDispatch(0.2f);
                    }
                });
            }
            else
            {
                devTab.SetActive(false);
            }

            // Each quality toggle applies its own level when it is turned on, and the toggle
            // sound matches the new isOn.
            specificationLv1Toggle.onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn) { SetGraphicsQuality(GraphicsConfigModule.QualityOption.LowQuality); }

                if (!muteSound)
                {
                    SoundModule.PlayToggleSound(isOn);
                }
            });

            specificationLv2Toggle.onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn) { SetGraphicsQuality(GraphicsConfigModule.QualityOption.NormalQuality); }

                if (!muteSound)
                {
                    SoundModule.PlayToggleSound(isOn);
                }
            });

            specificationLv3Toggle.onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn) { SetGraphicsQuality(GraphicsConfigModule.QualityOption.HighQuality); }

                if (!muteSound)
                {
                    SoundModule.PlayToggleSound(isOn);
                }
            });

            // The toggle reads inverted: on means soft buttons are shown, i.e. not full screen.
            // The value is assigned before the listener is added, so this line changes no
            // resolution.
            showSoftButtonToggle.isOn = !ResolutionModule.FullScreen;
            showSoftButtonToggle.onValueChanged.AddListener((isOn) => { ToggleFullScreen(!isOn); });

            // The button is disabled during the download. The first callback hides it. The second
            // callback is guarded by a Unity null check in case the popup has been destroyed,
            // shows the button again only if IsNeedDownloadAdditional still reports true, and
            // re-enables it.
            additionalDownloadButton.onClick.AddListener(() => {
                additionalDownloadButton.interactable = false;

                Chore chore = Chore.Create(
                    assetBundleModule.DownloadAdditional(
                        () => { additionalDownloadButton.SetActive(false); },
                        () =>
                        {
                            if (additionalDownloadButton != null)
                            {
                                additionalDownloadButton.SetActive(assetBundleModule.IsNeedDownloadAdditional());
                                additionalDownloadButton.interactable = true;
                            }
                        }));

                chore.Execute();
            });

            // The credits row stays hidden until the asynchronous "credits" URL check answers. A
            // false result strips the click listeners and leaves the row hidden. A true result
            // shows the row and wires a click that opens the player and closes it on completion.
            creditsButton.transform.parent.SetActive(false);

            Chore.Execute(YoutubePlayerPopup.IsValidYoutubeUrl("credits", result =>
            {
                if (creditsButton != null)
                {
                    if (!result)
                    {
                        creditsButton.onClick.RemoveAllListeners();
                        return;
                    }

                    creditsButton.transform.parent.SetActive(true);
                    creditsButton.onClick.AddListener(() => {
                        new OpenYoutubePlayerPopup
                        {
                            Name = "credits",
                            OnComplete = () => { new CloseYoutubePlayerPopup().Dispatch(); }
                        }.Dispatch();
                    });
                }
            }));

            // DuelExit runs before the click sound because the listeners fire in the order they
            // were added.
            duelExitButton.onClick.AddListener(DuelExit);
            duelExitButton.onClick.AddListener(() => { Sound.SoundModule.PlayUISound(UISound.Click, duelExitButton.gameObject); });
            confirmButton.onClick.AddListener(Close);
            confirmButton.onClick.AddListener(() => { Sound.SoundModule.PlayUISound(UISound.Confirm, confirmButton.gameObject); });

            // A tap on the background closes the popup like the confirm button does, but plays the
            // Cancel sound.
            background.onClick.AddListener(Close);
            background.onClick.AddListener(() => { Sound.SoundModule.PlayUISound(UISound.Cancel, background); });

            // The link button is hidden yet still wired, and it and changeAccountButton both call
            // AccountLinked.
            accountLinkButton.SetActive(false);

            accountLinkButton.onClick.AddListener(AccountLinked);
            accountLinkButton.onClick.AddListener(() => { Sound.SoundModule.PlayUISound(UISound.Click, accountLinkButton.gameObject); });

            serviceButton.onClick.AddListener(HelpServiceOpen);
            serviceButton.onClick.AddListener(() => { Sound.SoundModule.PlayUISound(UISound.Click, serviceButton.gameObject); });

            // The points-in-holding button is visible only when ShopHelper.IsJapan returns true.
            checkPointButton.SetActive(ShopHelper.IsJapan());

            checkPointButton.onClick.AddListener(CheckpointOpen);
            checkPointButton.onClick.AddListener(() => { Sound.SoundModule.PlayUISound(UISound.Click, checkPointButton.gameObject); });

            changeAccountButton.SetActive(true);

            changeAccountButton.onClick.AddListener(AccountLinked);
            changeAccountButton.onClick.AddListener(() => { Sound.SoundModule.PlayUISound(UISound.Click, changeAccountButton.gameObject); });

            // Logout and leave start hidden; OnReplyToyLoginType shows them for non-guest logins.
            accountLogoutButton.SetActive(false);

            accountLogoutButton.onClick.AddListener(AccountLogout);
            accountLogoutButton.onClick.AddListener(() => { Sound.SoundModule.PlayUISound(UISound.Click, accountLogoutButton.gameObject); });

            leaveAccountButton.SetActive(false);

            leaveAccountButton.onClick.AddListener(LeaveAccount);
            leaveAccountButton.onClick.AddListener(() => { Sound.SoundModule.PlayUISound(UISound.Click, leaveAccountButton.gameObject); });
            // The coupon button needs an Android build or the editor, plus a logged-in user whose
            // UserId is nonzero.
            var userCredentials = Melvezo.GameSystem.FindModule<ServerDataModule>();
            bool b = UnityPlatform.IsForAndroid || UnityPlatform.IsEditor;

            inputCouponButton.SetActive(b && userCredentials.UserId != 0);

            inputCouponButton.onClick.AddListener(InputCoupon);
            inputCouponButton.onClick.AddListener(() => { Sound.SoundModule.PlayUISound(UISound.Click, inputCouponButton.gameObject); });

            // The reply to this request is handled by OnReplyToyLoginType below.
            new RequestToyLoginType().Request(this, null);
        }
        #endregion
        #region Public Interface
        /// <summary>
        /// Opens the popup, then syncs the controls with muteSound raised. The isOn assignments
        /// still run the setting listeners: turning the Lv2 toggle on calls SetGraphicsQuality with
        /// the level already stored, so that call only rewrites PlayerPrefs.
        /// </summary>
        public void Initialize(bool isDuel, bool blockQualityOptionControl)
        {
            Open();

            muteSound = true;

            voiceToggle.isOn = SoundModule.GetVoiceEnabled();

            // The voice toggle is hidden when the Voice feature is off, but its isOn is still
            // synced above.
            voiceToggle.gameObject.SetActive(FeatureMatrix.Get("Voice") == FeatureOption.Enable);

            voiceToggle.interactable = true;
            bgmToggle.interactable = true;
            sfxToggle.interactable = true;
            languageButton.GetComponentInChildren<Text>().CheckDefaultFont().text = LocalizationDataRepository.TargetLanguageText;
            bgmToggle.isOn = SoundModule.GetPlaylistEnabled();
            sfxToggle.isOn = SoundModule.GetSfxEnabled();
            // The StatusSelector states mirror the values just assigned to the toggles.
            bgmToggle.transform.GetComponent<StatusSelector>().Set(bgmToggle.isOn ? "ToggleOn" : "ToggleOff");
            sfxToggle.transform.GetComponent<StatusSelector>().Set(sfxToggle.isOn ? "ToggleOn" : "ToggleOff");

            var qualityOption = GraphicsConfig.GetConfigValue(GraphicsConfigModule.ConfigType.Quality)
                .GetValueQualityOption();

            // Exactly one level toggle is switched on. blockQualityOptionControl only locks Lv3.
            // For example, with the flag true and NormalQuality stored, Lv2 is on, Lv1 and Lv2
            // stay clickable, and High cannot be picked. A value matching no case leaves all three
            // toggles untouched.
            switch (qualityOption)
            {
                case GraphicsConfigModule.QualityOption.LowQuality:
                    specificationLv1Toggle.isOn = true;
                    specificationLv2Toggle.isOn = false;
                    specificationLv3Toggle.isOn = false;
                    specificationLv1Toggle.interactable = true;
                    specificationLv2Toggle.interactable = true;
                    specificationLv3Toggle.interactable = !blockQualityOptionControl;
                    break;
                case GraphicsConfigModule.QualityOption.NormalQuality:
                    specificationLv1Toggle.isOn = false;
                    specificationLv2Toggle.isOn = true;
                    specificationLv3Toggle.isOn = false;
                    specificationLv1Toggle.interactable = true;
                    specificationLv2Toggle.interactable = true;
                    specificationLv3Toggle.interactable = !blockQualityOptionControl;
                    break;
                case GraphicsConfigModule.QualityOption.HighQuality:
                    specificationLv1Toggle.isOn = false;
                    specificationLv2Toggle.isOn = false;
                    specificationLv3Toggle.isOn = true;
                    specificationLv1Toggle.interactable = true;
                    specificationLv2Toggle.interactable = true;
                    specificationLv3Toggle.interactable = !blockQualityOptionControl;
                    break;
            }

            this.isDuel = isDuel;

            // The back button is hidden during the tutorial, so the battle tab (exit) shows only
            // in a duel that is not a tutorial.
            bool hideBackButton = Melvezo.GameSystem.FindModule<TutorialModule>().HideBackButton()
                        || JoinBattleLineModule.IsTutorial;

            battleTab.SetActive(isDuel && !hideBackButton);

            muteSound = false;

            versionText.CheckDefaultFont().text = "CLIENT VERSION " + Application.version;
            // The device resolution is refreshed before HasSoftKeyArea is read below.
            ResolutionModule.RefreshDeviceResolution(ResolutionModule.FullScreen);

            if (ResolutionModule.HasSoftKeyArea)
            {
                showSoftButtonToggle.gameObject.SetActive(true);
                // This assignment comes after muteSound is cleared. If the value differs, its
                // listener calls ToggleFullScreen.
                showSoftButtonToggle.isOn = !ResolutionModule.FullScreen;
            }
            else
            {
                showSoftButtonToggle.gameObject.SetActive(false);
            }

            // The download button appears only once bundles are fully ready and extra content is
            // still needed.
            var bundleModule = Melvezo.GameSystem.FindModule<AssetBundleModule>();
            if (bundleModule.CurrentStatus == AssetBundleModule.Status.ReadyFully
                && bundleModule.IsNeedDownloadAdditional())
            {
                additionalDownloadButton.gameObject.SetActive(true);
            }
            else
            {
                additionalDownloadButton.gameObject.SetActive(false);
            }
        }
        #endregion
        #region Private Helpers
        /// <summary>
        /// Updates the language label when the language changes while the popup exists.
        /// </summary>
        [Handler]
        void Handler(ChangeLanguageMessage msg)
        {
            languageButton.GetComponentInChildren<Text>().CheckDefaultFont().text =
                LocalizationDataRepository.TargetLanguageText;
        }

        /// <summary>
        /// Makes the voice toggle clickable again once voice data finishes downloading.
        /// </summary>
        [Handler]
        void Handler(VoiceDownloadComplete msg)
        {
            voiceToggle.interactable = true;
        }

        /// <summary>
        /// Switches screen mode while keeping the default width and height.
        /// </summary>
        void ToggleFullScreen(bool fullScreen)
        {
            ResolutionModule.SetResolution(ResolutionModule.DefaultWidth, ResolutionModule.DefaultHeight, 
                fullScreen);
        }

        void ToggleVoice(bool isOn)
        {
            SoundModule.ToggleVoice(isOn);
        }

        void ToggleBGM(bool isOn)
        {
            SoundModule.TogglePlaylist(isOn);
        }

        void ToggleSFX(bool isOn)
        {
            SoundModule.ToggleSfxSounds(isOn);
        }

        /// <summary>
        /// The config value is rewritten only when the level differs, but the level is always saved
        /// to PlayerPrefs. For example, choosing HighQuality while NormalQuality is stored sets the
        /// config to the enum name "HighQuality" and saves the enum's integer value.
        /// </summary>
        void SetGraphicsQuality(GraphicsConfigModule.QualityOption qualityOption)
        {
            var currentQualityOption = GraphicsConfig.GetConfigValue(GraphicsConfigModule.ConfigType.Quality).GetValueQualityOption();

            if (qualityOption != currentQualityOption)
            {
                GraphicsConfig.SetConfigValue(GraphicsConfigModule.ConfigType.Quality, qualityOption.ToString());
            }

            PlayerPrefs.SetInt("GraphicQualityOption", (int)qualityOption);
            PlayerPrefs.Save();
        }
        
        /// <summary>
        /// An observed duel returns straight to the main menu. Otherwise input is blocked,
        /// cutscenes are skipped and the scheduler is cleared before the exit work is queued. A
        /// finished duel then schedules the result shot for the winner, with whether this player
        /// won; an unfinished one is given up. The popup closes in both cases.
        /// </summary>
        void DuelExit()
        {
            if (Melvezo.GameSystem.FindModule<ObserverDuelModule>() != null)
            {
                new SwitchToState(State.MainMenu).Dispatch();
            }
            else
            {
                new EnableInputBlock().Dispatch();

                var controller = Melvezo.GameSystem.FindModule<CutsceneController>();

                if (controller != null)
                {
                    controller.SkipAll();
                }

                Scheduler.Clear();

                var duelModule = Melvezo.GameSystem.FindModule<DuelModule>();
                var duel = duelModule.Duel;

                if (duel.IsDuelEnd)
                {
                    Scheduler.Add(new ShowDuelResultShot(duel.Winner, duel.Winner == duel.MyPlayerNo, true));
                }
                else
                {
                    duelModule.GiveUpDuel();
                }
            }

            Close();
        }

        /// <summary>
        /// Both accountLinkButton and changeAccountButton call this.
        /// </summary>
        void AccountLinked()
        {
            new ShowAccountMenuRequest().Dispatch();
        }

        void HelpServiceOpen()
        {
            new ShowBasePlateRequest().Dispatch();
        }

        void CheckpointOpen()
        {
            new OpenPointsinHoldingPopup().Dispatch();
        }

        void AccountLogout()
        {
            new LogoutRequest().Dispatch();
        }

        void LeaveAccount()
        {
            new UnRegisterToy().Dispatch();
        }

        void InputCoupon()
        {
            new OpenInputCouponPopup().Dispatch();
        }

        /// <summary>
        /// Maps the login type to a StatusSelector state, and Google account and Google service
        /// share one state. Any other type returns early, leaving the selector untouched and logout
        /// and leave hidden as Awake left them.
        /// </summary>
        [ReplyHandler]
        void OnReplyToyLoginType(RequestToyLoginType msg)
        {
            string set = string.Empty;

            switch (msg.CurrentLoginType)
            {
                case NPLoginType.FACEBOOK_ACCOUNT:
                    set = "CurrentAccountFacebook";
                    break;
                case NPLoginType.GOOGLE_ACCOUNT:
                case NPLoginType.GOOGLE_SERVICE:
                    set = "CurrentAccountGoogle";
                    break;
                case NPLoginType.GUEST_ACCOUNT:
                    set = "CurrentAccountGuest";
                    break;
                default:
                    return;
            }

            // Guests get neither logout nor leave; every other mapped type gets both.
            if (msg.CurrentLoginType == NPLoginType.GUEST_ACCOUNT)
            {
                leaveAccountButton.SetActive(false);
                accountLogoutButton.SetActive(false);
            }
            else
            {
                leaveAccountButton.SetActive(true);
                accountLogoutButton.SetActive(true);
            }

            if (!set.IsNullOrEmpty())
            {
                // The account group becomes visible only after a known login type has set its
                // state.
                accountSelector.SetActive(true);
                accountSelector.Set(set);
            }
        }
        #endregion
    }
}

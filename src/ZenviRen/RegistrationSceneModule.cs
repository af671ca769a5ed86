/*
 * Runs the new-player registration step: on registration it optionally plays a pre-registration
 * dialogue cutscene, then slides in a popup where the player types a name and picks an avatar.
 * Keystrokes are filtered live against a language-specific input regex, and submission re-checks
 * length, a stricter name regex and a censored-word list before sending a new-user request and
 * waiting for its reply. On success the popup slides out, tracking and user-info messages are
 * dispatched, and the story tutorial is cleared before an optional post-registration cutscene and
 * the next tutorial step. Repeated validation failures reveal a button that fills in a random
 * candidate name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using EvtaRel;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using Newtonsoft.Json;
using ZenviRen.Localization;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using ZenviRen.UI.StateSelector;
using UnityEngine;
using UnityEngine.UI;
using static MVUIInputModule;

namespace ZenviRen
{
    using static ZenviRen.Data.DB;
    partial class RegistrationSceneModule : Module
    {
        [SceneObject("Front UI Layer/RegistrationPopup/Error Text")]
        private Text errorText;
        [SceneObject("Front UI Layer/RegistrationPopup/NameInputField")]
        private InputField nameInputField;
        [SceneObject("Front UI Layer/RegistrationPopup/AutoButton")]
        private Button autoButton;
        [SceneObject("Front UI Layer/RegistrationPopup/Avatar")]
        private StateSelector_V3 avatarSelector;
        [SceneObject("Front UI Layer/RegistrationPopup/ToggleGroup")]
        private Transform toggleGroup;

        private List<Toggle> toggleList;
        /// <summary>
        /// Both regexes come from the current locale's name data in Initialize. This one is the
        /// full rule applied on submit.
        /// </summary>
        private Regex nameRegex;
        /// <summary>
        /// This one is looser and is checked on every keystroke, so partial names can still be
        /// typed.
        /// </summary>
        private Regex nameInputRegex;
        /// <summary>
        /// Last text that passed the keystroke check. An invalid edit reverts the field to this
        /// value.
        /// </summary>
        private string lastValidName;
        /// <summary>
        /// Counts failed submits since the popup was last shown. The auto-name button appears once
        /// it exceeds 1.
        /// </summary>
        private int countFailed;
        /// <summary>
        /// Cutscene JSON loaded by LoadDialogueText. It is only set on the non-PvP-tutorial path,
        /// which is also the only path that reads it.
        /// </summary>
        private string jsonStringBeforeRegistration;
        private string jsonStringAfterRegistration;

        private PlayerAvatar selectedAvatar;
        public PlayerAvatar SelectedAvatar { get => selectedAvatar; private set => selectedAvatar = value; }

        /// <summary>
        /// Declaration order must match the sibling order of the toggles under toggleGroup, because
        /// a toggle's sibling index is cast straight to this enum.
        /// </summary>
        public enum PlayerAvatar
        {
            PlayerMale01,
            PlayerMale02,
            PlayerMale03,
            PlayerFemale01,
            PlayerFemale02,
            PlayerFemale03,
        }

        public override void OnRegistered()
        {
            base.OnRegistered();

            Initialize();
        }

        /// <summary>
        /// Logs an error if a user is already logged in but still continues setting up.
        /// </summary>
        private void Initialize()
        {
            if (LoginModule.IsLoggedIn)
            {
                Debug.LogError("RegistrationPopup - 이미 로그인 되어 있습니다.");
            }

            // Init name input field

            nameInputField.characterLimit = 12;
            // Runs after every edit. An invalid edit is undone by writing back the last accepted
            // text, so the field never shows input the keystroke regex rejects.
            nameInputField.onValueChanged.AddListener(delegate (string name)
            {
                if (IsNameInputValid())
                {
                    // store last valid name
                    lastValidName = nameInputField.text;
                }
                else
                {
                    // restore
                    nameInputField.text = lastValidName;
                }
            });

            // Init avatar selector
            toggleList = new List<Toggle>(toggleGroup.GetComponentsInChildren<Toggle>());
            foreach (var toggle in toggleList)
            {
                toggle.onValueChanged.AddListener(delegate (bool isOn)
                {
                    if (isOn)
                    {
                        // For example, the fourth toggle (index 3) selects PlayerFemale01. The
                        // avatar preview is then switched to the state with that enum name.
                        SelectedAvatar = (PlayerAvatar)toggle.transform.GetSiblingIndex();
                        avatarSelector.Set(SelectedAvatar.ToString());
                    }
                });
            }

            // Regexes are built once from the language in effect now. A later language change does
            // not rebuild them.
            var currentLanguage = LocalizationDataRepository.TargetLanguage.ToLocaleCode();
            var nameData = NameRegexDataRepository.GetData(currentLanguage);
            nameRegex = new Regex(nameData.NameRegex);
            nameInputRegex = new Regex(nameData.InputRegex);

            new ReportFunnelMessage
            {
                FunnelInfo = "1-1_ArriveHellicarrier"
            }.Dispatch();

            // The PvP tutorial path shows the popup at once, with no dialogue and no snapshot
            // deletion.
            if (TutorialModule.IsPvpTutorial)
            {
                ShowPopup();
            }
            else
            {
                LoadDialogueText();

                if (DuelSnapshot.HasData)
                {
                    DuelSnapshot.DeleteData();
                }

                // The popup opens only when the dialogue cutscene reports completion.
                var msg = new PlayCutsceneMessage();
                msg.Type = CutsceneType.GeneralDialogue;
                msg.JsonString = jsonStringBeforeRegistration;
                msg.OnComplete = () =>
                {
                    new ReportFunnelMessage
                    {
                        FunnelInfo = "Before_Avatar_Select"
                    }.Dispatch();

                    ShowPopup();
                };
                msg.Dispatch();
            }
        }

        private void LoadDialogueText()
        {
            // The decoded JSON must hold both "Before" and "After" keys. The dictionary indexer
            // throws if either is missing.
            var dialogueData = JsonConvert.DeserializeObject<Dictionary<string, string>>(BundleResources.LoadEncodedText("Data/Scenario/Stage/Dialogue_Registration"));
            jsonStringBeforeRegistration = dialogueData["Before"];
            jsonStringAfterRegistration = dialogueData["After"];
        }

        /// <summary>
        /// Called from the slide-out tween's completion. Both branches clear the tutorial and then
        /// dispatch TutorialProceed. The non-PvP branch first plays the "After" cutscene.
        /// </summary>
        private void RegistrationComplete()
        {
            if (TutorialModule.IsPvpTutorial)
            {
                var storyModule = GameSystem.FindModule<StoryModule>();
                storyModule.TutorialClear(() =>
                {
                    new JoinBattleLineModule.TutorialProceed().Dispatch();
                });
            }
            else
            {
                var storyModule = GameSystem.FindModule<StoryModule>();
                storyModule.TutorialClear(() =>
                {
                    var msg = new PlayCutsceneMessage();
                    msg.Type = CutsceneType.GeneralDialogue;
                    msg.JsonString = jsonStringAfterRegistration;
                    msg.OnComplete = () =>
                    {
                        new JoinBattleLineModule.TutorialProceed().Dispatch();
                    };
                    msg.Dispatch();
                });
            }

            // Runs right after TutorialClear is called, without waiting for its callback.
            registrationPopup.SetActive(false);
        }

        private void ShowPopup()
        {
            errorText.enabled = false;
            // Selects the first avatar through its toggle listener. If the toggle is already on,
            // no event fires, and SelectedAvatar keeps its current value.
            toggleList[0].isOn = true;
            countFailed = 0;

            registrationPopup.SetActive(true);

            RectTransform popup = registrationPopup.GetComponent<RectTransform>();

            // Starts the popup 100 units low, then tweens it up to anchored position zero over
            // half a second.
            popup.SetPositionY(-100f);
            popup.DOAnchoredMove(Vector3.zero, 0.5f);
        }

        private void HidePopup()
        {
            DG.Tweening.Sequence popupMoveSequence = DOTween.Sequence();
            // Moves the popup to world Y 100 over 0.5 s. Registration finishing is deferred until
            // this tween completes.
            popupMoveSequence.Append(registrationPopup.transform.DOMoveY(100f, 0.5f));
            popupMoveSequence.OnComplete(RegistrationComplete);
        }

        [Handler("NameInputField")]
        private void OnNameInputField(MVUIClick msg)
        {
            if (errorText.enabled)
                errorText.enabled = false;
        }

        /// <summary>
        /// Runs as a coroutine so it can wait for the server reply. Each local check that fails
        /// counts the failure, shows its own error text and exits before any request is sent.
        /// </summary>
        [Handler("SubmitButton")]
        private IEnumerator OnSubmitButton(MVUIClick msg)
        {
            new ReportFunnelMessage
            {
                FunnelInfo = "11_Avatar_Select"
            }.Dispatch();

            SoundModule.PlayUISound(UISound.Click);

            String name = nameInputField.text;
            String profileImage = SelectedAvatar.ToString();

            // Matches the field's 12-character limit. For example, a one-letter name fails here
            // with error text 1.
            if (name.Length < 2 || name.Length > 12)
            {
                countFailed++;
                // For example, the first failure leaves countFailed at 1 and no button appears.
                // The second raises it to 2, which shows the button.
                if (countFailed > 1)
                    ShowAutoButton();

                errorText.enabled = true;
                errorText.SetTextTranslator("Text/RegistrationScene/Root/RegistrationPopup/Error Text/1");
                yield break;
            }

            if (!IsNameValid())
            {
                countFailed++;
                if (countFailed > 1)
                    ShowAutoButton();

                errorText.enabled = true;
                errorText.SetTextTranslator("Text/RegistrationScene/Root/RegistrationPopup/Error Text/2");
                yield break;
            }

            // Censorship is checked only after the length and regex checks pass, so each attempt
            // reports just one error.
            if (IsCensoredName())
            {
                countFailed++;
                if (countFailed > 1)
                    ShowAutoButton();

                errorText.enabled = true;
                errorText.SetTextTranslator("Text/RegistrationScene/Root/RegistrationPopup/Error Text/4");
                yield break;
            }

            LoginModule.NewUserRequest request = new LoginModule.NewUserRequest();
            request.UserName = name;
            request.ProfileImage = profileImage;

            // Suspends until the request is answered. Success, UserID and ErrorText are read from
            // the same request object afterwards.
            yield return WaitFor.Reply<LoginModule.NewUserRequest>(request, null);

            if (request.Success)
            {
                HidePopup();

                var trackingMsg = new Melvezo.ToyModule.ZENMETIXTrackingEvent();
                trackingMsg.eventName = "Username creation";
                trackingMsg.Dispatch();

                // A missing user ID is sent as "0".
                long userID = request.UserID == null ? 0 : (long)request.UserID;
                var msg2 = new Melvezo.ToyModule.SetUserInfo();
                msg2.userID = userID.ToString();
                msg2.userName = request.UserName;
                msg2.Dispatch();

                Melvezo.ToyModule.CreateNewAccount createNewAccount = new Melvezo.ToyModule.CreateNewAccount();
                createNewAccount.Dispatch();
            }
            else
            {
                var errorType = request.ErrorText;
                Debug.Log("신규 계정 생성 실패, name: " + name + ", reason: " + errorType);

                // Only "DUPLICATE_NAME" gets its own message (text 3). Every other server reason
                // falls to default (text 5); the order of the cases does not matter.
                switch (errorType)
                {
                    default:
                        String errorTid = "Text/RegistrationScene/Root/RegistrationPopup/Error Text/5";
                        errorText.SetTextTranslator(errorTid);
                        break;

                    case "DUPLICATE_NAME":
                        String errorTidNick = "Text/RegistrationScene/Root/RegistrationPopup/Error Text/3";
                        errorText.SetTextTranslator(errorTidNick);
                        break;
                }

                errorText.enabled = true;

            }

            yield break;
        }

        [Handler("AutoGenerateButton")]
        private void OnAutoGenerateButton(MVUIClick msg)
        {
            // The adjective is picked once. Only the 6-character suffix is re-rolled until the
            // whole name is not censored.
            string[] adj = NameCandidates.Keys.ToArray();

            String randAdj = adj[RandomEx.Random.Next(adj.Length)];
            do
            {
                nameInputField.text = randAdj + RandomString(6);
            }
            while (IsCensoredName());
        }

        private static string RandomString(int length)
        {
            // Draws each character independently, with repeats allowed, from a 32-character set
            // that leaves out I, O, 0 and 1.
            return new string(Enumerable.Repeat("ABCDEFGHJKLMNPQRSTUVWXYZ23456789", length)
              .Select(s => s[RandomEx.Random.Next(s.Length)]).ToArray());
        }

        /// <summary>
        /// Rejects any newline before applying the full name regex.
        /// </summary>
        private bool IsNameValid()
        {
            if (nameInputField.text.Contains("\n"))
            {
                return false;
            }

            return nameRegex.IsMatch(nameInputField.text);
        }

        private bool IsNameInputValid()
        {
            // Empty text counts as valid so the player can clear the field. A restore to an empty
            // value is likewise accepted.
            if (nameInputField.text.IsNullOrEmpty())
            {
                return true;
            }

            if (nameInputField.text.Contains("\n"))
            {
                return false;
            }

            return nameInputRegex.IsMatch(nameInputField.text);
        }

        private bool IsCensoredName()
        {
            return CensoredWordDataRepository.IsCensoredName(nameInputField.text);
        }

        private void ShowAutoButton()
        {
            // Returns early so the pop-in animation plays only on the first reveal.
            if (autoButton.GetActiveSelf())
                return;

            // Stops any tween registered under this button's hash code before replaying the scale
            // animation.
            ActiveTweenPool.Instance.Kill(autoButton.GetHashCode(), false);
            autoButton.SetActive(true);
            autoButton.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
            // Grows from 0.8 to full size over 0.2 s. OutBack briefly overshoots past 1 before
            // settling.
            autoButton.transform.DOScale(new Vector3(1, 1, 1), 0.2f).SetEase(Ease.OutBack);
        }
    }
}

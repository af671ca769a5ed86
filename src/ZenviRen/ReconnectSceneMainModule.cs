/*
 * Reconnects the client and logs in again. One coroutine, started when the module is registered,
 * drives the whole flow. It runs an optional platform login, takes an optional waiting-line entry
 * ticket, registers a fresh RPC connection and waits for it, checks the binary version, and then
 * sends the login request. A failed login is either handled in full (an unknown user is wiped and
 * sent back to join) or shown as a dialog the coroutine waits on. A successful login ends in a
 * resume-duel modal or a switch to the main menu. The `abort` field is how the version check halts
 * the main coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

using SilvervineServerEngine;
using xxHashSharp;
using MVTCG.Network;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.UI;
using ZenviRen.UI.Modal;
using static ZenviRen.UI.Modal.ModalModule;

namespace ZenviRen
{
    using static ZenviRen.Data.DB;
    class ReconnectSceneMainModule : Module
    {

        /// <summary>
        /// Set only by CheckApplicationVersion when the version check fails; ReconnectChore reads
        /// it right after that check and stops if it is true.
        /// </summary>
        bool abort = false;

        public override void OnRegistered()
        {
            // Registration is the only entry point, so the reconnect flow starts as soon as the
            // scene's module is added to the game system.
            Chore.Execute(ReconnectChore);
        }

        /// <summary>
        /// Waits for the binary version reply; on failure it opens an update dialog and sets
        /// `abort` so the caller stops before logging in.
        /// </summary>
        IEnumerator CheckApplicationVersion()
        {
            LoginModule.BinaryVersionCheckRequest getBinaryVersionRequest = new();
            yield return WaitFor.Reply(getBinaryVersionRequest);

            // The do/while(false) block lets `break` on success skip the dialog without a nested
            // else.
            do
            {
                if (getBinaryVersionRequest.Success)
                {
                    break;
                }

                OpenDialogueMessage openDialogueMessage = null;
                openDialogueMessage = new()
                {
                    Description = LocalizationDataRepository.TranslateText("Text/Popup/VersionCheck/Description"),
                    ConfirmText = LocalizationDataRepository.TranslateText("Text/Popup/VersionCheck/Update"),
                    OnConfirmAction = () =>
                    {
                        Application.OpenURL(StartSceneModule.URL_GOOGLE_STORE);
                    }
                };
                // Confirming first opens the store URL and then dispatches the same dialog again,
                // so the prompt reappears every time it is confirmed and cannot be dismissed.
                openDialogueMessage.OnConfirmAction += () =>
                {
                    openDialogueMessage.Dispatch();
                };
                openDialogueMessage.Dispatch();
                abort = true;
            }
            while (false);
        }

        IEnumerator ReconnectChore()
        {
            // Any existing RPC module is removed here so the one registered below is a fresh
            // connection.
            GameSystem.UnregisterModule<RPCModule>();

            if (GameSystem.IsConfigOn("UseToy", true))
            {
                // The platform login only runs on mobile; if it reports failure the coroutine ends
                // with no connection attempt.
                if (UnityPlatform.IsAndroid || UnityPlatform.IsIOS)
                {
                    new ToyModule.StartToy()
                    {
                        force = true,
                    }.Dispatch();

                    var loginFinished = WaitFor.Message<ToyModule.LoginFinished>();
                    yield return loginFinished;

                    if (loginFinished.Message.Success == false)
                    {
                        yield break;
                    }
                }
            }

            if (GameSystem.IsConfigOn("UseWaitingLine", true))
            {
                // The ticket is received before the connection is made and submitted only after
                // the version check passes, in the block below.
                LoginModule.RecieveEntryTicketRequest request = new();
                yield return WaitFor.Reply(request);
            }

            RPCModule module = new RPCModule();
            GameSystem.RegisterModule(module);

            // Polls once per frame; there is no timeout, so this waits as long as the connection
            // takes to reach Ready.
            while (module.State != Connection.State.Ready)
            {
                yield return WaitFor.Update();
            }

            yield return CheckApplicationVersion();

            if (abort)
            {
                yield break;
            }

            if (GameSystem.IsConfigOn("UseWaitingLine", true))
            {
                LoginModule.SubmitEntryTicketRequest submitRequest = new();
                yield return WaitFor.Reply(submitRequest);
            }

            TutorialDataRepository.Load(true);
            new ReddotMessage.ResetIndicatorMessage().Dispatch();

            // The tutorial module is registered only when none exists, so repeated reconnects do
            // not add duplicates.
            var tutorial = GameSystem.FindModule<TutorialModule>();
            if (tutorial == null)
            {
                GameSystem.RegisterModule(new TutorialModule());
            }

            LoginModule.LoginRequest loginRequest = new();
            yield return WaitFor.Reply(loginRequest);

            // FinishLogin is an optional callback on the request and runs whether the login
            // succeeded or failed.
            if (loginRequest.FinishLogin != null)
            {
                loginRequest.FinishLogin();
            }

            if (loginRequest.Success)
            {
                // A missing user ID falls back to 0, so the profile info then carries the string
                // "0".
                long userID = loginRequest.UserID ?? 0;
                ToyModule.SetUserInfo setUserInfo = new()
                {
                    userID = userID.ToString(),
                };
                setUserInfo.userName = loginRequest.UserName;
                setUserInfo.Dispatch();

                if (UnityPlatform.IsAndroid || UnityPlatform.IsIOS)
                {
                    new ToyModule.BillingRetoreRequest().Dispatch();

                    // On mobile a successful login discards any join flow still registered and
                    // reloads campaign progress in its place.
                    var joinBattleLine = GameSystem.FindModule<JoinBattleLineModule>();
                    if (joinBattleLine != null)
                    {
                        GameSystem.UnregisterModule(joinBattleLine);

                        CampaignStageDataManager.LoadProgress();
                    }
                }
            }
            else
            {
                Debug.LogWarning("로그인 실패, reason: " + loginRequest.FailReason);

                string description = string.Empty;
                // FailReason is colon-separated, with the code in the first field. For example
                // "BANNED_USER:<raw timestamp>:x" splits into three parts: reasons[0] picks the
                // case and reasons[1] holds the time.
                string[] reasons = loginRequest.FailReason.Split(':');
                switch (reasons[0])
                {
                    // Unknown user: all local progress, prefs, profile and server data are cleared
                    // and the user is logged out. After any scene transition has finished, a new
                    // JoinBattleLineModule starts account creation, and the coroutine ends without
                    // showing a dialog.
                    case "NO_SUCH_USER":
                        DuelSnapshot.DeleteData();
                        PlayerPrefs.DeleteKey("TutorialProgress");
                        PlayerPrefs.Save();
                        Scheduler.Clear();
                        CampaignStageDataManager.ResetProgress();

                        var loginModule = GameSystem.FindModule<LoginModule>();
                        loginModule.Logout();

                        var serverData = GameSystem.FindModule<ServerDataModule>();
                        serverData.Reset();

                        new UserProfile.ResetUserProfileMessage().Dispatch();
                        new PlayerPrefsModule.ResetPlayerPrefsMessage().Dispatch();

                        var transition = GameSystem.FindModule<SceneTransition>();
                        while (transition.InTransition())
                        {
                            yield return WaitFor.Update();
                        }

                        // Removing an existing join module first keeps only one registered after
                        // the RegisterModule call below.
                        var battleLine = GameSystem.FindModule<JoinBattleLineModule>();
                        if (battleLine != null)
                        {
                            GameSystem.UnregisterModule(battleLine);
                        }

                        new ReportFunnelMessage()
                        {
                            FunnelInfo = "NO_SUCH_USER",
                        }.Dispatch();

                        GameSystem.RegisterModule(new JoinBattleLineModule());
                        TutorialDataRepository.Load(true);
                        yield break;

                    case "UNDER_MAINTENANCE":
                        // With fewer than four fields the description stays empty, so no dialog is
                        // shown and the coroutine simply ends.
                        if(reasons.Length >= 4)
                        {
                            var tz = TimeZone.CurrentTimeZone;
                            // The raw values are turned into UTC timestamps and then into the
                            // device's local time before being placed into the maintenance
                            // message.
                            DateTime startTS = tz.ToLocalTime(Timestamp.FromRawValue(reasons[1].ToLong(0)).ToDateTime(Timezone.UTC));
                            DateTime endTS = tz.ToLocalTime(Timestamp.FromRawValue(reasons[2].ToLong(0)).ToDateTime(Timezone.UTC));
                            description = string.Format(LocalizationDataRepository.TranslateText("Text/StartScene/ServerData/Maintenance"), startTS, endTS);
                        }
                        break;

                    case "BANNED_USER":
                        // Needs at least three fields; otherwise no dialog is shown.
                        if(reasons.Length >= 3)
                        {
                            var tz = TimeZone.CurrentTimeZone;
                            DateTime time = Timestamp.FromRawValue(reasons[1].ToLong(0)).ToDateTime(Timezone.UTC);
                            DateTime localTime = tz.ToLocalTime(time);
                            TimeSpan localOffset = tz.GetUtcOffset(localTime);

                            string timeText = $"{localTime.Year}/{localTime.Month}/{localTime.Day} {localTime.Hour}:{localTime.Minute}:{localTime.Second}";
                            // Builds an offset suffix: +9:00 gives " (UTC+9)", +5:30 gives "
                            // (UTC+5:30)", and a zero hour part gives " (UTC)". The "+#;-#;0"
                            // format puts an explicit sign on non-zero hours.
                            if(localOffset.Hours == 0)
                            {
                                timeText += $" (UTC)";
                            }
                            else if(localOffset.Minutes > 0)
                            {
                                timeText += $" (UTC{localOffset.Hours:+#;-#;0}:{localOffset.Minutes})";
                            }
                            else
                            {
                                timeText += $" (UTC{localOffset.Hours:+#;-#;0})";
                            }
                            
                            description = string.Format(LocalizationDataRepository.TranslateText("Text/StartScene/ServerData/BannedUser"), timeText);
                        }
                        break;

                    default:
                        // Codes with a localized entry show that text. Any other code shows the
                        // generic login-fail text plus the 32-bit xxHash of the code's UTF-8
                        // bytes, so the raw code string is never displayed.
                        string key = $"Text/Error/Code/{reasons[0]}";
                        if (LocalizationDataRepository.Contains(key))
                        {
                            description = LocalizationDataRepository.TranslateText(key);
                        }
                        else
                        {
                            byte[] data = Encoding.UTF8.GetBytes(reasons[0]);
                            uint hashValue = xxHash.CalculateHash(data);

                            description = string.Format("{0}\n(code - {1})",
                                LocalizationDataRepository.TranslateText("Text/Error/LoginFail"),
                                hashValue);
                        }
                        break;
                }

                // The dialog's confirm button dispatches RetryConfirmed, and the coroutine blocks
                // until then. In every failure case the flow ends afterwards without reaching the
                // main menu.
                if (!description.IsNullOrEmpty())
                {
                    OpenDialogueMessage openMessage = new()
                    {
                        Description = description,
                        OnConfirmAction = () =>
                        {
                            new RetryConfirmed().Dispatch();
                        },
                    };
                    openMessage.Dispatch();

                    yield return WaitFor.Message<RetryConfirmed>();
                }
                yield break;
            }

            // A forced loss only shows an informational dialog and then continues on to the main
            // menu. An unfinished server duel or a valid local duel snapshot instead opens a
            // resume modal, and the coroutine stops there.
            if (loginRequest.isForceLose)
            {
                var modalMessage = new OpenDialogueMessage()
                {
                    Description = LocalizationDataRepository.TranslateText("Text/StartScene/PvpForceLose"),
                    ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                    OnConfirmAction = () => { },
                };

                modalMessage.Dispatch();
            }
            else
            {
                if (loginRequest.isInPVP)
                {
                    ResumeDuel.ShowResumeServerDuelModal();
                    yield break;
                }
                else
                {
                    if (DuelSnapshot.CheckLoadDataValid())
                    {
                        ResumeDuel.ShowResumeLocalDuelModal();
                        yield break;
                    }
                }
            }

            // Waits for any running scene transition to finish, and then one more frame, before
            // switching to the main menu state.
            var sceneTransition = GameSystem.FindModule<SceneTransition>();
            while (sceneTransition.InTransition())
            {
                yield return WaitFor.Update();
            }

            yield return WaitFor.Update();
            new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
        }

        /// <summary>
        /// A private message type used only as a signal between the failure dialog's confirm action
        /// and the waiting coroutine.
        /// </summary>
        class RetryConfirmed : MessageBase
        {

        }

    }
}

/*
 * Turns connection failures and invalid user tokens into dialogue popups and recovery actions. A
 * connection-failure message first waits for asset bundles, cancels any pending session-repair
 * wait and closes every popup. It then either retries at once, when the failure comes soon after
 * the app resumed from pause, or shows a notice whose confirm button starts recovery. The pause
 * handler and the failure handler share the paused flag and the resume time. Session repair runs
 * as a chore that holds an input block and a wait popup until the RPC module reports the
 * connection as opened.
 */
using System;
using System.Collections;
using ZenviRen.AssetBundle;
using ZenviRen.Connect;
using static ZenviRen.Data.DB;
using ZenviRen.UI.Modal;
using Melvezo;
using MVTCG.Network;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ZenviRen
{
    public class NoticeBoardModule : Module
    {
        /// <summary>
        /// Set when a pause message arrives and cleared only by the connection-failure handler, so
        /// it marks a failure that may follow a suspension of the app.
        /// </summary>
        private bool paused;

        /// <summary>
        /// UTC time of the latest resume. DateTime.MinValue means no resume since the last failure
        /// was handled, which makes the elapsed time far too large for the one-minute
        /// instant-reconnect window.
        /// </summary>
        private DateTime resumeTime = DateTime.MinValue;

        /// <summary>
        /// The running session-repair wait, or null. It is kept so a later failure can cancel it
        /// and release the input block that it raised.
        /// </summary>
        private Chore waitSessionRepair;

        [Handler]
        private IEnumerator OnServerConnectFail(ConnectionErrorOccur msg)
        {
            // Popups are built from asset bundles, so nothing is shown until the manager is ready,
            // polled every tenth of a second.
            while (!AssetBundleManager.IsReady)
            {
                yield return WaitFor.Seconds(0.1f);
            }

            // A repair wait that is still pending when another failure arrives is cancelled, which
            // skips its own cleanup, so the input block is disabled here instead.
            if (waitSessionRepair != null)
            {
                waitSessionRepair.Cancel();
                waitSessionRepair = null;
                new ModalModule.DisableInputBlock().Dispatch();
            }

            // 모달 창도 전부 닫기
            new ModalModule.CloseAllPopup
            {
                IncludeSystemPopup = true
            }.Dispatch();

            if (paused)
            {
                paused = false;

                // The resume time is reset right after use so that a later failure without a new
                // pause and resume cycle is not treated as just after resume.
                var passedTime = DateTime.UtcNow - resumeTime;
                resumeTime = DateTime.MinValue;

                // A non-kick failure within a minute of resuming is retried without asking the
                // user. For example, a failure 30 seconds after resume reconnects at once, while
                // one 90 seconds after resume shows the notice. A pause followed by a failure
                // before any resume also shows the notice, since the resume time is still
                // MinValue.
                if (passedTime.TotalMinutes < 1.0 &&
                    msg.ErrorCode != ConnectionError.KickedByServer)
                {
                    InstantReconnect(msg.ErrorCode, msg.Code);
                    yield break;
                }
            }

            // Also reached when no pause came before the failure.
            ShowReconnectNotice(msg.ErrorCode, msg.Code);
        }

        /// <summary>
        /// Retries without a confirming dialogue, choosing the recovery path by error kind. Error
        /// kinds with no case do nothing.
        /// </summary>
        private void InstantReconnect(ConnectionError errorCode, int detailCode)
        {
            Debug.LogWarning("InstantReconnect " + errorCode + ":" + detailCode);

            switch (errorCode)
            {
                case ConnectionError.KickedByServer:
                    OnReconnectButton();
                    break;
                case ConnectionError.HandshakeFailed:
                {
                    var activeScene = SceneManager.GetActiveScene();

                    // On the start scene only an informational system popup is shown, with no
                    // confirm action attached.
                    if (activeScene.name == "StartScene")
                    {
                        // The error kind fills the hundreds and the detail code is added to it,
                        // the same combined code that ShowReconnectNotice shows.
                        int code = (int)errorCode * 100 + detailCode;

                        new ModalModule.OpenDialogueMessage
                        {
                            Description = LocalizationDataRepository.TranslateText(
                                              "Text/MainUI/NoticeBoardCanvas/ConnectionErrorCanvas/Panel/Text/143F6732") +
                                          "(" + code + ")",
                            Color = FrameColor.GrayBlue,
                            IsSystemPopup = true
                        }.Dispatch();
                    }
                    else
                    {
                        OnReconnectButton();
                    }
                }
                    break;
                case ConnectionError.SessionRepairFailed:
                    OnSessionRepairButton();
                    break;
            }
        }

        /// <summary>
        /// Shows a system popup naming the failure, with the combined code in parentheses, and
        /// wires its confirm button to the matching recovery action. Error kinds with no case show
        /// nothing.
        /// </summary>
        private void ShowReconnectNotice(ConnectionError errorCode, int detailCode)
        {
            // For example, an error enum value of 2 with detail code 5 gives 205.
            int resultCode = (int)errorCode * 100 + detailCode;

            switch (errorCode)
            {
                case ConnectionError.HandshakeFailed:
                {
                    var activeScene = SceneManager.GetActiveScene();
                    // The start-scene notice has no confirm action. Elsewhere the confirm button
                    // switches to the reconnect state.
                    if (activeScene.name == "StartScene")
                    {
                        new ModalModule.OpenDialogueMessage
                        {
                            Description = LocalizationDataRepository.TranslateText(
                                              "Text/MainUI/NoticeBoardCanvas/ConnectionErrorCanvas/Panel/Text/143F6732") +
                                          "(" + resultCode + ")",
                            Color = FrameColor.GrayBlue,
                            IsSystemPopup = true
                        }.Dispatch();
                    }
                    else
                    {
                        new ModalModule.OpenDialogueMessage
                        {
                            Description = LocalizationDataRepository.TranslateText(
                                              "Text/MainUI/NoticeBoardCanvas/ConnectionErrorCanvas/Panel/Text/143F6753") +
                                          "(" + resultCode + ")",
                            ConfirmText = LocalizationDataRepository.TranslateText(
                                "Text/StartScene/NoticeBoardCanvas/ConnectionErrorCanvas/Panel/ConnectButton/Button/Text/9BED10CA"),
                            OnConfirmAction = OnReconnectButton,
                            Color = FrameColor.GrayBlue,
                            IsSystemPopup = true
                        }.Dispatch();
                    }

                    break;
                }

                case ConnectionError.SessionRepairFailed:
                    // Its confirm button starts a session repair rather than a full reconnect.
                    new ModalModule.OpenDialogueMessage
                    {
                        Description = LocalizationDataRepository.TranslateText(
                                          "Text/MainUI/NoticeBoardCanvas/ConnectionErrorCanvas/Panel/Text/143F6714") +
                                      "(" + resultCode + ")",
                        ConfirmText = LocalizationDataRepository.TranslateText(
                            "Text/StartScene/NoticeBoardCanvas/ConnectionErrorCanvas/Panel/ConnectButton/Button/Text/9BED10CA"),
                        OnConfirmAction = OnSessionRepairButton,
                        Color = FrameColor.GrayBlue,
                        IsSystemPopup = true
                    }.Dispatch();

                    break;
                case ConnectionError.KickedByServer:
                    // In case of kick, session is closed gracefully. Exit the app.
                    if (detailCode == 9 || detailCode == 8)
                    {
                        new ModalModule.OpenDialogueMessage
                        {
                            Description = LocalizationDataRepository.TranslateText(
                                              "Text/MainUI/NoticeBoardCanvas/ConnectionErrorCanvas/Panel/Text/143F6732") +
                                          "(" + resultCode + ")",
                            ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                            OnConfirmAction = OnQuitButton,
                            Color = FrameColor.GrayBlue,
                            IsSystemPopup = true
                        }.Dispatch();
                    }
                    else
                    {
                        new ModalModule.OpenDialogueMessage
                        {
                            Description = LocalizationDataRepository.TranslateText(
                                              "Text/MainUI/NoticeBoardCanvas/ConnectionErrorCanvas/Panel/Text/143F6714") +
                                          "(" + resultCode + ")",
                            ConfirmText = LocalizationDataRepository.TranslateText(
                                "Text/StartScene/NoticeBoardCanvas/ConnectionErrorCanvas/Panel/ConnectButton/Button/Text/9BED10CA"),
                            OnConfirmAction = OnReconnectButton,
                            Color = FrameColor.GrayBlue,
                            IsSystemPopup = true
                        }.Dispatch();
                    }

                    break;
            }
        }

        [Handler]
        private void OnUserTokenInvalid(StartSceneModule.UserTokenInvalid msg)
        {
            // A feature value of 0 offers a dialogue whose confirm wipes local data and quits. Any
            // other value only logs an error.
            switch (FeatureMatrix.Get("ResetUserData"))
            {
                case 0:
                    // Unlike the connection notices, this popup is not flagged as a system popup.
                    new ModalModule.OpenDialogueMessage
                    {
                        Description = LocalizationDataRepository.TranslateText(
                            "Text/StartScene/NoticeBoardCanvas/ConnectionErrorCanvas/Panel/ConnectButton/Button/Text/02AC6CC8"),
                        ConfirmText = LocalizationDataRepository.TranslateText(
                            "Text/StartScene/Root/Canvas/ResetUserDataButton/Text/2EEDBC84"),
                        OnConfirmAction = OnResetButton,
                        Color = FrameColor.GrayBlue
                    }.Dispatch();
                    break;
                default:
                    Debug.LogError("USER TOKEN INVALID");
                    break;
            }
        }

#region pause

        [Handler]
        private void HandleOnPause(Melvezo.InitialExecution.Paused msg)
        {
            // Only a pause sets the flag and only a resume records the time. The failure handler
            // reads both.
            if (msg.Pause)
            {
                paused = true;
            }
            else
            {
                resumeTime = DateTime.UtcNow;
            }

            Debug.LogWarning("PAUSED : " + msg.Pause + " " + resumeTime.ToString());
        }

#endregion

#region reconnect

        private void OnQuitButton()
        {
            Application.Quit();
        }

        public NoticeBoardModule()
        {
        }

        private void OnSessionRepairButton()
        {
            // Asks the RPC module to repair the session, then starts the wait chore. Its reference
            // is stored so OnServerConnectFail can cancel it.
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule.TrySessonRepair();

            waitSessionRepair = Chore.Execute(WaitSessionRepairChore);
        }

        private IEnumerator WaitSessionRepairChore()
        {
            // Input stays blocked until the chore finishes or a later failure cancels it and
            // disables the block.
            new ModalModule.EnableInputBlock().Dispatch();

            new ModalModule.OpenDialogueMessage
            {
                Description = LocalizationDataRepository.TranslateText(
                    "Text/MainUI/NoticeBoardCanvas/ConnectionErrorCanvas/Panel/Text/143F6754"),
                Color = FrameColor.GrayBlue
            }.Dispatch();

            var rpcModule = GameSystem.FindModule<RPCModule>();

            // Polled once per frame with no timeout. The loop ends only when the connection opens
            // or the chore is cancelled.
            while (rpcModule.State != SilvervineServerEngine.Connection.State.Opened)
            {
                yield return WaitFor.Update();
            }

            // Cleared before closing popups so a later failure does not try to cancel a chore that
            // has already finished.
            waitSessionRepair = null;

            new ModalModule.CloseAllPopup
            {
                IncludeSystemPopup = true
            }.Dispatch();

            new ModalModule.DisableInputBlock().Dispatch();
        }

        private void OnReconnectInStartScene()
        {
        }

        private void OnReconnectButton()
        {
            // A full reconnect is done by switching the state module to its Reconnect state.
            new MVStateModule.SwitchToState(MVStateModule.State.Reconnect).Dispatch();
        }

        private void OnResetButton()
        {
            // Clears all stored preferences and the saved duel snapshot before quitting, so the
            // next launch starts without local user data.
            PlayerPrefs.DeleteAll();
            DuelSnapshot.DeleteData();
            Application.Quit();
        }

#endregion
    }
}

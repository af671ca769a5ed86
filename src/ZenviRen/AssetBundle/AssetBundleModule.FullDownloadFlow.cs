/*
 * Runs the module's startup bundle flow. Initialize runs Initialize_FullDownload once: it shows
 * the waiting screen, collects the bundle files missing for the chosen level, checks free space
 * and asks for confirmation, downloads and saves the files, loads the manifest, then initializes
 * dependent modules while dispatching loading progress. The shared fields currentStatus and
 * isReady connect the coroutines. WaitForDownloadingAdditionalWork polls until currentStatus
 * reaches ReadyFully, and DownloadAdditionalIfNotDone only offers the optional additional download
 * once that state is set.
 */
using System.Collections;
using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using System;
using System.IO;
using ZenviRen.Presentation;
using ZenviRen.UI.Modal;
using static ZenviRen.Data.DB;

namespace ZenviRen.AssetBundle
{
    public partial class AssetBundleModule : Melvezo.Module
    {
        /// <summary>
        /// Does anything only while currentStatus is NotInitialized; any other state ends the
        /// coroutine at once. When isTutorialEnd is false on iOS, IsAdditionalDownload is forced to
        /// false, so the full flow collects BundleLevel.All instead of Additional.
        /// </summary>
        public IEnumerator Initialize(string bundleServerAddress_, bool isTutorialEnd = false)
        {
            if (currentStatus != Status.NotInitialized)
                yield break;

            bundleServerAddress = bundleServerAddress_;
            
            if (!isTutorialEnd)
            {
                if (PlatformString() == "iOS")
                    this.IsAdditionalDownload = false;
            }
            
            yield return Initialize_FullDownload();
        }

        IEnumerator DeactivatePlayButton()
        {
            // The play button is disabled here only when waitingModule is set.
            if (waitingModule == null)
                yield break;

            new LoadingProgressController.DisablePlayButton().Dispatch();
        }
        
        IEnumerator Initialize_FullDownload()
        {
            // The loop always leaves through the break at its end after a single pass.
            while (true)
            {
                //Step 1 : Wait with progress bar screen
                currentStatus = Status.WhileInitializing;
                isReady = false;
                yield return ShowWaitingScreen(true);

                yield return DeactivatePlayButton();
                
                // 제일 첫 실행에 표시되는 팝업에 대해 LoadingProgressController에서 Tap에 대한 처리를 한다.
                new LoadingProgressController.DisablePlayButton().Dispatch();

                yield return InitBundleFiles();

                //Step 2 : Check all contents using file classifying rule, not download in-app content. Connect to HOME for manifest.
                var filesToDownload = new List<BundleFile>();
                // IsAdditionalDownload true selects BundleLevel.Additional, otherwise
                // BundleLevel.All; the same level later decides whether SetHQCardImagesReady runs.
                var level = IsAdditionalDownload ? BundleLevel.Additional : BundleLevel.All;
                var downloadTotalSize = CollectFilesToDownload(level, filesToDownload);


                // When the collected size is zero, the space check, confirmation, download and
                // save are all skipped, but the manifest is still loaded below.
                if (downloadTotalSize > 0)
                {
                    yield return CheckFreeSpace(downloadTotalSize);
                    yield return ConfirmDownloading(downloadTotalSize);
                }

                FunnelDownloadStart();

                LoadingProgress msg = new LoadingProgress();
                msg.CurrentLoadingCount = 0;
                // With a total of 100, the callback's fraction becomes a count, for example 0.1
                // gives 10 and 1 gives 100; the cast truncates any fraction.
                msg.TotalLoadingCount = 100;

                Action<float> progressSend;
                progressSend = (float percent) =>
                {
                    msg.CurrentLoadingCount = (int)(msg.TotalLoadingCount * percent);
                    msg.Dispatch();
                };

                // In SimulateMode nothing is downloaded and no manifest is loaded; completion is
                // only marked after half a second.
                if (SimulateMode == true)
                {
                    IsDownloadCompleted = true;
                    yield return WaitFor.Seconds(0.5f);
                }
                else
                {
                    if (downloadTotalSize > 0)
                    {
                        yield return DownloadFiles(downloadTotalSize, filesToDownload);

                        // Step 3 for Local First Initialization (in Hot Fix)
                        yield return SaveBundleFilesDataToLocalBundleList();
                    }

                    // Step 4 : Load type table.
                    yield return LoadAssetBundleManifest();

                    // Set only after the manifest has loaded, so the flag covers both the download
                    // and the manifest.
                    IsDownloadCompleted = true;

                    //Step DONE : Finish all about bundles. -> Fade Down

                    progressSend(0f);
                }

                FunnelDownloadComplete();

                // funnel in Display Loading Screen
                var message = new ReportFunnelMessage();
                message.FunnelInfo = "Loading_Start_Full";
                message.Dispatch();

                // Start to load related modules
                new StartInitRelatedModulesAfterSettleBundlesMessage().Dispatch();
                progressSend(0.1f);

                // Gives one frame between the initialization stages, each preceded by a progress
                // dispatch.
                yield return WaitFor.Update();

                InitRelatedModulesAfterSettleAppBundles();

                progressSend(0.55f);

                yield return WaitFor.Update();

                InitRelatedModulesAfterSettleOtherBundles();

                progressSend(0.99f);

                yield return WaitFor.Update();


                progressSend(1f);

                // Notify that loading is completed. Loading view dismiss animation should be played on
                new EndInitRelatedModulesAfterSettleBundlesMessage().Dispatch();

                message = new ReportFunnelMessage();
                message.FunnelInfo = "Loading_End_Full";
                message.Dispatch();

                // Wait until LoadingView dismissed.

                yield return WaitAfterLoadingComplete();
                yield return HideWaitingScreen();

                // isReady turns true only after the waiting screen has been hidden.
                isReady = true;

                if(level == BundleLevel.Additional)
                {
                    SetHQCardImagesReady();
                }

                // ReadyFully is set last; WaitForDownloadingAdditionalWork polls for it and
                // DownloadAdditionalIfNotDone requires it.
                currentStatus = Status.ReadyFully;
                new StartPlayMessage().Dispatch();

                break;
            }
        }

        /// <summary>
        /// Returns at once when loading is already ReadyFully; otherwise it shows the waiting
        /// screen, then either repeats the confirmation or switches the confirm window to its
        /// progress view, and waits for ReadyFully.
        /// </summary>
        IEnumerator WaitForDownloadingAdditionalWork()
        {
            if (currentStatus == Status.ReadyFully)
                yield break;

            isReady = false;
            yield return ShowWaitingScreen(false);

            if (currentStatus == Status.WhileWaitingConfirm)
            {
                var level = IsAdditionalDownload ? BundleLevel.Additional : BundleLevel.All;
                // The fresh list is discarded; only the returned size is used for the
                // confirmation.
                yield return ConfirmDownloading(CollectFilesToDownload(level, new List<BundleFile>()));

                new WaitDownloadConfirmMessage().Dispatch();
            }
            else
            {
                new DownloadConfirmWindowController.SwitchToProgress().Dispatch();
            }

            // Polls every 0.1 seconds and depends on Initialize_FullDownload reaching ReadyFully.
            while (currentStatus != Status.ReadyFully)
            {
                yield return WaitFor.Seconds(0.1f);
            }

            yield return WaitAfterLoadingComplete();
            yield return HideWaitingScreen();
        }

        /// <summary>
        /// Dispatches LoadingCompleteMessage, then polls AllowToGoAfterLoadingStepQuery.
        /// </summary>
        IEnumerator WaitAfterLoadingComplete()
        {
            new LoadingCompleteMessage().Dispatch();
            
            int pollCount = 5;
            float waitTimeTotal = 1f;
            // Five polls across one second gives 0.2 seconds between polls; if the query is never
            // allowed, the wait ends after about one second.
            float pollInterval = waitTimeTotal / pollCount;
                
            while (pollCount-- > 0)
            {
                AllowToGoAfterLoadingStepQuery query = new AllowToGoAfterLoadingStepQuery();
                // A failed query stops the waiting at once.
                if (query.Query() == false)
                    break;

                if (query.IsAllowed == false)
                {
                    yield return WaitFor.Seconds(pollInterval);
                    continue;
                }

                // Once allowed, waits one more second before returning.
                yield return WaitFor.Seconds(1f);
                break;
            }
        }

        /// <summary>
        /// Offers the additional download only after the full flow is ReadyFully and only while
        /// IsAdditionalDownload is still false.
        /// </summary>
        public IEnumerator DownloadAdditionalIfNotDone(Action onStart = null, Action onComplete = null)
        {
            while (true)
            {
                if (currentStatus != Status.ReadyFully)
                {
                    break;
                }

                if (IsAdditionalDownload)
                {
                    break;
                }

                // Skip in SimulateMode
                if (SimulateMode)
                {
                    // In SimulateMode the flag is set without downloading or asking.
                    IsAdditionalDownload = true;
                    break;
                }

                var downloadTotalSize = CollectFilesToDownload(BundleLevel.Additional);

                // With nothing to download the flag is set, and the next pass leaves through the
                // IsAdditionalDownload check.
                if (downloadTotalSize <= 0)
                {
                    IsAdditionalDownload = true;
                    continue;
                }

                // On confirm, onStart runs first, then a chore runs
                // DownloadAdditionalInternal(true), and onComplete runs when that chore finishes.
                // On cancel, onComplete runs immediately.
                var downloadInfoMessage = new ModalModule.OpenDialogueMessage()
                {
                    Description = string.Format(
                        LocalizationDataRepository.TranslateText("Text/Option/BackgroundDownload/Question"),
                        DownloadConfirmWindowController.FileSizeToText(downloadTotalSize)),
                    ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Yes"),
                    OnConfirmAction = () =>
                    {
                        void NextStep()
                        {
                            void OnComplete()
                            {
                                if (onComplete != null)
                                {
                                    onComplete.Invoke();
                                }
                            }

                            // The new chore is stored in downloadAdditionalChore, replacing any
                            // earlier reference.
                            downloadAdditionalChore = Chore.Create(DownloadAdditionalInternal(true));
                            downloadAdditionalChore.OnFinished = chore =>
                            {
                                OnComplete();
                            };
                            downloadAdditionalChore.Execute();
                        }

                        if (onStart != null)
                        {
                            onStart.Invoke();
                        }

                        NextStep();
                    },
                    OnCancelAction = () =>
                    {
                        if (onComplete != null)
                        {
                            onComplete.Invoke();
                        }
                    },
                    CancelText = LocalizationDataRepository.TranslateText("Text/Button/No"),
                    IsSystemPopup = true
                };

                downloadInfoMessage.Dispatch();

                // The coroutine ends right after dispatching the dialogue and does not wait for
                // the user's answer; the callbacks report the outcome.
                break;
            }

            yield break;
        }
    }
}

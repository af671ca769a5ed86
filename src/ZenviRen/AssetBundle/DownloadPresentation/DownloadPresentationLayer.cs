/*
 * Drives the asset-bundle download loading screen as a frame-by-frame state machine, swapping two
 * delegates that Update calls each frame. The updateAction delegate moves through these states in
 * order: wait for GameSystem, poll until the data bundle and feature matrix are usable, wait for
 * enough portrait images, run the portrait presentation, then stop. The checkStatusAction delegate
 * separately shortens polling intervals once AssetBundleManager reports the download finished.
 * Message awaiters pause or resume the presentation around bundle settling, react to loading
 * completion and download size, and answer the query that gates moving past the loading step.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Playables;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using ZenviRen;
using ZenviRen.AssetBundle;
using ZenviRen.Presentation;
using static ZenviRen.AssetBundle.AssetBundleModule;
using Sirenix.OdinInspector;

namespace ZenviRen.AssetBundle.DownloadPresentation
{
    /* -------------------------------------------------------------
     * 에셋 번들 최초 다운로드 로딩 화면의 상위 표현 레이어.
     * -------------------------------------------------------------*/
    public partial class DownloadPresentationLayer : MonoBehaviour
    {
    #region UNITY_CALLBACKS
        /// <summary>
        /// Builds the portrait presentation once per component lifetime; OnEnable runs after Awake,
        /// so Reset can rely on portraitPresentation existing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Awake()
        {
            portraitPresentation = new CharacterPortraitPresentation(base.gameObject,
                IllustPortraitPresentationParameter,
                BackgroundPortraitPresentationParameter,
                EffectImageFadeInDuration,
                validCardAssetBundleRepository);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnEnable()
        {
            Debug.Log($"{nameof(DownloadPresentationLayer)} is Restarted");

            // Every enable restarts the whole state machine from the GameSystem wait, including
            // after the object hid itself and was reactivated.
            Reset();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnDisable()
        {
            Debug.Log($"{nameof(DownloadPresentationLayer)} Disabled");

            // Deactivating the object, including the SetActive(false) calls in this class, lands
            // here and ends the portrait presentation.
            FinishPresentation();
        }

        /// <summary>
        /// Returns all per-run flags and delegates to their starting state; timers start at 2s for
        /// the image-count check and 0.5s for the asset check, slowed until the download completes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Reset()
        {
            isLogicInitialized = false;
            isSchedulersPausedBeforeLogicInitialization = false;
            isDataBundleDownloaded = false;
            isFeatureMatrixLoadable = false;
            isLoadingCompleted = false;
            isPresentationCompleted = false;

            // Clears the portrait presentation state so a re-enabled layer starts showing images
            // from scratch.
            portraitPresentation.Reset();

            updateAction = WaitForGameSystemInitializationAction();
            checkStatusAction = CheckDownloadCompleteAction();

            // A fresh updater with a 2s period replaces any previous one, discarding a shorter
            // period set by checkStatusAction during an earlier run.
            assetBundleRepositoryPeriodicUpdater = new (2f);
            checkPresentationStartConditionTimer.Reset(2f);
            checkFeatureMatrixValidationTimer.Reset(0.5f);
        }

        /// <summary>
        /// Runs once per enable, from the GameSystem wait, before any asset checks.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeLogics()
        {
            // May deactivate the object immediately when the size query reports nothing to
            // download; the remaining steps still run in this call.
            CheckDownloadSizeAndHide();

            // Awaiters are created only when null, so repeated enables reuse the same
            // subscriptions rather than registering duplicates.
            RegisterMessageAwaiters();
            isLogicInitialized = true;

            // Applies a pause that was requested before initialization, so a settling-start signal
            // received early is not lost.
            if (isSchedulersPausedBeforeLogicInitialization == true)
            {
                PausePresentation();
                isSchedulersPausedBeforeLogicInitialization = false;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Update()
        {
            // Both delegates run every frame; each replaces itself to advance its own sequence, so
            // the order of states lives in the delegates, not here.
            updateAction();

            checkStatusAction();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnDestroy()
        {
            // Awaiters live across enable and disable cycles and are released only when the
            // component is destroyed.
            if (startSettlingBundlesAwaiter is not null)
            {
                startSettlingBundlesAwaiter.Unregister();
            }
            if (endSettlingBundlesAwaiter is not null)
            {
                endSettlingBundlesAwaiter.Unregister();
            }

            // NOTE : 로딩 완료를 장식하지 않은 상황에서 파기한 예외처리
            if (assetBundleLoadingCompleteAwaiter is not null)
            {
                assetBundleLoadingCompleteAwaiter.Unregister();
            }

            // NOTE : 장식을 완료하고도 상신을 받지 못했을 경우 예외처리
            if (presentationCompleteAwaiter is not null)
            {
                presentationCompleteAwaiter.Unregister();
            }

            // NOTE : 팁업 숨기기 작업을 하지 않은 예외처리
            if (checkDownloadSizeAwaiter is not null)
            {
                checkDownloadSizeAwaiter.Unregister();
            }
        }
    #endregion UNITY_CALLBACKS

    #region UPDATE_ACTION_METHODS
        /// <summary>
        /// Entered only from StartPresentationIfHasEnoughNumberOfImages once enough images are
        /// available.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void StartPresentation()
        {
            Debug.Log($"{nameof(DownloadPresentationLayer)} Presentation Started");

            portraitPresentation.Start();
            // From now on each frame polls the running presentation instead of checking start
            // conditions.
            updateAction = () => { Poll(); };
            isPresentationStarted = true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Poll()
        {
            // Refreshes the card bundle repository on the updater's period, passed by ref so the
            // updater can replace the repository value.
            assetBundleRepositoryPeriodicUpdater.Poll(ref validCardAssetBundleRepository);

            portraitPresentation.Poll();

            // Finishing is considered only after the loading-complete message; until then
            // portraits keep cycling.
            if (isLoadingCompleted == true)
            {
                FinishPresentationIfPresentationCompleted();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void PausePresentation()
        {
            // Before initialization there is no running presentation to pause, so the request is
            // stored and replayed by InitializeLogics.
            if (isLogicInitialized == false)
            {
                isSchedulersPausedBeforeLogicInitialization = true;
                return;
            }

            portraitPresentation.Pause();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ResumePresentation()
        {
            if (isLogicInitialized == false)
            {
                // Cancels a stored pause, so a start followed by an end signal before
                // initialization leaves the presentation unpaused.
                isSchedulersPausedBeforeLogicInitialization = false;
                return;
            }

            portraitPresentation.Resume();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void FinishPresentation()
        {
            // Parks updateAction on an empty delegate; checkStatusAction keeps running
            // independently.
            updateAction = DoNothingAction();
            portraitPresentation.End();
        }

        /// <summary>
        /// Switches the per-frame action to the image-count wait that precedes StartPresentation.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetupInitialUpdateAction()
        {
            updateAction = () =>
            {
                StartPresentationIfHasEnoughNumberOfImages();
            };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Action DoNothingAction()
        {
            // NOTE : 진행 처리 메서드를 사용하지 않을 경우,
            // 이 함수를 이용해서 진행 처리를 보류할 상태를 초기화합니다.
            return () => {};
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Action WaitForGameSystemInitializationAction()
        {
            return () =>
            {
                // NOTE : Initialization of Project Scripts with Game Logics.
                if (GameSystem.IsInitialized == true)
                {
                    // Initialization happens inside the same frame that first sees GameSystem
                    // ready, then the next state takes over.
                    InitializeLogics();

                    updateAction = WaitForAssetLoadableAction();
                }
            };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Action WaitForAssetLoadableAction()
        {
            return () =>
            {
                // The asset checks run only when the timer elapses, every 0.5s by default or every
                // 0.1s after the download completes.
                if (checkFeatureMatrixValidationTimer.IsIntervalOver == true)
                {
                    // Both checks cache a true result, so once satisfied they cost nothing on
                    // later ticks.
                    if (CheckDataBundleDownloaded() == true
                        && CheckFeatureMatrixAssetLoadable() == true)
                    {
                        // With the feature option anything other than Enable, the layer hides
                        // itself; OnDisable then ends the presentation.
                        if (IsPresentationNotAllowed() == true)
                        {
                            // NOTE : Disable own gameObject if Presentation is not allowed
                            gameObject.SetActive(false);
                        }
                        else
                        {
                            // Replaces updateAction, so this lambda stops running after the frame
                            // in which both checks pass.
                            SetupInitialUpdateAction();
                        }
                    }

                    // NOTE : 타이머 리셋
                    checkFeatureMatrixValidationTimer.Reset(0.5f);
                }
            };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool CheckDataBundleDownloaded()
        {
            // Queries only until the bundle is found valid; the result is sticky for the rest of
            // this enable cycle.
            if (isDataBundleDownloaded == false)
            {
                ValidBundleQuery query = new ValidBundleQuery();
                query.BundleNameToCheckValidation = "data@app";
                // Both the query succeeding and the bundle being valid are required; a failed
                // query counts as not yet downloaded.
                if (query.Query() == true && query.IsValid == true)
                {
                    isDataBundleDownloaded = true;
                }
            }

            return isDataBundleDownloaded;
        }

        /// <returns> Always True if FetureMatrix has been loaded once. </returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool CheckFeatureMatrixAssetLoadable()
        {
            // A null load leaves the flag false, so the load is retried on the next timer tick.
            if (isFeatureMatrixLoadable == false)
            {
                isFeatureMatrixLoadable = BundleResources.Load<TextAsset>(@"Data/FeatureMatrixData") != null;
            }

            return isFeatureMatrixLoadable;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsPresentationNotAllowed()
        {
            // Any option value other than Enable, including a disabled or unknown value, counts as
            // not allowed.
            return FeatureMatrix.Get("AssetDownloadPresentation") != FeatureOption.Enable;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void StartPresentationIfHasEnoughNumberOfImages()
        {
            // The repository is refreshed even while waiting, so the image counts below can grow
            // between ticks.
            assetBundleRepositoryPeriodicUpdater.Poll(ref validCardAssetBundleRepository);

            // NOTE : 보여줄 초상화가 충분한지 확인
            if (checkPresentationStartConditionTimer.IsPeriodOver == true
                && portraitPresentation.HasEnoughNumberOfIllustPortraitImages() == true
                && portraitPresentation.HasEnoughNumberOfBackgroundPortraitImages() == true)
            {
                StartPresentation();
            }
        }
    #endregion UPDATE_ACTION_METHODS

    #region CHECK_STATUS_ACTION_METHODS
        /// <summary>
        /// Watches for download completion to speed up the waits that are still pending.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Action CheckDownloadCompleteAction()
        {
            return () =>
            {
                if (AssetBundleManager.IsDownloadCompleted == true)
                {
                    // For example, a 0.5s asset check and a 2s start check both become 0.1s, and
                    // the repository updater period drops from 2s to 0.1s.
                    checkFeatureMatrixValidationTimer.Reset(0.1f);
                    checkPresentationStartConditionTimer.Reset(0.1f);
                    assetBundleRepositoryPeriodicUpdater.SetPeriod(0.1f);

                    // The next status step waits for the presentation to actually start.
                    checkStatusAction = CheckFirstPresentationStartAction();
                }
            };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Action CheckFirstPresentationStartAction()
        {
            return () =>
            {
                if (isPresentationStarted == true)
                {
                    // Once images are showing, the repository refresh relaxes to once per second
                    // for the rest of the run.
                    assetBundleRepositoryPeriodicUpdater.SetPeriod(1f);

                    checkStatusAction = DoNothingAction();
                }
            };
        }
    #endregion CHECK_STATUS_ACTION_METHODS

    #region LOGIC_INIT_METHODS
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RegisterMessageAwaiters()
        {
            // NOTE : 번들 정리 시작 / 종료 신호 대기 초기화
            if (startSettlingBundlesAwaiter is null)
            {
                // Settling-start pauses the portraits and settling-end resumes them, both deferred
                // if they arrive before initialization.
                startSettlingBundlesAwaiter = new
                    (
                        (StartInitRelatedModulesAfterSettleBundlesMessage msg) => { PausePresentation(); }
                    );
            }
            if (endSettlingBundlesAwaiter is null)
            {
                endSettlingBundlesAwaiter = new
                    (
                        (EndInitRelatedModulesAfterSettleBundlesMessage msg) => { ResumePresentation(); }
                    );
            }

            // NOTE : 로딩 완료 신호 대기 초기화
            if (assetBundleLoadingCompleteAwaiter is null)
            {
                // Loading completion only marks the state and adjusts the portraits; the finish
                // itself happens later in Poll.
                assetBundleLoadingCompleteAwaiter = new
                    (
                        (LoadingCompleteMessage msg) => { HandleLoadingComplete(); }
                    );
            }

            // NOTE : 전체 용량 알림
            if (checkDownloadSizeAwaiter is null)
            {
                // Hides the layer when a size message reports zero total download size, covering a
                // size that becomes known after initialization.
                checkDownloadSizeAwaiter = new
                    (
                        CheckDownloadSizeAndHideAction()
                    );
            }

            if (presentationCompleteAwaiter is null)
            {
                // Answers the query that decides whether the flow may continue past the loading
                // step.
                presentationCompleteAwaiter = new
                    (
                        CheckPresentationCompleteFunc()
                    );
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Func<AllowToGoAfterLoadingStepQuery, bool> CheckPresentationCompleteFunc()
        {
            return (AllowToGoAfterLoadingStepQuery query) =>
            {
                // Reports whether the presentation has completed; returning true marks the query
                // as answered even when IsAllowed is false.
                query.IsAllowed = isPresentationCompleted;
                return true;
            };
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Action<DownloadableAssetBundleSizeMessage> CheckDownloadSizeAndHideAction()
        {
            return (DownloadableAssetBundleSizeMessage msg) =>
            {
                // Only an exact total of zero hides the layer; any nonzero size keeps the loading
                // screen.
                if (msg.DownloadTotalSize == 0)
                {
                    gameObject.SetActive(false);
                }
            };
        }

        /// <summary>
        /// Checks the size once during initialization; the while loop always exits on its first
        /// pass.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CheckDownloadSizeAndHide()
        {
            // NOTE : 팁업 숨김 조건문 초기화
            while (true)
            {
                TryGetDownloadableAssetBundleSizeQuery query = new ();

                // A failed query leaves the layer visible and relies on the size message awaiter
                // instead.
                if (query.Query() == true && query.DownloadTotalSize == 0)
                {
                    gameObject.SetActive(false);
                    break;
                }

                break;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HandleLoadingComplete()
        {
            // Poll reads this flag to begin checking whether the presentation can finish.
            isLoadingCompleted = true;

            while (true)
            {
                // Skips the illustration delay only when at least one illustration has already
                // been shown, so an empty screen is not rushed.
                if (portraitPresentation.IsIllustPortraitsShownNothingYet() == false)
                {
                    portraitPresentation.SkipIllustPortraitDelay();
                }

                // Switches the portraits to a synchronized cross-fade for the closing stage.
                portraitPresentation.ActivateSyncedCrossFade();

                break;
            }
        }

        /// <summary>
        /// Called each frame from Poll after loading completes; the loop body runs once.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void FinishPresentationIfPresentationCompleted()
        {
            while (true)
            {
                if (IsAbleToFinishPresentation() == false)
                {
                    break;
                }

                // Set before FinishPresentation so the completion query answers allowed from this
                // point on.
                isPresentationCompleted = true;
                FinishPresentation();
                break;
            }
        }

        /// <summary>
        /// Finishing needs at least one illustration shown and the illustration sequence completed;
        /// a screen that never showed one cannot finish here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsAbleToFinishPresentation()
        {
            return portraitPresentation.IsIllustPortraitsShownNothingYet() == false
                && portraitPresentation.IsIllustPortraitPresentationCompleted() == true;
        }
    #endregion LOGIC_INIT_METHODS

    #region DEBUGGING_METHODS
        #region BUTTONS
        /// <summary>
        /// Editor-only Odin Inspector button, disabled in play mode, that empties every
        /// SwappablePortraitTester under this object before the prefab is applied.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Button("프리팹 Apply 전에 반드시 눌러주세요")]
        [DisableInPlayMode]
        private void DestroyEveryExistingPortraitImages()
        {
            // Includes testers on inactive children as well, if Unity's default for this call
            // applies.
            var swappablePortraitTesters = gameObject.GetComponentsInChildren<SwappablePortraitTester>();
            for (int i = 0; i < swappablePortraitTesters.Length; i++)
            {
                var swappablePortraitTester = swappablePortraitTesters[i];
                swappablePortraitTester.ClearChildren();
            }
        }
        #endregion BUTTONS
    #endregion DEBUGGING_METHODS
    }
}
